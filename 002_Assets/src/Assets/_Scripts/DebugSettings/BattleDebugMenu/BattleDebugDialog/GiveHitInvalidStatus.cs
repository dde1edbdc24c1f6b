/*
 * While active, disables the colliders of the attack trigger objects under the unit's "Colliders"
 * child. On finish, it re-enables them and clears its slot.
 */
using UnityEngine;

public class GiveHitInvalidStatus : DebugStatusComponent
{
    public override DebugStatus status
    {
        get { return DebugStatus.GiveHitInvalid; }
    }

    protected override void OnStart()
    {
        SwitchCollider(false);
    }

    protected override void OnFinish()
    {
        SwitchCollider(true);
        unit.unitContext.parameter.DebugStatus.GiveHitInvalid = null;
    }

    private void SwitchCollider(bool enabled)
    {
        var colliders = unit.gameObject.transform.FindChild("Colliders");

        foreach (Transform childTransform in colliders)
        {
            GameObject childObject = childTransform.gameObject;

            // Only direct children carrying an AttackRangeTrigger are switched; deeper descendants
            // are left as they are.
            if (childObject.GetComponent<AttackRangeTrigger>() != null)
            {
                childObject.collider2D.enabled = enabled;
            }
        }
    }
}
