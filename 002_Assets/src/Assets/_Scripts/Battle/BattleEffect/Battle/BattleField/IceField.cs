/*
 * Swaps the ground collider's physics material to the ice material for the field's duration, then
 * back to the stage's normal ground material on finish.
 */
using UnityEngine;

public class IceField : BattleFieldComponent
{
    private BoxCollider2D _groundCollider;

    public override FieldType fieldType
    {
        get { return FieldType.Ice; }
    }

    protected override float effectiveTime
    {
        get { return setting.iceEffectiveTime; }
    }

    protected override GameObject effect
    {
        get { return setting.iceEffect; }
    }

    protected override void OnInit()
    {
        _groundCollider = battleContext.stage.ground.GetComponent<BoxCollider2D>();

        _groundCollider.sharedMaterial = setting.icePhysicMaterial;
        // The collider is disabled and enabled again after the swap, which rebuilds it in the
        // physics scene with the new material.
        _groundCollider.enabled = false;
        _groundCollider.enabled = true;
    }

    protected override void OnFinish()
    {
        _groundCollider.sharedMaterial = battleContext.setting.stage.normalGroundPhysicMaterial;
        _groundCollider.enabled = false;
        _groundCollider.enabled = true;
    }
}
