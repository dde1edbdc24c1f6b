/*
 * Fetches the medal shop lineup once per tick of getList, which Update clears before sending. On a
 * successful header it stores the payload as a MedalShopLineupAllModel; a failed header is only
 * logged.
 */
using UnityEngine;
public class TestMedalShopLineupAPI : MonoBehaviour {
	
	public bool getList;
	
	void Update ()
	{
		if (getList) {
			getList = false;
			var msgList = MsgPackDataAPI.CreateConnection<MedalShopLineupRes>("/item/medal_shop", OnReceiveMedalShopLineup);
			Singleton<APIManager>.Instance.StartConnection(msgList);
		}
	}
	
	private void OnReceiveMedalShopLineup (MedalShopLineupRes res)
	{
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<MedalShopLineupAllModel> (res.medalShopLineup);
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
