/*
 * Serializable record of one finished battle: the same quest, tower and party ids the battle data
 * carries, plus win flag, remaining HP on both sides, combo, damage, distances, defeated and
 * optional enemy states, items obtained and achievements sent.
 * EventBattleResultContinuePagePretask stores it in the DataBase when it is handed one.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleResultModel : ScriptableObject
{
    public long battleId;
    public int questId;
    public int questStepId;
    public int massId;
    public int partyDataId;
    public int dayQuestId;
    public int dayQuestDifficulty;
    public int competitionQuestId;
    public int jointQuestId;
    public int towerMstId;
    public int towerDifficulty;
    public int towerStageNum;
    /// <summary>
    /// Opponent uid for PvP results.
    /// </summary>
    public int enemyUid;
    public bool win;
    public int unitGainExp;
    public int strengthenPoint;
    public PartyUnitStatusModel[] unitStatus;
    public float timeRemaining;
    public int currentHp;
    public int totalHp;
    public int enemyCurrentHp;
    public int enemyTotalHp;
    public bool isFinishedByEsoteric;
    public int combo;
    public int damage;
    public int competitionDistance;
    public int jointDistance;
    public int fever;
    public int enemySubjugation;
    public OptionalEmenyStatus[] optionalEnemyStatus;
    public GetItemModel[] getItem;
    public BattleEnemySubjugationModel[] battleEnemySubjugation;
    public BattleAchievementSendModel[] compAchievement;
    /// <summary>
    /// Whether summon stones were used to continue this battle.
    /// </summary>
    public bool useSummonstoneContinued;
}
