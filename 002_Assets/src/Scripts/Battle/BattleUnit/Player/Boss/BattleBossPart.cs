using UnityEngine;

// A part of the giant boss (an arm or the body): hit and killed on its own, moved by the boss.
public class BattleBossPart : BattleUnitBase
{
    [System.NonSerialized] public BattleBoss boss;
    [System.NonSerialized] public UnitAIBase ai;

    bool _dead;
    float _armorRecovery;

    public override bool IsBossPart { get { return true; } }

    public void Init(BattleBoss boss, BattleUnitParameter parameter, BattleContext context)
    {
        this.boss = boss;
        InitUnit(UnitType.Enemy, parameter, new BattleUnitRuntimeParameter(UnitType.Enemy, parameter), context, boss);
        boss.parts.Add(this);
        OnInit(context);
        if (ai != null) {
            ai.Init();
        }
        context.AddUnit(this);
    }

    protected virtual void OnInit(BattleContext context)
    {
    }

    public override void OnHpZero()
    {
        if (_dead) {
            return;
        }
        _dead = true;
        base.OnHpZero();
        boss.OnPartDie(this);
    }

    void Update()
    {
        if (unitContext != null && unitContext.initialParameter.superArmorPoint > 0) {
            ArmorBreakDamageActions.RecoverArmor(unitContext, ref _armorRecovery);
        }
    }

    // The boss does not flinch: a hit takes its HP and a point of its armor, and counts to the combo.
    protected override void OnDamage(AttackRangeTrigger trigger)
    {
        if (_dead) {
            return;
        }
        IncrementCombo(trigger);
        helper.DealDamage(trigger);
        if (!unitContext.parameter.isDead) {
            ArmorBreakDamageActions.WearArmor(this);
        }
        helper.DrawDamageDropItem();
        if (trigger.effect != null) {
            trigger.effect.GetComponent<EffectLoader>().Load(this);
        }
        trigger.OnHitEffect();
    }

    protected override void OnHeal(AttackRangeTrigger trigger)
    {
    }
}
