/*
 * One battle achievement: its master id, type, target, messages and whether it was achieved.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleAchievementModel : ScriptableObject
{
    /// <summary>
    /// Ids for the combo, damage and boss achievements.
    /// </summary>
    public const int ACHIVEMENT_ID_COMBO = 1;
    public const int ACHIVEMENT_ID_DAMAGE = 2;
    public const int ACHIVEMENT_ID_BOSS = 3;

    public int battleAchievementMstId;
    public int achievementType;
    public int achievementTarget;
    public string shortMessage;
    public string ssMessage;
    public bool achieved;
}
