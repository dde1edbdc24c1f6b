/*
 * Drives the terms-of-use page. Awake binds each assigned button to its handler, Start finds a
 * NetUIController if none was assigned, and OnEnable refreshes the title art and text. Accept and
 * Refuse open the shared AgreementWindow in two layouts: Yes/No buttons with the accept label, or
 * a return button with the refuse label. Both narrow NGUI input to the 2dPOPUP layer. Each way of
 * closing the window restores the Default layer, and Yes also stores the agreement flag in
 * PlayerPrefs and switches to the login page.
 */
using UnityEngine;

// 利用規約のInfoButton、Accept、Refuseを処理するクラス
public class UserAgreementPageController : UIControllerBase
{
	[SerializeField] public UICamera NGUICamera;

	[SerializeField] public NetUIController NetUICon;

	// 利用規約オブジェクトのボタン
	[SerializeField] public GameObject AgreementDetailButton;

	// Acceptボタン
	[SerializeField] public GameObject AcceptButton;

	// Refuseボタン
	[SerializeField] public GameObject RefuseButton;

	// 利用規約オブジェクト
	[SerializeField] public GameObject AgreementWindow;

	// AgreementWindowの中のYesボタン（承諾後、ユーザにメッセージを出す）
	[SerializeField] public GameObject PopupYesButton;

	// AgreementWindowの中のNOボタン（メッセージウィンドウを消す）
	[SerializeField] public GameObject PopupNoButton;

	// AgreementWindowの中のReturnボタン(Accept前のウィンドウに戻る)
	[SerializeField] public GameObject PopupReturnButton;

	// AgreementWindowの中のGetテキストオブジェクトやメッセージテキストオブジェクト
	[SerializeField] public GameObject AcceptLabel;
	[SerializeField] public GameObject RefuseLabel;

	//----------------------------------------------------------------------------------------------------------
	// 関数
	//----------------------------------------------------------------------------------------------------------
	// 起動
	void Awake()
	{
		// 利用規約オブジェクトのボタン
		if (AgreementDetailButton != null)
		{
			RegistUIButton(AgreementDetailButton, "OnAgreementDetailButtonClicked");
		}

		// Accept
		if (AcceptButton != null)
		{
			RegistUIButton(AcceptButton, "OnAcceptButtonClicked");
		}

		// Refuse
		if (RefuseButton != null)
		{
			RegistUIButton(RefuseButton, "OnRefuseButtonClicked");
		}

		// 利用規約オブジェクトの中の「はい」ボタン
		if (PopupYesButton != null)
		{
			RegistUIButton(PopupYesButton, "OnPopupYesButtonClicked");
		}

		// 利用規約オブジェクトの中の「いいえ」ボタン
		if (PopupNoButton != null)
		{
			RegistUIButton(PopupNoButton, "OnPopupNoButtonClicked");
		}
		
		// 利用規約オブジェクトの中の「このウィンドウを閉じる」ボタン
		if (PopupReturnButton != null)
		{
			RegistUIButton(PopupReturnButton, "OnPopupReturnButtonClicked");
		}
	}

	// 最初
	void Start()
	{
		if (NetUICon == null)
		{
			// This falls back to a scene search when the inspector reference is empty.
			// OnAgreementDetailButtonClicked does nothing while this reference stays null.
			NetUICon = FindObjectOfType<NetUIController>();
		}
	}

	// 有効化
	void OnEnable()
	{
		// These run on every activation, not just once, so the title art and text are refreshed
		// each time the page is shown.
		SetAtlasTexture();
		SetLabelText();
	}

	// Acceptの処理
	public void OnAcceptButtonClicked()
	{
		PopupYesButton.SetActive(true);
		PopupNoButton.SetActive(true);
		PopupReturnButton.SetActive(false);
		AcceptLabel.SetActive(true);
		RefuseLabel.SetActive(false);
		AgreementWindow.SetActive(true);

		// イベント受付マスク変更
		if (NGUICamera != null)
		{
			// eventReceiverMask is a layer bitmask. Setting only the 2dPOPUP bit lets the popup's
			// buttons receive clicks while the page buttons behind it do not.
			NGUICamera.eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
		}
	}

	// Refuseの処理
	public void OnRefuseButtonClicked()
	{
		PopupYesButton.SetActive(false);
		PopupNoButton.SetActive(false);
		PopupReturnButton.SetActive(true);
		AcceptLabel.SetActive(false);
		RefuseLabel.SetActive(true);
		AgreementWindow.SetActive(true);

		// イベント受付マスク変更
		if (NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
		}
	}

	//利用規約の「このウィンドウを閉じる」ボタン
	public void OnPopupReturnButtonClicked()
	{
		AgreementWindow.SetActive(false);

		// イベント受付マスク変更
		if (NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
		}
	}

	//利用規約の「いいえ」ボタン
	public void OnPopupNoButtonClicked()
	{
		AgreementWindow.SetActive(false);

		// イベント受付マスク変更
		if (NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
		}
	}

	//利用規約の「はい」ボタン
	public void OnPopupYesButtonClicked()
	{
		// 利用規約の同意状態を書き込んで次の処理へ
		PlayerPrefs.SetInt("UserAgreement", 1);
		// Save writes the flag to storage at once instead of waiting for the application to quit.
		PlayerPrefs.Save();

		AgreementWindow.SetActive(false);

		// イベント受付マスク変更
		if (NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
		}

		// 次のシーンへ
		Singleton<PageSwitchManager>.Instance.SwitchPage("login_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new LoginPagePretask(true));
	}

	// 利用規約のInfoButtonの処理
	public void OnAgreementDetailButtonClicked()
	{
		if (NetUICon != null && NGUICamera != null)
		{
			GameObject NetUI = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController WebviewUICon = NetUI.GetComponent<WebviewUIController>();
			WebviewUICon.SetFrameActive(true);
			
			// While the webview is open, NGUI events go only to the Config.LAYER_NONE layer. The
			// close callback sets them back to Config.LAYER_DEFAULT.
			NGUICamera.eventReceiverMask = (1 << Config.LAYER_NONE);

			// The delegate captures this controller's fields and runs when the webview closes. It
			// also hides the agreement popup if that popup is still active.
			WebviewUICon.CloseCallback = delegate(){
				// events
				NGUICamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);

				// The following code seems like dismissing the agreement pop-up after we Canceled out the webview.
				if (AgreementWindow.activeSelf == true)
				{
					AgreementWindow.SetActive(false);
				}
			};

			WebviewUICon.LabelTitle.text = WebviewConfig.MENU_SERVICE_RULE_TEXT;

			WebviewLoader WebkitCon = WebviewUICon.GetComponent<WebviewLoader>();
			WebkitCon.SetMargins(12, 68, 18, 20);
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_SERVICE_RULE);
		}
	}
}
