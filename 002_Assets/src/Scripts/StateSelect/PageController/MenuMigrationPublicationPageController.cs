/*
 * Runs a page where the player sets a password and then sees, copies or reissues an ID, all backed
 * by the MigrationInfoModel held in DataBase. OnEnable reads that model and picks the password
 * window or the ID window. The publication and reset buttons only open a confirmation popup and
 * set a pending flag; OnOKButtonClicked reads the flag and sends the matching server request, and
 * the response callbacks update the model and the windows. While any popup is open, the NGUI
 * camera only delivers events to the popup layer and the footer menu is moved to the default
 * layer; each close path puts both back.
 */
using UnityEngine;

public class MenuMigrationPublicationPageController : UIControllerBase {
	
	//設定されていない場合は、エラーが発生しないように、Nullチェックを必ず実装しましょう。
	#region 引き継ぎ公開ページ内のUIButtonへのアサイン

	public GameObject EnterPageButton;

	public GameObject PublicationButton;

	public GameObject ToMenuButton;//メニューへ遷移

	public GameObject ReturnButton;//戻る

	public UILabel InputPWLabel;

	public UILabel InputRePWLabel;

	public UILabel IDLabel;

	public UILabel OptionPopupTitleLabel;

	public UILabel InfoHint;

	public UILabel OptionPopupHintLabel;

	public GameObject IDWindow;

	public GameObject PWWindow;
	
	public GameObject ConfirmWindow;

	public GameObject OKButton;

	public GameObject CancelButton;

	public GameObject OptionPopup;

	public GameObject InfoPopup;

	public GameObject FinishInfoButton;

	public GameObject IDResetButton;

	public GameObject IDCopyButton;

	public UnityEngine.Camera NGUICamera;
	#endregion

	/// <summary>
	/// Reloaded on every OnEnable; when DataBase holds no model, the windows keep whatever state
	/// they already had.
	/// </summary>
	private MigrationInfoModel MigrationInfo;

	/// <summary>
	/// Set only by a successful reset response and cleared by OnFinishInfoButtonClicked, which
	/// re-runs OnEnable so the windows match the model just stored.
	/// </summary>
	private bool IsAfterResetId;

	/// <summary>
	/// Pending-action flag read by OnOKButtonClicked, which checks it before IsBeforeResetId, so if
	/// both are true only the password request is sent; OnCancelButtonClicked leaves both flags
	/// unchanged.
	/// </summary>
	private bool IsBeforeSetPW;

	private bool IsBeforeResetId;

	#region SetEventMethod

