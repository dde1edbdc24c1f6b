/*
 * A summon top page that plays bgm_kingdom during the first normal summon and bgm_home otherwise,
 * logging a localized error if the chosen clip cannot be loaded.
 */
using UnityEngine;
using Daldatra;

public class SummonTopPage : PageRoot
{
	protected override void onOpen(params object[] parameters)
	{
		string bgmName = string.Empty;

		// Both branches assign a name, so the empty starting value never reaches the asset lookup.
		if (TutorialManager.IsFirstNormalSummon())
			bgmName = "bgm_kingdom";
		else
			bgmName = "bgm_home";

		AudioClip bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", bgmName, true);
		if( bgm == null )
		{
			Debug.LogError( Localization.getText( "debug_15_6" ) );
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
	void OnGUI()
	{
	}

}
