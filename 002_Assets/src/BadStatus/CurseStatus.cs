/*
 * On each attack motion while hooked, the cursed unit may hurt itself with damage computed from
 * its own stats, and this never takes its hp below 1.
 */
using UnityEngine;

public class CurseStatus : BadStatusComponent
{
    public override BadStatus status { get { return BadStatus.Curse; } }
    protected override float effectiveTime { get { return setting.curseEffectiveTime; } }
    protected override EffectLoader effect { get { return unit.effect.curseEffect; } }

    protected override void OnStart() {
        unitContext.OnAttackMotion += OnAttackMotion;
    }
    
    protected override void OnFinish() {
        unitContext.OnAttackMotion -= OnAttackMotion;
    }

    private void OnAttackMotion() {
        if (!RandomUtility.IsHitPercent(setting.curseReflectProbability))
            return;
        // A unit already at 1 hp or less takes no curse damage.
        if (unitContext.parameter.hp <= 1)
            return;
        var damageData = unit.helper.CalculateDamage(unit, setting.curseDamageFactor, UnitBattleAttribute.None);
        // Caps the damage at hp minus 1, so a unit with 5 hp facing a 20-point hit takes 4 and is
        // left at 1.
        damageData.damage = Mathf.Min(damageData.damage, (int)unitContext.parameter.hp - 1);
        unitContext.UpdateHp(-damageData.damage);
        damageData.textType = DamageTextType.Curse;
        unit.helper.ShowDamageText(damageData);
    }   
}
