using UnityEngine;

// Damage to an armored enemy: it does not flinch while its armor points last; each hit takes one, and they
// recover over time. At zero the armor breaks: the enemy drops power items and stays down until it recovers.
// The giant boss's parts wear and recover their armor the same way, through the static halves.
public class ArmorBreakDamageActions : DamageActions {
    private float _recovery;

    protected override int DealSuperArmorDamage(AttackRangeTrigger trigger) {
        return WearArmor(unit);
    }

    public static int WearArmor(BattleUnitBase unit) {
        var unitContext = unit.unitContext;
        var parameter = unitContext.parameter;
        if (parameter.isBreak) {
            return 0;
        }
        int diff = unitContext.UpdateSuperArmorPoint(-1);
        if (parameter.isBreak) {
            parameter.breakRemainTime = unitContext.initialParameter.breakRecoveryTime;
            unit.helper.DropPowerRecoveryItemForBreak();
            unitContext.NoticeStartBreak();
        }
        return -diff;
    }

    protected override bool IsSuperArmor(int damage) {
        return !parameter.isBreak;
    }

    protected override bool ShouldFinishDamageMotion() {
        return !parameter.isBreak;
    }

    private void Update() {
        RecoverArmor(unitContext, ref _recovery);
    }

    public static void RecoverArmor(BattleUnitContext unitContext, ref float recovery) {
        var parameter = unitContext.parameter;
        if (parameter == null || parameter.isDead) {
            return;
        }
        if (parameter.isBreak) {
            parameter.breakRemainTime -= Time.deltaTime;
            if (parameter.breakRemainTime <= 0) {
                unitContext.UpdateSuperArmorPoint(unitContext.initialParameter.superArmorPoint);
                unitContext.NoticeFinishBreak();
            }
            return;
        }
        if (parameter.superArmorPoint >= unitContext.initialParameter.superArmorPoint) {
            return;
        }
        recovery += unitContext.initialParameter.superArmorRecoveryPerSecond * Time.deltaTime;
        if (recovery >= 1) {
            unitContext.UpdateSuperArmorPoint((int)recovery);
            recovery -= (int)recovery;
        }
    }
}
