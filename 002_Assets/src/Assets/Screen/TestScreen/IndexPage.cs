/*
 * Debug index page. Each OnGUI pass draws one 300 by 50 button for each of six fixed test page
 * names, stacked at the top left. Clicking one switches to that page with the Loading effect and
 * the Normal load type.
 */
using UnityEngine;

public class IndexPage : PageRoot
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

	void OnGUI()
	{
		string[] pageList = new string[]{
			"test3d_page",
			"testngui_page",
			"testAssetBundle_page",
			"testNet_page",
			"character_test_page",
			"test_battle_page",
		};

		int x = 0;
		int y = 0;
		int w = 300;
		int h = 50;
		int index = 0;
		foreach (string page in pageList)
		{
			int tmpX = x;
			// Rows step down by h, so the entry at index 3 sits at y = 150.
			int tmpY = y + index * h;
			if(GUI.Button(new Rect(tmpX,tmpY, w, h), "jump to "+ page))
			{
				// シーン切り替え
				Singleton<PageSwitchManager>.Instance.SwitchPage(page, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal);
			}
			index++;
		}

	}
}
