/*
 * Runs the account-migration entry screen: it reads an ID and a numeric password from two labels,
 * asks for confirmation, posts them to the server and shows the outcome. The confirm window holds
 * two panels, the option panel and the info panel, and each step chooses which one is visible.
 * Awake wires the buttons and records whether the previous page was the login page; OnEnable reads
 * that flag to bind Escape back to login. While a popup is open, the NGUI camera's event mask is
 * narrowed to the popup layer and the footer menu is put on the default layer. Cancel and close
 * put both back. After a successful migration, closing the info panel logs out, logs in again and
 * then switches to the login page.
 */
using UnityEngine;

public class MenuMigrationEnterPageController : UIControllerBase {

	//設定されていない場合は、エラーが発生しないように、Nullチェックを必ず実装しましょう。
	#region 引き継ぎ画面内のUIButtonへのアサイン

	public static bool IS_FROM_TOP_PAGE = true;

	public GameObject PubPageButton;

	public GameObject StartButton;

	public GameObject ReturnButton;//戻る

	public GameObject ConfirmWindow;

	public GameObject OKButton;

	public GameObject CancelButton;

	public GameObject OptionPopup;

	public GameObject InfoPopup;

	public GameObject FinishInfoButton;

	public UILabel OptionPopupTitleLabel;

	public UILabel InfoHint;
	public UILabel InfoTitleLabel;


	public UILabel OptionPopupHintLabel;

	public UILabel InputIDLabel;

	public UILabel InputPWLabel;

	public UnityEngine.Camera NGUICamera;

	public GameObject PopupWindow;

	/// <summary>
	/// Set only by a successful migration result, then read and cleared when the info panel is
	/// closed, so closing an error message never triggers the logout and relogin.
	/// </summary>
	private bool IsAfterMigration = false;
	
	#endregion

	#region SetEventMethod

