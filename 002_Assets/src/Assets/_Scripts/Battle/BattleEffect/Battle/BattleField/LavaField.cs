/*
 * Deals a flat damage to every unit at each damage interval while the field lasts, never bringing
 * a unit below 1 HP.
 */
using UnityEngine;

public class LavaField : BattleFieldComponent
{
    private int _damageCount;

    public override FieldType fieldType
    {
        get { return FieldType.Lava; }
    }

    protected override float effectiveTime
    {
        get { return setting.lavaEffectiveTime; }
    }

    protected override GameObject effect
    {
        get { return setting.lavaEffect; }
    }

    protected override void OnInit()
    {
        _damageCount = 1;
    }

    protected override void OnUpdate()
    {
        // Ticks fire at one, two, three and more multiples of lavaDamageGap. With damage 50, a
        // unit at 30 HP takes 29 and is then skipped at 1 HP.
        if (elapsedTime > _damageCount * setting.lavaDamageGap)
        {
            _damageCount++;
            foreach (var unit in battleContext.all)
            {
                if (unit.unitContext.parameter.hp <= 1)
                    continue;
                var damage = Mathf.Min(setting.lavaDamage, unit.unitContext.parameter.hp - 1);
                unit.unitContext.UpdateHp(-damage);
                unit.helper.ShowDamageText(damage, DamageTextType.Normal);
            }
        }
    }
}
