/*
 * Holds the unit in its damage animation: OnStart sets the Damage animator state and hooks a
 * finish check that always answers false, and OnFinish removes that check.
 */
using UnityEngine;

public class ParalysisStatus : BadStatusComponent
{
    public override BadStatus status { get { return BadStatus.Paralysis; } }
    protected override float effectiveTime { get { return setting.paralysisEffectiveTime; } }
    protected override EffectLoader effect { get { return unit.effect.paralysisEffect; } }

    protected override void OnStart() {
        unit.helper.SetAnimatorState(UnitAnimatorState.Damage);
        unitContext.ShouldFinishDamageMotion += IsFinishDamageMotion;
    }
    
    protected override void OnFinish() {
        unitContext.ShouldFinishDamageMotion -= IsFinishDamageMotion;
    }

    /// <summary>
    /// Gives false to the finish-damage-motion query on every call.
    /// </summary>
    private bool IsFinishDamageMotion() {
        return false;
    }
}
