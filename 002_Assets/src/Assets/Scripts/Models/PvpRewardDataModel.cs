/*
 * Reward set for the ranks from rankStart to rankEnd.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpRewardDataModel : ScriptableObject
{
    public int rankStart;
    public int rankEnd;
    public PvpRewardItemModel[] rewardList;
}
