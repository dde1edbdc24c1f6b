/*
 * Keeps the unit's isAir flag equal to whether this effect object is active: enabling sets it,
 * disabling clears it, and OnInit syncs it with the current state.
 */
using UnityEngine;

public class FlyEffect : UnitBaseBehaviour
{

    void OnEnable()
    {
        if (unitContext == null) {
            return;
        }

        unitContext.parameter.isAir = true;
    }

    void OnDisable()
    {
        if (unitContext == null) {
            return;
        }

        unitContext.parameter.isAir = false;
    }

    protected override void OnInit()
    {
        unitContext.parameter.isAir = gameObject.activeInHierarchy;
    }

    #region public methods

    /// <summary>
    /// 発動準備.
    /// </summary>
    public void PrepareApply()
    {
        gameObject.SetActive(false);
        enabled = true;
    }

    #endregion
}
