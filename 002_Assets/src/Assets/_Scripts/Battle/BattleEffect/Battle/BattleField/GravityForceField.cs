/*
 * Multiplies the mass of every enemy present at start by the configured factor, and restores each
 * saved mass when the field finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GravityForceField : BattleFieldComponent
{
    private Dictionary<BattleUnitBase, float> _originalMass = new Dictionary<BattleUnitBase, float>();

    public override FieldType fieldType
    {
        get { return FieldType.GravityForce; }
    }

    protected override float effectiveTime
    {
        get { return setting.gravityForceEffectiveTime; }
    }

    protected override GameObject effect
    {
        get { return setting.gravityForceEffect; }
    }

    protected override void OnInit()
    {
        foreach (var unit in battleContext.enemies)
        {
            // The original mass is stored per unit for the restore. For example, mass 2 with
            // factor 3 becomes 6 and later goes back to 2.
            _originalMass[unit] = unit.rigidbody2D.mass;
            unit.rigidbody2D.mass *= setting.gravityForceFactor;
        }
    }

    protected override void OnFinish()
    {
        foreach (var unit in battleContext.enemies)
        {
            unit.rigidbody2D.mass = _originalMass[unit];
        }
    }
}
