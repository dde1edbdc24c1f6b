/*
 * A tick of getList, reset in Update so it fires once, fetches the flashback quest list. On
 * success the payload is stored as a ChapterListModel, so it is read back under that model type,
 * and failures are only logged.
 */
using UnityEngine;
public class TestQuestFlashBackQuestListAPI : MonoBehaviour {

	public bool getList;
	
	void Update ()
	{
		if (getList) {
			getList = false;
			var msgQuestFlashBackQuestList = MsgPackDataAPI.CreateConnection<QuestFlashBackQuestListRes>("/quest/flashBackQuestList", OnReceiveQuestFlashBackQuestList);
			Singleton<APIManager>.Instance.StartConnection(msgQuestFlashBackQuestList);
		}
	}
	
	private void OnReceiveQuestFlashBackQuestList (QuestFlashBackQuestListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<ChapterListModel>(res.questFlashBackQuestList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
