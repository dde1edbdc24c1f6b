/*
 * Unit selection page that runs the same setup on open and on resume. It schedules the delayed
 * camera mask change, then configures and initialises a child UnitTopPageController when a
 * UnitTopPretask arrives as the first parameter.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// ユニット選択画面
/// </summary>
public class UnitTopPage : PageRoot
{
	public Camera NGUICamera;

	#region 標準メソッド
	protected override void onOpen(params object[] parameters)
	{
		onResume(parameters);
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

		// 設定を指定する
		UnitTopPageController pageController = GetComponentInChildren<UnitTopPageController>();
		// Null, empty or non-UnitTopPretask parameters give null and skip configuration, but the
		// camera coroutine has already been started.
		UnitTopPretask taskParam = (parameters != null && parameters.Length > 0) ? parameters[0] as UnitTopPretask : null;
		if( pageController != null && taskParam != null)
		{
			// Select gives PageSettings 3 and other modes give 0. The field is static, so the
			// value is shared across controller instances, and it is set before Init is called.
			switch(taskParam.ListMode)
			{
			case UnitTopPretask.Mode.Select:
				UnitTopPageController.PageSettings				= 3;
				break;
			default:
				UnitTopPageController.PageSettings				= 0;
				break;
			}
			pageController.Init();
		}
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
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}
}
