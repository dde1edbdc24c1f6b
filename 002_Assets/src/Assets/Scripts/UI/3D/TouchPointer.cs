/*
 * Shows a tap effect where a single touch begins and moves a drag effect with the pointer while it
 * is held. Both effects are instantiated once, in Awake, as children on this object's layer. The
 * object survives scene loads. The press state is static and shared by all instances. Nothing is
 * shown while CommonScene.isEffectEnabled is false, and no effect is switched on while timeScale
 * is about zero.
 */
using UnityEngine;

public class TouchPointer : MonoBehaviour
{
	private static bool showEffect = true;
	public GameObject TouchEffectPrefab;
	public GameObject DragEffectPrefab;
	public Camera camera;

	private static bool isPressed = false;
	private static bool isDragging = false;
	private GameObject _touch;
	private GameObject _drag;

	void Awake ()
	{
		DontDestroyOnLoad(gameObject);
		
		if (camera == null)
		{
			// With no camera set, the camera of the first UICamera found is used to map screen
			// positions into the world.
			camera = ((UICamera)FindObjectOfType(typeof(UICamera))).camera;
		}
		if (TouchEffectPrefab != null)
		{
			_touch = Instantiate(TouchEffectPrefab) as GameObject;
			_touch.transform.parent = transform;
			_touch.transform.localPosition = Vector3.zero;
			_touch.transform.localRotation = Quaternion.identity;
			_touch.transform.localScale = Vector3.one;
			LayerManager.ChangeLayerRecursively(_touch.transform, gameObject.layer);
			_touch.SetActive(false);
		}
		if (DragEffectPrefab != null)
		{
			_drag = Instantiate(DragEffectPrefab) as GameObject;
			_drag.transform.parent = transform;
			_drag.transform.localPosition = Vector3.zero;
			_drag.transform.localRotation = Quaternion.identity;
			_drag.transform.localScale = Vector3.one;
			LayerManager.ChangeLayerRecursively(_drag.transform, gameObject.layer);
			_drag.SetActive(false);
		}
	}
	
	void Update ()
	{
		if(!CommonScene.isEffectEnabled)
		{
			return;
		}

		Vector3 cameraScreenPoint = camera.ScreenToWorldPoint(Input.mousePosition);
		if (isPressed && Input.anyKey)
		{
			_drag.transform.position = cameraScreenPoint;
			isDragging = true;
		}

		// Only a press with exactly one touch starts the effects. Each effect is switched off and
		// back on for every new press.
		if (Input.GetButtonDown("Fire1") && Input.touchCount == 1)
		{
			_touch.transform.position = cameraScreenPoint;
			_touch.SetActive(false);
			if (showEffect && Time.timeScale > 0.01f)
				_touch.SetActive(true);
			_drag.SetActive(false);
			_drag.transform.position = cameraScreenPoint;
			if (showEffect && Time.timeScale > 0.01f)
				_drag.SetActive(true);

			isPressed = true;
		}

		// Releasing the button, or any touch count other than one, ends the press.
		if (Input.GetButtonUp("Fire1") || Input.touchCount != 1)
		{
			isDragging = false;
			isPressed = false;
		}
	}
}
