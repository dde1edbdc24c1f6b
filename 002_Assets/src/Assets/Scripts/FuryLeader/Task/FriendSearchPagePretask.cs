/*
 * Makes sure the friend search configuration is cached before the search page opens.
 * OnStartConnection queues /friend/get_search_config only when DataBase holds no
 * FriendSearchConfigModel. The reply handler stores the returned config on success, or logs the
 * status and error message on failure.
 */
using UnityEngine;

public class FriendSearchPagePretask : ConnectionTask
{
	// ============================================================
	// ■ class method
	// ============================================================
	/// <summary>コンストラクタです</summary>
	public FriendSearchPagePretask()
	{
	}

	// ============================================================
	// ■ override method
	// ============================================================
	/// <summary>通信開始時の処理です</summary>
	public override void OnStartConnection()
	{
		FriendSearchConfigModel model = Singleton<DataBase>.Instance.GetModel<FriendSearchConfigModel>();
		// A cached config suppresses the request, so the handler below runs only on the first
		// visit or after the model has been removed.
		if (model == null)
		{
			AddApiRequest(MsgPackDataAPI.CreateConnection<FriendSearchConfigRes>("/friend/get_search_config", OnReceiveFriendSearchConfig));
		}
	}

	// ============================================================
	// ■ event method
	// ============================================================
	/// <summary>通信で受け取った時のイベント</summary>
	private void OnReceiveFriendSearchConfig(FriendSearchConfigRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<FriendSearchConfigModel>(res.searchConfig);
			Debug.Log("res:" + res.searchConfig);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
