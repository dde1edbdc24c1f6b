/*
 * Base for one step of the quest result sequence: subclasses override OnClick, IsSkip and Show. By
 * default Show activates the step and opens UI camera input to the 2D popup and default layers.
 * WaitAndGoNext invokes GoNext after a delay.
 */
using System;
using System.Collections;
using UnityEngine;

public class QuestResultStepController : UIControllerBase
{
	[HideInInspector]
	public QuestResultPageController resultPageController;

	/// <summary>
	/// Assigned from outside; invoking it while unassigned throws a NullReferenceException.
	/// </summary>
	public Action GoNext;

	public virtual void OnClick()
	{
	}

	public virtual bool IsSkip()
	{
		return false;
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask
			= (1 << Config.LAYER_2DPOPUP) | (1 << Config.LAYER_DEFAULT);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	#region コールバック

	protected IEnumerator WaitAndGoNext(float wait)
	{
		yield return new WaitForSeconds(wait);
		GoNext();
	}

	#endregion
}
