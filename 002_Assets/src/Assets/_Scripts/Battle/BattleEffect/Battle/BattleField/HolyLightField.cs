/*
 * Heals every unit in the battle that is below its initial HP, once per holyLightDamageGap of
 * elapsed time, and shows the amount healed as a heal text. The timing, recovery factor, duration
 * and effect object come from setting.
 */
using UnityEngine;

public class HolyLightField : BattleFieldComponent
{
    private int _damageCount;

    public override FieldType fieldType
    {
        get { return FieldType.HolyLight; }
    }

    protected override float effectiveTime
    {
        get { return setting.holyLightEffectiveTime; }
    }

    protected override GameObject effect
    {
        get { return setting.holyLightEffect; }
    }

    protected override void OnInit()
    {
        _damageCount = 1;
    }

    protected override void OnUpdate()
    {
        // _damageCount starts at 1 and rises on each tick, so with a gap of 2 the heals fire once
        // elapsedTime passes 2, 4, 6 and so on.
        if (elapsedTime > _damageCount * setting.holyLightDamageGap)
        {
            _damageCount++;
            foreach (var unit in battleContext.all)
            {
                // Units already at their initial HP are skipped.
                if (unit.unitContext.parameter.hp == unit.unitContext.initialParameter.hp)
                {
                    continue;
                }

                // The heal is a fraction of initial HP, truncated to int: 1000 × 0.05 gives 50.
                var heal = (int)(unit.unitContext.initialParameter.hp * setting.holyLightRecoveryFactor);
                var healed = unit.unitContext.UpdateHp(heal);
                // No heal text is shown when UpdateHp returns zero or less.
                if (healed <= 0)
                {
                    continue;
                }

                unit.helper.ShowDamageText(healed, DamageTextType.Heal);
            }
        }
    }
}
