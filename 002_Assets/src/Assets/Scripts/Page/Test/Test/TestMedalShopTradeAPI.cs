/*
 * A tick of getList sends the tradeExec request with id=1 and num=2 fixed in the path. A
 * successful reply's trade result is stored in DataBase as a MedalShopTradeResultModel, and
 * failures are only logged.
 */
using UnityEngine;

public class TestMedalShopTradeAPI : MonoBehaviour {
	
	public bool getList;
	
	void Update ()
	{
		if (getList) {
			getList = false;
			var msgList = MsgPackDataAPI.CreateConnection<MedalShopTradeResultRes>("/item/tradeExec?id=1&num=2", OnReceiveMedalShopTradeResult);
			Singleton<APIManager>.Instance.StartConnection(msgList);
		}
	}
	
	private void OnReceiveMedalShopTradeResult (MedalShopTradeResultRes res)
	{
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<MedalShopTradeResultModel> (res.medalShopTradeResult);
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
