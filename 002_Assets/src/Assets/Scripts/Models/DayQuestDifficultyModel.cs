/*
 * One daily quest difficulty: enemy level, stamina cost, rank, status and reward lists.
 */
using System;
using UnityEngine;

[Serializable]
public class DayQuestDifficultyModel : ScriptableObject
{
    public int dayQuestDifficulty;
    public int enemyLevel;
    public int useStamina;
    public string rank;
    public int status;
    public RewardDataModel[] obtainableItem;
    public RewardDataModel[] obtainedItem;
}
