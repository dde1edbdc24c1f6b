/*
 * Prepares the party selection page for a partner given by uid and unit_data_id, and writes both
 * values into PartyRuntimeModel first. It reuses the cached party array when its partner unit
 * matches unit_data_id. Otherwise it fetches the parties from the battle endpoint, with both
 * values in the query. Both paths end in an OnReceivePartiesInfo overload that collects the model
 * bundle names of non-empty party units.
 */
using UnityEngine;
using System.Collections.Generic;
using MessagePack;

//. 編成選択ページ用プリタスク
//.
//. [ExecutionOrder]
//. 1. パーティ情報を取得
public class PartySelectPagePretask : ConnectionTask {
	private int uid;
	private int unit_data_id;
	//. 編成選択ページ用プリタスク
	public PartySelectPagePretask(int uid, int unit_data_id = 0) {
		this.uid = uid;
		this.unit_data_id = unit_data_id;
	}
	
	public override void OnStartConnection() {
		PartyRuntimeModel.Get().Uid = uid;
		PartyRuntimeModel.Get().UnitDataId = unit_data_id;
		PartyModel[] partyModel = Singleton<DataBase>.Instance.GetModel<PartyModel[]>();
		int unitId = 0;
		if (partyModel != null){
			// The break leaves only the inner loop. As a result, unitId ends as the first partner
			// unit of the last party that has one, or 0 when no party has one.
			foreach (PartyModel model in partyModel){
				if (model.partyUnit != null){
					foreach (PartyUnitModel unit in model.partyUnit){
						if (unit.isPartnerUnit != 0){
							unitId = unit.unitDataId;
							break;
						}
					}
				}
			}
			// With unit_data_id 0 and no partner in the cache, the two values match and no request
			// is sent.
			if (unitId != unit_data_id){
				AddApiRequest(MsgPackDataAPI.CreateConnection<PartyRes>("/battle/get_parties?partner_uid=" + uid + "&partner_leader_unit_data_id=" + unit_data_id, OnReceivePartiesInfo));
			}else{
				OnReceivePartiesInfo(partyModel);
			}
		}else{
			AddApiRequest(MsgPackDataAPI.CreateConnection<PartyRes>("/battle/get_parties?partner_uid=" + uid + "&partner_leader_unit_data_id=" + unit_data_id, OnReceivePartiesInfo));
		}
	}
	
	//パーティ情報を取得
	private void OnReceivePartiesInfo(PartyRes res){
		// Only a successful reply replaces the cached PartyModel array. A failure logs the status
		// and message and adds no bundles.
		if (res.header.IsSuccess()){
			//パーティ情報をセット
			Singleton<DataBase>.Instance.SetModel<PartyModel[]>(res.partyList);
			//読み込むモデルをリストに
			List<string> abList = new List<string>();
			foreach (PartyModel model in res.partyList){
				if (model.partyUnit == null){
					continue;
				}
				foreach (PartyUnitModel puModel in model.partyUnit){
					if (puModel.unitDataId == 0){
						continue;
					}
					//モデル用
					abList.Add(puModel.assetName);
				}
			}
			//モデル情報をセット
			AddAssetbundleList("lightcharacter", abList, true);
		}else{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	//パーティ情報を取得
	private void OnReceivePartiesInfo(PartyModel[] p_model){
		//読み込むモデルをリストに
		List<string> abList = new List<string>();
		// Slots with unitDataId 0 are skipped, the same rule the response overload uses.
		foreach (PartyModel model in p_model){
			if (model.partyUnit == null){
				continue;
			}
			foreach (PartyUnitModel puModel in model.partyUnit){
				if (puModel.unitDataId == 0){
					continue;
				}
				//モデル用
				abList.Add(puModel.assetName);
			}
		}
		//モデル情報をセット
		AddAssetbundleList("lightcharacter", abList, true);
	}
	
}
