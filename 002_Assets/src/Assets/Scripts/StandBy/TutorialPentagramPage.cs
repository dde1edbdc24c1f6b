/*
 * A tutorial pentagram page that plays bgm_home on open, or logs a localized error when the clip
 * cannot be loaded from the bgm bundle.
 */
using UnityEngine;
using Daldatra;

public class TutorialPentagramPage : PageRoot
{

	protected override void onOpen(params object[] parameters)
	{
		AudioClip bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_home", true);
		if( bgm == null )
		{
			Debug.LogError( Localization.getText( "debug_13_11" ) );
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
	}
}
