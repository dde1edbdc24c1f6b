using UnityEngine;

// The AI of a unit's normal mode. Its subclass attacks and walks in the neutral phase; after an attack the unit
// steps back when it is near its head unit, with a pause after each action. A unit at 0 HP dies.
public abstract class NormalAI : UnitAI
{
	protected enum Phase {
		Neutral, BackStep
	}

	public float[] attackMotionWeight = new float[] { 1f };	// chance of "attack", "attack2", "attack3"
	public float forwardStepMaxDistance = float.PositiveInfinity;
	public float backStepDistance = 1f;
	public float actionInterval = 0.3f;
	[Range(0f, 1f)]
	public float playerNormalSuperArmorRate;
	public float[] playerAttacksSuperArmorRate;

	protected Phase phase;
	float _intervalFinishTime;
	bool _dying;

	protected override void OnEnableMode ()
	{
		base.OnEnableMode();
		this.phase = Phase.Neutral;
	}

	protected override void OnUpdate ()
	{
		// A mode switch waits until the damage motion is over; a dying unit does not switch.
		if (this.existsFinishModeRequest && !this._dying && !this.unitContext.parameter.isDead && !this.unit.helper.IsDamageMotionState()) {
			this.existsFinishModeRequest = false;
			this.unit.helper.SetAnimatorState(UnitAnimatorState.ForceIdle);
			this.rigidbody2D.velocity = Vector2.zero;	// a walk or step back stops with the mode
			AllowFinishMode();
			return;
		}
		if (this.phase == Phase.BackStep && !this.unit.helper.CanBack()) {
			this.phase = Phase.Neutral;
		}
		base.OnUpdate();
	}

	protected bool IsInterval ()
	{
		return Time.time < this._intervalFinishTime;
	}

	void StartInterval ()
	{
		this._intervalFinishTime = Time.time + this.actionInterval;
	}

	protected void OnStartAttack ()
	{
		this.phase = this.unit.helper.CanBack() ? Phase.BackStep : Phase.Neutral;
		StartInterval();
	}

	protected void OnStartMove ()
	{
		this.phase = Phase.Neutral;
	}

	protected void OnStartBack ()
	{
		this.phase = Phase.Neutral;
		StartInterval();
	}

	protected void OnStartDamage ()
	{
		this.phase = Phase.Neutral;
		StartInterval();
	}

	protected void StartDieAction ()
	{
		if (this._dying) {
			return;
		}
		this._dying = true;
		AddActionsComponent<DieActions>(false).StartAction();
	}
}
