/// <summary>
/// Sets up the second tutorial battle. It builds start data from the stored battle model with
/// server values, applies them, resets runtime settings, loads the initial battle objects through
/// the sibling BattleObjectLoader, and initialises camera and UI against the context. OnAddUnit is
/// hooked before loading and changes no unit. On a win it records SecondBattleEnd through
/// TutorialManager, runs the returned API request, then switches to main_scene's area page.
/// </summary>
public class BattleSlimeTutorial : BattleTutorial
{
	private const int enemyHp = 5000;
	private const int enemyAttack = 400;
	private const int enemyDefence = 100;

	public override void OnInit()
	{
		BattleDataModel model = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		BattleStartData battleStartData = new BattleStartData();
		battleStartData.SetFromOnlineData(model, true);
		this.context.useServerValues = true;
		this.context.startData = battleStartData;
		this.context.ApplyServerSetting();
		context.OnAddUnit += OnAddUnit;
		this.context.runtimeSetting = new BattlePageRuntimeSetting();
		this.context.ResetRuntimeSetting();
		base.GetComponent<BattleObjectLoader>().LoadInitial(battleStartData, this.context);
		context.mainCamera.Init(context);
		context.ui.Init(context);
		context.OnWinBattle += OnWinBattle;
		context.isBossBattle = false;
	}

	private void OnAddUnit(BattleUnitBase unit)
	{
		if(unit.unitContext.parameter.type == BattleParameterType.Player)
		{
			return;
		}
	} 

	private void OnWinBattle()
	{
		TutorialManager.TutorialStatus status = TutorialManager.TutorialStatus.SecondBattleEnd;
		TutorialManager.SetTutorialStatus(status, delegate(APIRequestBase api)
		{
			Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate
			{
				Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "area_page", PageSwitchManager.Effect.Loading, new AreaPagePretask(1, 1, false));
			}, PageSwitchManager.Effect.None);
		});
	}
}
