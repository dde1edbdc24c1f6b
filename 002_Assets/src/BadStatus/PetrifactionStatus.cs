/*
 * Turns the unit to stone: it stays in the damage animation, gets the petrifaction sprite material
 * and heavier rigidbody mass, and incoming damage is scaled. OnFinish undoes each of these
 * changes.
 */
using UnityEngine;

public class PetrifactionStatus : BadStatusComponent
{
    /// <summary>
    /// Holds the mass from before scaling; OnStart saves it before multiplying so that OnFinish can
    /// restore it exactly.
    /// </summary>
    private float _originalMass;

    public override BadStatus status { get { return BadStatus.Petrifaction; } }
    protected override float effectiveTime { get { return setting.petrifactionEffectiveTime; } }

    protected override void OnStart() {
        unit.helper.SetAnimatorState(UnitAnimatorState.Damage);
        unitContext.ShouldFinishDamageMotion += IsFinishDamageMotion;
        unitContext.CalculateDealedDamageEffect += CalculateDamageEffect;
        unit.SetSpriteMaterial(setting.petrifactionEffect);
        _originalMass = unit.rigidbody2D.mass;
        unit.rigidbody2D.mass *= setting.petrifactionMassFactor;
    }
    
    protected override void OnFinish() {
        unitContext.ShouldFinishDamageMotion -= IsFinishDamageMotion;
        unitContext.CalculateDealedDamageEffect -= CalculateDamageEffect;
        unit.UnsetSpriteMaterial();
        unit.rigidbody2D.mass = _originalMass;
    }

    private bool IsFinishDamageMotion() {
        return false;
    }

    private DamageData CalculateDamageEffect(DamageData damageData, AttackRangeTrigger trigger) {
        // The cast truncates toward zero, so 10 damage with a factor of 0.25 becomes 2.
        damageData.damage = (int)(damageData.damage * setting.petrifactionDamageFactor);
        return damageData;
    }
}
