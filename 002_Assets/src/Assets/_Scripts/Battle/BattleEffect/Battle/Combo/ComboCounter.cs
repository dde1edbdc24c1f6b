/*
 * Tracks a unit's combo window. A hit from a skill or ultra skill starts a combo, later hits
 * extend it, and Update resets the count once the limit time since the last hit has passed. The
 * limit is computed on the first frame after a hit from the base air or ground setting plus the
 * attacker's bonus percent, capped at twice the base. Forced idle pauses counting and resumes with
 * a shortened window, and destroying the unit resets the count.
 */
using UnityEngine;

public class ComboCounter : UnitBaseBehaviour
{
    private float _comboStartTime;
    private BattleUnitBase previousAttacker;
    private bool comboStart;
	private float limitTime;
	
    protected override void OnInit()
    {
        unitContext.OnDestroy += OnJustDestroy;
        unitContext.OnEnableForceIdle += Stop;
        unitContext.OnDisableForceIdle += Resume;
    }

    void Update()
    {
        var parameter = unitContext.parameter;
        if (parameter.combo == 0)
        {
            return;
        }

        var setting = context.runtimeSetting;
        if (comboStart )
        {
            if (parameter.isAir)
            {
                // For example, a base of 1.0 s with an attacker bonus of 50 gives 1.5 s; a bonus
                // of 150 would give 2.5 s, capped to 2.0 s.
                limitTime = setting.comboLimitTimeInAir * (1 + (previousAttacker.unitContext.parameter.comboLimitTimeInAir / 100f));

                if (setting.comboLimitTimeInAir * 2 < limitTime)
                {
                    limitTime = setting.comboLimitTimeInAir * 2;
                }
            }
            else
            {
                limitTime = setting.comboLimitTimeOnGround * (1 + (previousAttacker.unitContext.parameter.comboLimitTimeOnGround / 100f));

                if (setting.comboLimitTimeOnGround * 2 < limitTime)
                {
                    limitTime = setting.comboLimitTimeOnGround * 2;
                }
            }
            comboStart = false;
        }

        // A hit sets limitTime to zero, so the window is recomputed above before this test.
        if (_comboStartTime + limitTime > Time.time)
        {
            return;
        }
        previousAttacker = null;
        unitContext.ResetComboCount();
    }

    public void IncrementCombo(AttackRangeTrigger trigger)
    {
        previousAttacker = trigger.unit;
        comboStart = true;
        limitTime = 0;
        // Any hit extends an existing combo, but a new combo needs a skill or ultra skill attack.
        if (unitContext.parameter.combo > 0)
        {
            IncrementComboCount();
            return;
        }

        var parameter = trigger.unit.unitContext.parameter;
        if (parameter.attackType == BattleUnitRuntimeParameter.AttackType.Skill)
        {
            StartComboCount();
            return;
        }

        if (parameter.attackType == BattleUnitRuntimeParameter.AttackType.UltraSkill)
        {
            StartComboCount();
        }
    }

    void StartComboCount()
    {
        _comboStartTime = Time.time;
        unitContext.StartComboCount(1);
    }

    void IncrementComboCount()
    {
        _comboStartTime = Time.time;
        unitContext.IncrementComboCount(1);
    }

    void Stop()
    {
        enabled = false;
    }

    void Resume()
    {
        enabled = true;
        // Backdates the start so that, if the window equals the ground limit, only
        // comboLimitAfterUltraSkill seconds remain.
        _comboStartTime = Time.time - context.runtimeSetting.comboLimitTimeOnGround + context.setting.combo.comboLimitAfterUltraSkill;
    }

    void OnJustDestroy()
    {
        unitContext.ResetComboCount();
    }
}
