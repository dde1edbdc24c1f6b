/*
 * Page with empty lifecycle hooks whose one behaviour is a GUI button, redrawn on each OnGUI call,
 * that asks the page loader to load the home page by name.
 */
using UnityEngine;


/// <summary>
/// ユニット一覧
/// </summary>
public class UnitPage : PageRoot
{
	#region 標準メソッド
	protected override void onOpen( params object[] parameters)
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

	void OnGUI()
	{
		if(GUI.Button(new Rect(0,0,300, 50), "back to home"))
		{
			// シーン切り替え
			Singleton<PageLoader>.Instance.CleanLoad("home_page");
		}
	}
}
