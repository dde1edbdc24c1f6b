/*
 * Gives the unit a temporary power-up that begins with the next wave. Until the configured
 * duration runs out, damage through its dealt-damage hook becomes zero and shows as protected. Its
 * attack is also multiplied, bad statuses are blocked and its skill count is infinite. Expiry
 * removes every hook and the component; death removes the hooks and disables the component but
 * leaves it attached.
 */
using UnityEngine;

public class ContinuePowerupComponent : UnitBehaviour
{
    private float finishTime;
    private AISetting setting;

    protected override void OnInit()
    {
        context.OnStartWave += OnStartWave;
        unitContext.CalculateDealedDamageEffect += CalculateDealedDamageEffect;
        unitContext.CalculateAttackEffect += CalculateAttackEffect;
        unitContext.ShouldProtectBadStatus += ShouldProtectBadStatus;
        unitContext.OnDie += OnFinish;
        // Staying disabled until a wave starts means no countdown runs before then.
        enabled = false;
    }

    private void Finish()
    {
        OnFinish();
        Destroy(this);
    }

    void Update()
    {
        if (Time.time < finishTime)
        {
            return;
        }

        Finish();
    }

    private void OnStartWave()
    {
        setting = context.setting.AI;
        finishTime = Time.time + setting.continuePowerupDuration;
        enabled = true;
        unitContext.SetInfinitySkillCount();
    }

    private DamageData CalculateDealedDamageEffect(DamageData damageData, AttackRangeTrigger trigger)
    {
        damageData.damage = 0;
        damageData.textType = DamageTextType.Protect;
        return damageData;
    }

    private bool ShouldProtectBadStatus()
    {
        return true;
    }

    private int CalculateAttackEffect(int attack, UnitBattleAttribute attribute)
    {
        // For example, attack 120 with a multiple of 1.5 gives 180; the cast truncates.
        return (int)(attack*setting.continuePowerupAttackMultiple);
    }

    private void OnFinish()
    {
        context.OnStartWave -= OnStartWave;
        unitContext.CalculateDealedDamageEffect -= CalculateDealedDamageEffect;
        unitContext.CalculateAttackEffect -= CalculateAttackEffect;
        unitContext.ShouldProtectBadStatus -= ShouldProtectBadStatus;
        unitContext.OnDie -= OnFinish;
        enabled = false;
        unitContext.UnsetInfinitySkillCount();
    }
}
