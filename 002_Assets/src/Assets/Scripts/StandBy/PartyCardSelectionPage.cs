/*
 * A party card selection page that blocks NGUI input on open during the first party selection
 * tutorial and restores it 0.8 seconds after each resume.
 */
using UnityEngine;
using System.Collections;
using System.Runtime;
using Daldatra;

public class PartyCardSelectionPage : PageRoot
{
	public Camera NGUICamera;
	#region default

	protected override void onOpen(params object[] parameters)
	{
		// Outside the first party selection the mask is not touched, so input stays as the
		// UICamera was already set.
		if( NGUICamera != null && TutorialManager.IsFirstPartySelect() )
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = ( 1 << Config.LAYER_NONE );
		}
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
	void OnGUI()
	{
	}

	/// <summary>
	/// The restore sets the LAYER_DEFAULT bit whether or not onOpen cleared it.
	/// </summary>
	IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds( 0.8f );
		if( NGUICamera != null )
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = ( 1 << Config.LAYER_DEFAULT );
		}
	}
	#endregion default
}
