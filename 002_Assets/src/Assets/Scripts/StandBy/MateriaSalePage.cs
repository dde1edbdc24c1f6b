/*
 * A sale page whose one behaviour is restoring NGUI input on resume: after one second,
 * NGUICamera's UICamera receives events on the LAYER_DEFAULT bit again.
 */
using UnityEngine;
using System.Collections;
using Daldatra;

public class MateriaSalePage : PageRoot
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
	}
	
	protected override void onResume(params object[] parameters)
	{
		// The coroutine is started on each resume, so several quick resumes queue several delayed
		// restores that all set the same mask.
		StartCoroutine( EnableCamera() );
	}
	
	IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds( 1.0f );
		if (NGUICamera != null)
		{	
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = ( 1 << Config.LAYER_DEFAULT );
		}
	}
	
	void OnGUI()
	{
	}
	#endregion default
}
