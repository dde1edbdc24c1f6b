/*
 * On resume, the UICamera on NGUICamera is set to take events from the default layer only.
 */
using UnityEngine;

/// <summary>
/// 競争・共闘クエスト詳細ページ。上に開いたページ(ランキングなど)から戻るとカメラがまたタップを受ける
/// </summary>
public class EventQuestDetailPage : PageRoot
{
	public GameObject NGUICamera;

	protected override void onResume(params object[] parameters)
	{
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}
}
