/*
 * Gathers competition top data in one object: four flags, a gate key recovery interval in minutes,
 * the user and leader unit, cluster, record, quest master and event info, plus distance rewards
 * and general and event rankings with their rewards.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionTopModel : ScriptableObject
{
    public bool isEntry;
    public bool isCompetitionOpen;
    public bool isEvent;
    public bool isFirst;
    public int gateKeyRecoverMinute;
    public UserDataModel userData;
    public PartyUnitModel leaderUnit;
    public CompetitionClusterModel cluster;
    public CompetitionRecordModel record;
    public CompetitionQuestMstModel competitionQuestMst;
    public EventInfoModel eventInfo;
    public CompetitionDistanceRewardModel nextDistanceReward;
    public CompetitionDistanceRewardModel[] distanceReward;
    public CompetitionRankModel[] rankingData;
    public CompetitionRankingRewardModel[] rankingReward;
    /// <summary>
    /// A single entry, unlike rankingData, which is an array.
    /// </summary>
    public CompetitionRankModel eventRankingData;
    public CompetitionRankingRewardModel[] eventRankingReward;
}
