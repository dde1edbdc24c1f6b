/*
 * A tutorial opening page that loads maintheme_full and, when found, stops the current music and
 * then plays the theme with false as PlayBGM's second argument, where the other pages pass true.
 */
using UnityEngine;
using Daldatra;

public class TutorialOpeningPage : PageRoot
{

	protected override void onOpen(params object[] parameters)
	{
		AudioClip bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "maintheme_full", true);
		// On a missing clip the current music is not stopped, since StopBGM runs only in the
		// success branch.
		if( bgm == null )
		{
			Debug.LogError( Localization.getText( "debug_13_11" ) );
		}
		else
		{
			SoundManager.Instance.StopBGM(false);
			SoundManager.Instance.PlayBGM( bgm, false, true );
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
