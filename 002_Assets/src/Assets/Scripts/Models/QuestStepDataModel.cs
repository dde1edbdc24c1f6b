/*
 * One quest step: id, status, rank string, difficulty, stamina cost, boss info, and obtainable and
 * obtained rewards.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestStepDataModel : ScriptableObject
{
    public int questStepId;
    public int stepStatus;
    public string stepRank;
    public int difficulty;
    public int useStamina;
    public BossInfoModel bossInfo;
    public RewardDataModel[] obtainableItem;
    public RewardDataModel[] obtainedItem;
}