	private void Awake() {
		//引き継ぎ公開ページの引き継ぎページボタンへのイベントの追加
	if (EnterPageButton != null) {
	RegistUIButton(EnterPageButton, "OnEnterPageButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
	}
		//引き継ぎ公開ページの公開ボタンへのイベントの追加
	if (PublicationButton != null) {
	RegistUIButton(PublicationButton, "OnPublicationButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
	}
		//引き継ぎ公開ページのメニューボタンへのイベントの追加
	if (ToMenuButton != null) {
	RegistUIButton(ToMenuButton, "OnMenuButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
	}
		//引き継ぎ公開ページの戻るボタンへのイベントの追加
	if (ReturnButton != null) {
	RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
	}
		//ポップアップウインドウのOKボタンへのイベント追加
		if (OKButton != null) {
			RegistUIButton(OKButton, "OnOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		
		//ポップアップウインドウのキャンセルボタンへのイベントの追加
		if (CancelButton != null) {
			RegistUIButton(CancelButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}

		//ポップアップウインドウのフィニッシュボタンへのイベントの追加
		if (FinishInfoButton != null) {
			RegistUIButton(FinishInfoButton, "OnFinishInfoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f,"close01");
		}

		//引き継ぎ公開ページの引き継ぎIDコピーボタンへのイベントの追加
		if (IDCopyButton != null) {
			RegistUIButton(IDCopyButton, "OnIDCopyButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f,null);
		}

		//引き継ぎ公開ページの引き継ぎID再発行ボタンへのイベントの追加
		if (IDResetButton != null) {
			RegistUIButton(IDResetButton, "OnIDResetButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f,null);
		}

		// ReturnButton is only ever activated here, never hidden by this class.
		if (MenuMigrationEnterPageController.IS_FROM_TOP_PAGE) {
			ReturnButton.SetActive(true);
		}
	}
	#endregion
	
	#region Override
	/// <summary>
	/// Runs each time the page object becomes active, and is also called directly from
	/// OnFinishInfoButtonClicked after an ID reset.
	/// </summary>
	void OnEnable() {
		//テクスチャの差し替え
		SetAtlasTexture();
		//テキストの差し替え
		SetLabelText();

		MigrationInfo = Singleton<DataBase>.Instance.GetModel<MigrationInfoModel>() ;
		if (MigrationInfo == null) {
			return ;
		}

		// Both IDs present shows the ID with the reset button visible but unclickable (collider
		// off, sprite grey); only the data ID present leaves reset usable; no data ID shows the
		// password window instead.
		if (!(string.IsNullOrEmpty(MigrationInfo.migrationLog.migrationId))
			&& !(string.IsNullOrEmpty(MigrationInfo.migrationData.migrationId))
		    ) {
			PWWindow.SetActive(false);
			IDWindow.SetActive(true);
			IDResetButton.SetActive(true);
			IDResetButton.collider.enabled = false;
			IDResetButton.GetComponentInChildren<UISprite>().color = Color.gray;

			IDLabel.text = MigrationInfo.migrationData.migrationId;
		} else if (!(string.IsNullOrEmpty(MigrationInfo.migrationData.migrationId))){
			PWWindow.SetActive(false);
			IDWindow.SetActive(true);
			IDResetButton.SetActive(true);
			IDLabel.text = MigrationInfo.migrationData.migrationId;
		
		} else {
			PWWindow.SetActive(true);
			IDWindow.SetActive(false);
		}
	}
	#endregion
	
	#region ButtonPush
	public void OnEnterPageButtonClicked() {

		// Leaves for the enter page with the Loading effect and Clean load type, as
		// OnReturnButtonClicked does for the login page.
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"menu_migration_enter_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			null
			);
	}

	public void OnReturnButtonClicked() {
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"login_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			null
			);
	}

	public void OnIDCopyButtonClicked() {

		// Nothing is copied and no popup opens when the label is missing or empty.
		if ( IDLabel != null && !string.IsNullOrEmpty(IDLabel.text)) {

			UIControllerUtility.CopyToClipBoard(IDLabel.text);

			if (NGUICamera != null) {
				// The mask is a single-bit layer mask, so for example layer 9 gives 512 and only
				// objects on that layer receive taps, blocking the page behind the popup.
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			}
			ConfirmWindow.SetActive(true);
			InfoPopup.SetActive(true);
			OptionPopup.SetActive (false);
			// The message gets a newline as {0} and the clipboard contents read back through
			// NGUITools as {1}, not the label text itself.
			InfoHint.text = System.String.Format(Daldatra.Localization.getText("msg_migrate_id_copy"), System.Environment.NewLine, NGUITools.clipboard);
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
			// Lets the device's escape button close this info popup through
			// OnFinishInfoButtonClicked.
			RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnFinishInfoButtonClicked);
		}
	}
	

	/// <summary>
	/// Only asks for confirmation; the reset request is sent later by OnOKButtonClicked because
	/// IsBeforeResetId is set below.
	/// </summary>
	public void OnIDResetButtonClicked() {

		ConfirmWindow.SetActive(true);
		InfoPopup.SetActive(false);
		OptionPopup.SetActive (true);
		OptionPopupTitleLabel.text = Daldatra.Localization.getText("text_migrate_id_reset");
		OptionPopupHintLabel.text = System.String.Format(Daldatra.Localization.getText("msg reset_id_confirmation"),System.Environment.NewLine);
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}
		
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
		
		IsBeforeResetId = true;
	}
	
	public void OnCancelButtonClicked() {
		if (ConfirmWindow != null) {
			ConfirmWindow.SetActive(false);
		}
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}
	
	/// <summary>
	/// The popup is hidden before dispatching, and at most one request is started per click; when
	/// ConfirmWindow is null no request is sent but the input mask and footer are still restored.
	/// </summary>
	public void OnOKButtonClicked() {
		if (ConfirmWindow != null) {
			
			ConfirmWindow.SetActive(false);
			if ( IsBeforeSetPW ) {

				// Sends the password label text, which OnPublicationButtonClicked checked before
				// setting IsBeforeSetPW.
				var password = new MigrationPasswordReq( InputPWLabel.text );
				
				MsgPackDataAPI api = MsgPackDataAPI.CreatePostConnection<MigrationPasswordReq, MigrationInfoRes>("/migration/set/",password, OnReceiveMigrationInfo);
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
				
				IsBeforeSetPW = false;
			}
			else if ( IsBeforeResetId ) {
				
				
				// The reset call carries no request body, unlike the password post above.
				MsgPackDataAPI api_common = MsgPackDataAPI.CreateConnection<MigrationInfoRes>("/migration/reset", OnReceiveResetMigrationInfo);
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api_common);
				
				IsBeforeResetId = false;
			} 
			
		}
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}
	
	public void OnFinishInfoButtonClicked() {
		// Closing leaves OptionPopup active and InfoPopup inactive, restores the camera mask and
		// footer, and only then handles the post-reset refresh.
		CloseInfoPopupWindow ();
		//全部終わってから　OnEnableが呼び出されてるよ
		if(IsAfterResetId) {
			OnEnable();//Activeなのにシーン切り替わってないから勝手にOnEnableが実行がトリガーされないから呼び出しておこう。
			IsAfterResetId = false ;
		}
	}
	
	void CloseInfoPopupWindow()
	{
		// If any of the three popup objects is unassigned, nothing is hidden and the input mask is
		// not restored either.
		if (ConfirmWindow != null && OptionPopup != null && InfoPopup != null) {
			ConfirmWindow.SetActive (false);
			OptionPopup.SetActive (true);
			InfoPopup.SetActive (false);
			if (NGUICamera != null) {
				NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		}
	}
	
	
	public void OnPublicationButtonClicked() {


		string inputPW = InputPWLabel.text;
		string inputRePW = InputRePWLabel.text;
		
		// Registered before validation, so escape closes the popup in all three outcomes below.
		RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnFinishInfoButtonClicked);
		
		int result;
		// Both fields must parse as Int32 with default rules: empty text or "12a" fails, while
		// "-5" or " 7 " passes; the parsed value itself is discarded.
		if (!(int.TryParse(inputPW, out result )) || !(int.TryParse(inputRePW, out result ))) {
			ConfirmWindow.SetActive(true);
			InfoPopup.SetActive(true);
			OptionPopup.SetActive (false);
			
			InfoHint.text = System.String.Format(Daldatra.Localization.getText("msg_password_4numbers"), System.Environment.NewLine);
			if (NGUICamera != null) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			}
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
			
		} else if (inputPW != inputRePW) {
			
			ConfirmWindow.SetActive(true);
			InfoPopup.SetActive(true);
			OptionPopup.SetActive (false);
			
			InfoHint.text = Daldatra.Localization.getText("msg_password_not_match");
			if (NGUICamera != null) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			}
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
			

		} else {
			ConfirmWindow.SetActive(true);
			InfoPopup.SetActive(false);
			OptionPopup.SetActive (true);
			OptionPopupTitleLabel.text =Daldatra.Localization.getText("text_password_confirm");
			OptionPopupHintLabel.text = Daldatra.Localization.getText("msg_confirm_password");
			if (NGUICamera != null) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			}
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
			
			// Consumed by OnOKButtonClicked, which sends the password only after the player
			// confirms.
			IsBeforeSetPW = true;
		}
	}

	/// <summary>
	/// On success the new model is stored and IsAfterResetId makes closing the info popup re-run
	/// OnEnable; on failure the server's error message is shown and the stored model is not
	/// changed.
	/// </summary>
	void OnReceiveResetMigrationInfo( MigrationInfoRes res )
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<MigrationInfoModel>( res.migrationInfo ) ;

			ConfirmWindow.SetActive(true);
			InfoPopup.SetActive(true);
			OptionPopup.SetActive (false);
			InfoHint.text = Daldatra.Localization.getText("msg_id_reset_done");
			if (NGUICamera != null) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			}
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
			
