using UnityEngine;

// Held for pressTime: sends functionName (with this object) to the targets once, and OnLongPress(true/false)
// to this object when the long press starts and ends.
public class LongPressTrigger : MonoBehaviour
{
	// Some element is being held.
	public static bool isAnElementPressed;

	public GameObject[] targets;
	public string functionName = "OnLongPressWithSender";
	public float pressTime = 0.5f;

	private bool pressed;
	private bool longPress;
	private float pressStart;

	private void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			// A disabled trigger takes no new press but still ends one on release.
			if (!enabled) return;
			pressed = true;
			isAnElementPressed = true;
			pressStart = Time.realtimeSinceStartup;
		}
		else
		{
			DisconnectLongPress();
			ResetPress();
		}
	}

	private void Update()
	{
		// Real time, so the hold is timed apart from timeScale.
		if (!pressed || longPress || Time.realtimeSinceStartup - pressStart < pressTime) return;
		longPress = true;
		SendMessage("OnLongPress", true, SendMessageOptions.DontRequireReceiver);
		// OnLongPress(true) goes out even with no targets.
		if (targets == null) return;
		foreach (GameObject target in targets)
		{
			if (target != null) target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnDisable()
	{
		DisconnectLongPress();
		ResetPress();
	}

	// Forgets the press; a long press needs a new one.
	public void ResetPress()
	{
		// Only a trigger that was pressed clears the shared flag.
		if (pressed) isAnElementPressed = false;
		pressed = false;
	}

	// Ends a running long press.
	public void DisconnectLongPress()
	{
		if (!longPress) return;
		longPress = false;
		SendMessage("OnLongPress", false, SendMessageOptions.DontRequireReceiver);
	}
}
