/*
 * Sends user API requests from inspector flags: getUser fetches the user and saveName posts the
 * cached user's name. Both responses go to OnReceiveUserInfo, which replaces the cached
 * UserDataModel on success.
 */
using UnityEngine;

public class TestUserAPI : MonoBehaviour {
	public bool getUser = false;
	public bool saveName = false;

	private void Start() {
	}

	private void OnReceiveUserInfo(UserDataRes res) {
		if(res.header.IsSuccess()) {
			// キャッシュにセットする
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
		} else {
			// サーバー側エラー
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}

	}

	private void Update() {
		if(saveName) {

			saveName = false;
			// This needs a UserDataModel already in the cache, such as one stored by an earlier
			// getUser response.
			UserNameReq req = new UserNameReq(Singleton<DataBase>.Instance.GetModel<UserDataModel>().name);
			
			var api = MsgPackDataAPI.CreatePostConnection<UserNameReq, UserDataRes>(
				"/user/save_name",
				req,
				res => OnReceiveUserInfo(res)
				);
			Singleton<APIManager>.Instance.StartConnection(api);
		}

		if(getUser) {
			getUser = false;

			var api = MsgPackDataAPI.CreateConnection<UserDataRes>("/user", res => OnReceiveUserInfo(res));
			Singleton<APIManager>.Instance.StartConnection(api);
		}

	}
}
