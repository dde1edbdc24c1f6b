/// <summary>
/// 強化(ベースカード選択、強化ページ)のプリタスク。ユニット売却と同じユニット一覧・ユーザー情報に、成長ポイント、レベル・スキルのマスター
/// </summary>
public class EnhancementPagePretask : UnitSalePretask
{
	/// <summary>
	/// Inherits the unit list, user data and icon loading from UnitSalePretask.
	/// </summary>
	public EnhancementPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		// Runs the sale requests first, then adds the level master and the two skill-level
		// masters.
		base.OnStartConnection();
		GetData<UnitGetUnitLevelMstRequest, LevelMstListModel>(null);
		GetData<UnitGetSuperSkillLevelMstRequest, SuperSkillLevelMstListModel>(null);
		GetData<UnitGetEsotericSkillLevelMstRequest, EsotericSkillLevelMstListModel>(null);
	}
}
