/*
 * Holds a fixed damage value set through SetValue and read through GetValue, and clears the unit's
 * GiveFixedDamage slot when finished.
 */
using UnityEngine;

public class GiveFixedDamageStatus : DebugStatusComponent
{
    public override DebugStatus status
    {
        get { return DebugStatus.GiveFixedDamage; }
    }

    public int fixedValue
    {
        get;
        set;
    }

    public override void SetValue(int value)
    {
        fixedValue = value;
    }

    public override int GetValue()
    {
        return fixedValue;
    }

    protected override void OnStart()
    {
    }

    protected override void OnFinish()
    {
        unit.unitContext.parameter.DebugStatus.GiveFixedDamage = null;
    }
}
