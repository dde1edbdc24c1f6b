/*
 * Results of a battle as received: rewards and unlocked skill, gold and experience, player and
 * unit changes, then score parts with rank and bonus, distance and rankings.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleEffectModel : ScriptableObject
{
    public int rewardKind;
    public RewardItemEffectModel clearCompReward;
    public RewardItemEffectModel[] obtainedItems;
    public UnitUnlockSkillModel unlockSkill;
    public int gold;
    public int strengthenPoint;
    public int playerGainExp;
    public int playerMaxLevel;
    public int rankExp;
    public int nextExp;
    public PlayerEffectModel playerBefore;
    public PlayerEffectModel playerAfter;
    public UnitEffectModel[] unitEffect;
    public UnitStoryMstModel[] unitStoryMst;
    public PentagramEffectModel pentagramEffect;
    public CompAchievementEffectModel[] compAchievementEffect;
    /// <summary>
    /// Score parts and the flags for a no-injury or esoteric finish, with the total score and its
    /// rank.
    /// </summary>
    public int combo;
    public int basicScore;
    public int comboScore;
    public int noInjuryScore;
    public int esotericFinishedScore;
    public bool noInjury;
    public bool isFinishedByEsoteric;
    public int score;
    public string scoreRank;
    public float scoreRankBonus;
    public int distance;
    public CompetitionRankModel[] rankingData;
    /// <summary>
    /// PvP-style outcome: the win flag, the points before and after, and their result, rank and
    /// perfect bonus parts.
    /// </summary>
    public bool win;
    public int userBeforePoint;
    public int userAfterPoint;
    public int battleResultPoint;
    public int rankBonusPoint;
    public int perfectBonusPoint;
}
