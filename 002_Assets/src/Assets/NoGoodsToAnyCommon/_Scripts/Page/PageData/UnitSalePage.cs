/*
 * On resume, and only then, starts a coroutine that waits one second and then narrows the camera's
 * UICamera event receiver mask; the other hooks and OnGUI are empty.
 */
using UnityEngine;
using System.Collections;


public class UnitSalePage : PageRoot
{
	public Camera NGUICamera;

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
		StartCoroutine(EnableCamera());
	}
	#endregion

	void OnGUI()
	{
	}

	//===============================================================
	/*!
	 * @brief カメラ有効化
	 */
	//---------------------------------------------------------------
	IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds(1.0f);
		if(NGUICamera != null)
		{
			// 1 << n sets only bit n, so a layer index of 3 would give mask 8; an unassigned
			// camera skips the change.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}
}
