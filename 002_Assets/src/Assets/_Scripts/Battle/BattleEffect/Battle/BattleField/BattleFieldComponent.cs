/*
 * Base for timed field effects. Init stores the context, shows the subclass's panel effect if it
 * has one, and subscribes to wave end before the subclass OnInit runs. Each frame adds elapsed
 * time and, unless isInfinity is set, calls Finish once effectiveTime is passed; otherwise it
 * calls OnUpdate. Finish clears the panel, drops the subscription, runs OnFinish and removes the
 * component.
 */
using UnityEngine;

public class BattleFieldComponent : MonoBehaviour
{
    public bool isInfinity;

    protected BattleContext battleContext;
    protected BattlePageSetting.FieldSetting setting;
    protected float elapsedTime;

    public virtual FieldType fieldType
    {
        get { return FieldType.Normal; }
    }

    protected virtual float effectiveTime
    {
        get { return 0; }
    }

    protected virtual GameObject effect
    {
        get { return null; }
    }

    public void Init(BattleContext context)
    {
        battleContext = context;
        setting = battleContext.setting.field;

        if (effect != null)
        {
            battleContext.stage.SetFieldPanel(effect);
        }

        battleContext.OnFinishWave += OnFinishWave;

        OnInit();
    }

    protected virtual void OnInit()
    {
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;

        if (isInfinity == false && elapsedTime > effectiveTime)
        {
            Finish();
            return;
        }

        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }

    public void Finish()
    {
        if (effect != null)
        {
            battleContext.stage.ClearFieldPanal();
        }

        battleContext.OnFinishWave -= OnFinishWave;

        OnFinish();
        Destroy(this);
    }

    protected virtual void OnFinish()
    {
    }

    void OnFinishWave(bool isWin)
    {
        // A wave end only disables Update, so the field stops aging and ticking but stays attached
        // without running OnFinish.
        Stop();
    }

    void Stop()
    {
        enabled = false;
    }
}
