/*
 * Counts camera shake users through the context's shared enableShakeEffects collection. The camera
 * keeps shaking until the last registered effect is disabled.
 */
using UnityEngine;

public class ShakeCameraEffect : BattleBehaviour
{

    void OnEnable()
    {
        if (context == null) {
            return;
        }

        context.enableShakeEffects.Add(this);
        context.mainCamera.shakeEffect = true;
    }

    void OnDisable()
    {
        if (context == null) {
            return;
        }

        context.enableShakeEffects.Remove(this);
        // For example, with two effects active, disabling one leaves a count of 1, so the shake
        // continues.
        if (context.enableShakeEffects.Count > 0) {
            return;
        }

        context.mainCamera.shakeEffect = false;
    }

    #region public methods

    /// <summary>
    /// 発動準備.
    /// </summary>
    public void PrepareApply()
    {
        // The object is made inactive while the component stays enabled, so the next activation
        // fires OnEnable.
        gameObject.SetActive(false);
        enabled = true;
    }

    #endregion
}
