using UnityEngine;

// UIButtonMessage with a repeat-press guard, a sound, and one switch that holds every button still.
public class UICustomButtonMessage : UIButtonMessage
{
	// While true (during a page switch) no button sends.
	public static bool noMessage;

	public float delay = 0.5f;
	public string se;
	[HideInInspector] public bool removed;

	private float nextTime;

	protected override void Send()
	{
		if (noMessage || removed || string.IsNullOrEmpty(functionName)) return;
		float now = Time.realtimeSinceStartup;
		if (now < nextTime) return;
		nextTime = now + delay;
		if (!string.IsNullOrEmpty(se))
		{
			SoundManager.Instance.PlaySE(se);
		}
		base.Send();
	}
}
