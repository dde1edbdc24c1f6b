/*
 * Sends test requests to the home endpoints when an inspector flag is ticked, and stores each
 * successful payload in the DataBase singleton under its model type. Update polls the flags every
 * frame and clears each one before starting its connection, so one tick sends one request. The
 * matching OnReceive method checks the header before storing.
 */
using UnityEngine;

public class TestHomeAPI : MonoBehaviour
{
	public bool getHomeData;
	public bool getFieldSummaryList;

	void Update()
	{
		if (getHomeData) {
			getHomeData = false;
			var msgHomeData = MsgPackDataAPI.CreateConnection<HomeDataRes>("/home", OnReceiveHomeData);
			Singleton<APIManager>.Instance.StartConnection(msgHomeData);
		}

		if (getFieldSummaryList) {
			getFieldSummaryList = false;
			var msgFieldSummaryList = MsgPackDataAPI.CreateConnection<FieldSummaryListRes>("/home/get_field_summary_list", OnReceiveFieldSummaryList);
			Singleton<APIManager>.Instance.StartConnection(msgFieldSummaryList);
		}
	}

	private void OnReceiveHomeData (HomeDataRes res)
	{
		// A failed header only logs the status and message; SetModel is not called, so nothing is
		// stored for that reply.
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<HomeDataModel>(res.homeData);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	private void OnReceiveFieldSummaryList (FieldSummaryListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<FieldSummaryModel[]>(res.fieldSummaryList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
