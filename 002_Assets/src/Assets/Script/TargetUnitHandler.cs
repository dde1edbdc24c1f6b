/*
 * Tracks every non-player unit in the order it was added and moves the context's current target
 * among them. Death and escape both remove a unit, and the target passes to the next listed unit
 * when the current one leaves. Wave start clears the target and allows manual cycling, and wave
 * finish forbids it. Each change pairs NoticeUnsetTarget on the old unit with NoticeSetTarget on
 * the new one, followed by NoticeChangeTargetUnit.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetUnitHandler : BattleBehaviour
{
    bool enableChange;
    List<BattleUnitBase> enemies = new List<BattleUnitBase>();

    #region Init

    protected override void OnInit()
    {
        context.OnAddUnit += OnAddUnit;
        context.OnDieUnit += OnDieUnit;
        // An escaping unit leaves the list the same way a dying one does.
        context.OnEscapeUnit += OnDieUnit;
        context.OnStartWave += OnStartWave;
        context.OnFinishWave += OnFinishWave;
    }

    #endregion

    #region private methods

    void OnAddUnit(BattleUnitBase unit)
    {
        if (unit.unitContext.parameter.type == UnitType.Player) {
            return;
        }
        enemies.Add(unit);
    }

    void OnDieUnit(BattleUnitBase unit)
    {
        if (unit.unitContext.parameter.type == UnitType.Player) {
            return;
        }

        if (unit == context.currentTargetUnit) {
            context.currentTargetUnit.unitContext.NoticeUnsetTarget();
            if (enemies.Count > 1) {
                // The next index is taken before removal and wraps. For example, in [A, B, C], if
                // C dies then (2 + 1) % 3 = 0 picks A, and the removal below leaves [A, B].
                int index = (enemies.IndexOf(context.currentTargetUnit) + 1) % enemies.Count;
                context.currentTargetUnit = enemies[index];
                context.currentTargetUnit.unitContext.NoticeSetTarget();
            } else {
                // With a single listed enemy, that enemy is the one leaving, so no target remains.
                context.currentTargetUnit = null;
            }
            context.NoticeChangeTargetUnit();
        }
        enemies.Remove(unit);
    }

    void OnStartWave()
    {
        enableChange = true;
        if (context.currentTargetUnit == null) {
            return;
        }
        context.currentTargetUnit.unitContext.NoticeUnsetTarget();
        context.currentTargetUnit = null;
        context.NoticeChangeTargetUnit();
    }

    void OnFinishWave(bool isWin)
    {
        enableChange = false;
    }

    #endregion

    #region public methods

    public void ChangeNext()
    {
        if (!enableChange) {
            return;
        }
        if (enemies.Count == 0) {
            return;
        }
        if (context.currentTargetUnit == null) {
            context.currentTargetUnit = enemies[0];
            context.currentTargetUnit.unitContext.NoticeSetTarget();
            context.NoticeChangeTargetUnit();
            return;
        }
        context.currentTargetUnit.unitContext.NoticeUnsetTarget();
        int index = enemies.IndexOf(context.currentTargetUnit) + 1;
        // Past the last unit the target is cleared and the call repeats, which picks the first
        // unit. For example, in [A, B, C] with C targeted this lands on A. A target missing from
        // the list gives IndexOf -1, so the index becomes 0.
        if (index >= enemies.Count) {
            context.currentTargetUnit = null;
            ChangeNext();
            return;
        }
        context.currentTargetUnit = enemies[index];
        context.currentTargetUnit.unitContext.NoticeSetTarget();
        context.NoticeChangeTargetUnit();
    }

    public void ChangePrevicus()
    {
        if (!enableChange) {
            return;
        }
        if (enemies.Count == 0) {
            return;
        }
        if (context.currentTargetUnit == null) {
            context.currentTargetUnit = enemies[enemies.Count - 1];
            context.currentTargetUnit.unitContext.NoticeSetTarget();
            context.NoticeChangeTargetUnit();
            return;
        }
        context.currentTargetUnit.unitContext.NoticeUnsetTarget();
        int index = enemies.IndexOf(context.currentTargetUnit) - 1;
        // Before the first unit the target is cleared and the call repeats, which picks the last
        // unit.
        if (index < 0) {
            context.currentTargetUnit = null;
            ChangePrevicus();
            return;
        }
        context.currentTargetUnit = enemies[index];
        context.currentTargetUnit.unitContext.NoticeSetTarget();
        context.NoticeChangeTargetUnit();
    }

    #endregion
}
