/*
 * Requests the tower selection list and one tower's stage data. Each callback stores its raw
 * response before checking success, then replaces UserDataModel with the user data it carries, so
 * the callback that runs last decides the stored user data. Each callback also queues tower images
 * and clear-reward icons.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>塔ページ用タスク</summary>
public class TowerPagePretask : ConnectionTask
{
	/// <summary>背景テクスチャ保存用</summary>
	private List<string> BGTextures = new List<string>();

	/// <summary>バナーテクスチャ保存用</summary>
	private List<string> BannerTextures = new List<string>();

	/// <summary>処理開始</summary>
	public override void OnStartConnection()
	{
		base.AddApiRequest(MsgPackDataAPI.CreateConnection<TowerSelectionListRes>("/tower/get_tower_selection", OnReceiveSelectTower));
		base.AddApiRequest(MsgPackDataAPI.CreateConnection<TowerStageDataRes>("/tower/get_user_tower_stage_data", OnReceiveDataTower));
	}

	/// <summary>[塔の個別データの取得]通信により取得した情報をモデルに展開</summary>
	/// <param name="res">通信結果</param>
	private void OnReceiveDataTower(TowerStageDataRes res)
	{

		// The response is stored even on failure, so the page can read its header.
		Singleton<DataBase>.Instance.DeleteModel<TowerStageDataRes>();
		Singleton<DataBase>.Instance.SetModel<TowerStageDataRes>(res);

		if (res.header.IsSuccess()) {
		
			Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.userTowerStageData.userData);

			//テクスチャのAddします
			List<string> textureList = new List<string>();
			List<string> textureListreward = new List<string>();

			int towerId = res.userTowerStageData.towerData.towerMstId;

			// Four images per tower ID. For example, towerId 5 gives tower_normal_5.jpg,
			// tower_hard_5.jpg, tower_hell_5.jpg and tower_5.png.
			textureList.Add ("tower_normal_" + towerId + ".jpg");
			textureList.Add ("tower_hard_" + towerId + ".jpg");
			textureList.Add ("tower_hell_" + towerId + ".jpg");
			textureList.Add ("tower_" + towerId + ".png");

			base.AddTextureList("tower", textureList, false);

			// clearRewardList is jagged; every reward in every group adds an icon, with no
			// deduplication.
			foreach( TowerRewardDataModel[] models in res.userTowerStageData.towerData.clearRewardList )
			{
				foreach( TowerRewardDataModel model in models )
				{
					textureListreward.Add(model.unitImg + ".png");
				}
			}

			base.AddTextureList("tower/reward", textureListreward, false);

		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>[所持塔一覧]通信により取得した情報をモデルに展開</summary>
	/// <param name="res">通信結果</param>
	private void OnReceiveSelectTower(TowerSelectionListRes res)
	{
		Singleton<DataBase>.Instance.DeleteModel<TowerSelectionListRes>();
		Singleton<DataBase>.Instance.SetModel<TowerSelectionListRes>(res);

		if (res.header.IsSuccess()) {
		
			Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.towerSelectionList.userData);

			//テクスチャのAddします
			List<string> textureList = new List<string>();
			List<string> textureListrere = new List<string>();

			// Builds the same four images per listed tower as the single-tower callback. The same
			// names can therefore be queued by both callbacks.
			for(int i=0;i < res.towerSelectionList.towerList.Length;i++)
			{
				textureList.Add("tower_" + res.towerSelectionList.towerList[i].towerMstId + ".png");
				textureList.Add("tower_normal_" + res.towerSelectionList.towerList[i].towerMstId + ".jpg");
				textureList.Add("tower_hard_" + res.towerSelectionList.towerList[i].towerMstId + ".jpg");
				textureList.Add("tower_hell_" + res.towerSelectionList.towerList[i].towerMstId + ".jpg");

				foreach( TowerRewardDataModel[] models in res.towerSelectionList.towerList[i].clearRewardList )
				{
					foreach( TowerRewardDataModel model in models )
					{
						textureListrere.Add(model.unitImg + ".png");
					}
				}

			}
			
			base.AddTextureList("tower", textureList, false);
			base.AddTextureList("tower/reward", textureListrere, false);

		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
