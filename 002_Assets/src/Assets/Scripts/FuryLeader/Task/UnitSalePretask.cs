/*
 * Prepares the unit sale page by requesting the unit list and user data. Once the list arrives, it
 * clears the list's refresh mark and queues an icon texture for every unit.
 */
using System.Collections.Generic;

/// <summary>
/// ユニット売却ページのプリタスク(ユニット一覧と所持メダル・ゴールド・ポイント)
/// </summary>
public class UnitSalePretask : ConnectionTask
{
	public UnitSalePretask()
	{
	}

	public override void OnStartConnection()
	{
		UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		// The flag is true only when a cached list exists and is marked needGetApi.
		GetData<UnitGetUnitListRequest, UnitListModel>(OnReceiveUnitList, unitList != null && unitList.needGetApi);
		GetData<UserRequest, UserDataModel>(null, true);
	}

	private void OnReceiveUnitList(UnitListModel model)
	{
		// Clears the mark so later pages reuse this list until something marks it stale again.
		model.needGetApi = false;
		List<string> icons = new List<string>();
		foreach (UnitSimpleModel unit in model.unitList)
		{
			icons.Add(unit.unitMst.img + ".png");
		}
		AddTextureList("unit/icon", icons, false);
	}
}
