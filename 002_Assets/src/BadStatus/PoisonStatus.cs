/*
 * Drains hp in ticks: OnStart fixes the per-tick damage from the unit's initial hp, and OnUpdate
 * deals it whenever elapsed time passes the next tick mark, never dropping hp below 1.
 */
using UnityEngine;

public class PoisonStatus : BadStatusComponent
{
    public override BadStatus status { get { return BadStatus.Poison; } }
    protected override float effectiveTime { get { return setting.poisonEffectiveTime; } }
    protected override EffectLoader effect { get { return unit.effect.poisonEffect; } }

    private int _damageCount;
    private int _damage;

    protected override void OnStart() {
        _damage = (int)(unitContext.initialParameter.hp * setting.poisonDamegeFactor);
        _damageCount = 1;
    }

    protected override void OnUpdate() {
        // With a gap of 2, ticks fire once elapsedTime exceeds 2, 4, 6 and so on. Each update
        // fires at most one tick, and the count still advances when hp is too low to take damage.
        if (elapsedTime > _damageCount * setting.poisonDamageGap) {
            _damageCount++;
            if (unitContext.parameter.hp <= 1)
                return;
            var damage = Mathf.Min(_damage, (int)unitContext.parameter.hp - 1);
            unitContext.UpdateHp(-damage);
            unit.helper.ShowDamageText(damage, DamageTextType.Poison);
        }
    }
}
