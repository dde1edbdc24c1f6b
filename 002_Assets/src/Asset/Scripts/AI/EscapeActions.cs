/*
 * Adds two modes to the inherited back movement. In BackStep mode, started by StartBackStep, base
 * behaviour runs unchanged. In Espace mode, started by StartActionIfPossible after a probability
 * roll and a proximity check, the base start hook is skipped and each frame checks whether to
 * stop. Escape starts when another unit's horizontal distance is under the range plus half its
 * collider width. It stops once every other unit is beyond the range times
 * escapeRangeStopMoveFactor plus half its width. For example, with range 3, factor 1.5 and width
 * 1, escape starts under 3.5 and stops at 5 or more.
 */
using UnityEngine;

public class EspaceActions : BackActions {
    public float probability = 1;
    private Mode _mode;
    /// <summary>
    /// Stays 0 until SetEscapeRange runs, so before that only collider half-widths count.
    /// </summary>
    private float _rangeDistance;
    private AISetting _setting;

    protected override void OnInit() {
        base.OnInit();
        _setting = battleContext.setting.AI;
    }

    public void SetEscapeRange(TargetRangeTrigger range) {
        _rangeDistance = range.distance;
    }

    public void StartBackStep() {
        if (!StartAction()) {
            return;
        }
        // The mode is set only if the inherited StartAction accepted the action, so a refused
        // start keeps the previous mode.
        _mode = Mode.BackStep;
    }

    public bool StartActionIfPossible() {
        if (!RandomUtility.IsHitPercent(probability)) {
            return false;
        }
        if (!ShouldStartEscape()) {
            return false;
        }
        if (!StartAction()) {
            return false;
        }
        _mode = Mode.Espace;
        return true;
    }

    private bool ShouldStartEscape() {
        float x = unit.center.x;
        foreach (var other in unit.helper.GetOhters()) {
            float distance = Mathf.Abs(x - other.center.x);
            if (distance < _rangeDistance + other.boxCollider2D.size.x / 2) {
                return true;
            }
        }
        return false;
    }

    private bool ShouldStopEscape() {
        float x = unit.center.x;
        foreach (var other in unit.helper.GetOhters()) {
            float distance = Mathf.Abs(x - other.center.x);
            if (distance < _rangeDistance * _setting.escapeRangeStopMoveFactor + other.boxCollider2D.size.x / 2) {
                return false;
            }
        }
        // Returns true when there are no other units, which ends the escape on the next frame.
        return true;
    }

    private bool IsInEscapeRange(BattleUnitBase target) {
        float distance = Mathf.Abs(unit.center.x - target.center.x);
        return distance < _rangeDistance * _setting.escapeRangeStopMoveFactor + target.boxCollider2D.size.x / 2;
    }

    protected override void OnStartBack(AnimatorStateInfo info) {
        if (_mode == Mode.BackStep) {
            base.OnStartBack(info);
        }
    }

    protected override void OnFrameBack() {
        if (_mode == Mode.BackStep) {
            base.OnFrameBack();
        } else {
            if (ShouldStopEscape()) {
                StopBack();
            } else {
                base.OnFrameBack();
            }
        }
    }

    private enum Mode {
        BackStep,
        Espace,
    }
}
