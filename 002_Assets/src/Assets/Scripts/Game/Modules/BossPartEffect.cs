/*
 * Gives a boss part its own HP bar above it and, for enemy parts, a target mark at its centre.
 * Each is created only when the battle settings provide the prefab, and each is initialised with
 * this unit.
 */
using UnityEngine;

public class BossPartEffect : UnitEffect
{
    private BattleBossPart _part;

    protected override void OnStart()
    {
        _part = unit as BattleBossPart;

        // Without hpBar settings the part simply gets no bar.
        if (context.setting.hpBar != null)
        {
            hpBarObject = GameObjectUtility.AddChild(gameObject, context.setting.hpBar.bossPartHpBarPrefab);
            hpBarObject.transform.localPosition = CalcLocalPosition(Position.Top);
            var hpBar = hpBarObject.GetComponent<HpBar>();
            hpBar.Init(unit);
        }

        if (unitContext.parameter.type == UnitType.Enemy && context.setting.targetUnit.targetMarkPrefab != null)
        {
            targetMarkObject = GameObjectUtility.AddChild(gameObject, context.setting.targetUnit.targetMarkPrefab);
            targetMarkObject.transform.localPosition = CalcLocalPosition(Position.Center);
            var effect = targetMarkObject.GetComponent<TargetMarkEffect>();
            effect.Init(unit);
        }
    }
}
