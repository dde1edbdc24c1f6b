/*
 * A page that shuts off NGUI input while suspended and turns it back on one second after resume,
 * by switching the event receiver mask of the UICamera on NGUICamera between the LAYER_NONE and
 * LAYER_DEFAULT bits.
 */
using UnityEngine;
using System.Collections;

public class FriendNoticePage : PageRoot
{
	public Camera NGUICamera;
	
	#region default

	protected override void onOpen(params object[] parameters)
	{
	}
	
	protected override void onClose()
	{
	}
	
	protected override void onSuspend()
	{
		if (NGUICamera != null)
		{	
			// With only the LAYER_NONE bit in the mask, the UICamera sends no touch events to the
			// page's widgets while it is suspended.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = ( 1 << Config.LAYER_NONE );
		}
	}
	
	protected override void onResume(params object[] parameters)
	{
		// Unity will not start a coroutine on an inactive object, so the delayed re-enable runs
		// only while the page is active in the hierarchy.
		if( gameObject.activeInHierarchy ) StartCoroutine( EnableCamera() );
	}

	IEnumerator EnableCamera()
	{
		// WaitForSeconds uses scaled time, so a timeScale of zero would hold input off until time
		// resumes.
		yield return new WaitForSeconds( 1.0f );
		if (NGUICamera != null)
		{	
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = ( 1 << Config.LAYER_DEFAULT );
		}
	}
	#endregion default
	void OnGUI()
	{
	}
}
