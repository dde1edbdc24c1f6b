/*
 * Turns armor breaks on enemy units into a slow-motion phase and a break cut-in. OnAddUnit hooks
 * only units that are neither players nor PvP enemies and whose initial super armor is nonzero.
 * Each break then starts slow motion and shows the cut-in, and Update ends each one once its
 * deadline passes. Moving to another world ends both at once. A break that happens there is only
 * reserved, so returning shows the cut-in alone, without slow motion.
 */
using UnityEngine;
using System.Linq;

public class BattleArmorBreakEffect : BattleBehaviour
{
    private float finishSlowMotionTime;
    private bool isSlowMotion;
    private float finishDisplayCutinTime;
    private bool isDisplayCutin;
    private ArmorBreakSetting setting;
    private bool isReservedCutin;

    protected override void OnInit()
    {
        context.OnAddUnit += OnAddUnit;
        context.OnMoveAnotherWorld += OnMoveAnotherWorld;
        context.OnComeBackAnoterWorld += OnComeBackAnoterWorld;
        setting = context.setting.armorBreak;
    }

    private void Update()
    {
        if (isSlowMotion && finishSlowMotionTime < Time.time)
        {
            FinishSlowMotion();
        }
        if (isDisplayCutin && finishDisplayCutinTime < Time.time)
        {
            HideCutin();
        }
    }

    private void OnAddUnit(BattleUnitBase unit)
    {
        if (unit.unitContext.parameter.type == UnitType.Player || unit.unitContext.parameter.type == UnitType.PvpEnemy) return;
        if (unit.unitContext.initialParameter.superArmorPoint == 0) return;
        unit.unitContext.OnStartBreak += OnStartBreak;
        unit.unitContext.OnFinishBreak += OnFinishBreak;
    }

    private void OnStartBreak(BattleUnitBase unit)
    {
        if (context.inAnotherWorld)
        {
            // Only the cut-in is deferred; slow motion for this break is dropped.
            isReservedCutin = true;
            return;
        }
        StartSlowMotionIfNeed(unit);
        ShowCutin();
    }

    private void OnFinishBreak(BattleUnitBase unit)
    {
    }

    private void StartSlowMotionIfNeed(BattleUnitBase unit)
    {
        var battleUnit = unit as BattleUnit;
        if (battleUnit == null) return;

        var duration = battleUnit.animationSetting.breakMotionDuration;
        if (duration == 0f) return;

        // Overlapping breaks keep one slow motion and push its end out to the later deadline. If
        // the end is 10.0 and a new 2-second break starts at 9.0, the end becomes 11.0; a
        // 0.5-second break leaves it at 10.0.
        if (isSlowMotion)
        {
            finishSlowMotionTime = Mathf.Max(finishSlowMotionTime, Time.time + duration);
        }
        else
        {
            finishSlowMotionTime = Time.time + duration;
            TimeManager.Instance.SetSlowMotion();
            isSlowMotion = true;
        }
    }

    public void FinishSlowMotion()
    {
        TimeManager.Instance.ResetPlaySpeed();
        isSlowMotion = false;
    }

    private void ShowCutin()
    {
        context.ui.ShowBreakCutin();
        // Showing the cut-in again while it is visible restarts its display time from now.
        finishDisplayCutinTime = setting.cutinDisplayTime + Time.time;
        isDisplayCutin = true;
    }

    private void HideCutin()
    {
        context.ui.HideBreakCutin();
        isDisplayCutin = false;
    }

    private void OnMoveAnotherWorld()
    {
        if (isSlowMotion)
        {
            FinishSlowMotion();
        }
        if (isDisplayCutin)
        {
            HideCutin();
        }
    }

    private void OnComeBackAnoterWorld()
    {
        if (!isReservedCutin) return;
        ShowCutin();
        isReservedCutin = false;
    }
}
