/*
 * Blocks skills: OnStart hooks a check that always answers false onto the unit context's
 * skill-availability query, and OnFinish removes it.
 */
using UnityEngine;

public class SilenceStatus : BadStatusComponent
{
    public override BadStatus status { get { return BadStatus.Silence; } }
    protected override float effectiveTime { get { return setting.silenceEffectiveTime; } }
    protected override EffectLoader effect { get { return unit.effect.silenceEffect; } }

    protected override void OnStart() {
        unitContext.ShouldBeAvailableSkill += IsBeAvailableSkill;
    }
    
    /// <summary>
    /// Must remove the same method added in OnStart, or the check stays hooked.
    /// </summary>
    protected override void OnFinish() {
        unitContext.ShouldBeAvailableSkill -= IsBeAvailableSkill;
    }

    private bool IsBeAvailableSkill() {
        return false;
    }
}
