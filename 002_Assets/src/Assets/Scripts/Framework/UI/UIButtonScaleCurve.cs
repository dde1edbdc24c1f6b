/*
 * The base scale is taken in Awake, and each press restarts the timer. Update scales by the curve
 * at the elapsed real time, so a value of 0.9 gives 90% size, and restores the base scale after
 * duration.
 */
using UnityEngine;

// Scales the button along curve (time 0..duration, value a factor of its size) when pressed.
public class UIButtonScaleCurve : MonoBehaviour
{
	public AnimationCurve curve;
	public float duration = 0.2f;

	private Vector3 scale;
	private float start = -1f;

	private void Awake()
	{
		scale = transform.localScale;
	}

	private void OnPress(bool pressed)
	{
		if (enabled && pressed && curve != null && curve.keys.Length > 0)
		{
			start = Time.realtimeSinceStartup;
		}
	}

	private void Update()
	{
		if (start < 0f) return;
		float t = Time.realtimeSinceStartup - start;
		if (t >= duration)
		{
			start = -1f;
			transform.localScale = scale;
			return;
		}
		transform.localScale = scale * curve.Evaluate(t);
	}

	private void OnDisable()
	{
		if (start < 0f) return;
		// Disabling mid-animation returns the button to its base scale.
		start = -1f;
		transform.localScale = scale;
	}
}
