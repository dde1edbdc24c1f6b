using System.Collections.Generic;

/// <summary>
/// 強化(ベースカード選択、強化ページ)のプリタスク。ユニット一覧、成長ポイント、レベル・スキルのマスター
/// </summary>
public class EnhancementPagePretask : ConnectionTask
{
	public EnhancementPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		GetData<UnitGetUnitListRequest, UnitListModel>(OnReceiveUnitList, unitList != null && unitList.needGetApi);
		GetData<UserRequest, UserDataModel>(null, true);
		GetData<UnitGetUnitLevelMstRequest, LevelMstListModel>(null);
		GetData<UnitGetSuperSkillLevelMstRequest, SuperSkillLevelMstListModel>(null);
		GetData<UnitGetEsotericSkillLevelMstRequest, EsotericSkillLevelMstListModel>(null);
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
