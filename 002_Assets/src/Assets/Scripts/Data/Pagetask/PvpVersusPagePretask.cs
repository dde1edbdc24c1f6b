/*
 * Fetches the player's party and the enemy's defense party for the versus screen, using enemy_id
 * and party_data_id as query parameters. When the response arrives, it queues the 3D character
 * bundles of every occupied slot in both parties. The page number is written to
 * PvpVersusPageController.returnPage when the task starts.
 */
using UnityEngine;
using System.Collections.Generic;

//PVPバーサス編集画面用プレタスク
public class PvpVersusPagePretask : ConnectionTask
{
	//相手のID
    private int enemy_id;
	//選択中のPVPパーティのID
	private int party_data_id;
	/// <summary>
	/// Copied to PvpVersusPageController.returnPage in OnStartConnection.
	/// </summary>
	private int page;
	//コンストラクタ
	public PvpVersusPagePretask(int enemy_id, int party_data_id, int page)
	{
		this.enemy_id = enemy_id;
		this.party_data_id = party_data_id;
		this.page = page;
	}

	public override void OnStartConnection()
	{
		base.AddApiRequest( MsgPackDataAPI.CreateConnection<PvpVsPartyRes>("/pvp/get_vs_party_data?enemy_uid=" + this.enemy_id + "&party_data_id=" + this.party_data_id ,  this.OnReceivePartiesInfo ) );
		
		// 大きい画面へ戻るボタン
		PvpVersusPageController.returnPage = this.page;
	}
	
	// パーティのロード
	void OnReceivePartiesInfo(PvpVsPartyRes res)
	{
		// Empty slots (unitDataId 0) are skipped. The user's units are listed first, then the
		// enemy's, with no deduplication.
		if (res.header.IsSuccess()) {
			List<string> unitList = new List<string>();

			//ユーザーパーティ部分の実行
			for (int i = 0; i < res.userParty.partyUnit.Length; i++) {
				if( res.userParty.partyUnit[i].unitDataId != 0 ) {
					unitList.Add(res.userParty.partyUnit[i].assetName);
				}
			}

			for (int i = 0; i < res.enemyDefenseParty.partyUnit.Length; i++) {
				if( res.enemyDefenseParty.partyUnit[i].unitDataId != 0 ) {
					unitList.Add(res.enemyDefenseParty.partyUnit[i].assetName);
				}
			}

			base.AddAssetbundleList("lightcharacter", unitList, true, false  );
		}else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	/// <summary>
	/// Overload taking party models. It skips parties whose partyUnit is null and slots whose
	/// unitDataId is 0.
	/// </summary>
	void OnReceivePartiesInfo(PvpPartyModel[] p_model)
	{
		List<string> unitList = new List<string>();

		foreach (PvpPartyModel model in p_model) {
			if(model.partyUnit != null) {
				foreach (PartyUnitModel unitModel in model.partyUnit) {
					if (unitModel.unitDataId != 0) {
						unitList.Add( unitModel.assetName );
					}
				}
			}
		}

		base.AddAssetbundleList("lightcharacter", unitList, true, false);
	}
}
