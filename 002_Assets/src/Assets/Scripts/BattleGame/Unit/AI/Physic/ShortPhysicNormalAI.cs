/*
 * Drives a short-range physical unit in its normal mode. On start it sets up attack, move,
 * back-step and damage action components. Each idle frame it triggers death, waits out an
 * interval, or acts on the current phase. In the neutral phase it attacks a target that is both
 * found and inside the attack range, and otherwise tries to advance. The move component asks
 * IsStopMove, which repeats the same target search against a stop range. Damage is forwarded to
 * the damage component, whose die event leads to the death action.
 */
using UnityEngine;

public class ShortPhysicNormalAI : NormalAI
{
	public TargetRangeTrigger attackTargetRange;

	private AttackActions _attackActions;
	private MoveActions _moveActions;
	private BackActions _backActions;
	private DamageActions _damageActions;

	protected override void OnStart ()
	{
		base.OnStart();
		this.AddAction("idle",new UnitActionHandler(this.OnFrameIdle));
		_attackActions = this.AddActionsComponent<AttackActions>(false);
		// The trigger passed here is what IsInAttackRange and IsInAttackMoveStopRange later
		// measure against.
		_attackActions.SetAttackRange(this.attackTargetRange);
		_attackActions.OnStart += this.OnStartAttack;
		_attackActions.motionWeight = this.attackMotionWeight;
		_moveActions = this.AddActionsComponent<MoveActions>(false);
		_moveActions.maxDistance = this.forwardStepMaxDistance;
		_moveActions.speed = this.unitContext.parameter.speed;
		// Assigned as a delegate rather than a value, so the stop check is evaluated again each
		// time the move component invokes it.
		_moveActions.isStopMove = this.IsStopMove;
		_moveActions.OnStart += this.OnStartMove;
		_backActions = this.AddActionsComponent<BackActions>(false);
		_backActions.distance = this.backStepDistance;
		_backActions.OnStart += this.OnStartBack;
		_damageActions = AddDamageActionsComponent();
		_damageActions.OnStart += this.OnStartDamage;
		// Super armor is set up only for Player and PvpEnemy units; other types keep whatever the
		// damage component starts with.
		if (this.unitContext.parameter.type == UnitType.Player || this.unitContext.parameter.type == UnitType.PvpEnemy) {
			_damageActions.InitNormalSuperArmor(this.playerNormalSuperArmorRate,this.playerAttacksSuperArmorRate);
		}
		_damageActions.OnDie += this.StartDieAction;
	}

	void OnFrameIdle ()
	{
		// Zero hp leads to death here, before the interval check, so a dead unit never waits out
		// an interval.
		if (this.unitContext.parameter.hp == 0) {
			StartDieAction();
			return;
		}
		if (IsInterval()) {
			return;
		}
		// Only Neutral and BackStep are handled; any other phase does nothing on an idle frame.
		switch (this.phase) {
		case Phase.Neutral:
			OnNeutralPhase();
			break;
		case Phase.BackStep:
			OnBackStepPhase();
			break;
		}
	}

	void OnNeutralPhase ()
	{
		// While the context reports a mode switch on neutral, neither an attack nor a move starts
		// this frame.
		if (this.unitContext.IsSwitchModeOnNeutral()) {
			return;
		}
		var target = SearchCanAttackTarget();
		if (target != null) {
			this._attackActions.StartAction(target);
		} else {
			this._moveActions.StartActionIfPossible();
		}
	}

	BattleUnitBase SearchCanAttackTarget ()
	{
		var target = SearchAttackTarget();
		if (target == null) {
			return null;
		}
		if (!this._attackActions.IsInAttackRange(target)) {
			return null;
		}

		return target;
	}

	BattleUnitBase SearchAttackTarget ()
	{
		// With a designated target, airborne targets are dropped outside boss battles. Without
		// one, boss battles take the nearest unit and other battles take ground units only.
		if (this.unitContext.shouldUseTargetUnit) {
			var result = unit.helper.GetCurrentTargetUnitAtRegular();
			if (result == null) {
				return null;
			}
			if (this.battleContext.isBossBattle) {
				return result;
			} else {
				return result.unitContext.parameter.isAir ? null : result;
			}
		} else {
			if (this.battleContext.isBossBattle) {
				return this.unit.helper.SearchTargetNearest();
			} else {
				return this.unit.helper.SearchTargetUnitOnlyOnGround();
			}
		}
	}

	void OnBackStepPhase ()
	{
		this._backActions.StartAction();
	}

	bool IsStopMove ()
	{
		var target = SearchAttackTarget();
		if (target == null) {
			// No target means the move is never stopped by this check.
			return false;
		}
		return this._attackActions.IsInAttackMoveStopRange(target);
	}

	public override void OnDamage (AttackRangeTrigger trigger)
	{
		this._damageActions.StartAction(trigger);
	}

	/// <summary>
	/// Starts moving toward the given unit directly, skipping the target search and range checks.
	/// </summary>
	void SetMoveTestTarget (BattleUnitBase target) 
	{
		this._moveActions.StartAction(target);
	}
}
