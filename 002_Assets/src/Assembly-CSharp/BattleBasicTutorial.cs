/*
 * Runs a scripted first tutorial battle. It builds start data from the stored battle model, loads
 * the battle, and fixes enemy stats as units arrive; the first two player units become the main
 * and prince units. Outside code calls the public Prepare and Resume methods and follows progress
 * through startTutorialStep. Each scripted skill waits for a thumbnail gesture, disables touch,
 * resumes time, switches the unit to Normal, invokes the skill a frame later, and on attack finish
 * unsubscribes and reserves Inactive. Winning records the tutorial status, then switches to the
 * conversation scene.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleBasicTutorial : BattleTutorial
{
	private const int enemyHp = 5000;
	private const int enemyDefence = 100;
	public Action gotoNextStep;
	/// <summary>
	/// Called with step numbers 32, 33, 36, 37, 42, 43 and 45 as the sequence advances; it is
	/// invoked without a null check, so it must be assigned before the first thumbnail callback.
	/// </summary>
	public Action<int> startTutorialStep;
	/// <summary>
	/// Counts player units in arrival order; arrival order alone decides which unit is main and
	/// which is prince.
	/// </summary>
	private int _unitCount;
	private BattleUnit _mainUnit;
	private BattleUnit _princeUnit;

	public override void OnInit()
	{
		BattleDataModel model = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		BattleStartData battleStartData = new BattleStartData();
		battleStartData.SetFromOnlineData(model, true);
		this.context.useServerValues = true;
		this.context.startData = battleStartData;
		this.context.ApplyServerSetting();
		// Subscribed before LoadInitial, so any unit the load adds passes through OnAddUnit.
		context.OnAddUnit += OnAddUnit;
		this.context.runtimeSetting = new BattlePageRuntimeSetting();
		this.context.ResetRuntimeSetting();
		base.GetComponent<BattleObjectLoader>().LoadInitial(battleStartData, this.context);
		context.mainCamera.Init(context);
		context.ui.Init(context);
		context.OnWinBattle += OnWinBattle;
		context.OnStartWave += OnStartWave;
		context.isBossBattle = false;
		context.setting.AI.jumpDirectionAssistRate = 1f;
		context.keepInactiveOnStartWave = true;
	}

	private void OnAddUnit(BattleUnitBase unit)
	{
		if(unit.unitContext.parameter.type == BattleParameterType.Player)
		{
			// Post-increment: the first player unit sees 0 and becomes main, the second sees 1 and
			// becomes prince, and later ones are not stored; the as cast leaves null for a unit
			// that is not a BattleUnit.
			switch(this._unitCount++)
			{
			case 0:
				this._mainUnit = (unit as BattleUnit);
				break;
			case 1:
				this._princeUnit = (unit as BattleUnit);
				break;
			}
		}
		else
		{
			// Every non-player unit gets initial and current hp of 5000 and defence of 100,
			// overwriting the loaded values.
			unit.unitContext.initialParameter.hp = 5000;
			unit.unitContext.parameter.hp = 5000;
			unit.unitContext.parameter.defence = 100;
		}
	}

	private void OnStartWave()
	{
		// Runs at each wave start and adds the tutorial page on top of the battle page.
		Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_battle_basic_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask(), null);
	}

	private void OnWinBattle()
	{
		TutorialManager.TutorialStatus status = TutorialManager.TutorialStatus.FirstBattleEnd;
		TutorialManager.SetTutorialStatus(status, delegate(APIRequestBase api)
		{
			Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate
			{
				Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "conversation_page", PageSwitchManager.Effect.Loading, new TutorialConversationPagePretask(status, false));
			}, PageSwitchManager.Effect.None);
		});
	}

	public void StopBattle()
	{
		base.StartCoroutine(this.StopBattleCoroutine());
	}

	private IEnumerator StopBattleCoroutine()
	{
		this.context.ui.DisableTouch();
		// Time stops one frame after touch is disabled.
		yield return null;
		Singleton<TimeManager>.Instance.Stop();
		yield break;
	}

	public void PrepareFirstSkill()
	{
		// Only the prince thumbnail accepts a click, so this must run after two player units have
		// been added.
		context.ui.EnableThumbnailOnlyClick(this._princeUnit, OnFirstClickThumbnail);
	}

	private void OnFirstClickThumbnail()
	{
		this.context.ui.DisableTouch();
		this.startTutorialStep(32);
		base.StartCoroutine(StartFirstSkillCoroutine());
	}

	private IEnumerator StartFirstSkillCoroutine()
	{
		Singleton<TimeManager>.Instance.Resume();
		this._princeUnit.brain.SwitchMode(BattleUnitMode.Normal);
		yield return null;
		this._princeUnit.InvokeSkill();
		// The handler removes itself, so it reacts to only one finished attack.
		this._princeUnit.unitContext.OnFinishAttack += OnFinishFirstSkill;
		yield break;
	}

	private void OnFinishFirstSkill()
	{
		this._princeUnit.unitContext.OnFinishAttack -= OnFinishFirstSkill;
		this._princeUnit.brain.ReserveNextMode(BattleUnitMode.Inactive);
		this.startTutorialStep(33);
	}

	public void PrepareSecondSkill()
	{
		context.ui.EnableThumbnailOnlyClick(this._mainUnit, OnSecondClickThumbnail);
	}

	private void OnSecondClickThumbnail()
	{
		this.context.ui.DisableTouch();
		this.startTutorialStep(36);
		base.StartCoroutine(StartSecondSkillCoroutine());
	}

	private IEnumerator StartSecondSkillCoroutine()
	{
		Singleton<TimeManager>.Instance.Resume();
		this._mainUnit.brain.SwitchMode(BattleUnitMode.Normal);
		yield return null;

		this._mainUnit.InvokeSkill();
		this._mainUnit.unitContext.OnFinishAttack += OnFinishSecondSkill;
		yield break;
	}

	private void OnFinishSecondSkill()
	{
		this._mainUnit.unitContext.OnFinishAttack -= OnFinishSecondSkill;
		this._mainUnit.brain.ReserveNextMode(BattleUnitMode.Inactive);
		// Reads the drop loader from the main unit's current attack target, so attackTarget must
		// be set when the skill ends.
		DropItemLoader itemLoader = this._mainUnit.unitContext.parameter.attackTarget.component.itemLoader; 
		itemLoader.ForceLoadFullPowerRecoveryItem(this._mainUnit);

		this.startTutorialStep(37);
	}

	public void ResumeBattleUntilSkillRecovery()
	{
		Singleton<TimeManager>.Instance.Resume();
		// The handler unsubscribes on the first power change, so only that change starts the
		// one-second wait.
		this._mainUnit.unitContext.OnChangeUltraSkillPower += OnRecoverUltraSkillPower;
	}

	private void OnRecoverUltraSkillPower()
	{
		this._mainUnit.unitContext.OnChangeUltraSkillPower -= OnRecoverUltraSkillPower;
		base.StartCoroutine(WaitRecoveryEffectCoroutine());
	}

	private IEnumerator WaitRecoveryEffectCoroutine()
	{
		yield return new WaitForSeconds(1f);
		this.startTutorialStep(42);
		// Time stops only after step 42 is raised; the swipe-up gesture is the one input enabled.
		Singleton<TimeManager>.Instance.Stop();
		this._mainUnit.unitContext.thumbnail.ForceShowTouchEffect();
		context.ui.EnableThumbnailOnlySwipeUp(this._mainUnit, OnSwipeUpThumbnail);
		yield break;
	}

	private void OnSwipeUpThumbnail()
	{
		this.context.ui.DisableTouch();
		this.startTutorialStep(43);
		this._mainUnit.unitContext.thumbnail.HideTouchEffect();
		base.StartCoroutine(StartUltraSkillCoroutine());
	}

	private IEnumerator StartUltraSkillCoroutine()
	{
		Singleton<TimeManager>.Instance.Resume();
		this._mainUnit.brain.SwitchMode(BattleUnitMode.Normal);
		yield return null;

		this._mainUnit.InvokeUltraSkill();
		this._mainUnit.unitContext.OnFinishAttack += OnFinishUltraSkill;
		yield break;
	}

	private void OnFinishUltraSkill()
	{
		this._mainUnit.unitContext.OnFinishAttack -= OnFinishUltraSkill;
		this._mainUnit.brain.ReserveNextMode(BattleUnitMode.Inactive);
		base.StartCoroutine(WaitReturnAnotherWorld());
	}

	private IEnumerator WaitReturnAnotherWorld()
	{
		// Step 45 is raised half a second after the ultra skill finishes.
		yield return new WaitForSeconds(0.5f);
		this.startTutorialStep(45);
		yield break;
	}

	public void ResumeBattle()
	{
		Singleton<TimeManager>.Instance.Resume();
	}
}
