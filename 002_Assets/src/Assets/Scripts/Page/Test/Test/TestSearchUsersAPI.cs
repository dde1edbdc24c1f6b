/*
 * Builds a user search query from the first non-empty search field in the inspector and sends it
 * when getList is ticked, logging the final url before the request. A successful reply is stored
 * as a SearchUsersResultModel[] array, and a failure is only logged.
 */
using UnityEngine;

public class TestSearchUsersAPI : MonoBehaviour
{
	public bool getList;
	public string id_name;
	public string user_level;
	public string unit_level;
	public string unit_attr;
	public string unit_battle_type;
	public string unit_rarity;
	
	void Update()
	{
		if (getList) {
			getList = false;
			string url = "/friend/searchUsers";
			// The fields are checked in a fixed order and only the first non-empty one is sent.
			// For example, with user_level "10" and unit_rarity "5" both set, the url becomes
			// /friend/searchUsers?category=user_level&value=10. When every field is null or empty,
			// the search falls back to id_name with the value test.
			if (id_name != null && id_name != string.Empty) {
				url += "?category=id_name&value=" + id_name;
			} else if (user_level != null && user_level != string.Empty) {
				url += "?category=user_level&value=" + user_level;
			} else if (unit_level != null && unit_level != string.Empty) {
				url += "?category=unit_level&value=" + unit_level;
			} else if (unit_attr != null && unit_attr != string.Empty) {
				url += "?category=unit_attr&value=" + unit_attr;
			} else if (unit_battle_type != null && unit_battle_type != string.Empty) {
				url += "?category=unit_battle_type&value=" + unit_battle_type;
			} else if (unit_rarity != null && unit_rarity != string.Empty) {
				url += "?category=unit_rarity&value=" + unit_rarity;
			} else {
				url += "?category=id_name&value=test";
			}

			Debug.Log ("url----");
			Debug.Log (url);
			var msgSearchUsersList = MsgPackDataAPI.CreateConnection<SearchUsersResultRes>(url, OnReceiveSearchUsersResult);
			Singleton<APIManager>.Instance.StartConnection(msgSearchUsersList);
		}
	}
	private void OnReceiveSearchUsersResult (SearchUsersResultRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<SearchUsersResultModel[]>(res.searchUsersResult);		
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
