/*
 * Loads player info for the profile page: the user's own info, or another player's by uid. Any
 * cached MenuPlayerinfoModel is deleted first so a previous player's data is not reused. The reply
 * handler queues the leader unit's image in both the unit/icon and unit/full folders.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤー情報ページのプリタスク
/// </summary>
public class MenuPlayerinfoPagePretask : ConnectionTask
{
	private bool otherPlayerInfo;
	private int otherPlayerUid;

	public MenuPlayerinfoPagePretask(bool otherPlayerInfo = false, int otherPlayerUid = 0) : base()
	{
		this.otherPlayerInfo = otherPlayerInfo;
		this.otherPlayerUid = otherPlayerUid;
	}

	public override void OnStartConnection()
	{
		Singleton<DataBase>.Instance.DeleteModel<MenuPlayerinfoModel>();
		if (otherPlayerInfo)
		{
			GetData<UserOtherPlayerInfoRequest, MenuPlayerinfoModel>(onReceiveMenuPlayerinfo, true).SetUID(otherPlayerUid);
		}
		else
		{
			GetData<UserPlayerInfoRequest, MenuPlayerinfoModel>(onReceiveMenuPlayerinfo, true);
		}
	}

	private void onReceiveMenuPlayerinfo(MenuPlayerinfoModel model)
	{
		List<string> textureNameList = new List<string>();
		textureNameList.Add(model.leaderUnitData.unitMst.img + ".png");
		AddTextureList("unit/icon", textureNameList);
		AddTextureList("unit/full", textureNameList);
	}
}
