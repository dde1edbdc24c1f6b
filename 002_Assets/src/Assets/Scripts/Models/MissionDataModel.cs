/*
 * Holds one mission: its condition, its master data and its reward list.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionDataModel : ScriptableObject
{
    public MissionConditionModel condition;
    public MissionMstModel missionMst;
    public MissionRewardModel[] rewardList;
}
