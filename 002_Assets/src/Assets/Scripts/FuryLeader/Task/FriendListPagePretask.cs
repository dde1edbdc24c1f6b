/*
 * Prepares the friend list page. It deletes any cached FriendListModel and requests a new one.
 * When the reply arrives, it collects a leader unit icon file name for every entry of friendList,
 * applyFriendList and applyingFriendList, and passes them to AddTextureList under unit/icon.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendListPagePretask : ConnectionTask
{
	// ============================================================
	// ■ class method
	// ============================================================
	/// <summary>コンストラクタです</summary>
	public FriendListPagePretask()
	{
	}

	// ============================================================
	// ■ override method
	// ============================================================
	/// <summary>通信開始時の処理です</summary>
	public override void OnStartConnection()
	{
		// Deleting first drops a list cached by an earlier visit before GetData requests the new
		// one.
		Singleton<DataBase>.Instance.DeleteModel<FriendListModel>();
		GetData<FriendGetListRequest, FriendListModel>(onReceive, true);
	}

	// ============================================================
	// ■ event method
	// ============================================================
	/// <summary>通信で受け取った時のイベント</summary>
	private void onReceive(FriendListModel model)
	{
		// Each name is the unit master img plus ".png", so an img of u100 yields u100.png.
		List<string> textureNameList = new List<string>();
		for (int i = 0; i < model.friendList.Length; i++)
		{
			textureNameList.Add(model.friendList[i].leaderUnitData.unitMst.img + ".png");
		}
		foreach (FriendDataModel fr in model.friendList)
		{
			textureNameList.Add(fr.leaderUnitData.unitMst.img + ".png");
		}
		foreach (FriendDataModel ap in model.applyFriendList)
		{
			textureNameList.Add(ap.leaderUnitData.unitMst.img + ".png");
		}
		foreach (FriendDataModel ap in model.applyingFriendList)
		{
			textureNameList.Add(ap.leaderUnitData.unitMst.img + ".png");
		}
		AddTextureList("unit/icon", textureNameList);
	}
}
