/*
 * When getList is set, the next Update clears it and starts one collection-list request. A
 * successful header stores collectionList in DataBase as a CollectionListModel; otherwise the
 * status and message are logged.
 */
using UnityEngine;
using Daldatra;

public class TestCollectionListAPI : MonoBehaviour 
{
	void Update()
	{
		if( getList )
		{
			getList = false;
			var req = MsgPackDataAPI.CreateConnection<CollectionListRes>(
				"/collection/getCollectionList",
				( res ) => OnReceiveCollectionList( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

	}

	void OnReceiveCollectionList( CollectionListRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<CollectionListModel>( res.collectionList );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}

	public bool getList;
}
