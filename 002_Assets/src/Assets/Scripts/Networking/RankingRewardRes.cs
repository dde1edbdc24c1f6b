/// <summary>
/// /home/get_ranking_reward のレスポンス
/// </summary>
public class RankingRewardRes : BaseMsgPackDataRes {

    public EventQuestGetRankingRewardModel[] rankingReward;
}
