/*
 * Holds one day quest: id, name, comment, type and reward kind, end date and seconds left, a clear
 * completion reward and its array of difficulty entries.
 */
using System;
using UnityEngine;

[Serializable]
public class DayQuestDataModel : ScriptableObject
{
    public int dayQuestId;
    public string dayQuestName;
    public string dayQuestComment;
    public int dayQuestType;
    public int rewardKind;
    public string endDate;
    public int secondLeft;
    public RewardDataModel clearCompReward;
    public DayQuestDifficultyModel[] difficulties;
}
