/*
 * Prepares the unit list page by requesting the unit list and user data and queuing unit icon
 * textures. After a summon both requests carry a true flag and the new units' icons are queued at
 * once. Otherwise the list flag follows the cached list's needGetApi mark. Each received list
 * clears that mark and queues every unit's icon.
 */
using System.Collections.Generic;

/// <summary>
/// ユニット一覧ページのプリタスク(ユニット一覧、ユーザー情報、アイコン)
/// </summary>
public class UnitTopPretask : ConnectionTask
{
	public enum Mode
	{
		Default,
		Select,		// 編成でユニットを選ぶ
	}

	public Mode ListMode = Mode.Default;

	// 召喚の後(ユニットが増えたので一覧を取り直す)
	private bool fromSummon;

	public UnitTopPretask()
	{
	}

	public UnitTopPretask(bool fromSummon)
	{
		this.fromSummon = fromSummon;
	}

	public override void OnStartConnection()
	{
		UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		// For example, fromSummon false with a cached list whose needGetApi is false passes false.
		GetData<UnitGetUnitListRequest, UnitListModel>(OnReceiveUnitList, fromSummon || (unitList != null && unitList.needGetApi));
		GetData<UserRequest, UserDataModel>(null, fromSummon);

		SummonResultModel summonResult = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();
		// Summoned units' icons are queued at start, without waiting for the list reply.
		if (fromSummon && summonResult != null && summonResult.summonResultUnitList != null)
		{
			List<string> icons = new List<string>();
			foreach (UnitMstModel unit in summonResult.summonResultUnitList)
			{
				icons.Add(unit.img + ".png");
			}
			AddTextureList("unit/icon", icons, false);
		}
	}

	private void OnReceiveUnitList(UnitListModel model)
	{
		model.needGetApi = false;
		List<string> icons = new List<string>();
		foreach (UnitSimpleModel unit in model.unitList)
		{
			icons.Add(unit.unitMst.img + ".png");
		}
		AddTextureList("unit/icon", icons, false);
	}
}
