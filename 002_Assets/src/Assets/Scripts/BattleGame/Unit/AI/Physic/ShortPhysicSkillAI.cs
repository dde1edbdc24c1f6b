/*
 * Runs a short-range physical unit's skill mode. Each idle frame it picks a target, skipping units
 * in overkill mode, and ends the mode when there is none or the target is already behind.
 * Otherwise it starts the skill when in range or moves toward the target. Against airborne
 * targets, Player and PvpEnemy units jump instead: OnStartJump launches them toward a point short
 * of the target, and OnPhysicsFrameJump switches to the air skill when time runs out or closest
 * approach is imminent, or lands when velocity dies. While the mode is enabled, the attack trigger
 * keeps _attackTargets filled, and an Invoked state ends the mode on the next idle frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShortPhysicSkillAI : SkillAI {
	public TargetRangeTrigger attackTargetRange;
	public TargetRangeTrigger airTargetRange;
	/// <summary>
	/// Gravity scales applied during the ground skill and the air skill; FinishSkill puts gravity
	/// back to 1.
	/// </summary>
	public float skillGravityScale = 1f;
	public float skillAirGravityScale = 0.5f;

	MoveActions _moveActions;
	DamageActions _damageActions;
	float _attackRangeDistance;
	float _airAttackRangeDistance;
	/// <summary>
	/// Signed by facing and set in OnStartJump; IsStartSkillAir adds it back to the unit's center
	/// to measure from the spot the jump aimed at.
	/// </summary>
	float _attackPositionDifference;
	/// <summary>
	/// Expected arrival time of the jump; once it has passed, the air skill fires regardless of the
	/// target's position.
	/// </summary>
	float _startSkillLimitTime;
	AISetting _setting;
	/// <summary>
	/// True only from launch until the air skill starts or the jump action ends; OnPhysicsFrameJump
	/// does nothing while it is false.
	/// </summary>
	bool _isJumping;
	float _groundHeight;

	/// <summary>
	/// Units currently inside the attack trigger that the context counts as others.
	/// </summary>
	HashSet<BattleUnitBase> _attackTargets = new HashSet<BattleUnitBase>();
	/// <summary>
	/// Full state-name hashes ("Base Layer." plus each damage name), compared with next.nameHash in
	/// OnFinishJump.
	/// </summary>
	HashSet<int> _damageAnimeHash = new HashSet<int>();

	protected override void OnStart() {
		base.OnStart();
		this.AddAction("idle",new UnitActionHandler(this.OnFrameIdle));

		_moveActions = this.AddActionsComponent<MoveActions>(false);
		// Skill approach speed comes from the AI setting, not from the unit's own speed parameter.
		_moveActions.speed = this.battleContext.setting.AI.forwardVelocityWhenSkill;
		_moveActions.isStopMove = this.IsStopMove;

		// スキル
		AddAutoDisableFlagAction("skill", UnitActionHandler.DoNothing, UnitActionHandler.DoNothing, OnFinishSkill);
		// 空中スキル
		AddAction("skill_air", new UnitActionHandler(UnitActionHandler.DoNothing, UnitActionHandler.DoNothing, OnFinishSkillAir));
		// ジャンプ
		AddAction("jump", new UnitActionHandler(OnStartJump, UnitActionHandler.DoNothing, OnPhysicsFrameJump, OnFinishJump));
		// 落下
		AddAction("fall", new UnitActionHandler(OnFrameFall));

		_damageActions = AddDamageActionsComponent();
		_damageActions.OnStart += this.OnStartDamage;
		if (this.unitContext.parameter.type == UnitType.Player || this.unitContext.parameter.type == UnitType.PvpEnemy) {
			_damageActions.InitSkillSuperArmor(this.playerSuperArmorRate);
		}

		_attackRangeDistance = this.attackTargetRange.distance;
		_airAttackRangeDistance = this.airTargetRange.distance;
		_setting = this.battleContext.setting.AI;
		// Ground y cached once; OnFrameFall compares the unit's bottom against it.
		_groundHeight = this.battleContext.stage.ground.transform.position.y;

		foreach (var dameageAnimeName in UnitAI.damageAnimeNames) {
			_damageAnimeHash.Add(Animator.StringToHash("Base Layer." + dameageAnimeName));
		}
	}

	protected override void OnEnableMode ()
	{
		base.OnEnableMode();
		// Cleared so units collected during a previous enable don't count, then the trigger is
		// attached with the enter and exit callbacks.
		_attackTargets.Clear();
		attackTargetRange.Ready(this.OnTargetEnter, this.OnTargetExit);
	}

	protected override void OnDisableMode ()
	{
		attackTargetRange.Suspend(this.OnTargetEnter, this.OnTargetExit);
	}

	void OnFrameIdle ()
	{
		// A pending finish request takes priority over everything else this frame.
		if (this.existsFinishModeRequest) {
			AllowFinishMode();
			return;;
		}
		// Invoked is set by FinishSkill or the no-target paths, so the mode ends one frame after
		// the skill does.
		if (this.state == State.Invoked) {
			FinishMode();
			return;
		}
		// Started means a skill or jump is in flight; the animation callbacks decide what happens
		// next.
		if (this.state == State.Started) {
			return;
		}
		// A chosen target is kept across frames and is searched for again only after FinishSkill
		// or the overkill check clears it.
		if (this.targetUnit == null) {
			if (this.unitContext.shouldUseTargetUnit) {
				this.targetUnit = this.unit.helper.GetCurrentTargetUnitAtRegular();
			} else {
				if (this.unitContext.parameter.type == UnitType.Player || this.unitContext.parameter.type == UnitType.PvpEnemy) {
					this.targetUnit = this.unit.helper.SearchTargetUnitPreferInAir();
				} else {
					this.targetUnit = this.unit.helper.SearchTargetUnitOnlyOnGround();
				}
			}
			if (this.targetUnit != null && this.targetUnit.unitContext.parameter.isOverkillMode) {
				// オーバーキルには行わない
				this.targetUnit = null;
			}
		}
		if (this.targetUnit == null) {
			this.state = State.Invoked;
			FinishMode();
			return;
		}
		if (IsPassOver()) {
			this.state = State.Invoked;
			FinishMode();
			return;
		}
		if (StartSkillIfPossible()) {
			return;
		}
		// Moving is not one of the early returns above, so the next idle frame re-runs the
		// pass-over and range checks.
		this._moveActions.StartAction(this.targetUnit);
		this.state = State.Moving;
	}

	bool StartSkillIfPossible ()
	{
		var boxCollider = this.targetUnit.boxCollider2D;
		// Only horizontal center distance counts, and half the target's width is added to the
		// range. For example, range 2 and target width 1 start the skill below 2.5.
		var distance = Mathf.Abs(this.unit.center.x - this.targetUnit.center.x);
		// Units other than Player and PvpEnemy fall through to the ground range check even when
		// the target is airborne.
		if (this.targetUnit.unitContext.parameter.isAir) {
			if (this.unitContext.parameter.type == UnitType.Player || this.unitContext.parameter.type == UnitType.PvpEnemy) {
				if (distance < this._airAttackRangeDistance + boxCollider.size.x / 2) {
					Jump();
					return true;
				}
				return false;
			}
		}
		if (distance < this._attackRangeDistance + boxCollider.size.x / 2) {
			Skill();
			return true;
		}
		return false;
	}

	void Skill () 
	{
		this.unit.component.selfEffect.gravityScale = skillGravityScale;
		this.unit.helper.SetAnimatorState(UnitAnimatorState.Skill);
		StartSkill();
		StartSkillMotion();
	}

	void OnFinishSkill (AnimatorStateInfo next)
	{
		FinishSkill();
	}

	void Jump ()
	{
		// Only switches the animator; the launch itself happens in OnStartJump, registered for the
		// jump action.
		this.unit.helper.SetAnimatorState(UnitAnimatorState.Jump);
	}

	void OnStartJump (AnimatorStateInfo prev)
	{
		// While the damage motion is preserved, no launch and no skill start happen.
		if (this.unit.helper.IsPreserveDamageMotion()) {
			return;
		}
		var boxCollider = this.targetUnit.boxCollider2D;
		var self = this.unit.center;
		var target = this.targetUnit.center;

		// Aims a quarter of the attack range plus a quarter of the target's width short of the
		// target. For example, range 2 and width 1 facing right give 0.75, so the aim x is
		// target.x minus 0.75.
		this._attackPositionDifference = Mathf.Sign(this.transform.localScale.x) *(this._attackRangeDistance / 4 + boxCollider.size.x / 4);
		target.x -= this._attackPositionDifference;
		var velocity = (target - self);
		// The direction is normalized and scaled to jumpVelocity; part of the target's own
		// velocity is then added so the jump leads a moving target.
		var velocity2D = (Vector2)velocity.normalized * this.battleContext.setting.AI.jumpVelocity;
		if (this.targetUnit.rigidbody2D != null) {
			var backVelocity = (Vector3)this.targetUnit.rigidbody2D.velocity;
			var assistVelocity = backVelocity * this.battleContext.setting.AI.jumpDirectionAssistRate;
			velocity2D += (Vector2)assistVelocity;
		}
		this.rigidbody2D.velocity = velocity2D;

		// Straight-line distance divided by jumpVelocity; a 3-unit gap at velocity 6 allows 0.5
		// seconds.
		this._startSkillLimitTime = Time.time + velocity.magnitude / this.battleContext.setting.AI.jumpVelocity;

		this.unitContext.parameter.isAir = true;
		this._isJumping = true;
		// StartSkill sets Started, so idle frames stop making decisions during the flight.
		StartSkill();
	}
	
	void OnPhysicsFrameJump ()
	{
		if (!this._isJumping) {
			return;
		}
		if (this.unit.helper.IsPreserveDamageMotion()) {
			return;
		}
		if (IsStartSkillAir()) {
			SkillAir();
			return;
		}
		// Still moving means the jump continues. Once velocity falls below epsilon without an air
		// skill, the unit returns to idle and the skill finishes.
		if (this.rigidbody2D.velocity.sqrMagnitude > this._setting.velocityEpsilon) {
			return;
		}
		this.unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		this.unitContext.parameter.isAir = false;

		FinishSkill();
	}

	bool IsStartSkillAir ()
	{
		if (this._startSkillLimitTime < Time.time) {
			return true;
		}
		// Prediction only starts once the target is inside the attack trigger.
		if (!this._attackTargets.Contains(this.targetUnit)) {
			return false;
		}

		// Compares the gap after one and after two fixed steps, and fires when the second is
		// larger, meaning closest approach comes within a step. Closing at 20 with a 0.02 step: a
		// gap of 1.0 gives 0.6 then 0.2 (wait), and a gap of 0.3 gives -0.1 then -0.5 (fire).
		var actualSelfPosition = (Vector2)this.unit.center;
		actualSelfPosition.x += this._attackPositionDifference;
		var distanceSelfAndTarget = (Vector2)this.targetUnit.center - actualSelfPosition;
		Vector2 relativeVelocity;
		if (this.targetUnit.rigidbody2D != null) {
			relativeVelocity = this.targetUnit.rigidbody2D.velocity - this.rigidbody2D.velocity;
		} else {
			relativeVelocity = - this.rigidbody2D.velocity;
		}
		var predictDistance = distanceSelfAndTarget + relativeVelocity * Time.fixedDeltaTime;
		var predictDistance2 = distanceSelfAndTarget + relativeVelocity * Time.fixedDeltaTime * 2;
		return predictDistance.sqrMagnitude < predictDistance2.sqrMagnitude;
	}

	void SkillAir () 
	{
		// Velocity is zeroed and gravity reduced so the unit hangs in the air during the air
		// skill.
		this.rigidbody2D.velocity = Vector2.zero;
		this._isJumping = false;

		this.unit.component.selfEffect.gravityScale = skillAirGravityScale;
		this.unit.helper.SetAnimatorState(UnitAnimatorState.SkillAir);
		StartSkillMotion();
	}

	/// <summary>
	/// Velocity is zeroed when the unit is dead, when the next state is not a damage animation, or
	/// when there is no knockback; only a knockback keeps its motion.
	/// </summary>
	void OnFinishJump(AnimatorStateInfo next)
	{
		this._isJumping = false;
		if(this.unitContext.parameter.isDead){
			this.rigidbody2D.velocity = Vector2.zero;
			return;
		}
		if (!this._damageAnimeHash.Contains(next.nameHash)) {
			this.rigidbody2D.velocity = Vector2.zero;
			return;
		}
		if (this.unitContext.parameter.knockBackInitialVelocity == Vector2.zero) {
			this.rigidbody2D.velocity = Vector2.zero;
		}
	}

	void OnFinishSkillAir (AnimatorStateInfo next)
	{
		FinishSkill();
	}

	void OnFrameFall ()
	{
		if (this.rigidbody2D.velocity.sqrMagnitude > this._setting.velocityEpsilon) {
			return;
		}
		// The bottom is the center minus half the collider height; the unit lands when that is
		// within 0.1 of the ground and its velocity is below epsilon.
		var bottom = this.unit.center.y - this.unit.boxCollider2D.size.y / 2;
		if (bottom - this._groundHeight > 0.1f) {
			return;
		}
		this.unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		this.unitContext.parameter.isAir = false;
	}

	protected override void FinishSkill ()
	{
		// Gravity is restored before the base finish, which clears the target and sets Invoked.
		unit.component.selfEffect.gravityScale = 1f;
		base.FinishSkill();
	}

	bool IsStopMove ()
	{
		if (this.targetUnit == null) {
			return true;
		}
		var boxCollider = this.targetUnit.boxCollider2D;
		var distance = Mathf.Abs(this.unit.center.x - this.targetUnit.center.x);
		if (this.targetUnit.unitContext.parameter.isAir) {
			if (this.unitContext.parameter.type == UnitType.Player || this.unitContext.parameter.type == UnitType.PvpEnemy) {
				// Stopping starts earlier than the skill range: air targets use the air range
				// times the wide factor, and everything else uses the ground range times the tight
				// factor.
				return distance < this._airAttackRangeDistance * this._setting.wideSkillRangeStopMoveFactor + boxCollider.size.x / 2;
			}
		}
		return distance < this._attackRangeDistance * this._setting.tightSkillRangeStopMoveFactor + boxCollider.size.x / 2;
	}

	bool IsPassOver ()
	{
		// Player faces +x and every other type faces -x; a negative result means the target is
		// behind, while equal x does not count as passed.
		var forwardSign = this.unitContext.parameter.type == UnitType.Player ? 1f : -1f;
		var distance = (this.targetUnit.center.x - this.unit.center.x) * forwardSign;
		return distance < 0;
	}

	public override void OnDamage (AttackRangeTrigger trigger)
	{
		this._damageActions.StartAction(trigger);
	}

	public override void OnRemoveUnit (BattleUnitBase removedUnit)
	{
		// A removed unit is dropped from _attackTargets as if it had left the trigger.
		OnTargetExit(removedUnit);
	}

	void OnTargetEnter (BattleUnitBase targetUnit)
	{
		if (this.unitContext.IsOthers(targetUnit)) {
			this._attackTargets.Add(targetUnit);
		}
	}
	void OnTargetExit (BattleUnitBase targetUnit)
	{
		this._attackTargets.Remove(targetUnit);
	}
}
