/*
 * Requests the user's materia data when the getList inspector flag is ticked, clearing the flag in
 * Update so one tick sends one request. It stores the UserMateriaDataModel payload only when the
 * header reports success.
 */
using UnityEngine;

public class TestMateriaAPI : MonoBehaviour
{
	public bool getList;
	
	void Update()
	{
		if (getList) {
			getList = false;
			var msgList = MsgPackDataAPI.CreateConnection<MateriaRes>("/materia/get_user_materia_data", OnReceiveMateria);
			Singleton<APIManager>.Instance.StartConnection(msgList);
		}
	}
	
	private void OnReceiveMateria (MateriaRes res)
	{
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<UserMateriaDataModel> (res.userMateriaData);
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
