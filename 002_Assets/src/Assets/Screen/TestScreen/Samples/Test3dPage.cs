/*
 * Test page with empty lifecycle hooks and one GUI button that asks the page loader to load the
 * index page by name.
 */
using UnityEngine;

public class Test3dPage : PageRoot
{
	#region 標準メソッド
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
	#endregion

	void OnGUI () {
		if(GUI.Button(new Rect(0,0,300, 50), "back to index"))
		{
			// シーン切り替え
			Singleton<PageLoader>.Instance.CleanLoad("index_page");
		}
		
	}
}
