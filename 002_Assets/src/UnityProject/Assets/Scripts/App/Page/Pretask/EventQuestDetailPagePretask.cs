/*
 * Before the page opens, marks the battle selection as a competition and fetches the competition
 * top data. The response callback stores that data as CompetitionTopModel and gathers the images
 * the page shows. These are the leader-unit icons from the ranking, reward images from both the
 * regular and event reward lists, and an event banner when one applies.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventQuestDetailPagePretask : ConnectionTask
{
	/// <summary>
	/// Initializes a new instance of the <see cref="EventQuestDetailPagePretask"/> class.
	/// </summary>
	public EventQuestDetailPagePretask()
	{
		
	}
	
	override public void OnStartConnection()
    {
		// 競技場TOP情報
		var _model = BattleSelectedModel.Get();
		// These fields are written into the shared BattleSelectedModel, so later code that reads
		// battleType and questId, such as the ranking pretask, sees a competition with quest id 1.
		_model.battleType = BattleType.Competition;
		_model.questId = 1;

		AddApiRequest(MsgPackDataAPI.CreateConnection<CompetitionTopListRes>("/competition/competition_top", OnCompetitionTopConnectionFinished));
	}

	private void OnFriendRankingConnectionFinished(RealtimeRankingRes res)
    {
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

	private void OnCompetitionTopConnectionFinished(CompetitionTopListRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<CompetitionTopModel>(res.competitionTopList);
        
			List<string> unitImgs = new List<string>();
            List<string> itemImgs = new List<string>();
            foreach(var data in res.competitionTopList.rankingData) {
                unitImgs.Add(data.leaderUnit.img + ".png");
            }
			// 報酬
			foreach (var data in res.competitionTopList.rankingReward)
			{
				if (string.IsNullOrEmpty(data.unitImg)) continue;
				// Rewards are split by dataType: 1 adds a .png unit icon, 8 or 88 adds a .jpg
				// material image, and other values add nothing. For example, two rewards with the
				// same unitImg and dataType 88 add that .jpg once.
				if( data.dataType == 1)
				{
					if (!unitImgs.Contains(data.unitImg + ".png")) unitImgs.Add(data.unitImg + ".png");
				}
				else if (data.dataType == 8 || data.dataType == 88)
				{
					if (!itemImgs.Contains(data.unitImg + ".jpg")) itemImgs.Add(data.unitImg + ".jpg");
				}
			}
			foreach (var data in res.competitionTopList.eventRankingReward)
			{
				if (string.IsNullOrEmpty(data.unitImg)) continue;
				if (data.dataType == 1)
				{
					if (!unitImgs.Contains(data.unitImg + ".png")) unitImgs.Add(data.unitImg + ".png");
				}
				else if (data.dataType == 8 || data.dataType == 88)
				{
					if (!itemImgs.Contains(data.unitImg + ".jpg")) itemImgs.Add(data.unitImg + ".jpg");
                }
			}
            AddTextureList("unit/icon", unitImgs, false);
			AddTextureList("item/material", itemImgs, false);

			// EventBanner
			if (res.competitionTopList.isEvent && !string.IsNullOrEmpty(res.competitionTopList.competitionQuestMst.eventTitleLogo))
			{
				List<string> banner = new List<string>();
				banner.Add(res.competitionTopList.competitionQuestMst.eventTitleLogo);
				AddTextureList("banner", banner, false);
			}

			// LeaderUnit
			if (!unitImgs.Contains(res.competitionTopList.leaderUnit.img + ".png"))
			{ 
				unitImgs.Add(res.competitionTopList.leaderUnit.img + ".png");
			}

		}
		else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }

    }
}
