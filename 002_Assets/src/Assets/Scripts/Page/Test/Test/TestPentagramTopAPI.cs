/*
 * When getList is ticked, Update clears it and requests the pentagram top data once. A reply with
 * a successful header is stored in DataBase as a PentagramTopModel; otherwise its status and
 * message are logged.
 */
using UnityEngine;

public class TestPentagramTopAPI : MonoBehaviour
{
	public bool getList;

	void Update ()
	{
		if (getList) {
			getList = false;
			var msgSetList = MsgPackDataAPI.CreateConnection<PentagramTopRes>("/pentagram/top", OnReceivePentagramTop);
			Singleton<APIManager>.Instance.StartConnection (msgSetList);
		}
	}

	private void OnReceivePentagramTop (PentagramTopRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<PentagramTopModel>(res.pentagramTop);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
