/*
 * Base for debug statuses placed on a battle unit. Start finds the unit and contexts, subscribes
 * to wave end and wave start, registers itself in the unit's debug status list under its kind,
 * then runs OnStart. A wave end disables it and the next wave start enables it again. Finish, or
 * ForcingFinish from outside, unsubscribes, runs the subclass OnFinish, which clears the list
 * slot, and removes the component.
 */
using UnityEngine;

public class DebugStatusComponent : MonoBehaviour
{
    protected BattleUnitBase unit;
    protected BattleContext battleContext;
    protected BattleUnitContext unitContext;

    public virtual DebugStatus status
    {
        get { return DebugStatus.None; }
    }

    void Start()
    {
        unit = GetComponent<BattleUnitBase>();
        unitContext = unit.unitContext;
        battleContext = unit.battleContext;
        
        battleContext.OnFinishWave += OnFinishWave;
        battleContext.OnStartWave += Resume;

        Register(unitContext.parameter.DebugStatus);
        OnStart();
    }

    // Put on the unit by hand (in the editor) as well as by the debug dialog: the unit holds it as its status of that kind.
    void Register(BattleUnitRuntimeParameter.DebugStatusComponentList list)
    {
        // A None status matches no case and registers nothing, and an existing entry of the same
        // kind is overwritten.
        switch (status)
        {
            case DebugStatus.Unrivaled: list.Unrivaled = this; break;
            case DebugStatus.SkillGaugeMax: list.SkillGaugeMax = this; break;
            case DebugStatus.SpecialGaugeMax: list.SpecialGaugeMax = this; break;
            case DebugStatus.GiveFixedDamage: list.GiveFixedDamage = this; break;
            case DebugStatus.ReceiveFixedDamage: list.ReceiveFixedDamage = this; break;
            case DebugStatus.GiveHitInvalid: list.GiveHitInvalid = this; break;
            case DebugStatus.ReceiveHitInvalid: list.ReceiveHitInvalid = this; break;
        }
    }

    protected virtual void OnStart()
    {
    }

    void Update()
    {
        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }

    protected void Finish()
    {
        battleContext.OnFinishWave -= OnFinishWave;
        battleContext.OnStartWave -= Resume;

        OnFinish();
        Destroy(this);
    }

    protected virtual void OnFinish()
    {
    }

    void OnFinishWave(bool isWin)
    {
        Stop();
    }

    void Stop()
    {
        enabled = false;
    }

    void Resume()
    {
        enabled = true;
    }
    // For Debug
    public void ForcingFinish()
    {
        Finish();
    }

    public virtual void SetValue(int value)
    {
    }

    public virtual int GetValue()
    {
        return 0;
    }

    void OnDestroy()
    {
        // Start may not have run before destruction, which leaves the context null.
        if (battleContext == null)
        {
            return;
        }

        // Removing the handlers again after Finish does nothing harmful, since removing an absent
        // handler has no effect.
        battleContext.OnFinishWave -= OnFinishWave;
        battleContext.OnStartWave -= Resume;
    }
}
