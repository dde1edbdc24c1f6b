/*
 * Base for skill modes: it holds the target and a four-step state, and gives subclasses start and
 * finish steps to call around their animation actions. StartSkill announces the skill with
 * criticalProbability and points the camera at both units. FinishSkill undoes that and sets
 * Invoked, and a damage hit or finish request cuts the skill short.
 */
using UnityEngine;

public class SkillAI : UnitAI
{
	protected enum State {
		Init, Moving, Started, Invoked
	}

	[Range(0f,1f)]
	public float playerSuperArmorRate;
	[Range(0f,1f)]
	public float enemySuperArmorRate;
    [Range(0f,1f)]
    public float criticalProbability = 0.05f;
	protected BattleUnitBase targetUnit;
	protected State state;

	protected override void OnEnableMode ()
	{
		base.OnEnableMode();
		this.state = State.Init;
	}

	protected virtual void StartSkill () 
	{
		this.unit.helper.LookAtRegular();
		this.unitContext.NoticeStartSkill(this.targetUnit,criticalProbability);
		this.battleContext.mainCamera.SetTargetUnit(this.unit, this.targetUnit);
		this.state = State.Started;
	}

	protected void StartSkillMotion () 
	{
		this.unit.component.StartSelfEffect();
	}

	protected virtual void FinishSkill () 
	{
		this.unit.component.StopSelfEffect();
		this.unitContext.NoticeFinishAttack();
		this.battleContext.mainCamera.UnsetTargetUnit(this.unit);
		// Clearing the target makes the next skill search again.
		this.targetUnit = null;
		this.state = State.Invoked;
	}

    protected override void OnRecivedFinishModeRequest (BattleUnitMode mode)
	{
		FinishSkill();
		this.unit.helper.SetAnimatorState(UnitAnimatorState.ForceIdle);
	}

	protected void OnStartDamage () 
	{
		// Only a running skill needs FinishSkill, but the mode ends in either case.
		if (this.state == State.Started) {
			FinishSkill();
		}
		FinishMode();
	}
}
