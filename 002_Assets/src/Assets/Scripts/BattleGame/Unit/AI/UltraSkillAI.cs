/*
 * Base for ultra skill modes: subclasses find a target, call StartUltraSkill, then go through
 * Cutin or the start animation, Started and Invoked. Starting moves a non-boss target to y 0 and
 * places the unit at its x minus CalcInitialDistance. It plays the effect and voice, then runs
 * either the start animation or a timed cut-in. OnFinishUltraSkill stops the effect, applies any
 * field and pushes both units back inside the stage walls. For PvpEnemy units, the unit and target
 * swap scale and local position before and after the repositioning.
 */
using UnityEngine;

public class UltraSkillAI : UnitAI
{
	protected enum State{
		Init, Cutin, Started, Invoked
	}

	[Range(0f,1f)]
    public float criticalProbability = 0.05f;
	/// <summary>
	/// FieldType.empty leaves the stage field unchanged.
	/// </summary>
	public FieldType fieldSkill;
	protected BattleUnitBase targetUnit;
	protected State state;
	UltraSkillEffect _ultraSkillEffect;
	BattleStage _battleStage;
	Vector3 _myOriginalPosition;
	Vector3 _targetOriginalPosition;
	/// <summary>
	/// The cut-in counts as finished once Time.time reaches this.
	/// </summary>
	private float _cutinFinishTime;
	AISetting _setting;

	protected override void OnStart ()
	{
		base.OnStart();
		var unitComponent = this.unit.component;
		_ultraSkillEffect = unitComponent.ultraSkillEffect;
		_battleStage = this.battleContext.stage;
		_setting = this.battleContext.setting.AI;
	}

	protected override void OnEnableMode ()
	{
		base.OnEnableMode();
		this.state = State.Init;
	}

	protected void SearchOthersTarget(bool searchLowestHp = false)
	{
		// Uses the designated target when there is one; otherwise the nearest or lowest-hp unit
		// among others.
		if (this.unitContext.shouldUseTargetUnit) {
			targetUnit = unit.helper.GetCurrentTargetUnit();
		} else {
			if (searchLowestHp) {
				targetUnit = unit.helper.SearchLowestHpInOthers();
			} else {
				targetUnit = unit.helper.SearchNearestInOthers();
			}
		}
	}

	/// <summary>
	/// Chooses the lowest-hp unit on the unit's own side instead of among others.
	/// </summary>
	protected void SearchLowestHpTarget()
	{
		targetUnit = unit.helper.SearchLowestHpInOurs();
	}
	
	protected void StartUltraSkill () 
	{
		this.unit.helper.LookAtRegular();
		// With no target, the repositioning is skipped, but the effect and the notice still run
		// with a null target.
		if (targetUnit != null) {
			AdjustUnitPosition();
		}
		this.unit.component.StartUltraSkillEffect(targetUnit);
		this.unit.voice.PlayUltraSkillVoice();
		if (this.unit.animationSetting.useUltraSkillAnimation) {
			this.unit.helper.SetAnimatorState(UnitAnimatorState.UltraSkillStart);
		} else {
			_ultraSkillEffect.StartCutin();
			this.state = State.Cutin;
			// The cut-in ends at 60% of its duration; a 2-second cut-in moves on after 1.2
			// seconds.
			this._cutinFinishTime = Time.time + this.unit.animationSetting.cutinDuration * 0.6f;
		}

		this.unitContext.NoticeStartUltraSkill(this.targetUnit, unit.aiSetting.ultraSkillUsePower, criticalProbability);
	}

	void AdjustUnitPosition ()
	{
		if (this.unitContext.parameter.type == UnitType.PvpEnemy) {
			flip(this.unit, this.targetUnit);
		}
		this._myOriginalPosition = this.unit.playAreaPosition;
		this._targetOriginalPosition = this.targetUnit.playAreaPosition;
		var pos = this._targetOriginalPosition;
		if (!this.targetUnit.IsBossPart) {
			pos.y = 0.0f;
			pos.z = this._myOriginalPosition.z;
			this.targetUnit.playAreaPosition = pos;
			this.targetUnit.rigidbody2D.velocity = Vector2.zero;
		}
		// A target at x 5 with an initial distance of 2.4 puts the unit at x 2.6.
		this._myOriginalPosition.x = pos.x - CalcInitialDistance();
		this.unit.playAreaPosition = this._myOriginalPosition;
		if (this.unitContext.parameter.type == UnitType.PvpEnemy) {
			flip(this.unit, this.targetUnit);
		}
	}

	void flip (BattleUnitBase unit1, BattleUnitBase unit2)
	{
		var holder = unit1.transform.localScale;
		unit1.transform.localScale = unit2.transform.localScale;
		unit2.transform.localScale = holder;
		var holder2 = unit1.transform.localPosition;
		unit1.transform.localPosition = unit2.transform.localPosition;
		unit2.transform.localPosition = holder2;
	}

	protected virtual float CalcInitialDistance ()
	{
		return 1f;
	}

	protected void CheckCutinFinish ()
	{
		if (this._cutinFinishTime > Time.time) {
			return;
		}
		OnFinishUltraSkillStart();
	}

	protected void OnFinishUltraSkillStart (AnimatorStateInfo next) 
	{
		OnFinishUltraSkillStart();
	}
	
	void OnFinishUltraSkillStart ()
	{
		_ultraSkillEffect.OnStartMotion();
		state = State.Started;
	}
	
	protected void UltraSkill ()
	{
		unit.helper.SetAnimatorState(UnitAnimatorState.UltraSkill);
	}
	
	protected void OnFinishUltraSkill (AnimatorStateInfo next) 
	{
		unitContext.NoticeFinishAttack();
		unit.component.StopUltraSkillEffect();
		if (this.fieldSkill != FieldType.empty) {
			this.battleContext.stage.SetField(fieldSkill);
		}
		state = State.Invoked;
		// The revert reads targetUnit, so it must run before the target is cleared.
		RevertUnitPosition();
		this.targetUnit = null;
	}

	void RevertUnitPosition ()
	{
		MoveInsideWall(unit);
		// Boss parts were not moved at the start, so nothing is restored for them.
		if (this.targetUnit == null || this.targetUnit.IsBossPart) {
			return;
		}
		var holder = this.targetUnit.transform.localPosition;
		// Only the target's z is restored; x and y stay where the skill left them.
		holder.z = this._targetOriginalPosition.z;
		this.targetUnit.transform.localPosition = holder;
		MoveInsideWall(this.targetUnit);
	}

	void MoveInsideWall (BattleUnitBase u)
	{
		if (!this._battleStage.enabledWall) {
			return;
		}
		var boxCollider = u.boxCollider2D;
		var center = u.center;
		var targetPosition = u.transform.position;
		// A collider past the left wall is moved so its left edge sits just inside the wall by
		// wallColisionEpsilon. Only one side is fixed per call, and the left is checked first.
		if(center.x - boxCollider.size.x / 2 < _battleStage.leftSidePosition.x){
            targetPosition.x = _battleStage.leftSidePosition.x - boxCollider.center.x + boxCollider.size.x / 2 + this._setting.wallColisionEpsilon;
            u.transform.position = targetPosition;
			return;
		}
		if(this._battleStage.rightSidePosition.x < center.x + boxCollider.size.x / 2){
			targetPosition.x = _battleStage.rightSidePosition.x - boxCollider.center.x- boxCollider.size.x / 2 - this._setting.wallColisionEpsilon;
			u.transform.position = targetPosition;
		}
	}
}
