using UnityEngine;

// Damage to an armored enemy: it does not flinch while its armor points last; each hit takes one, and they
// recover over time. At zero the armor breaks: the enemy drops power items and stays down until it recovers.
public class ArmorBreakDamageActions : DamageActions {
    private float _recovery;

    protected override int DealSuperArmorDamage(AttackRangeTrigger trigger) {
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
        _recovery += unitContext.initialParameter.superArmorRecoveryPerSecond * Time.deltaTime;
        if (_recovery >= 1) {
            unitContext.UpdateSuperArmorPoint((int)_recovery);
            _recovery -= (int)_recovery;
        }
    }
}
