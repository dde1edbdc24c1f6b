/*
 * A tick of getList requests the serif list for the id in TutorialManager.ppt_id, read when the
 * request is built. A successful reply is stored in DataBase as a SerifListModel, and failures are
 * only logged.
 */
using UnityEngine;

public class TestTutorialSerifListAPI : MonoBehaviour {
	
	public bool getList;
	
	void Update ()
	{
		if (getList) {
			getList = false;
			var msgQuestList = MsgPackDataAPI.CreateConnection<TutorialSerifListRes>("/tutorial/get_other_serif?serif_id=" + TutorialManager.ppt_id, OnReceiveTutorialSerifList);
			Singleton<APIManager>.Instance.StartConnection(msgQuestList);
		}
	}
	
	private void OnReceiveTutorialSerifList (TutorialSerifListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<SerifListModel>(res.serifList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
