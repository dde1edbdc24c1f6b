/*
 * Prepares the PvP page by requesting all PvP pages at once and recording where to return.
 * OnStartConnection sends the request and sets PvpMainPageController.returnPage to from, which
 * defaults to ReturnPage.BACK. On success, OnReceiveAll stores the five page models. It then
 * collects leader unit icons from the battle, rival and ranking user lists and from last week's
 * results, skipping empty image names.
 */
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

//. Pvpページ用プリタスク
//.
//. [ExecutionOrder]
//. 1. Pvpトップを取得
public class PvpMainPagePretask : ConnectionTask {
	//. 戻り先ページ
	private int from;
	
	//. Pvpページ用プリタスク
	//. @param from int 戻り先ページ
	public PvpMainPagePretask(int from = (int)PvpMainPageController.ReturnPage.BACK) {
		this.from = from;
	}


	//. Pvp情報取得処理を実行
	public override void OnStartConnection() {
		//. すべてのページ
		AddApiRequest(MsgPackDataAPI.CreateConnection<PvpBattleListRes>("/pvp/get_all_pages", OnReceiveAll));

		// This is set regardless of whether the request succeeds.
		PvpMainPageController.returnPage = from;
	}
	//. Pvp情報取得
	//. @param res PvpBattleListRes Pvp全ページ情報
	private void OnReceiveAll(PvpBattleListRes res) {
		if (res.header.IsSuccess()) {
			//取得したも既存情報を削除
			Singleton<DataBase>.Instance.DeleteModel<PvpBattleListModel>();
			//取得した情報をセットする
			Singleton<DataBase>.Instance.SetModel<PvpBattleListModel>(res.battlePageData);
			// Only the battle list model is deleted first, and the other four are set over
			// whatever is stored.
			Singleton<DataBase>.Instance.SetModel<PvpRivalListModel>(res.rivalPageData);
			Singleton<DataBase>.Instance.SetModel<PvpRankingListModel>(res.rankingPageData);
			Singleton<DataBase>.Instance.SetModel<PvpRewardListModel>(res.rewardPageData);
			Singleton<DataBase>.Instance.SetModel<PvpAchievementListModel>(res.AchievementRewardPageData);

			List<string> unitIcons = new List<string>();
			// Icons are not deduplicated. A leader who appears in both the rival and the ranking
			// lists adds two equal "img.png" entries.
			for (int i = 0; i < res.battlePageData.userList.Length; i++) {
				string img = res.battlePageData.userList[i].leaderUnit.img;
				if (!string.IsNullOrEmpty(img)) {
					unitIcons.Add(img + ".png");
				}
			}
			for (int i = 0; i < res.rivalPageData.userList.Length; i++) {
				string img = res.rivalPageData.userList[i].leaderUnit.img;
				if (!string.IsNullOrEmpty(img)) {
					unitIcons.Add(img + ".png");
				}
			}
			for (int i = 0; i < res.rankingPageData.selfUserList.Length; i++) {
				string img = res.rankingPageData.selfUserList[i].leaderUnit.img;
				if (!string.IsNullOrEmpty(img)) {
					unitIcons.Add(img + ".png");
				}
			}
			for (int i = 0; i < res.rankingPageData.topUserList.Length; i++) {
				string img = res.rankingPageData.topUserList[i].leaderUnit.img;
				if (!string.IsNullOrEmpty(img)) {
					unitIcons.Add(img + ".png");
				}
			}
			if(res.battlePageData.previousWeekResult != null) {
				foreach(var previousWeekResult in res.battlePageData.previousWeekResult) {
					// leaderUnit is tested through its implicit bool conversion, so results
					// without a leader unit add nothing.
					if(previousWeekResult.leaderUnit) {
						string img = previousWeekResult.leaderUnit.img;
						if(!string.IsNullOrEmpty(img)) {
							unitIcons.Add(img + ".png");
						}
					}
				}
			}
			// AddTextureList is skipped when no leader had an image.
			if(unitIcons.Count != 0) {
				AddTextureList("unit/icon", unitIcons, false);
			}
		}
		else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
