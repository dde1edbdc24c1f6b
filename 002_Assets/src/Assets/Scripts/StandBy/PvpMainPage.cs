/*
 * A PvP main page that plays bgm_home on open, logging a localized error if the clip cannot be
 * loaded. One second after each resume it restores input on its main and front 2D NGUI cameras.
 */
using UnityEngine;
using System.Collections;
using Daldatra;

public class PvpMainPage : PageRoot
{
	public Camera MainCamera;
	public Camera Front2DCamera;

	protected override void onOpen(params object[] parameters)
	{
		AudioClip bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_home", true);
		if( bgm == null )
		{
			// The error text comes from the localization key; the page goes on opening without
			// music.
			Debug.LogError( Localization.getText( "debug_15_5" ) );
		}
		else
		{
			SoundManager.Instance.PlayBGM( bgm, true, true );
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

	IEnumerator EnableCamera()
	{
		// Each mask holds a single bit, so MainCamera then receives only LAYER_DEFAULT events and
		// Front2DCamera only LAYER_FRONT2D events.
		yield return new WaitForSeconds( 1.0f );
		if (MainCamera != null)
		{	
			MainCamera.GetComponent<UICamera>().eventReceiverMask = ( 1 << Config.LAYER_DEFAULT );
		}
		if (Front2DCamera != null)
		{	
			Front2DCamera.GetComponent<UICamera>().eventReceiverMask = ( 1 << Config.LAYER_FRONT2D );
		}
	}
}
