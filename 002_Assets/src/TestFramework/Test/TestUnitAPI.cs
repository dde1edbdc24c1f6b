/*
 * Lets a tester fire single unit API requests from the inspector. Each public bool acts as a
 * one-shot trigger: Update checks it every frame, clears it, builds a MessagePack connection for
 * one endpoint with a response callback, and hands that connection to APIManager. Every callback
 * stores the payload in the DataBase cache when the header reports success and logs the status and
 * message otherwise; the entire-unit callback also patches the cached unit list.
 */
using UnityEngine;

public class TestUnitAPI : MonoBehaviour {
	public bool getUnitList = false;
	public bool getUnitDetail = false;
	public bool getEntireUnit = false;
	public bool sellUnit = false;
	public bool getUnitLevelMst = false;
	public bool powerUp = false;
	public bool getUnitDetailOfEvolution = false;
	/// <summary>
	/// Only the evolution-detail request reads this; the other requests use unit ids written
	/// directly into their query strings.
	/// </summary>
	public int  evolutionUserDataId = 0;


	private void Update() {
		if(getUnitList) {
			// The flag is cleared before the request is built, so one toggle sends one request
			// rather than one per frame.
			getUnitList = false;
			var api = MsgPackDataAPI.CreateConnection<UnitListRes>("/unit/get_unit_list", res => OnReceiveUnitListInfo(res));
			Singleton<APIManager>.Instance.StartConnection(api);
		}

		if(getUnitDetail) {
			getUnitDetail = false;
			var api = MsgPackDataAPI.CreateConnection<UnitDetailRes>("/unit/get_unit_detail?unit_data_id="+777, res => OnReceiveUnitDetailInfo(res));
			Singleton<APIManager>.Instance.StartConnection(api);
		}

		if(getEntireUnit) {
			getEntireUnit = false;
			var api = MsgPackDataAPI.CreateConnection<EntireUnitRes>("/unit/get_entire_unit?unit_data_id="+9204, res => OnReceiveEntireUnitInfo(res));
			Singleton<APIManager>.Instance.StartConnection(api);
		}

		if(sellUnit) {
			sellUnit = false;
			// The ids are sent as one comma-separated query value.
			var api = MsgPackDataAPI.CreateConnection<UnitSellResultRes>("/unit/sell_unit?unit_data_ids=111,222", res => OnReceiveUnitSellResult(res));
			Singleton<APIManager>.Instance.StartConnection(api);
		}

		if(getUnitLevelMst) {
			getUnitLevelMst = false;
			var api = MsgPackDataAPI.CreateConnection<UnitLevelMstRes>("/unit/get_unit_level_mst", res => OnReceiveUnitLevelMstInfo(res));
			Singleton<APIManager>.Instance.StartConnection(api);
		}

		if(powerUp) {
			powerUp = false;
			// The two literals join into unit_data_id=1&unit_growth_point=0.
			var api = MsgPackDataAPI.CreateConnection<UnitPowerUpRes>("/unit/power_up?unit_data_id=1"+"&unit_growth_point=0", res => OnReceiveUnitPowerUpInfo(res));
			Singleton<APIManager>.Instance.StartConnection(api);
		}

		if(getUnitDetailOfEvolution) {
			getUnitDetailOfEvolution = false;
			// With the default of 0, the query becomes unit_data_id=0.
			var api = MsgPackDataAPI.CreateConnection<UnitEvolutionDetailRes>("/unit/get_unit_detail_of_evolution?unit_data_id="+evolutionUserDataId, res => OnReceiveUnitEvolutionDetailInfo(res));
			Singleton<APIManager>.Instance.StartConnection(api);
		}
	}


	private void OnReceiveUnitListInfo(UnitListRes res) {
		if(res.header.IsSuccess()) {
			// キャッシュにセットする
			Singleton<DataBase>.Instance.SetModel<UnitListModel>(res.unitList);
		} else {
			// サーバー側エラー
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveUnitDetailInfo(UnitDetailRes res) {
		if(res.header.IsSuccess()) {
			// キャッシュにセットする
			Singleton<DataBase>.Instance.SetModel<UnitDetailModel>(res.unitDetail);
		} else {
			// サーバー側エラー
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// Two caches are touched on success: the single-unit model is replaced, then the matching
	/// entry in the cached unit list is overwritten by unitDataId so that both stay in step.
	/// </summary>
	private void OnReceiveEntireUnitInfo(EntireUnitRes res) {
		if(res.header.IsSuccess()) {
			// キャッシュにセットする
			Singleton<DataBase>.Instance.SetModel<UnitSimpleModel>(res.unit);
			// ユニットリストのキャッシュの中身を更新しておく
			UnitListModel model = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
			// If no unit list has been cached yet, for example when getUnitList has not succeeded,
			// only the single-unit model is stored.
			if(model != null) {
				model.SetUnitByUnitDataId(res.unit.unitDataId, res.unit);
			}
		} else {
			// サーバー側エラー
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveUnitSellResult(UnitSellResultRes res) {
		if(res.header.IsSuccess()) {
			// キャッシュにセットする
			Singleton<DataBase>.Instance.SetModel<UnitSellResultModel>(res.sellUnit);
		} else {
			// サーバー側エラー
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveUnitLevelMstInfo(UnitLevelMstRes res) {
		if(res.header.IsSuccess()) {
			// キャッシュにセットする
			Singleton<DataBase>.Instance.SetModel<LevelMstListModel>(res.unitLevelMst);
		} else {
			// サーバー側エラー
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveUnitPowerUpInfo(UnitPowerUpRes res) {
		if(res.header.IsSuccess()) {
			// キャッシュにセットする
			Singleton<DataBase>.Instance.SetModel<UnitPowerUpDetailModel>(res.powerUp);
		} else {
			// サーバー側エラー
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveUnitEvolutionDetailInfo(UnitEvolutionDetailRes res) {
		if(res.header.IsSuccess()) {
			// キャッシュにセットする
			Singleton<DataBase>.Instance.SetModel<UnitEvolutionDetailModel>(res.evolution);
		} else {
			// サーバー側エラー
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
