/*
 * When getList is ticked, Update clears it and requests the quest list for area 1, which is fixed
 * in the path. It then stores a successful reply as a QuestDataModel[] array in DataBase, or logs
 * the failure.
 */
using UnityEngine;

public class TestQuestAPI : MonoBehaviour {

	public bool getList;

	void Update ()
	{
		if (getList) {
			getList = false;
			var msgQuestList = MsgPackDataAPI.CreateConnection<QuestListRes>("/quest/quest?area_id=1", OnReceiveQuestList);
			Singleton<APIManager>.Instance.StartConnection(msgQuestList);
		}
	}
	
	private void OnReceiveQuestList (QuestListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<QuestDataModel[]>(res.questList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
