/*
 * Base for a bad status added as a component to a battle unit. Start reads the unit, its contexts
 * and the settings, fixes the lasting time (adjusted by an attacker set through
 * ApplyAttackerEffect before Start runs), subscribes to the wave events and shows the effect.
 * Update adds frame time and finishes once that time is reached; a finished wave disables the
 * component so time stops, and the next wave start re-enables it. Finish, also reached through
 * ForceFinish, runs once: it unsubscribes, hides the effect, clears the unit's badStatus if it is
 * still this one, notifies the unit and destroys the component.
 */
using UnityEngine;

// A bad status that holds a unit for its effective time (longer or shorter by the attacker's skills),
// shows its effect meanwhile, and pauses while no wave runs.
public abstract class BadStatusComponent : MonoBehaviour
{
    protected BattleUnitBase unit;
    protected BattleUnitContext unitContext;
    protected BattlePageSetting.BadStatusSetting setting;
    protected float elapsedTime;

    BattleContext _battleContext;
    BattleUnitBase _attacker;
    float _effectiveTime;
    EffectLoader _effect;
    bool _finished;

    public abstract BadStatus status { get; }

    protected abstract float effectiveTime { get; }

    protected virtual EffectLoader effect { get { return null; } }

    // The attacker's skills act on the time the status lasts.
    public void ApplyAttackerEffect(BattleUnitBase attacker)
    {
        _attacker = attacker;
    }

    void Start()
    {
        unit = GetComponent<BattleUnitBase>();
        unitContext = unit.unitContext;
        _battleContext = unit.battleContext;
        setting = _battleContext.setting.badStatus;
        _effectiveTime = effectiveTime;
        // Without an attacker, the subclass's own effectiveTime is used unchanged.
        if (_attacker != null) {
            _effectiveTime = _attacker.unitContext.ApplyBadStatusEffectiveTimeEffect(_effectiveTime, status);
        }
        _battleContext.OnFinishWave += OnFinishWave;
        _battleContext.OnStartWave += Resume;
        _effect = effect;
        if (_effect != null) {
            _effect.gameObject.SetActive(true);
        }
        OnStart();
        unitContext.NoticeStartBadStatus();
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;
        OnUpdate();
        if (elapsedTime >= _effectiveTime) {
            Finish();
        }
    }

    public void ForceFinish()
    {
        Finish();
    }

    void Finish()
    {
        // Guards against a second call in the same frame, since Destroy takes effect only at the
        // end of the frame.
        if (_finished) {
            return;
        }
        _finished = true;
        // unitContext is null when Finish runs before Start, so nothing was subscribed or shown
        // and there is nothing to undo.
        if (unitContext != null) {
            _battleContext.OnFinishWave -= OnFinishWave;
            _battleContext.OnStartWave -= Resume;
            if (_effect != null) {
                _effect.gameObject.SetActive(false);
            }
            OnFinish();
        }
        // unit is fetched again because it is still unset if Start never ran.
        unit = GetComponent<BattleUnitBase>();
        // The slot is cleared only while it still holds this component, so a newer status set on
        // the unit is kept.
        if (unit.unitContext.parameter.badStatus == this) {
            unit.unitContext.parameter.badStatus = null;
        }
        unit.unitContext.NoticeFinishBadStatus();
        Destroy(this);
    }

    void OnFinishWave(bool isWin)
    {
        enabled = false;
    }

    void Resume()
    {
        enabled = true;
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnFinish()
    {
    }
}
