/*
 * Holds five integer codes: battle type, achievement type and target, and reward type and id.
 */
using System;
using UnityEngine;

[Serializable]
public class CompAchievementEffectModel : ScriptableObject
{
    public int battleType;
    public int achievementType;
    public int achievementTarget;
    public int rewardType;
    public int rewardId;
}
