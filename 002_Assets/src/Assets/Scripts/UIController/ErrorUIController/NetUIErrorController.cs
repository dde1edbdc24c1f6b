/*
 * Shows a modal network-error dialog whose title, message and visible buttons are all picked from
 * ErrorNo when the object is enabled. OnEnable reads ErrorNo, ErrorMessage and CustomMessage only
 * once, so callers must set them before activating the object; OnDisable clears them again. Some
 * buttons act directly: going home, quitting the app, opening a support mail, or doing a full
 * logout and relogin for ERROR_LOGIN_ERROR. Others only set the public IsRetry, IsCancel or
 * IsRelogin flags, which other code polls; this class sets them to true and does not clear them
 * itself. A one-shot return callback can be attached with SetOnReturn.
 */
using Parse;
using Daldatra;
using System;
using UnityEngine;

/// <summary>
/// 通信エラーUIコントローラ です。
/// constが内部のエラーNo
/// </summary>
public class NetUIErrorController : UIControllerBase
{
	/// <summary>
	/// These numbers are matched in ShowCenterObject, getTitle and getMessage; any other ErrorNo
	/// falls to the default branches, which show the relogin and return-title buttons with the
	/// generic transmission message.
	/// </summary>
	public const int ERROR_DEFAULT				= 0;			// エラー
	public const int ERROR_RETRY				= 100;			// 通信リトライNグリッドでOK
	public const int ERROR_PERMANENT_FREEZE		= 241;			// 永久アカウントフリーズ
	public const int ERROR_TEMPORARY_FREEZE		= 242;			// アカウントフリーズ
	public const int ERROR_SURVEY_FREEZE		= 243;			// どっかの認証エラー
	public const int ERROR_PVP_STATUS			= 2001;			// PVPシーズン
	public const int ERROR_TOWER_STATUS			= 3001;			// TOWERシーズン
	public const int ERROR_API_STATUS			= 30000;		// ステータスフラグ
	public const int ERROR_LOGIN_FAILURE		= 100001;		// ログイン失敗
	public const int ERROR_LOGIN_ERROR			= 999999;		// 二重購入?とか
	public const int ERROR_ROOTED				= 666666;		// errror_rooted

	public GameObject CenterReturnButton;
	public GameObject CenterHomeButton;
	public GameObject CenterContactButton;

	public GameObject RightReloginButton;
	public GameObject RightReturnTitleButton;
	public GameObject RightAppQuitButton;

	public GameObject LeftRetryButton;			// リトライボタン
	public GameObject LeftReloginButton;		// ロギンボタン

	public GameObject Background;
	public GameObject CancelButton;

	public UILabel TitleLabel;					// [タイトル]@太字
	public GameObject CenterContactLabel;		// [不具合があります相談してください]
	public UILabel MessageLabel;				// [メッセージ]
	public Camera Cam;							// 最前面追加用ErrorUIカメラ

	/// <summary>
	/// Multicast: every handler added through SetOnReturn runs on the next click, and then the
	/// whole list is dropped.
	/// </summary>
	private event System.Action onCenterReturnButtonClicked;	// 共通のリターンボタン

	public int ErrorNo { get; set; }			// [エラーNo]
	public string ErrorMessage { get; set; }	// [エラーメッセージ]

	/// <summary>
	/// リトライ? はい か キャンセル を押した場合BasicConnectionUtilityのUpdate内でリトライ/リトライキャンセルに変更する
	/// </summary>
	public bool IsRetry = false;
	public bool IsCancel = false;

	/// <summary>
	/// ファイルからフォールバックレスポンスが適応された場合にリロードを行う
	/// </summary>
	public bool IsRelogin = false;
	
	public string CustomMessage { get; set; }

