/*
 * Each press records the start time. Update then multiplies the widget's RGB by the curve's value
 * at the elapsed real time, and restores the saved color once duration has passed or the component
 * is disabled.
 */
using UnityEngine;

// Tints the button's widget along curve (time 0..duration, value a brightness factor) when pressed.
public class UIButtonColorCurve : MonoBehaviour
{
	public AnimationCurve curve;
	public float duration = 0.2f;

	private UIWidget widget;
	private Color color;
	private float start = -1f;

	private void OnPress(bool pressed)
	{
		if (!enabled || !pressed || curve == null || curve.keys.Length == 0) return;
		if (widget == null)
		{
			widget = GetComponentInChildren<UIWidget>();
			if (widget == null) return;
		}
		// Saves the color only when no tint is running, so a press during the animation does not
		// keep a tinted color as the original.
		if (start < 0f) color = widget.color;
		start = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		if (start < 0f) return;
		float t = Time.realtimeSinceStartup - start;
		if (t >= duration)
		{
			restore();
			return;
		}
		float f = curve.Evaluate(t);
		widget.color = new Color(color.r * f, color.g * f, color.b * f, color.a);
	}

	private void OnDisable()
	{
		// Disabling mid-animation puts the saved color back.
		restore();
	}

	private void restore()
	{
		if (start < 0f) return;
		start = -1f;
		widget.color = color;
	}
}
