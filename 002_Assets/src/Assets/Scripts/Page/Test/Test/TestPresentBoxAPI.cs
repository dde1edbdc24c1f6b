/*
 * Exercises the present box. getList fetches the box contents, receive sends a fixed set of
 * present ids, and receiveAll calls the receive_all endpoint. Each request is triggered by an
 * inspector flag that Update clears before sending. Both receive requests share OnReceiveInfo and
 * store a PresentReceiveListModel, while the list request stores a PresentBoxTopModel; failures
 * are only logged.
 */
using UnityEngine;

public class TestPresentBoxAPI : MonoBehaviour
{
	public bool getList;
	public bool receive;
	public bool receiveAll;

	void Update()
	{
		if (getList) {
			getList = false;
			var msgPresentBoxInfo = MsgPackDataAPI.CreateConnection<PresentBoxTopRes>("/present", OnReceivePresentBoxInfo);
			Singleton<APIManager>.Instance.StartConnection(msgPresentBoxInfo);
		}

		if (receive) {
			receive = false;
			// Several ids go in one query value joined by commas, here 1 and 3.
			var msgReceiveInfo = MsgPackDataAPI.CreateConnection<PresentReceiveRes>("/present/receive_select_ids?present_data_ids=1,3", OnReceiveInfo);
			Singleton<APIManager>.Instance.StartConnection(msgReceiveInfo);
		}

		if (receiveAll) {
			receiveAll = false;
			var msgReceiveInfo = MsgPackDataAPI.CreateConnection<PresentReceiveRes>("/present/receive_all", OnReceiveInfo);
			Singleton<APIManager>.Instance.StartConnection(msgReceiveInfo);
		}
	}

	private void OnReceivePresentBoxInfo (PresentBoxTopRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<PresentBoxTopModel>(res.presentIndex);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveInfo (PresentReceiveRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<PresentReceiveListModel>(res.presentReceive);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
