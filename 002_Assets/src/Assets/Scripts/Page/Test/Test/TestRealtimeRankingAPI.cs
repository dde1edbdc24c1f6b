/*
 * Requests three realtime ranking views for quest 10001, step 1, each from its own inspector flag
 * that Update clears before sending. The three calls differ in endpoint and in page (1, 2 and 3).
 * All three return a RealtimeRankingRes to one shared handler, which stores the payload as a
 * RealtimeRankingModel on success.
 */
using UnityEngine;

public class TestRealtimeRankingAPI : MonoBehaviour
{
	//Quest Ranking
	public bool getRankingFriend;
	public bool getRankingTotal;
	public bool getRankingBorder;

	void Update()
	{
		// Quest Ranking
		if (getRankingFriend) {
			getRankingFriend = false;
			var msgGetRankingFriend = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>("/realtime_ranking/get_ranking_friend?quest_id=10001&quest_step_id=1&page=1", OnReceiveRealtimeRanking);
			Singleton<APIManager>.Instance.StartConnection(msgGetRankingFriend);
		}

		if (getRankingTotal) {
			getRankingTotal = false;
			var msgGetRankingTotal = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>("/realtime_ranking/get_ranking_total?quest_id=10001&quest_step_id=1&page=2", OnReceiveRealtimeRanking);
			Singleton<APIManager>.Instance.StartConnection(msgGetRankingTotal);
		}

		if (getRankingBorder) {
			getRankingBorder = false;
			var msgGetRankingBorder = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>("/realtime_ranking/get_ranking_border?quest_id=10001&quest_step_id=1&page=3", OnReceiveRealtimeRanking);
			Singleton<APIManager>.Instance.StartConnection(msgGetRankingBorder);
		}
	}
	
	/// <summary>
	/// Because the three requests share this handler, a successful reply is stored under the same
	/// RealtimeRankingModel type whichever view it came from. A failed header is only logged.
	/// </summary>
	private void OnReceiveRealtimeRanking (RealtimeRankingRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<RealtimeRankingModel>(res.realtimeRanking);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
