/*
 * A tick of getList requests ability processing for the inspector's data_id and stores the
 * returned UserAbilityDetailModel when the header reports success.
 */
using UnityEngine;

public class TestProcessAbilityAPI : MonoBehaviour {
	
	public bool getList;
	public int data_id;

	void Update ()
	{
		if (getList) {
			getList = false;
			string url = "/pentagram/processAbility?data_id=";
			// A data_id of 0, the int default when nothing is set, falls back to 1. So 0 sends
			// data_id=1 and 7 sends data_id=7, while negative values are sent as they are.
			if (data_id != 0) url += data_id; else url += 1;
			var msgList = MsgPackDataAPI.CreateConnection<ProcessAbilityRes>(url, OnReceiveProcessAbility);
			Singleton<APIManager>.Instance.StartConnection(msgList);
		}
	}
	
	private void OnReceiveProcessAbility (ProcessAbilityRes res)
	{
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<UserAbilityDetailModel>(res.abilityDetail);
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
