/*
 * A quest page whose only behaviour is a debug IMGUI button that returns to the home page.
 */
using UnityEngine;
using Daldatra;

public class NormalQuestPage : PageRoot
{

	#region default

	protected override void onOpen(params object[] parameters)
	{
	}
	
	protected override void onClose()
	{
	}
	
	protected override void onSuspend()
	{
	}
	
	protected override void onResume(params object[] parameters)
	{
	}
	void OnGUI()
	{
		// OnGUI runs several times per frame, so the 300 by 50 button at the top-left is redrawn
		// each time and returns true only on the click event.
		if (GUI.Button(new Rect(0, 0, 300, 50), "back to home"))
		{
			PageLoader.Instance.CleanLoad("home_page", null);
		}
	}
	#endregion default
}
