/*
 * A story menu page that, on open, loads the bgm_home clip from the bgm asset bundle and plays it.
 */
using UnityEngine;
using Daldatra;

public class MenuStoryPage : PageRoot
{

	protected override void onOpen(params object[] parameters)
	{
		AudioClip bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_home", true);
		// A clip that fails to load is skipped silently, with no error logged.
		if( bgm != null ) SoundManager.Instance.PlayBGM( bgm, true, true );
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
