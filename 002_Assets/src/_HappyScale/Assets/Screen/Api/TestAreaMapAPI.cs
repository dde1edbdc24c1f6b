/*
 * One-shot area map request. When getList is set, Update clears it and asks for field 1, world 1.
 * Success stores both the area map list and the latest position in DataBase; failure logs the
 * status and message.
 */
using UnityEngine;
using Daldatra;

public class TestAreaMapAPI : MonoBehaviour 
{
	void Update()
	{
		// エリア地図情報
		if( getList )
		{
			getList = false;
			var req = MsgPackDataAPI.CreateConnection<AreaMapListRes>(
				"/map/get_area_map" +
				"?field_id=1" +
				"&world_id=1",
				( res ) => OnReceiveAreaMapList( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

	}

	void OnReceiveAreaMapList( AreaMapListRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<AreaMapDataModel[]>( res.areaMapList );
			Singleton<DataBase>.Instance.SetModel<LatestPositionModel>( res.latestPosition );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}

	public bool getList;
}
