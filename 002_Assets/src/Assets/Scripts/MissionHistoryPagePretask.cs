/*
 * Fetches the mission history and gathers the icon images its rewards need. OnStartConnection
 * deletes any stored MissionListModel and then requests the history with OnReceiveMissionInfo as
 * the callback. The callback walks the first normal and the first event mission entries and passes
 * every reward image through addTexture, which sorts names into the two instance lists by reward
 * type. Once all rewards have been seen, each non-empty list is handed to AddTextureList under its
 * own folder.
 */
using System;
using System.Collections.Generic;

//. ミッション履歴ページ用プリタスク
//.
//. [ExecutionOrder]
//. 1. ミッション履歴情報を取得
public class MissionHistoryPagePretask : ConnectionTask {
	/// <summary>
	/// Unit icon file names, already carrying the .png suffix. addTexture fills this list and
	/// OnReceiveMissionInfo reads it, and nothing here clears it.
	/// </summary>
	private List<string> unitTextures = new List<string>();
	private List<string> materialTextures = new List<string>();
	
	//. ミッション履歴ページ用プリタスク
	public MissionHistoryPagePretask() {}

	//. ミッション履歴情報取得処理を実行
	public override void OnStartConnection() {
		Singleton<DataBase>.Instance.DeleteModel<MissionListModel>();

		//ミッション履歴情報
		GetData<MissionRequest, MissionListModel>(OnReceiveMissionInfo).GetHistory();
	}

	//. ミッション情報取得
	//. @param res MissionListModel ミッション情報
	private void OnReceiveMissionInfo(MissionListModel res) {
		// Only element 0 of each mission array is read. An empty array skips that whole block, so
		// it adds no icons.
		if(res.normalMission.Length > 0) {
			foreach (MissionDataModel model in res.normalMission[0].missionDataList) {
				foreach(MissionRewardModel reward in model.rewardList) {
					addTexture(reward.img, reward.rewardType);
				}
			}
			foreach (MissionDataModel model in res.normalMission[0].nextMissionDataList) {
				foreach (MissionRewardModel reward in model.rewardList) {
					addTexture(reward.img, reward.rewardType);
				}
			}
			foreach (MissionRewardModel reward in res.normalMission[0].compRewardList) {
				addTexture(reward.img, reward.rewardType);
			}
		}

		if (res.eventMission.Length > 0) {
			foreach (MissionDataModel model in res.eventMission[0].missionDataList) {
				foreach (MissionRewardModel reward in model.rewardList) {
					addTexture(reward.img, reward.rewardType);
				}
			}
			foreach (MissionDataModel model in res.eventMission[0].nextMissionDataList) {
				foreach (MissionRewardModel reward in model.rewardList) {
					addTexture(reward.img, reward.rewardType);
				}
			}
			foreach (MissionRewardModel reward in res.eventMission[0].compRewardList) {
				addTexture(reward.img, reward.rewardType);
			}
		}

		if(unitTextures.Count > 0) {
			AddTextureList("unit/icon", unitTextures, false);
		}

		if(materialTextures.Count > 0) {
			AddTextureList("item/material", materialTextures, false);
		}
	}

	/// <summary>
	/// Turns a reward into an icon file name, so a unit reward with img "u1" becomes "u1.png" and a
	/// material reward becomes "u1.jpg". Any other reward type is ignored, and Contains keeps each
	/// name only once.
	/// </summary>
	private void addTexture(string texName, int rewardType) {
		switch(rewardType) {
		case (int)RewardMstModel.REWARD_TYPE.UNIT_MST:
			if(!unitTextures.Contains(texName + ".png")) {
				unitTextures.Add(texName + ".png");
			}
			break;

		case (int)RewardMstModel.REWARD_TYPE.MATERIAL_MST:
			if(!materialTextures.Contains(texName + ".jpg")) {
				materialTextures.Add(texName + ".jpg");
			}
			break;
		}
	}
}
