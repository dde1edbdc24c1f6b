/*
 * Holds a receive result: completion, level-up and lump flags plus the list of received rewards.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionRewardReceiveModel : ScriptableObject
{
    public bool isComplete;
    public bool isLevelUp;
    public bool isLumpGet;
    public MissionRewardModel[] missionRewardReceivedList;
}
