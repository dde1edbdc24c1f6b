/*
 * Same flag pattern for tutorial settings: Update clears getList and sends one tutorial-config
 * request. The callback stores tutorialConfig as a TutorialConfigModel on success, or logs the
 * status and message on failure.
 */
using UnityEngine;
using Daldatra;

public class TestGetTutorialConfigAPI : MonoBehaviour 
{
	void Update()
	{
		// チュートリアル確認情報
		if( getList )
		{
			getList = false;
			var req = MsgPackDataAPI.CreateConnection<TutorialConfigRes>(
				"/tutorial/get_tutorial_config",
				( res ) => OnReceiveTutorialConfig( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

	}

	void OnReceiveTutorialConfig( TutorialConfigRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<TutorialConfigModel>( res.tutorialConfig );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}

	public bool getList;
}
