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

        OnStart();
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
        if (battleContext == null)
        {
            return;
        }

        battleContext.OnFinishWave -= OnFinishWave;
        battleContext.OnStartWave -= Resume;
    }
}
