/*
 * Prepares the PvP party edit page before it opens. OnStartConnection first resets
 * PvpPartyEditPageController.IsSetDefense to No. It then branches on the entry screen to queue
 * party or user-data requests and 3D character bundles. Later steps may fetch the full data of the
 * selected unit, unload the previous screen's assets, and refresh the unit list when it is missing
 * or marked stale. The callbacks run when the responses arrive: they write models into the
 * DataBase singleton and queue more bundles and icon textures. The switch runs before the
 * selected-unit check, so that check reads UnitSelectedModel after some branches have set it to
 * null.
 */
using UnityEngine;
using System.Collections.Generic;

//PVPパーティ編集画面用プレタスク
public class PvpPartyEditPagePretask : ConnectionTask
{
	//現在のページ ( PvpPartyEditPageControllerのページでもある) 
	private int from;
	/// <summary>
	/// Copied to PvpPartyEditPageController.returnPage at the end of OnStartConnection. It defaults
	/// to 1.
	/// </summary>
	private int page;
	//コンストラクタ
	public PvpPartyEditPagePretask(int from, int page = 1)
	{
		this.from = from;
		this.page = page;
	}

	public override void OnStartConnection()
	{
		// The flag is reset before the switch. Only FromPvp, PartyFileEditFromPvp and
		// AttackDefenseFromPvp set it back to Yes, so every other entry leaves it at No.
		PvpPartyEditPageController.IsSetDefense = (int)PvpPartyEditPageController.DefenceSettingFlag.No;
		//遷移元の画面によって処理を分ける
		switch (from) {
		//ここから侵攻ページに来る場合
		case (int)PvpPartyEditPageController.BeginType.FromAttack:
			// Coming from the attack screen, the selected unit is cleared. Both the attack/defense
			// party list and the user's attack/defense model are then fetched again.
			Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(null);
			//侵攻ページ用の守備データをとる
			base.AddApiRequest( MsgPackDataAPI.CreateConnection<PvpAttackDefenseRes>("/pvp/get_attack_defense_party", this.onReceivePartyInfo));
			//守備データを最新にする
			Singleton<DataBase>.Instance.DeleteModel<PvpAttackDefenseModel>();
			//ユーザーの侵攻データをとる
			base.GetData<PvpGetAttackDefensePartyRequest, PvpAttackDefenseModel>( this.onReceiveUserPvpInfo, false );
			break;
		//詳細部分の関数から戻る場合
		case (int)PvpPartyEditPageController.BeginType.FromDetails:
			// If a unit is being edited, only that unit's 3D bundle is reloaded; otherwise the
			// whole party list is fetched again. When there is no runtime model at all, this
			// branch queues nothing, not even user data.
			PartyEditRuntimeModel runtimeModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
			if (runtimeModel != null) {
				if (runtimeModel.UnitModel != null) {			
					List<string> unitList = new List<string>();
					//キャラ
					if (runtimeModel.UnitModel.unitMstId > 0) {
						// A unitMstId of 0 or below means no character. The list then stays empty
						// but is still passed to AddAssetbundleList.
						unitList.Add(runtimeModel.UnitModel.unitMst.assetName);
					}	
					// 3Dモデルロード
					base.AddAssetbundleList("lightcharacter", unitList, true, false);
				} else {
					// With no unit in the runtime model, this falls back to the same party request
					// used on the attack entry.
					base.AddApiRequest( MsgPackDataAPI.CreateConnection<PvpAttackDefenseRes>("/pvp/get_attack_defense_party", this.onReceivePartyInfo));
				}
				//ユーザー情報のロード
				base.GetData<UserRequest, UserDataModel>( null, true );				
			}
			break;
		// ここからパーティファイエディットに来る場合
		case (int)PvpPartyEditPageController.BeginType.FromPartyFileEdit:
			//表示されているキャラを取得し、該当キャラをロードする
			PartyEditRuntimeModel runtimeModel2 = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();	
			// This branch reads runtimeModel2.UnitModel directly, with no null test. It also loads
			// user data with false as the second argument, where FromDetails passes true.
			List<string> unitList2 = new List<string>();
			//キャラ
			if (runtimeModel2.UnitModel.unitMstId > 0) {
				unitList2.Add(runtimeModel2.UnitModel.unitMst.assetName);
			}	
			// 3Dモデルロード
			base.AddAssetbundleList("lightcharacter", unitList2, true, false);
			//ユーザー情報のロード
			base.GetData<UserRequest, UserDataModel>( null, false );
			break;
		// ここにまるバツから来る場合
		case (int)PvpPartyEditPageController.BeginType.FromPallet:
			//守備データをロード
			base.AddApiRequest( MsgPackDataAPI.CreateConnection<PvpAttackDefenseRes>("/pvp/get_attack_defense_party", this.onReceivePartyInfo));
			break;
		//ここから 守備に来る場合
		case (int)PvpPartyEditPageController.BeginType.FromAttackDefense:
			// Nothing to do.
			break;
		// Pvp単体に来る場合
		case (int)PvpPartyEditPageController.BeginType.FromPvp:
			Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(null);
			//侵攻ページ用の守備データをとる
			base.AddApiRequest( MsgPackDataAPI.CreateConnection<PvpAttackDefenseRes>("/pvp/get_attack_defense_party", this.onReceivePartyInfo));
			// Set after the reset at the top of the method, so entering from the PvP screen marks
			// defense as set.
			PvpPartyEditPageController.IsSetDefense = (int)PvpPartyEditPageController.DefenceSettingFlag.Yes;
			//守備データを最新にする
			Singleton<DataBase>.Instance.DeleteModel<PvpAttackDefenseModel>();
			//ユーザーの侵攻データをとる
			base.GetData<PvpGetAttackDefensePartyRequest, PvpAttackDefenseModel>( this.onReceiveUserPvpInfo, false );
			break;
		//FromPvpから全ページに行く場合（守備パートすでに設定する場合）
		case (int)PvpPartyEditPageController.BeginType.PartyFileEditFromPvp:
			// Loads the same things as FromDetails, then sets the defense flag to Yes whether or
			// not a runtime model exists.
			PartyEditRuntimeModel runtimeModelPartyFileEdit = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
			if (runtimeModelPartyFileEdit != null) {
				if (runtimeModelPartyFileEdit.UnitModel != null) {			
					List<string> unitListQuit = new List<string>();
					//キャラ
					if (runtimeModelPartyFileEdit.UnitModel.unitMstId > 0) {
						unitListQuit.Add(runtimeModelPartyFileEdit.UnitModel.unitMst.assetName);
					}	
					// 3Dモデルロード
					base.AddAssetbundleList("lightcharacter", unitListQuit, true, false);
				} else {
					base.AddApiRequest( MsgPackDataAPI.CreateConnection<PvpAttackDefenseRes>("/pvp/get_attack_defense_party", this.onReceivePartyInfo));
				}
				//ユーザー情報のロード
				base.GetData<UserRequest, UserDataModel>( null, true );				
			}
			PvpPartyEditPageController.IsSetDefense = (int)PvpPartyEditPageController.DefenceSettingFlag.Yes;
			break;
		//FromPvpから全ページに行く場合（守備パートすでに設定する場合）
		case (int)PvpPartyEditPageController.BeginType.AttackDefenseFromPvp:
			PvpPartyEditPageController.IsSetDefense = (int)PvpPartyEditPageController.DefenceSettingFlag.Yes;
			break;
		//ここから最初のページ来る場合
		default:
			// Any other entry only clears the selected unit.
			Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(null);
			break;
		}
		PvpPartyEditPageController.returnPage = page;
		PartyRuntimeModel partyData = Singleton<DataBase>.Instance.GetModel<PartyRuntimeModel>();
		// partyData is tested through its implicit bool conversion. The full unit data is
		// requested only when all of these hold: the party has a unit, InChangeUnit is set, and
		// the selected unit has a positive unitDataId.
		if(partyData && partyData.UnitDataId > 0
		   && PvpPartyEditPageController.InChangeUnit != null ){
			UnitSelectedModel runtimeModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
			if( runtimeModel != null && runtimeModel.unitModel != null && runtimeModel.unitModel.unitDataId > 0  ) {
				// The response goes to onReceiveEntireUnitInfo, which writes it into
				// PartyEditRuntimeModel.UnitModel.
				base.GetDataFromServer<UnitGetEntireUnitRequest, UnitSimpleModel>( this.onReceiveEntireUnitInfo, false ).SetUnitDataId( runtimeModel.unitModel.unitDataId );
			}
		}

		// 前の画面のリソースをはずす
		base.SetUnloadAssetBundleAll(false);
		// Releases the previous screen's bundles and textures before this page's assets load.
		base.SetUnloadTextureAll(false, false);

		// 拡張キャラ情報
		if (Singleton<DataBase>.Instance.GetModel<UnitListModel>() == null ||
		    Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi) {
			// The list is fetched when it is absent or flagged needGetApi, for example after a
			// summon sets the flag. onReceiveUnitListInfo clears the flag again.
			base.GetData<UnitGetUnitListRequest, UnitListModel>( this.onReceiveUnitListInfo, false );
		}
	}

