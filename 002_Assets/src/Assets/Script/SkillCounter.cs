/*
 * Runs a unit's skill charge timers on Time.time. An empty skill count starts a random recovery
 * that refills the count, and leaving skill mode with charges left starts a fixed interval.
 * skillRecover stays true while either timer runs. Stop and Resume are wired to the unit's
 * inactive events; they save and restore the remaining time, so pauses don't use it up.
 */
using UnityEngine;

public class SkillCounter : UnitBehaviour
{
    float _recoveryTime;
    float _recoverRemainTime;
    bool _isRecovering;

    float _intervalTime;
    float _intervalRemainTime;
    bool _isInterval;

    #region Init

    protected override void OnInit()
    {
        unitContext.OnStartInactive += Stop;
        unitContext.OnFinishInactive += Resume;
        unitContext.OnChangeMode += OnChangeMode;
        _isRecovering = false;
        _isInterval = false;
        // The counter stays idle until the first OnFinishInactive calls Resume.
        enabled = false;
    }

    #endregion

    #region private methods

    void Update()
    {
        if (!enabled) {
            return;
        }
        if (!_isRecovering && unitContext.parameter.skillCount == 0) {
            unitContext.parameter.skillRecover = true;
            _recoveryTime = Time.time + DrawSkillRecoveryTime();
            _isRecovering = true;
            // Starting a recovery cancels any running interval, so the recovery expiry is what
            // clears skillRecover.
            _isInterval = false;
        }

        if (_isInterval && _intervalTime <= Time.time) {
            _isInterval = false;
            unitContext.parameter.skillRecover = false;
            if (unit.unitContext.parameter.type == UnitType.Player) {
                // Only player units get their thumbnail clickable again when the interval ends.
                unitContext.thumbnail.EnableClick();
            }
        }

        if (_isRecovering && _recoveryTime <= Time.time) {
            _isRecovering = false;
            unitContext.parameter.skillRecover = false;
            unitContext.UpdateSkillCount(unitContext.initialParameter.skillCount + unitContext.initialParameter.skillUpCount);
        }
    }

    public void Stop()
    {
        enabled = false;
        if (_isInterval) {
            // For example, an interval due at 12 and stopped at 10 leaves 2; resumed at 20, it
            // becomes due at 22.
            _intervalRemainTime = _intervalTime - Time.time;
        }
        if (_isRecovering) {
            _recoverRemainTime = _recoveryTime - Time.time;
        }
    }

    public void Resume()
    {
        enabled = true;
        if (_isInterval) {
            _intervalTime = Time.time + _intervalRemainTime;
        }
        if (_isRecovering) {
            _recoveryTime = Time.time + _recoverRemainTime;
        }
    }

    void OnChangeMode(BattleUnitMode prev, BattleUnitMode next)
    {
        if (next == BattleUnitMode.Skill) {
            unitContext.parameter.skillRecover = true;
        } else if (prev == BattleUnitMode.Skill && unitContext.parameter.skillCount != 0) {
            unitContext.parameter.skillRecover = true;
            _isInterval = true;
            _intervalTime = Time.time + unitContext.initialParameter.skillIntervalTime;
        }
    }

    float DrawSkillRecoveryTime()
    {
        // The recovery length is a random float between the AI setting's min and max, then
        // adjusted by the unit's skill recovery time effects.
        float time = UnityEngine.Random.Range(unit.aiSetting.skillRecoveryTimeMin, unit.aiSetting.skillRecoveryTimeMax);
        time = unitContext.ApplySkillRecoveryTimeEffect(time);
        return time;
    }

    #endregion
}
