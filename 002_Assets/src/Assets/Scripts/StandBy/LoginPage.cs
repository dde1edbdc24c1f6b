/*
 * A login page that starts the MAT, Facebook and Parse services on open, plays the main theme, and
 * enables the continue and login buttons only for a user who is not banned. For a banned user both
 * buttons stay locked and PageSwitchManager shows the ban error.
 */
using UnityEngine;
using Daldatra;

public class LoginPage : PageRoot
{
	public BoxCollider ContinueButton;
	public BoxCollider LoginButton;

	/// <summary>
	/// Both colliders start disabled, so neither button can be tapped before onOpen has run the ban
	/// check.
	/// </summary>
	void Awake()
	{
		ContinueButton.enabled = false;
		LoginButton.enabled = false;
	}

	#region default

	protected override void onOpen(params object[] parameters)
	{
		MATManager mat = MATManager.Instance;
		mat.InitSDK();

		FacebookManager fb = FacebookManager.Instance;
		fb.InitSDK();

		// Only the Chartboost singleton is read here; no init call is made on it.
		ChartboostManager cb = ChartboostManager.Instance;

		ParseManager.Initialize();


		// A missing theme clip is skipped without logging, and the login flow continues.
		AudioClip bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "maintheme_full", true);
		if( bgm != null ) SoundManager.Instance.PlayBGM( bgm, true, true );

		// The colliders are locked again on every open, so a reopened page stays untappable until
		// the ban check below decides.
		ContinueButton.enabled = false;
		LoginButton.enabled = false;

		// Only this check decides the buttons' final state; the disabling inside the ban branch
		// repeats the values already set above.
		if( PageSwitchManager.Instance.IsBanUser() )
		{
			ContinueButton.enabled = false;
			LoginButton.enabled = false;
			PageSwitchManager.Instance.ShowBanUserError();
		}
		else
		{
			ContinueButton.enabled = true;
			LoginButton.enabled = true;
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
	#endregion default
}
