/*
 * A party edit page that, one second after each resume, restores input on two NGUI cameras:
 * MainCamera to the LAYER_DEFAULT bit and Front2DCamera to the LAYER_FRONT2D bit.
 */
using UnityEngine;
using System.Collections;
using System.Runtime;
using Daldatra;

public class PartyEditPage : PageRoot
{
	public Camera MainCamera;
	public Camera Front2DCamera;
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
		StartCoroutine( EnableCamera() );
	}

	IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds( 1.0f );
		if (MainCamera != null)
		{	
			// The GetComponent result is used directly, so each assigned camera must carry a
			// UICamera component.
			MainCamera.GetComponent<UICamera>().eventReceiverMask = ( 1 << Config.LAYER_DEFAULT );
		}
		// Each camera is checked on its own, so an unassigned MainCamera does not stop
		// Front2DCamera from being restored.
		if (Front2DCamera != null)
		{	
			Front2DCamera.GetComponent<UICamera>().eventReceiverMask = ( 1 << Config.LAYER_FRONT2D );
		}
	}
	#endregion default
}
