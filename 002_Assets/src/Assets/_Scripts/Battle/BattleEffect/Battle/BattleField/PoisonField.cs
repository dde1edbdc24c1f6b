/*
 * At every poison interval, each unit above 1 HP loses a share of its initial HP scaled by its
 * poison resistance. The loss is capped so the unit keeps at least 1 HP.
 */
using UnityEngine;

public class PoisonField : BattleFieldComponent
{
    private int _damageCount;
    /// <summary>
    /// The table is static, so the first poison field's setting fills it and later fields reuse it.
    /// </summary>
    private static float[] resistanceFactors;

    public override FieldType fieldType
    {
        get { return FieldType.Poison; }
    }

    protected override float effectiveTime
    {
        get { return setting.poisonEffectiveTime; }
    }

    protected override GameObject effect
    {
        get { return setting.poisonEffect; }
    }

    protected override void OnInit()
    {
        _damageCount = 1;

        if (resistanceFactors != null)
        {
            return;
        }

        // The table is indexed by the unit's poison resistance value cast to int. Odd slots hold
        // the weak, middle and strong factors, the other slots hold 1, and the last slot holds 0.
        resistanceFactors = new float[]
        {
            1, // Normal
            setting.poisonWeakResistanceFactor, // Weak
            1, // Normal
            setting.poisonMiddleResistanceFactor, // Middle
            1, // Normal
            setting.poisonStrongResistanceFactor, // Strong
            1, // Normal
            0, // Invalid
        };
    }

    protected override void OnUpdate()
    {
        if (elapsedTime > _damageCount * setting.poisonDamageGap)
        {
            _damageCount++;
            foreach (var unit in battleContext.all)
            {
                if (unit.unitContext.parameter.hp <= 1)
                    continue;
                // For example, initial HP 1000, damage factor 0.05 and resistance factor 0.5 give
                // 25; the cast truncates toward zero.
                var damage = (int) (unit.unitContext.initialParameter.hp * 
                                    setting.poisonDamegeFactor * 
                                    resistanceFactors[(int)unit.unitContext.parameter.GetResistance(BadStatus.Poison)]);
                damage = Mathf.Min(damage, unit.unitContext.parameter.hp - 1);
                unit.unitContext.UpdateHp(-damage);
                unit.helper.ShowDamageText(damage, DamageTextType.Poison);
            }
        }
    }
}
