/*
 * Registers a login-finished callback when the page opens, and that callback activates every
 * direct child of the page's transform.
 */
using UnityEngine.UI;

public class TestServerPage : GamePageBase
{
	protected override void onOpen (params object[] parameters)
	{
		Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(OnFinishLogin);
	}

	private void OnFinishLogin ()
	{
		foreach (var tr in transform) {
			var child = (UnityEngine.Transform)tr;
			child.gameObject.SetActive(true);
		}
	}
}
