/*
 * Moves a unit horizontally toward a target through an animator-driven "forward" action. Starting
 * picks or receives a target, faces it and enters the Forward state unless the target is within
 * half a unit ahead. The state's callbacks then push velocity each physics frame until StopMove
 * idles the unit, clears the target and raises OnFinish.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MoveActions : UnitActionsComponent {
    public event Action OnStart;
    public event Action OnFinish;
    public float speed;
    /// <summary>
    /// The default returns true, so unless a caller assigns another predicate, movement stops on
    /// the first physics frame that reaches this check.
    /// </summary>
    public Func<bool> isStopMove = EmptyFunction;
    public float maxDistance = float.PositiveInfinity;

    protected BattleUnitBase targetUnit;
    private float _startPosition;
    private bool _isMoving;
    /// <summary>
    /// Full-path hashes ("Base Layer." plus the name) so they can match AnimatorStateInfo.nameHash
    /// in OnFinishForward.
    /// </summary>
    private HashSet<int> _damageAnimeHash = new HashSet<int>();

    protected override void OnInit() {
        AddAction("forward", new UnitActionHandler(OnStartForward, OnFrameForward, OnPhysicsFrameForward, OnFinishForward));
        foreach (var animeName in UnitAI.damageAnimeNames) {
            _damageAnimeHash.Add(Animator.StringToHash("Base Layer." + animeName));
        }
    }

    public bool StartActionIfPossible() {
        if (targetUnit == null) {
            SearchTarget();
            if (targetUnit == null) {
                return false;
            }
        }
        StartAnimation();
        return true;
    }

    public void StartAction(BattleUnitBase target) {
        targetUnit = target;
        StartAnimation();
    }

    private void StartAnimation() {
        // Facing is set before IsTooNear, which reads the sign of localScale.x.
        unit.helper.LookAtRegular();
        if (IsTooNear()) {
            targetUnit = null;
            return;
        }
        unit.helper.SetAnimatorState(UnitAnimatorState.Forward);
    }

    protected virtual void SearchTarget() {
        if (unitContext.shouldUseTargetUnit) {
            targetUnit = unit.helper.GetCurrentTargetUnitAtRegular();
        } else {
            targetUnit = unit.helper.SearchTargetUnitPreferOnGround(false);
        }
    }

    private void OnStartForward(AnimatorStateInfo info) {
        _startPosition = transform.position.x;
        _isMoving = true;
        if (OnStart != null) {
            OnStart();
        }
    }

    private void OnFrameForward() {
        if (targetUnit == null) {
            StopMove();
        }
    }

    private void OnPhysicsFrameForward() {
        if (!_isMoving) {
            return;
        }
        // While damage motion is preserved, velocity is left untouched for that frame and no stop
        // check runs.
        if (unit.helper.IsPreserveDamageMotion()) {
            return;
        }
        if (isStopMove()) {
            StopMove();
            return;
        }
        // maxDistance is measured from the x recorded when the Forward state started.
        if (Mathf.Abs(transform.position.x - _startPosition) > maxDistance) {
            StopMove();
            return;
        }
        if (IsTooNear()) {
            StopMove();
            return;
        }
        float velocity = Mathf.Sign(transform.localScale.x) * speed;
        velocity = unitContext.ApplyMoveVelocityEffect(velocity);
        rigidbody2D.velocity = new Vector2(velocity, 0);
    }

    private void StopMove() {
        _isMoving = false;
        unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
        rigidbody2D.velocity = Vector2.zero;
        targetUnit = null;
        if (OnFinish != null) {
            OnFinish();
        }
    }

    private void OnFinishForward(AnimatorStateInfo next) {
        _isMoving = false;
        if (unitContext.parameter.isDead) {
            rigidbody2D.velocity = Vector2.zero;
            return;
        }
        // Velocity is kept only when the next state is a damage animation and a knockback velocity
        // is set, so the knockback is not cancelled.
        if (!_damageAnimeHash.Contains(next.nameHash)) {
            rigidbody2D.velocity = Vector2.zero;
            return;
        }
        if (unitContext.parameter.knockBackInitialVelocity == Vector2.zero) {
            rigidbody2D.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Looks for a target when none is held, and counts having no target as too near. Example:
    /// facing right with the target center at 3.0 and the unit's at 2.7 gives 0.3, which is too
    /// near. A target behind gives a negative value, which is also too near.
    /// </summary>
    private bool IsTooNear() {
        if (targetUnit == null) {
            targetUnit = unit.helper.SearchTargetUnitPreferOnGround(false);
            if (targetUnit == null) {
                return true;
            }
        }
        float diff = (targetUnit.center.x - unit.center.x) * Mathf.Sign(transform.localScale.x);
        return diff < 0.5f;
    }

    private static bool EmptyFunction() {
        return true;
    }
}
