/*
 * Debug hook. Setting getList makes the next Update clear it and send one friend-list request. On
 * success the response's friendList is stored in DataBase; on failure the status and message are
 * logged.
 */
using UnityEngine;
using Daldatra;

public class FriendAPI : MonoBehaviour 
{
	void Update()
	{
		// フレンド情報取得
		if( getList )
		{
			getList = false;
			var req = MsgPackDataAPI.CreateConnection<FriendListRes>(
				"/friend/get_list",
				( res ) => OnReceiveFriendListInfo( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

	}

	void OnReceiveFriendListInfo( FriendListRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<FriendDataModel[]>( res.friendList );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}

	public bool getList;
}
