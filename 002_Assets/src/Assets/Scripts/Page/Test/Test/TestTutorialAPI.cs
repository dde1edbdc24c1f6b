/*
 * Drives tutorial requests from inspector flags polled in Update. tutorialStart and saveStep
 * return user data, which is stored as a UserDataModel on success. openMapRoot only logs the
 * outcome, and enableEvolution passes a null handler.
 */
using UnityEngine;

public class TestTutorialAPI : MonoBehaviour
{
	public bool tutorialStart;
	public bool saveStep;
	public bool openMapRoot;
	public bool enableEvolution;
	public int step;

	void Update()
	{
		if (tutorialStart) {
			tutorialStart = false;
			var start = MsgPackDataAPI.CreateConnection<UserDataRes>("/tutorial/start", OnReceiveUserInfo);
			Singleton<APIManager>.Instance.StartConnection(start);
		}

		if (saveStep) {
			saveStep = false;
			// A step of 0 or less sends nothing, although the flag is still cleared; a step of 4
			// sends /tutorial/saveStep?step=4.
			if (step > 0) {
				var save = MsgPackDataAPI.CreateConnection<UserDataRes>("/tutorial/saveStep?step=" + step, OnReceiveUserInfo);
				Singleton<APIManager>.Instance.StartConnection(save);
			}
		}

		if (openMapRoot) {
			openMapRoot = false;
			// The step sent here is fixed at 5 and does not read the step field.
			var msgTutorialMapRoot = MsgPackDataAPI.CreateConnection<TutorialMapRootRes>("/tutorial/openMapRoot?step=5", OnReceiveTutorialMapRoot);
			Singleton<APIManager>.Instance.StartConnection(msgTutorialMapRoot);
		}

		if (enableEvolution) {
			enableEvolution = false;
			// No handler is passed, so this class neither stores nor logs this reply.
			var msgTutorialMapRoot = MsgPackDataAPI.CreateConnection<TutorialMapRootRes>("/tutorial/enableEvolution", null);
			Singleton<APIManager>.Instance.StartConnection(msgTutorialMapRoot);
		}
	}

	private void OnReceiveUserInfo (UserDataRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveTutorialMapRoot (TutorialMapRootRes res)
	{
		if (res.header.IsSuccess()) {
			Debug.Log ("MapRoot Open Success");
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
