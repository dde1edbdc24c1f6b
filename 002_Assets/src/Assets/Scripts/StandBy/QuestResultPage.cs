/*
 * A quest result page that plays bgm_quest_result on open, or logs a localized error when that
 * clip cannot be loaded.
 */
using UnityEngine;
using Daldatra;

public class QuestResultPage : PageRoot
{

	protected override void onOpen(params object[] parameters)
	{
		AudioClip bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_quest_result", true);
		// When the clip is null, PlayBGM is not called, so nothing here changes the music already
		// playing.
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
