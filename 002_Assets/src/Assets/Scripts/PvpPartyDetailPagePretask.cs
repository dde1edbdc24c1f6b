/*
 * Prepares the PvP party detail page. When it is opened from the rival page with a nonzero
 * otherPlayerUid, it records the rival id and requests that player's attack and defense parties.
 * Separately, it loads the unit list when that list is absent or flagged stale, and it stores page
 * and defense on PvpPartyDetailPageController. OnReceivePartiesInfo replaces the stored
 * attack/defense model and wraps the two parties into a two-element PvpPartyModel array. It also
 * collects bundle and icon names for their non-empty units.
 */
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

//. Pvp編成詳細ページ用プリタスク
//.
//. [ExecutionOrder]
//. 1. 相手の攻撃・防御パーティを取得
public class PvpPartyDetailPagePretask : ConnectionTask {
	//. ページタイプ
	private int from;
	//. 相手のページ
	private int page;
	//. 防御か
	private int defense;
	//. 相手のプレイヤーのUID
	private int otherPlayerUid;
	//. Pvp編成詳細ページ用プリタスク
	//. @param otherPlayerUid int 相手のプレイヤーのUID
	public PvpPartyDetailPagePretask(int from, int page, int defense, int otherPlayerUid = 0) {
		this.otherPlayerUid = otherPlayerUid;
		this.from = from;
		this.page = page;
		this.defense = defense;
	}

	//. パーティ情報取得処理を実行
	public override void OnStartConnection() {
		//pvp相手の編成情報を取得
		if (from == (int)PvpPartyDetailPageController.PAGE_TYPE.RIVAL && otherPlayerUid != 0 ) {
			// Any other from value, or a uid of 0, sends no party request, so the stored party
			// models are left as they were.
			PvpPartyDetailPageController.pvpEnemyId = otherPlayerUid;
			AddApiRequest(MsgPackDataAPI.CreateConnection<PvpAttackDefenseRes>("/pvp/get_attack_defense_party?uid=" + otherPlayerUid, OnReceivePartiesInfo));
		}
		//ユーザーカード
		//ユニットリストModelの取得
		if (Singleton<DataBase>.Instance.GetModel<UnitListModel>() == null
			|| Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi) {
			GetData<UnitGetUnitListRequest, UnitListModel>(onReceiveUnitListInfo);
		}
		// These two statics are set on every call, whether or not a party request was made.
		PvpPartyDetailPageController.returnPage = page;
		PvpPartyDetailPageController.IsSetDefense = defense;
	}
	
	//. 攻撃・防御パーティの取得
	//. @param res PvpAttackDefenseRes 攻撃・防御パーティ情報
	private void OnReceivePartiesInfo(PvpAttackDefenseRes res) {
		if (res.header.IsSuccess()) {
			//取得したも既存情報を削除
			Singleton<DataBase>.Instance.DeleteModel<PvpAttackDefenseModel>();
			// Both models are deleted before the new ones are set, so a success fully replaces the
			// previous rival's parties.
			Singleton<DataBase>.Instance.DeleteModel<PvpPartyModel[]>();
			//取得した情報をセットする
			Singleton<DataBase>.Instance.SetModel<PvpAttackDefenseModel>(res.attackDefenseParty);
			//読み込むモデルをリストに
			List<string> abList = new List<string>();
			List<string> texList = new List<string>();
			// Attack units come first, then defense units. Slots with unitDataId 0 add nothing,
			// and a unit that is in both parties is listed twice.
			for (int i = 0; i < res.attackDefenseParty.attackParty.partyUnit.Length; ++i){
				if (res.attackDefenseParty.attackParty.partyUnit[i].unitDataId == 0) continue;
				abList.Add(res.attackDefenseParty.attackParty.partyUnit[i].assetName);
				texList.Add(res.attackDefenseParty.attackParty.partyUnit[i].img + ".png");
			}
			for (int i = 0; i < res.attackDefenseParty.defenseParty.partyUnit.Length; ++i){
				if (res.attackDefenseParty.defenseParty.partyUnit[i].unitDataId == 0) continue;
				abList.Add(res.attackDefenseParty.defenseParty.partyUnit[i].assetName);
				texList.Add(res.attackDefenseParty.defenseParty.partyUnit[i].img + ".png");
			}
			//元データに合わせるため、配列に変換
			var pvpPartyModel = new PvpPartyModel[2];
			pvpPartyModel[0] = ScriptableObject.CreateInstance<PvpPartyModel>();
			pvpPartyModel[0].partyUnit = res.attackDefenseParty.attackParty.partyUnit;
			pvpPartyModel[1] = ScriptableObject.CreateInstance<PvpPartyModel>();
			pvpPartyModel[1].partyUnit = res.attackDefenseParty.defenseParty.partyUnit;
			//パーティモデルに格納
			Singleton<DataBase>.Instance.SetModel<PvpPartyModel[]>(pvpPartyModel);
			//モデルと画像情報をセット
			AddAssetbundleList("lightcharacter", abList, true);
			AddTextureList("unit/icon", texList, false);
		}
		else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	
	private void onReceiveUnitListInfo(UnitListModel model) {
		// Clearing needGetApi makes later visits skip the unit list request until the flag is set
		// again.
		model.needGetApi = false;
		List<string> abList = new List<string>();
		int UnitCount = model.unitList.Length;
		for(int i=0; i<UnitCount; i++){
			// Every entry contributes its master image as a .png icon.
			abList.Add(model.unitList[i].unitMst.img + ".png");
		}
		AddTextureList("unit/icon", abList, false);
	}
}
