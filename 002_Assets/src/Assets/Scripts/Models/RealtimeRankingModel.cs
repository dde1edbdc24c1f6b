/*
 * Realtime ranking: total count, ranking rows and reward tiers.
 */
using System;
using UnityEngine;

[Serializable]
public class RealtimeRankingModel : ScriptableObject
{
    public int totalCount;
    public RankingListModel[] rankingList;
    public EventQuestRankingRewardListModel[] rankingRewardList;
}