	#region UnityMethod
	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	private void Awake()
	{
		// Buttons missing in the prefab are skipped. RightReloginButton, LeftReloginButton and
		// RightReturnTitleButton all route to OnReloginButtonClicked, so returning to title
		// behaves exactly like relogin.
		if (CenterReturnButton != null)
		{
			RegistUIButton(this.CenterReturnButton, "OnCenterReturnButtonClicked");
		}
		if (CenterHomeButton != null)
		{
			RegistUIButton(this.CenterHomeButton, "OnCenterHomeButtonClicked");
		}
		if (LeftRetryButton != null)
		{
			RegistUIButton(this.LeftRetryButton, "OnRetryButtonClicked");
		}
		if (CancelButton != null)
		{
			RegistUIButton(this.CancelButton, "OnCancelButtonClicked");
		}
		if (RightReloginButton != null)
		{
			RegistUIButton(this.RightReloginButton, "OnReloginButtonClicked");
		}
		if (CenterContactButton != null)
		{
			RegistUIButton(this.CenterContactButton, "OnContactButtonClicked");
		}
		if (RightAppQuitButton != null)
		{
			RegistUIButton(this.RightAppQuitButton, "OnAppQuitButtonClicked");
		}
		if (LeftReloginButton != null)
		{
			RegistUIButton(this.LeftReloginButton, "OnReloginButtonClicked");
		}
		if (RightReturnTitleButton != null)
		{
			RegistUIButton(this.RightReturnTitleButton, "OnReloginButtonClicked");
		}
	}

	/// <summary>
	/// This function is called when the object becomes enabled and active.
	/// </summary>
	private void OnEnable()
	{
		UICustomButtonMessage.noMessage = false;
		// The order matters: title and message are built from the current ErrorNo and messages
		// before ShowCenterObject picks the buttons for that same ErrorNo.
		SetLabelText(false);		// [LeftReloginButtonのLable文字を設定する]
		this.TitleLabel.text = getTitle();
		this.MessageLabel.text = getMessage();
		ShowCenterObject();
		CheckCameraClearFlag();
	}

	/// <summary>
	/// This function is called when the behaviour becomes disabled or inactive.
	/// </summary>
	private void OnDisable()
	{
		// Resetting means the next activation starts as ERROR_DEFAULT unless the caller sets
		// ErrorNo again. It also keeps a stale CustomMessage from overriding the next message.
		ErrorNo = 0;
		ErrorMessage = String.Empty;
		CustomMessage = String.Empty;
	}

	#endregion

	#region ButtonCallbackMethod

	public void OnCenterReturnButtonClicked()
	{
		if (onCenterReturnButtonClicked != null)
		{
			// The callback is cleared after it is invoked, so each registration fires once. With
			// nothing registered, the click does nothing.
			onCenterReturnButtonClicked();
			onCenterReturnButtonClicked = null;
		}
	}

	public void OnCenterHomeButtonClicked()
	{
		// ホームに戻る
		gameObject.SetActive(false);
		// The dialog is hidden before the scene switch so it does not stay over the home page.
		PageSwitchManager.Instance.SwitchScene("main_scene", "home_page", PageSwitchManager.Effect.Loading, new HomePagePretask(true));
	}

	/// <summary>
	/// ボタン 青藤ボタン
	/// </summary>
	public void OnRetryButtonClicked()
	{
		IsRetry = true;
	}

	/// <summary>
	/// ボタン 桃ボタン
	/// </summary>
	public void OnCancelButtonClicked()
	{
		IsCancel = true;
	}

	/// <summary>
	/// ロギン 青ボタン
	/// </summary>
	public void OnReloginButtonClicked()
	{
		// Only ERROR_LOGIN_ERROR restarts login here, in this order: hide the error UI, destroy
		// the pages, finish the connection tasks, log out, register OnFinishLogin, then ReLogin.
		// The callback is added before ReLogin so completion can reach it. Every other error
		// number only raises IsRelogin for the polling code.
		if (this.ErrorNo == ERROR_LOGIN_ERROR)
		{
			PageSwitchManager.Instance.ErrorUI.SetActive(false);
			PageLoader.Instance.DestroyPageAll();
			Singleton<ConnectionTaskManager>.Instance.FinishAllTask();
			Singleton<LoginManager>.Instance.Logout();
			// ログインからやり直し
			LoginManager.Instance.AddLoginOnFinishCallBack(OnFinishLogin);
			Singleton<LoginManager>.Instance.ReLogin();
		}
		else
		{
			IsRelogin = true;
		}
	}

