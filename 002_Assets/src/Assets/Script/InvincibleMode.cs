/*
 * Base for event-driven invincible states: Init stores the unit and subscribes through SetEvent,
 * and destruction finishes the state and then unsubscribes. Subclasses override the hooks.
 */
using UnityEngine;

public class InvincibleMode : MonoBehaviour
{
    protected BattleUnitBase unit;

    virtual public void Init(BattleUnitBase unit)
    {
        this.unit = unit;
        SetEvent();
    }

    protected virtual void SetEvent()
    {
    }

    protected virtual void UnsetEvent()
    {
    }

    virtual protected void OnStartInvincible() { }

    virtual protected void OnFinishInvincible() { }

    protected virtual void Destroy()
    {
        OnFinishInvincible();
        UnsetEvent();
    }

    void OnDestroy()
    {
        Destroy();
    }
}
