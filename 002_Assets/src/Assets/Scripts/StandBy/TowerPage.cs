/*
 * A tower page that, on open, plays bgm_home from the bgm asset bundle or logs a localized error
 * when that clip is missing.
 */
using UnityEngine;
using System.Runtime;

using Daldatra;

public class TowerPage : PageRoot
{
	public Camera NGUICamera;
	protected override void onOpen(params object[] parameters)
	{
		BattleSelectedModel model = BattleSelectedModel.Get();
		AudioClip bgm;
		
		
		// The clip name is fixed here and does not depend on the selected battle.
		bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_home", true);
		if( bgm == null )
		{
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
	}
}
