/*
 * Hooks the velocity calculation of each enemy present at start and scales its movement while the
 * field lasts, then unhooks each one on finish.
 */
using UnityEngine;

public class WindField : BattleFieldComponent
{
    public override FieldType fieldType
    {
        get { return FieldType.Wind; }
    }

    protected override float effectiveTime
    {
        get { return setting.windEffectiveTime; }
    }

    protected override GameObject effect
    {
        get { return setting.windEffect; }
    }

    protected override void OnInit()
    {
        foreach (var enemy in battleContext.enemies)
        {
            enemy.unitContext.CalculateMoveVelocityEffect += CalculateMoveVelocityEffect;
        }
    }

    protected override void OnFinish()
    {
        foreach (var enemy in battleContext.enemies)
        {
            enemy.unitContext.CalculateMoveVelocityEffect -= CalculateMoveVelocityEffect;
        }
    }

    private float CalculateMoveVelocityEffect(BattleUnitBase unit, float velocity)
    {
        // Only negative velocities are scaled: factor 0.5 turns -4 into -2, while 3 stays 3.
        if (velocity >= 0)
            return velocity;
        return velocity*setting.windSpeedFactor;
    }
}
