/*
 * Flies a kill reward to the UI box image and counts it when it arrives, or at once if the battle
 * moves to another world.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class KillRewardItem : DropItem
{
    private Vector3 _boxImageViewport;
    private Camera _mainCamera;

    protected override void OnInit()
    {
        base.OnInit();

        _boxImageViewport = context.ui.uiCamera.WorldToViewportPoint(context.ui.boxImage.transform.position);
        _mainCamera = context.mainCamera.camera;

        // The depth is fixed at the item's starting distance from the camera, so the target point
        // stays on that plane.
        _boxImageViewport.z = Vector3.Distance(transform.position, _mainCamera.transform.position);
    }

    protected override Vector3 GetTargetPosition()
    {
        var worldPosition = _mainCamera.ViewportToWorldPoint(_boxImageViewport);

        // The target is re-projected every frame, so it follows camera movement until the collider
        // reaches it.
        if (collider2D.OverlapPoint(worldPosition))
        {
            OnHit();
        }

        return worldPosition;
    }

    private void OnHit()
    {
        context.IncrementRewardItemCount(1);
        Destroy();
    }

    protected override void OnMoveAnotherWorld()
    {
        context.IncrementRewardItemCount(1);
        base.OnMoveAnotherWorld();
    }
}
