/*
 * Drives the friend request popup over the battle screen as a two-step flow held in state: CONFIRM
 * shows OK, Cancel, the friend background and the confirm text, while COMMIT shows only the Home
 * button and the commit text. Enabling the object, or calling ShowPopUpPanel, resets to CONFIRM,
 * redraws the layout and points the NGUI camera's events at the popup layer. Disabling it, or
 * pressing Cancel in CONFIRM, hides the panel and points events back at Default. OK moves CONFIRM
 * to COMMIT, and Home leaves for the home page.
 */
using UnityEngine;

public class BattleApplyFriendPageController : UIControllerBase 
{

    public Camera NGUICamera;
	/// <summary>
	/// フレンド申請・はいボタン.
	/// </summary>
	public GameObject OKButton; 
	/// <summary>
	/// フレンド申請・いいえボタン.
	/// </summary>
	public GameObject CancelButton;
	/// <summary>
	/// フレンド申請・ホーム
	/// </summary>
	public GameObject HomeButton;
	/// <summary>
	/// DEMO用.
	/// </summary>
	public GameObject PopUpPanel;
	/// <summary>
	/// フレンドの後ろの画像.
	/// </summary>
	public GameObject FriendBG;

	/// <summary>
	/// Each button handler changes this state first and then calls ApplyButtonActivity and
	/// ApplyText, which both switch on it to decide which objects are visible.
	/// </summary>
	public enum ApplyState
	{
		STATE_CONFIRM = 0,
		STATE_COMMIT
	}
	;

	public GameObject ConfirmText;

	public GameObject CommitText;

	public ApplyState state ;


	void Awake()
	{
		if(OKButton != null)
			RegistUIButton(OKButton, "OnOKButtonClicked", UIButtonMessage.Trigger.OnClick);
		if(CancelButton != null)
			RegistUIButton(CancelButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick);
		if(HomeButton != null)
			RegistUIButton(HomeButton, "OnHomeButtonClicked", UIButtonMessage.Trigger.OnClick);
		
	}

	void OnEnable()
	{
		state = ApplyState.STATE_CONFIRM;
		ApplyButtonActivity ();
		ApplyText ();

		SetAtlasTexture(false);
		SetLabelText(false);

		//ボタン押す前にバトルページのポーズボタンが押されないように。
		PopUpPanel.SetActive(false);
		// Turning the panel off and back on makes its own disable and enable handlers run even
		// when it was already active.
		PopUpPanel.SetActive(true);

		//Set Back Button Game
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape,OnCancelButtonClicked);

		if(NGUICamera != null)
		{
			// The mask is a single bit for that layer, so only objects on the popup layer receive
			// NGUI events while the popup is open.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
	}

	void OnDisable()
	{
		state = ApplyState.STATE_CONFIRM;

		//ボタン押す前にバトルページのポーズボタンが押されないように。
		PopUpPanel.SetActive(false);


		if(NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
	}
	
	public void ShowPopUpPanel()
	{
		OnEnable();
	}
	
	public void UnShowPopUpPanel()
	{
		OnDisable();
	}

	public void OnHomeButtonClicked()
	{
		// ホームページに遷移する
		Singleton<PageSwitchManager>.Instance.SwitchPage("home_page",PageSwitchManager.Effect.Loading,PageSwitchManager.LoadType.Normal,new HomePagePretask(true));
	}

	public void OnOKButtonClicked()
	{

		// For example, a first OK press in CONFIRM switches to COMMIT, so the redraw below hides
		// OK, Cancel and FriendBG and shows Home and CommitText; a press while in COMMIT keeps
		// COMMIT.
		switch (state) 
		{
			//確認画面の時
						case ApplyState.STATE_CONFIRM:
								state = ApplyState.STATE_COMMIT;
								break;
				//画像送信の時
		case ApplyState.STATE_COMMIT:
			break;
		}

		ApplyButtonActivity ();
		ApplyText ();
	}

	public void OnCancelButtonClicked()
	{
		switch (state) 
		{
				//確認画面の時
				case ApplyState.STATE_CONFIRM:

			// State stays CONFIRM here, so the redraw below keeps the confirm layout ready for the
			// next time the panel opens.
			PopUpPanel.SetActive(false);

			if(NGUICamera != null)
			{
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
			}
						break;
				//画像送信の時
				case ApplyState.STATE_COMMIT:
						break;
		}


		ApplyButtonActivity ();
		ApplyText ();
	}



	public void ApplyButtonActivity()
	{
		switch (state) 
		{
			case ApplyState.STATE_CONFIRM:
							OKButton.SetActive (true);
							CancelButton.SetActive (true);
							HomeButton.SetActive (false);
						FriendBG.SetActive (true);
						break;

			case ApplyState.STATE_COMMIT:
							OKButton.SetActive (false);
							CancelButton.SetActive (false);
							HomeButton.SetActive (true);
						FriendBG.SetActive (false);
						break;
		}

	}

	public void ApplyText()
	{
		switch (state) 
		{
			case ApplyState.STATE_CONFIRM:
				ConfirmText.SetActive(true);
				CommitText.SetActive(false);
				break;

			case ApplyState.STATE_COMMIT:
				ConfirmText.SetActive(false);
				CommitText.SetActive(true);
				break;

		}
	}
}
