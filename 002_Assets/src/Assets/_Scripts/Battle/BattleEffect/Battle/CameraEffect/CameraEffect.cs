/*
 * Copies its flags onto the assigned battle camera every frame, so animating these fields drives
 * shake, close-up, forced rotation, free move and fixed camera. Disabling the component switches
 * all of those off on the camera. The camera must be assigned through mainCamera before the
 * component runs, since Update and OnDisable both use it.
 */
using UnityEngine;

public class CameraEffect : MonoBehaviour
{
    public bool enableShakeEffect;
    public bool moveNow;

    public bool enableCloseUp;
    public float closeUpZoom = 20;
    [Range(0, 1)]
    public float closeUpCenterRate = 0.5f;

    public bool enableForcedRotation;
    public Vector3 forcedEulerAngles;

    public bool fiexdCamera;

    public bool enableFreeMove;
    public bool freeMoveIgnoreSelfEffect;
    public Transform freeMovePosition;

    private BattleCamera _mainCamera;
    private Vector3 _startPosition;

    public BattleCamera mainCamera
    {
        set { _mainCamera = value; }
    }

    void OnEnable()
    {
        // The position at enable time is the base that free-move offsets are added to when
        // freeMoveIgnoreSelfEffect is set.
        _startPosition = transform.position;
    }

    void OnDisable()
    {
        _mainCamera.shakeEffect = false;
        _mainCamera.moveNow = false;
        _mainCamera.closeUp = false;
        _mainCamera.forcedRotation = false;
        _mainCamera.enableFreeMove = false;
        _mainCamera.fixedCamera = false;
    }

    void Update()
    {
        _mainCamera.shakeEffect = enableShakeEffect;
        _mainCamera.moveNow = moveNow;

        if (enableCloseUp)
        {
            _mainCamera.closeUp = true;
            _mainCamera.closeUpZoom = closeUpZoom;
            _mainCamera.closeUpCenterRate = closeUpCenterRate;
        }
        else
        {
            _mainCamera.closeUp = false;
        }

        if (enableForcedRotation)
        {
            _mainCamera.forcedRotation = true;
            var rotation = forcedEulerAngles;
            // A mirrored effect, one with an x scale of zero or less, flips the y rotation: 30
            // becomes -30.
            if (transform.lossyScale.x <= 0)
            {
                rotation.y *= -1;
            }
            _mainCamera.forcedEulerAngles = rotation;
        }
        else
        {
            _mainCamera.forcedRotation = false;
        }

        if (enableFreeMove)
        {
            _mainCamera.enableFreeMove = true;
            _mainCamera.closeUpZoom = closeUpZoom;
            if (freeMoveIgnoreSelfEffect)
            {
                // Adding the local offset to the start position ignores any movement of this
                // object's own transform since it was enabled.
                _mainCamera.freeMovePosition = _startPosition + freeMovePosition.localPosition;
            }
            else
            {
                _mainCamera.freeMovePosition = freeMovePosition.position;
            }
        }
        else
        {
            _mainCamera.enableFreeMove = false;
        }

        _mainCamera.fixedCamera = fiexdCamera;
    }

    public void PrepareApply()
    {
        // Leaves the object inactive with the component enabled, so the next activation runs
        // OnEnable and takes a fresh start position.
        gameObject.SetActive(false);
        enabled = true;
    }
}
