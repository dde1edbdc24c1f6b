/*
 * Adds a completion callback to NGUI's TypewriterEffect. The label's full text is captured on the
 * first Update, before base.Update runs, and onFinished fires once the label shows at least that
 * many characters.
 */
using System;
using UnityEngine;

// TypewriterEffect that reports when the whole text is shown.
public class CustomTypewriterEffect : TypewriterEffect
{
	public Action onFinished;

	private UILabel label;
	private string text;

	public static void AddTypewriterEffect(GameObject go, int charsPerSecond, Action onFinished = null)
	{
		CustomTypewriterEffect effect = go.AddComponent<CustomTypewriterEffect>();
		effect.charsPerSecond = charsPerSecond;
		effect.onFinished = onFinished;
	}

	protected override void Update()
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
			text = label != null ? label.text : string.Empty;
		}
		base.Update();
		if (label != null && label.text.Length >= text.Length && onFinished != null)
		{
			// Clears the field before invoking the callback, so it fires exactly once.
			Action finished = onFinished;
			onFinished = null;
			finished();
		}
	}
}
