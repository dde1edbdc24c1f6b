/*
 * Requests the friend ranking for the quest chosen in BattleSelectedModel, stores the result as
 * RealtimeRankingModel, and queues one unit icon per ranking entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventQuestRankingPagePretask : ConnectionTask
{
	/// <summary>
	/// Initializes a new instance of the <see cref="EventQuestRankingPagePretask"/> class.
	/// </summary>
	public EventQuestRankingPagePretask()
	{
		
	}
	
	override public void OnStartConnection()
    {
		var model = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		// The endpoint and id depend on battleType: Competition uses questId, Joint uses
		// jointQuestId, and any other type adds no request, leaving the ranking model as it was.
		switch (model.battleType)
		{
			case BattleType.Competition:
				AddApiRequest(MsgPackDataAPI.CreateConnection<RealtimeRankingRes>("/realtime_ranking/get_ranking_friend_competition_quest?competition_quest_id=" + model.questId, OnRankingConnectionFinished));
				break;
			case BattleType.Joint:
				AddApiRequest(MsgPackDataAPI.CreateConnection<RealtimeRankingRes>("/realtime_ranking/get_ranking_friend_joint_quest?joint_quest_id=" + model.jointQuestId, OnRankingConnectionFinished));
				break;
		}
	}

	private void OnRankingConnectionFinished(RealtimeRankingRes res)
    {
        // On failure nothing is stored or logged.
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<RealtimeRankingModel>(res.realtimeRanking);

            List<string> unitImgs = new List<string>();
            foreach (var rankinglist in res.realtimeRanking.rankingList)
            {
                unitImgs.Add(rankinglist.unitImg + ".png");
            }
            AddTextureList("unit/icon", unitImgs, false);
        }
    }

}
