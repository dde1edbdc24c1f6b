/*
 * Setting getList in the inspector sends one world map list request on the next frame; a
 * successful response is cached as a WorldMapDataModel array, and a failure is logged.
 */
using UnityEngine;

public class TestWorldMapAPI : MonoBehaviour {
	public bool getList = false;


	private void Update() {

		if(getList) {
			getList = false;
			var api = MsgPackDataAPI.CreateConnection<WorldMapListRes>("/map/get_world_map", res => OnReceiveWorldMapList(res));
			Singleton<APIManager>.Instance.StartConnection(api);
		}
	}

	private void OnReceiveWorldMapList(WorldMapListRes res) {
		if(res.header.IsSuccess()) {
			// キャッシュにセットする
			Singleton<DataBase>.Instance.SetModel<WorldMapDataModel[]>(res.worldMapList);
		} else {
			// サーバー側エラー
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
