/*
 * Same one-shot pattern for the partner search. Update clears getList and starts one request with
 * no query parameters. A successful partnerList is stored as a PartnerDataModel array, and
 * failures are logged.
 */
using UnityEngine;
using Daldatra;

public class PartnerAPI : MonoBehaviour 
{
	void Update()
	{
		// 協力者情報取得
		if( getList )
		{
			getList = false;
			var req = MsgPackDataAPI.CreateConnection<PartnerListRes>(
				"/battle/search_partners",
				( res ) => OnReceivePartnerInfo( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

	}

	void OnReceivePartnerInfo( PartnerListRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<PartnerDataModel[]>( res.partnerList );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}

	public bool getList;
}