	public void OnAppQuitButtonClicked()
	{
		Application.Quit();
	}
	#endregion

	#region UtilityMethod
	/// <summary>
	/// HomePageがあるカメラの上を確保する機能
	/// </summary>
	public void CheckCameraClearFlag()
	{
		// A camera with a higher depth that clears to solid black draws over the output of
		// lower-depth cameras, so the error UI hides the screen behind it.
		Cam.depth = 20;
		Cam.clearFlags = UnityEngine.CameraClearFlags.SolidColor;
		Cam.backgroundColor = Color.black;
	}

	/// <summary>
	/// Showes the center object.
	/// ボタン配置
	/// </summary>
	public void ShowCenterObject()
	{
		// Every button and the background are hidden first, so only those chosen for the current
		// ErrorNo stay visible; CancelButton is not touched. For example, ErrorNo 242 leaves only
		// the contact button and the background, while ERROR_ROOTED leaves no button at all.
		this.CenterReturnButton.SetActive(false);
		this.CenterHomeButton.SetActive(false);
		this.CenterContactButton.SetActive(false);
		this.RightReloginButton.SetActive(false);
		this.RightReturnTitleButton.SetActive(false);
		this.RightAppQuitButton.SetActive(false);
		this.LeftRetryButton.SetActive(false);
		this.LeftReloginButton.SetActive(false);
		this.Background.SetActive(false);
		switch (ErrorNo)
		{
			case ERROR_DEFAULT:
				this.LeftReloginButton.SetActive(true);
				this.RightReturnTitleButton.SetActive(true);
				break;
			case ERROR_RETRY:
				this.LeftRetryButton.SetActive(true);
				this.RightReturnTitleButton.SetActive(true);
				break;
			case ERROR_PERMANENT_FREEZE:
			case ERROR_TEMPORARY_FREEZE:
			case ERROR_SURVEY_FREEZE:
				this.CenterContactButton.SetActive(true);
				this.Background.SetActive(true);
				break;
			case ERROR_LOGIN_FAILURE:
			case ERROR_LOGIN_ERROR:
				this.LeftReloginButton.SetActive(true);
				this.RightAppQuitButton.SetActive(true);
				break;
			case ERROR_PVP_STATUS:
			case ERROR_TOWER_STATUS:
			case ERROR_API_STATUS:
				this.CenterHomeButton.SetActive(true);
				// For the season and status errors, the native Escape or back button also leads
				// home.
				RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnCenterHomeButtonClicked);
				
				break;
			case ERROR_ROOTED:
				break;
			default:
				// 不明
				this.LeftReloginButton.SetActive(true);
				this.RightReturnTitleButton.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// Gets the title.
	/// </summary>
	/// <returns>The title.</returns>
	public string getTitle()
	{
		// ERROR_DEFAULT and ERROR_LOGIN_ERROR get the transmission title and the three freeze
		// codes get the login-error title. Every other number, ERROR_RETRY included, gets the
		// "msg_error" text.
		string title = string.Empty;
		switch (ErrorNo)
		{
			case ERROR_DEFAULT:
			case ERROR_LOGIN_ERROR:
				title = Localization.getText("text_transmission_error");
				break;
			case ERROR_PERMANENT_FREEZE:
			case ERROR_TEMPORARY_FREEZE:
			case ERROR_SURVEY_FREEZE:
				title = Localization.getText("text_login_error");
				break;
			case ERROR_LOGIN_FAILURE:
			case ERROR_ROOTED:
				title = Localization.getText("msg_error");
				break;
			case ERROR_PVP_STATUS:
			case ERROR_TOWER_STATUS:
			case ERROR_API_STATUS:
			default:
				title = Localization.getText("msg_error");
				break;
		}
		return title;
	}

	/// <summary>
	/// Gets the message.
	/// </summary>
	/// <returns>The message.</returns>
	public string getMessage()
	{
		string message = string.Empty;

		switch (ErrorNo)
		{
			case ERROR_DEFAULT:
			case ERROR_LOGIN_ERROR:
				// In the format, {0} is the platform newline and {1} is the raw ErrorMessage from
				// the caller.
				message = string.Format(Localization.getText("msg_transmision_error_signal"), System.Environment.NewLine, ErrorMessage);
				break;
			case ERROR_PERMANENT_FREEZE:
				message = string.Format(Localization.getText("msg_disable_account"), System.Environment.NewLine);
				break;
			case ERROR_TEMPORARY_FREEZE:
				message = string.Format(Localization.getText("msg_freeze_account"), System.Environment.NewLine);
				break;
			case ERROR_SURVEY_FREEZE:
				message = string.Format(Localization.getText("msg_login_error"), System.Environment.NewLine);
				break;
			case ERROR_LOGIN_FAILURE:
				message = string.Format(Localization.getText("msg_user_info_notfound"), System.Environment.NewLine);
				break;
			case ERROR_ROOTED:
				message = string.Format(Localization.getText("msg_error_rooted"), System.Environment.NewLine);
				break;
			case ERROR_PVP_STATUS:
			case ERROR_TOWER_STATUS:
			case ERROR_API_STATUS:
				// Status errors show the caller's ErrorMessage as given, without a localized
				// template.
				message = ErrorMessage;
				break;
			default:
				// 不明
				message = string.Format(Localization.getText("msg_transmision_error_signal"), System.Environment.NewLine, ErrorMessage);
				break;
		}
		// A non-empty CustomMessage replaces the computed message for every ErrorNo; null and
		// empty are both ignored.
		if (CustomMessage != null && CustomMessage != string.Empty)
		{
			message = CustomMessage;
		}
		return message;
	}
	#endregion

	#region CallBackMethod
	/// <summary>
	/// ログイン完了時呼ばれる機能
	/// </summary>
	private void OnFinishLogin()
	{
		// Runs after ReLogin completes: the connection manager's receive events are reset, then
		// the login page is loaded.
		Singleton<ConnectionTaskManager>.Instance.ResetReceiveEvent();
		PageSwitchManager.Instance.SwitchScene("main_scene", "login_page", PageSwitchManager.Effect.Loading, new LoginPagePretask(true));
	}

	/// <summary>
	/// Raises the contact button clicked event.
	/// </summary>
	public void OnContactButtonClicked()
	{
		string title = Localization.getText("text_crosssummoner_faq");
		string address;		
		// Only "de" and "fr" have their own support address; every other language code uses the
		// default one.
		switch(Localization.getLanguageCode())
		{
		case "de":
			address = "support_de@mail.example";
			break;
		case "fr":
			address = "support_fr@mail.example";
			break;
		default:
			address = "support_en@mail.example";
			break;
		}
		// The localized FAQ title becomes the mail subject, and the platform opens its mail
		// handler for the mailto URI.
		string uri = string.Format("mailto:{0}?subject={1}", address, title);
		Application.OpenURL(uri);
	}

	/// <summary>
	/// Sets the on return.
	/// </summary>
	/// <param name="onReturn">On return.</param>
	public void SetOnReturn(System.Action onReturn)
	{
		// Uses += so handlers from several callers stack until the next click or ResetReturn.
		onCenterReturnButtonClicked += onReturn;
	}

	/// <summary>
	/// Resets the return.
	/// </summary>
	public void ResetReturn()
	{
		// Discards every pending return handler without invoking it.
		onCenterReturnButtonClicked = null;
	}
	#endregion
}
