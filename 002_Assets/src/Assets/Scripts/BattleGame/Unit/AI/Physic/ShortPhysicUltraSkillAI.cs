/*
 * Plays a short-range physical unit's ultra skill through UltraSkillAI's states. Each idle frame
 * it searches for a target and starts the skill in Init, waits out the cut-in, triggers the ultra
 * skill animation, and finishes the mode once Invoked. The two animation callbacks registered in
 * OnStart advance the state.
 */
using UnityEngine;

public class ShortPhysicUltraSkillAI : UltraSkillAI
{
	public TargetRangeTrigger attackTargetRange;

	protected override void OnStart ()
	{
		base.OnStart();
		this.AddAction("idle",new UnitActionHandler(this.OnFrameIdle));
		// 開始モーション
		AddAutoDisableFlagAction("ultraskill_start", UnitActionHandler.DoNothing, UnitActionHandler.DoNothing, OnFinishUltraSkillStart);
		// UltraSkill
		AddAutoDisableFlagAction("ultraskill", UnitActionHandler.DoNothing, UnitActionHandler.DoNothing, OnFinishUltraSkill);
	}

	void OnFrameIdle ()
	{
		switch (this.state) {
		case State.Init:
			SearchOthersTarget();
			// ターゲットなし -> 終了
			if (targetUnit == null) {
				state = State.Invoked;
				return;
			}
			StartUltraSkill();
			break;
		case State.Cutin:
			CheckCutinFinish();
			break;
		case State.Started:
			// This repeats every idle frame until OnFinishUltraSkill sets Invoked.
			UltraSkill();
			break;
		case State.Invoked:
			FinishMode();
			break;
		}
	}

	/// <summary>
	/// Overlaps the trigger's right edge with the target's left edge by 0.1. A trigger centered at
	/// 1 with size 2 and a target collider centered at 0 with size 1 give 2 - (-0.5) - 0.1 = 2.4.
	/// </summary>
	protected override float CalcInitialDistance ()
	{
		var boxCollider = this.attackTargetRange.boxCollider2D;
		var targetBoxCollider = this.targetUnit.boxCollider2D;
		return (boxCollider.center.x + boxCollider.size.x / 2) - (targetBoxCollider.center.x - targetBoxCollider.size.x / 2) - 0.1f;
	}
}