	// 守備パーティのロード
	void onReceivePartyInfo(PvpAttackDefenseRes res)
	{
		// On success, collects the bundle names and icon paths of both parties. It then stores
		// them as a two-element PvpPartyModel array: index 0 holds the attack party and index 1
		// the defense party.
		if (res.header.IsSuccess()) {
			// パーティユニットのアセット名取得
			List<string> unitNameList = new List<string>();
			List<string> texturePathList = new List<string>();
			
			//侵攻部分の実行
			for (int i = 0; i < res.attackDefenseParty.attackParty.partyUnit.Length; i++) {
				// A unitDataId of 0 marks an empty slot, which is skipped. For example, attack
				// slots with ids 12, 0 and 7 add two names.
				if( res.attackDefenseParty.attackParty.partyUnit[i].unitDataId != 0 ) {
					unitNameList.Add(res.attackDefenseParty.attackParty.partyUnit[i].assetName);
					texturePathList.Add(res.attackDefenseParty.attackParty.partyUnit[i].img + ".png");
				}
			}
			
			//守備部分の実行
			for (int i = 0; i < res.attackDefenseParty.defenseParty.partyUnit.Length; i++) {
				if( res.attackDefenseParty.defenseParty.partyUnit[i].unitDataId != 0 ) {
					// Names are not deduplicated, so a unit placed in both parties is queued
					// twice.
					unitNameList.Add(res.attackDefenseParty.defenseParty.partyUnit[i].assetName);
					texturePathList.Add(res.attackDefenseParty.defenseParty.partyUnit[i].img + ".png");
				}
			}
			
			//パーティ情報の生成
			PvpPartyModel[] partys = new PvpPartyModel[ 2 ];
			partys[0] = ScriptableObject.CreateInstance<PvpPartyModel>();
			partys[0].partyDataId = res.attackDefenseParty.attackParty.partyDataId;
			partys[0].partyName = res.attackDefenseParty.attackParty.partyName;
			// The response's partyUnit array is assigned by reference, so the model and the
			// response share the same array.
			partys[0].partyUnit = res.attackDefenseParty.attackParty.partyUnit;
			partys[1] = ScriptableObject.CreateInstance<PvpPartyModel>();
			partys[1].partyDataId = res.attackDefenseParty.defenseParty.partyDataId;
			partys[1].partyName = res.attackDefenseParty.defenseParty.partyName;
			partys[1].partyUnit = res.attackDefenseParty.defenseParty.partyUnit;
			Singleton<DataBase>.Instance.SetModel<PvpPartyModel[]>( partys );
			
			base.AddAssetbundleList("lightcharacter", unitNameList, true, false  );
			base.AddTextureList("unit/icon", texturePathList, false);
		}else {
			// On failure only a warning is logged. No party model is stored and no assets are
			// queued.
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	// ユーザーのPvP情報の取得
	void onReceiveUserPvpInfo(PvpAttackDefenseModel model)
	{
		//取得したPVP情報を格納する
		Singleton<DataBase>.Instance.SetModel<PvpAttackDefenseModel>(model);
	}

	/// <summary>
	/// Replaces the edited unit with the freshly fetched full data. If no runtime model exists, the
	/// result is dropped.
	/// </summary>
	private void onReceiveEntireUnitInfo( UnitSimpleModel model ){
		// 選択中のユニット編成情報取得
		PartyEditRuntimeModel runtimeModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
		if(runtimeModel != null){
			runtimeModel.UnitModel = model;
		}
	}

	/// <summary>
	/// Clears the stale flag, then queues an icon for every unit in the list, with no
	/// deduplication.
	/// </summary>
	private void onReceiveUnitListInfo( UnitListModel model ){
		// 取得済みを設定
		model.needGetApi = false;

		List<string> texturePathList = new List<string>();
		// ユニットアイコン
		for( int i = 0; i < model.unitList.Length; i++ ){
			texturePathList.Add( model.unitList[i].unitMst.img + ".png" );
		}
		base.AddTextureList("unit/icon", texturePathList, false);
	}
}