			IsAfterResetId = true;
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			ConfirmWindow.SetActive(true);
			InfoPopup.SetActive(true);
			OptionPopup.SetActive (false);
			
			InfoHint.text = res.header.errorMessage;
			if (NGUICamera != null) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			}
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
		}
	}

	private void OnReceiveMigrationInfo(MigrationInfoRes res)
	{
		if (res.header.IsSuccess()) {
			// A success header with an empty log ID is still handled as a rejection: a message is
			// shown and the model is not stored.
			if (string.IsNullOrEmpty(res.migrationInfo.migrationLog.migrationId)) {
				ConfirmWindow.SetActive(true);
				InfoPopup.SetActive(true);
				OptionPopup.SetActive (false);
				InfoHint.text = Daldatra.Localization.getText("msg_password_4numbers_2");
				if (NGUICamera != null) {
					NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
				}
				FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
			} else {

				Singleton<DataBase>.Instance.SetModel<MigrationInfoModel>( res.migrationInfo ) ;

				// No popup is open on this path, so the camera goes straight back to the default
				// layer while the ID window opens with reset disabled, matching the first branch
				// of OnEnable.
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;

				PWWindow.SetActive(false);
				IDWindow.SetActive(true);
				IDLabel.text = res.migrationInfo.migrationData.migrationId;
				IDResetButton.SetActive(true);
				IDResetButton.collider.enabled = false;
				IDResetButton.GetComponentInChildren<UISprite>().color = Color.gray;
				FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
			}
		} else {
			// Failure is only logged; the confirmation popup was already closed by
			// OnOKButtonClicked, so the player sees no message.
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	#endregion
	
}
