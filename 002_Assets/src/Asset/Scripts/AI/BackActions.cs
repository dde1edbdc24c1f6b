/*
 * Moves a unit backwards. StartAction turns it to its regular facing and sets the Back state,
 * unless the helper says it cannot back off. Each frame pushes it against its facing at its speed
 * until it has gone distance from where the state began or can back off no further, and then
 * StopBack returns it to Idle.
 */
using UnityEngine;
using System;

// Stepping back, away from the enemies, for a distance (or until it is stopped).
public class BackActions : UnitActionsComponent {
    public event Action OnStart;
    public float distance = 1f;
    private float _startPosition;
    private bool _isLimited;

    protected override void OnInit() {
        AddAction("back", new UnitActionHandler(OnStartBack, OnFrameBack, OnFinishBack));
    }

    public bool StartAction() {
        if (!unit.helper.CanBack()) {
            return false;
        }
        unit.helper.LookAtRegular();
        unit.helper.SetAnimatorState(UnitAnimatorState.Back);
        if (OnStart != null) {
            OnStart();
        }
        return true;
    }

    protected virtual void OnStartBack(AnimatorStateInfo info) {
        _startPosition = transform.position.x;
        _isLimited = true;
    }

    protected virtual void OnFrameBack() {
        if (unit.helper.IsPreserveDamageMotion()) {
            return;
        }
        if ((_isLimited && Mathf.Abs(transform.position.x - _startPosition) >= distance) || !unit.helper.CanBack()) {
            StopBack();
            return;
        }
        // The sign of the x scale is the facing, so negating it moves the unit away from where it
        // looks.
        float velocity = -Mathf.Sign(transform.localScale.x) * unitContext.parameter.speed;
        rigidbody2D.velocity = new Vector2(unitContext.ApplyMoveVelocityEffect(velocity), 0);
    }

    protected void StopBack() {
        unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
        rigidbody2D.velocity = Vector2.zero;
    }

    private void OnFinishBack(AnimatorStateInfo next) {
        _isLimited = false;
        // Velocity is zeroed on leaving only when no knock-back is set, so a knock-back keeps its
        // velocity.
        if (unitContext.parameter.knockBackInitialVelocity == Vector2.zero) {
            rigidbody2D.velocity = Vector2.zero;
        }
    }
}
