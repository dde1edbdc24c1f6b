/*
 * Starts a unit's normal attack: StartAction faces the target, sets the animator to Attack plus a
 * weighted motion index, notifies the unit context and raises OnStart. The three attack actions
 * share handlers, and leaving any of them notifies the end of the attack. SetAttackRange must run
 * before the range checks, because the stored distance stays zero until then.
 */
using UnityEngine;
using System;

// A normal attack: one of the attack motions, chosen by weight, at a target within the attack range.
public class AttackActions : UnitActionsComponent {
    public event Action OnStart;
    public float[] motionWeight = new float[] { 1f };
    private float _rangeDistance;
    private AISetting _setting;

    protected override void OnInit() {
        _setting = battleContext.setting.AI;
        AddAction("attack", new UnitActionHandler(OnStartAttack, UnitActionHandler.DoNothing, OnFinishAttack));
        AddAction("attack2", new UnitActionHandler(OnStartAttack, UnitActionHandler.DoNothing, OnFinishAttack));
        AddAction("attack3", new UnitActionHandler(OnStartAttack, UnitActionHandler.DoNothing, OnFinishAttack));
    }

    public void SetAttackRange(TargetRangeTrigger range) {
        _rangeDistance = range.distance;
    }

    /// <summary>
    /// A target is in range when the gap between the two centres on x is under the range plus half
    /// the target's collider width; range 2 and width 1 give a limit of 2.5.
    /// </summary>
    public bool IsInAttackRange(BattleUnitBase target) {
        return Mathf.Abs(unit.center.x - target.center.x) < _rangeDistance + target.boxCollider2D.size.x / 2;
    }

    /// <summary>
    /// This is the same test with the range scaled by attackRangeStopMoveFactor, 0.8 by default, so
    /// moving stops a little inside the full range.
    /// </summary>
    public bool IsInAttackMoveStopRange(BattleUnitBase target) {
        return Mathf.Abs(unit.center.x - target.center.x) < _rangeDistance * _setting.attackRangeStopMoveFactor + target.boxCollider2D.size.x / 2;
    }

    public void StartAction(BattleUnitBase target) {
        unit.helper.LookAtUnit(target);
        unit.helper.SetAnimatorState(UnitAnimatorState.Attack + DrawMotion());
        unitContext.NoticeStartAttack(target);
        if (OnStart != null) {
            OnStart();
        }
    }

    /// <summary>
    /// The index is picked with a chance in proportion to its weight. With weights {1, 3} the total
    /// is 4, and r = 2.5 fails index 0, drops to 1.5 and returns 1. Only the first three weights
    /// can win, and if r passes them all, motion 0 is used.
    /// </summary>
    private int DrawMotion() {
        float total = 0;
        foreach (var w in motionWeight) {
            total += w;
        }
        float r = UnityEngine.Random.value * total;
        for (int i = 0; i < motionWeight.Length && i < 3; i++) {
            if (r < motionWeight[i]) {
                return i;
            }
            r -= motionWeight[i];
        }
        return 0;
    }

    // The motion plays once: the flag goes back to idle as it starts.
    private void OnStartAttack(AnimatorStateInfo prev) {
        unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
    }

    private void OnFinishAttack(AnimatorStateInfo next) {
        unitContext.NoticeFinishAttack();
    }
}
