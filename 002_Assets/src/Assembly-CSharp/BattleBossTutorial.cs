/*
 * Scripts a two-wave boss tutorial. OnAddUnit keeps the third player unit as the healer and the
 * last non-player added outside wave 1 as the boss. When wave 2 starts, time stops, a conversation
 * page opens on top, touch is disabled, and the players and boss get isForseSwitch. Outside code
 * then calls OnResume once per step. A counter selects the boss's first skill, its second skill,
 * then the healer skill, and the first two steps return to a conversation page with time stopped.
 */
using System.Collections;
using UnityEngine;

public class BattleBossTutorial : BattleTutorial
{
	private BattleUnit _bossUnit;
	private BattleUnit _healerUnit;
	private int _unitCount;
	/// <summary>
	/// Indexes OnResume calls 0 to 2; a fourth or later call only resumes time.
	/// </summary>
	private int _resumeCount;
	/// <summary>
	/// Counts OnStartIdle events from players after the boss's first skill.
	/// </summary>
	private int _finishedDamageCount;

	public override void OnInit()
	{
		this.context.OnStartWave += OnStartWave;
		this.context.OnFinishWave += OnFinishWave;
		this.context.OnAddUnit += OnAddUnit;
	}

	private void OnAddUnit(BattleUnitBase unit)
	{
		if(unit.unitContext.parameter.type == BattleParameterType.Player)
		{
			switch(this._unitCount++)
			{
			case 0:
				break;
			case 1:
				break;
			case 2:
				this._healerUnit = (unit as BattleUnit);
				break;
			}
		}
		else
		{
			// Enemies added in wave 1 are skipped; with several later enemies, each overwrites
			// _bossUnit, so the last one is kept.
			if(this.context.waveNumber != 1)
			{
				this._bossUnit = (unit as BattleUnit);
			}
		}
	}

	private void OnStartWave()
	{
		if(this.context.waveNumber != 2)
		{
			return;
		}
		Singleton<TimeManager>.Instance.Stop();
		TutorialManager.serif_id = 1;
		Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FourthBattleStart, false), null);
		this.context.ui.DisableTouch();
		foreach(BattleUnitBase unitBase in this.context.players)
		{
			unitBase.brain.isForseSwitch = true;
		}
		// Dereferences _bossUnit, so the boss must have been added before wave 2 starts.
		this._bossUnit.brain.isForseSwitch = true;
	}

	private void OnFinishWave(bool isWin)
	{
		if(this.context.waveNumber != 1)
		{
			return;
		}
		// Set after wave 1 ends, so it applies from the following wave on.
		this.context.keepInactiveOnStartWave = true;
	}

	public void OnResume()
	{
		Singleton<TimeManager>.Instance.Resume();
		// First call gives 0 (boss first skill), second 1 (boss second skill), third 2 (healer
		// skill).
		switch(this._resumeCount++)
		{
		case 0:
			this.StartBossFirstSkill();
			break;
		case 1:
			this.StartBossSecondSkill();
			break;
		case 2:
			this.StartHealerSkill();
			break;
		}
	}

	private void GotoConversationPage()
	{
		Singleton<TimeManager>.Instance.Stop();
		Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
	}

	private void StartBossFirstSkill()
	{
		this._bossUnit.brain.SwitchMode(BattleUnitMode.Skill);
		this._bossUnit.unitContext.OnFinishAttack += OnFinishBossFirstSkill;
		foreach(BattleUnitBase unitBase in this.context.players)
		{
			unitBase.unitContext.OnStartIdle += OnFinishDamageAction;
		}
		this._finishedDamageCount = 0;
	}

	private void OnFinishBossFirstSkill()
	{
		this._bossUnit.unitContext.OnFinishAttack -= OnFinishBossFirstSkill;
		this._bossUnit.brain.ReserveNextMode(BattleUnitMode.Inactive);
	}

	private void OnFinishDamageAction()
	{
		// With three players, the third idle event reaches 3 and continues; a player idling twice
		// counts twice.
		if(++this._finishedDamageCount < this.context.players.Count)
		{
			return;
		}
		foreach(BattleUnitBase unitBase in this.context.players)
		{
			unitBase.unitContext.OnStartIdle -= OnFinishDamageAction;
		}
		this.GotoConversationPage();
	}

	private void StartBossSecondSkill()
	{
		this._bossUnit.brain.SwitchMode(BattleUnitMode.Skill);
		this._bossUnit.unitContext.OnFinishAttack += OnFinishBossSecondSkill;
		// Timed by method name, independent of OnFinishBossSecondSkill, so both paths can open a
		// conversation page.
		base.Invoke("StartBarrierClick", 2f);
	}

	private void StartBarrierClick()
	{
		this.GotoConversationPage();
		this._healerUnit.unitContext.UpdateSkillCount(1);
	}

	public void EnableBarrierClick()
	{
		context.ui.EnableThumbnailOnlyClick(this._healerUnit, OnClickThumbnail);
	}

	private void OnFinishBossSecondSkill()
	{
		this._bossUnit.unitContext.OnFinishAttack -= OnFinishBossSecondSkill;

		this.GotoConversationPage();
		this.context.ui.EnableThumbnailAll();
		this.context.ui.EnableInBattleButtons();
		foreach(BattleUnitBase unitBase in this.context.players)
		{
			// Players in InBarrier keep that mode; every player and the boss lose isForseSwitch.
			if(unitBase.brain.mode != BattleUnitMode.InBarrier)
			{
				unitBase.brain.SwitchMode(BattleUnitMode.Normal);
			}
			unitBase.brain.isForseSwitch = false;
		}
		this._bossUnit.brain.isForseSwitch = false;
	}

	private void OnClickThumbnail()
	{
		this.context.ui.DisableTouch();
		// Clicking the healer thumbnail loads battle_page with a clean load.
		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Clean, null, null);
	}

	private void StartHealerSkill()
	{
		Singleton<PageLoader>.Instance.SetPageActive("tutorial_overlay_page", false);
		base.StartCoroutine(StartHealerSkillCoroutine());
	}

	private IEnumerator StartHealerSkillCoroutine()
	{
		Singleton<TimeManager>.Instance.Resume();
		this._healerUnit.brain.SwitchMode(BattleUnitMode.Normal);
		this._healerUnit.brain.isForseSwitch = false;
		yield return null;
		this._healerUnit.InvokeSkill();
		yield break;
	}
}
