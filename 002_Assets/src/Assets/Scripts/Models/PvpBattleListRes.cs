/*
 * Response bundling battle, rival, ranking, reward and achievement page data for PvP.
 */
using System;

[Serializable]
public class PvpBattleListRes : BaseMsgPackDataRes
{
    public PvpBattleListModel battlePageData;
    public PvpRivalListModel rivalPageData;
    public PvpRankingListModel rankingPageData;
    public PvpRewardListModel rewardPageData;
    public PvpAchievementListModel AchievementRewardPageData;
}
