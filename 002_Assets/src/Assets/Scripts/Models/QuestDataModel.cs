/*
 * Quest record: ids, names, type, state, limit and difficulty enums, play limits and counts,
 * remaining times as strings, step progress, images, a completion reward and per-step data.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestDataModel : ScriptableObject
{
    public int questId;
    public int areaId;
    public string areaName;
    public string questName;
    /// <summary>
    /// An int quest type is stored beside eQuestType; nothing here keeps the two in step.
    /// </summary>
    public int questType;
    public EquestType eQuestType;
    public EquestState eQuestState;
    public EquestLimitType eQuestLimitType;
    public EquestDifficultyLevel eQuestDifficultyLevel;
    public bool canPlay;
    public bool isLastDay;
    public int playLimit;
    public int todayPlayTime;
    public string remainingStartTime;
    public string remainingEndTime;
    public int ongoingStep;
    public int totalStep;
    public string bgName;
    public string unitImg;
    public RewardDataModel clearCompReward;
    public QuestStepDataModel[] steps;
    public float floatTime;
}
