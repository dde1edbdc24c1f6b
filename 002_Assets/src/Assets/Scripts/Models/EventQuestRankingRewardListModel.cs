/*
 * Pairs lowerDistance and upperDistance with the array of rewards listed for that range.
 */
using System;
using UnityEngine;

[Serializable]
public class EventQuestRankingRewardListModel : ScriptableObject
{
    public int lowerDistance;
    public int upperDistance;
    public EventQuestRankingRewardModel[] rewardList;
}
