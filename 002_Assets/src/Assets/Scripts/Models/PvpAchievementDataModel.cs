/*
 * One PvP achievement: target, completion flag and reward item.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpAchievementDataModel : ScriptableObject
{
    public int achievementTarget;
    public bool completed;
    public PvpRewardItemModel achievementReward;
}
