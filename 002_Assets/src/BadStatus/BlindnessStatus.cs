/*
 * Makes the unit's hits miss at random: OnStart hooks a probability roll onto the unit context's
 * miss check, and OnFinish unhooks it.
 */
using UnityEngine;

public class BlindnessStatus : BadStatusComponent
{
    public override BadStatus status { get { return BadStatus.Blindness; } }
    protected override float effectiveTime { get { return setting.blindnessEffectiveTime; } }
    protected override EffectLoader effect { get { return unit.effect.blindnessEffect; } }

    protected override void OnStart() {
        unitContext.ShouldMissHit += IsMissHit;
    }
    
    protected override void OnFinish() {
        unitContext.ShouldMissHit -= IsMissHit;
    }

    /// <summary>
    /// Each call makes a fresh roll against the configured blindness miss probability.
    /// </summary>
    private bool IsMissHit() {
        return RandomUtility.IsHitPercent(setting.blindnessMissProbability);
    }
}