	/// <summary>
	/// Captured once in Awake, so every later OnEnable uses the history as it was when this object
	/// woke.
	/// </summary>
	private bool historyTop = false;
	private void Awake() {
			//引き継ぎトップページの公開ページボタンへのイベントの追加
		if (PubPageButton != null) {
			// Each handler is given by its method name as a string, so these strings must match
			// the public methods below.
			RegistUIButton(PubPageButton, "OnPubPageButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}

			//引き継ぎトップページの開始するボタンへのイベントの追加
		if (StartButton != null) {
			RegistUIButton(StartButton, "OnStartButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}

			//ポップアップウインドウのOKボタンへのイベントの追加
		if (OKButton != null) {
			RegistUIButton(OKButton, "OnOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}

			//引き継ぎトップページの戻るボタンへのイベントの追加
		if (ReturnButton != null) {
			RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}

			//ポップアップウインドウのキャンセルボタンへのイベントの追加
		if (CancelButton != null) {
			RegistUIButton(CancelButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}

			//ポップアップウインドウのフィニッシュボタンへのイベントの追加
		if (FinishInfoButton != null) {
			RegistUIButton(FinishInfoButton, "OnFinishInfoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}

		if (IS_FROM_TOP_PAGE) {
				ReturnButton.SetActive(true);
				PubPageButton.SetActive(false);
		}

		// PeekHistory reads the top history entry without removing it.
		if (PageRoot.PeekHistory() == "login_page" ) {
			historyTop = true;
		}


	}

	#endregion		//SetEventMethod

	#region Override

	void OnEnable() {
			//テクスチャの差し替え
		SetAtlasTexture();
		//テキストの差し替え
		SetLabelText();

		// Escape leads back to login only when this page was opened from the login page.
		if (historyTop ) { 
			RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, () => {
				Singleton<PageSwitchManager>.Instance.SwitchPage(
					"login_page",
					PageSwitchManager.Effect.Loading,
					PageSwitchManager.LoadType.Clean,
					new LoginPagePretask(true)
				);
			});
		}
	}
	#endregion

	#region ButtonPush

	public void OnPubPageButtonClicked() {
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"menu_migration_publication_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new MenuMigrationPublicationPretask()
		);
	}

	public void OnReturnButtonClicked() {
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"login_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new LoginPagePretask(true)
		);
		// The history entry is popped after the switch to login is requested.
		PageRoot.PopHistory(true);
	}
	/// <summary>
	/// Sends the label texts as a MigrationReq to "/migration/exec/"; the answer arrives in
	/// OnReceiveMigrationResult.
	/// </summary>
	public void OnOKButtonClicked() {
		ConfirmWindow.SetActive(false);

		var req = new MigrationReq(InputIDLabel.text, InputPWLabel.text);
		var api = MsgPackDataAPI.CreatePostConnection<MigrationReq, EmptyRes>("/migration/exec/", req, OnReceiveMigrationResult);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(api);

		if (NGUICamera != null) {
			// Shifting 1 by the layer index builds a one-bit mask, so the Default layer (index 0)
			// gives a mask of 1 and the page takes input again.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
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

	public void OnFinishInfoButtonClicked() {
		// Closing also resets the window so the option panel is visible for the next confirmation.
		CloseInfoPopupWindow ();
		if(IsAfterMigration)
		{
			IsAfterMigration = false;
			Singleton<LoginManager>.Instance.Logout();
			// The callback is added before ReLogin so that finishing the login reaches
			// OnFinishLogin.
			Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(OnFinishLogin);
			Singleton<LoginManager>.Instance.ReLogin();
		}
	}
	
	void OnFinishLogin()
	{
		//通知イベントのリセット
		Singleton<ConnectionTaskManager>.Instance.ResetReceiveEvent();
		
		//ログイン画面に移動
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"login_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new LoginPagePretask(true)
			);
	}
	
	void CloseInfoPopupWindow()
	{
		// Acts only when all three windows are assigned; otherwise neither the panels, the mask
		// nor the footer layer change.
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
	private void OnReceiveMigrationResult(EmptyRes res)
	{
		// Both branches show the info panel and bind Escape to the finish handler; only success
		// sets IsAfterMigration, so only success leads to the relogin.
		if (res.header.IsSuccess()) {
			ConfirmWindow.SetActive(true);
			InfoPopup.SetActive(true);
			OptionPopup.SetActive (false);
			InfoTitleLabel.text = Daldatra.Localization.getText("text_migrate_done");
			// The localized text is formatted with the platform newline as its first argument.
			InfoHint.text = System.String.Format (Daldatra.Localization.getText("msg_migrate_done"), System.Environment.NewLine );
			IsAfterMigration = true;
			RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnFinishInfoButtonClicked);
			if (NGUICamera != null) {
				NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			}
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			ConfirmWindow.SetActive(true);
			InfoPopup.SetActive(true);
			OptionPopup.SetActive (false);

			RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnFinishInfoButtonClicked);
			// On failure the server's error message is shown after ReplaceNewLine handles its "nl"
			// markers.
			InfoHint.text = UILabelUtility.ReplaceNewLine( res.header.errorMessage,"nl");
			if (NGUICamera != null) {
				NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			}
		}
		// The footer stays on the default layer until cancel or close restores it.
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}
	public void OnStartButtonClicked() {
		string inputID = InputIDLabel.text;
		string inputPW = InputPWLabel.text;

		int result;
		// The password must parse as an int and the ID must be non-empty: "12a4" shows the ID
		// error panel, while "1234" with ID "abc" opens confirmation. The default parse also
		// accepts a leading sign or surrounding whitespace.
		if (!(int.TryParse(inputPW, out result )) || string.IsNullOrEmpty(inputID)) {
			ConfirmWindow.SetActive(true);
			InfoPopup.SetActive(true);
			OptionPopup.SetActive (false);

			RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnFinishInfoButtonClicked);
			InfoHint.text = System.String.Format(Daldatra.Localization.getText("msg_migrate_id_error"), System.Environment.NewLine);
			if (NGUICamera != null) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			}

		} else {
			ConfirmWindow.SetActive(true);
			InfoPopup.SetActive(false);
			OptionPopup.SetActive (true);

			// In the confirmation panel Escape acts as cancel, unlike the error panel, where it
			// closes the info panel.
			RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnCancelButtonClicked);
			OptionPopupTitleLabel.text = Daldatra.Localization.getText("text_migrate_confirm");

			OptionPopupHintLabel.text = System.String.Format(Daldatra.Localization.getText("msg_migrate_confirmation"));
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}
	#endregion
}
