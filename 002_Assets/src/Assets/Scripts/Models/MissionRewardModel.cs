/*
 * Holds one reward: data id, item name, count, reward type and image.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionRewardModel : ScriptableObject
{
    public int dataId;
    public string itemName;
    public int num;
    public int rewardType;
    public string img;
}
