/*
 * Reports other units entering or leaving this range, never its own unit. Handlers are attached by
 * Ready and detached by Suspend, which also activate and deactivate the object.
 */
using UnityEngine;

public class TargetRangeTrigger : UnitRange {

    public event System.Action<BattleUnitBase> OnEnter;
    public event System.Action<BattleUnitBase> OnExit;

    private BoxCollider2D _boxCollider2D;

    public BoxCollider2D boxCollider2D {
        get {
            if (_boxCollider2D == null) {
                // Cached once found; if the collider is not a BoxCollider2D it stays null and is
                // looked up again.
                _boxCollider2D = collider2D as BoxCollider2D;
            }
            return _boxCollider2D;
        }
    }

    public float distance {
        get {
            BoxCollider2D c2d = this.boxCollider2D;
            // Far x edge of the box in the parent's space; e.g. local x 1, center x 0.5 and width
            // 2 give 2.5.
            return transform.localPosition.x + c2d.center.x + (c2d.size.x / 2);
        }
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (OnEnter == null) return;

        BattleUnitBase targetUnit = other.GetComponent<BattleUnitBase>();
        if (targetUnit == null) return;
        if (unit == targetUnit) return;

        OnEnter(targetUnit);
    }

    void OnTriggerExit2D(Collider2D other) {
        if (OnExit == null) return;

        BattleUnitBase targetUnit = other.GetComponent<BattleUnitBase>();
        if (targetUnit == null) return;
        if (unit == targetUnit) return;

        OnExit(targetUnit);
    }

    public void Ready(System.Action<BattleUnitBase> enterHandler, System.Action<BattleUnitBase> exitHandler) {
        OnEnter += enterHandler;
        OnExit += exitHandler;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Pass the same delegates given to Ready, or they stay subscribed.
    /// </summary>
    public void Suspend(System.Action<BattleUnitBase> enterHandler, System.Action<BattleUnitBase> exitHandler) {
        OnEnter -= enterHandler;
        OnExit -= exitHandler;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaves the object inactive but the collider enabled as a trigger, so it starts detecting
    /// once Ready activates it.
    /// </summary>
    public override void PrepareApply ()
    {
        base.PrepareApply ();
		collider2D.enabled = true;
        collider2D.isTrigger = true;
    }
}
