/*
 * Runs the invite menu page. It shows the player's invite ID and count from the stored invite
 * model, lets the player copy or post an invite message, lets them write a review for a reward,
 * and lets them redeem another player's invite ID. Confirm and notice dialogs share one popup
 * whose buttons are cleared and re-bound each time it opens. Server replies replace the stored
 * model and call InitData again to refresh the labels. The Facebook post runs as a coroutine that
 * waits, one frame at a time, on flags that the SDK callbacks set for init, login and the feed
 * request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Daldatra;
using Facebook.MiniJSON;

public class MenuInvitationPageController : UIControllerBase {

	public UILabel InviteIdLabel;
	public UILabel InviteCountLabel;
	public GameObject InviteIdCopyButton;
	public GameObject LINEButton;
	public GameObject FacebookButton;
	public GameObject TwitterButton;

	public GameObject ReviewContent;
	public UILabel ReviewMessageLabel;
	public GameObject ReviewButton;
	public GameObject ReviewCopyButton;
	public GameObject ReceivedLabel;

	public GameObject ReceiveButton;
	public UILabel ReceiveInviteLabel;
	public GameObject ReceiveDisabled;

	public Camera NGUICamera;
	public GameObject PopupWindow;
	public UILabel TitleLabel;
	public UILabel BodyLabel;
	public ButtonList PopupWindowButton;
	public GameObject DragContents;

	/// <summary>
	/// Set by InitData and by GetReplacedPlaceholderInviteMessage from the shared DataBase. It is
	/// hidden in the inspector because it is filled at runtime.
	/// </summary>
	[HideInInspector]
	public InviteDataModel inviteDataModel;

	/// <summary>
	/// Completion and outcome flags for the Facebook coroutine. The SDK callbacks set them and
	/// Facebook_Feed_Message polls them, resetting all five at its start so a second post does not
	/// see values left from the first.
	/// </summary>
	private bool facebook_init = false;
	private bool facebook_login_end = false;
	private bool facebook_login_success = false;
	private bool facebook_feed_end = false;
	private bool facebook_feed_success = false;

	/// <summary>
	/// Handlers are bound by method name, so renaming a handler method means changing its string
	/// here too. The LINE button is only hidden and gets no handler.
	/// </summary>
	void Awake () {
		if (InviteIdCopyButton != null) {
			RegistUIButton( InviteIdCopyButton, "OnInviteIdCopyButtonClicked" ); }
		if (LINEButton != null) {
			LINEButton.SetActive (false); }
		if (FacebookButton != null) {
			RegistUIButton( FacebookButton, "OnFacebookButtonClicked" ); }
		if (TwitterButton != null) {
			RegistUIButton( TwitterButton, "OnTwitterButtonClicked" ); }
		if (ReviewButton != null) {
			RegistUIButton( ReviewButton, "OnReviewButtonClicked" ); }
		if (ReviewCopyButton != null) {
			RegistUIButton( ReviewCopyButton, "OnReviewCopyButtonClicked" ); }
		if (ReceiveButton != null) {
			RegistUIButton( ReceiveButton, "ReceiveButtonClicked" ); }
	}
	
	void OnEnable () {
		SetAtlasTexture ();
		SetLabelText ();

		if (NGUICamera != null) {
			// Puts input back on the default layer so the page buttons respond, even if a popup
			// mask was still set when the page was last disabled.
			NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		InitData ();
	}
	
	/// <summary>
	/// Reloads the invite model from the shared DataBase and fills every label from it; each
	/// successful server reply calls this again. If no model is stored, the labels keep their old
	/// text and HideReviewContent returns at once.
	/// </summary>
	public void InitData () {
		inviteDataModel = Singleton<DataBase>.Instance.GetModel<InviteDataModel>();
		// データ初期化
		if (inviteDataModel != null) {
			InviteIdLabel.text = string.Format( Daldatra.Localization.getText( "text_player_invite_id"), inviteDataModel.inviteId );
			// Once the count reaches the limit, the label shows the limit instead. With a max of
			// 10 and a count of 12 it shows the max text with 10; with a count of 3 it shows the
			// count text with 3.
			if (inviteDataModel.inviteConfig.inviteMaxCount <= inviteDataModel.inviteCount) {
				InviteCountLabel.text = string.Format( Daldatra.Localization.getText( "text_invited_player_max"), inviteDataModel.inviteConfig.inviteMaxCount.ToString() );
			} else {
				InviteCountLabel.text = string.Format( Daldatra.Localization.getText( "text_invited_player_count"), inviteDataModel.inviteCount.ToString() );
			}
			// The substituted text is written back into the model, so later calls on the same
			// model object find the placeholder already gone.
			inviteDataModel.reviewConfig.message = inviteDataModel.reviewConfig.message.Replace("%invite_id%", inviteDataModel.inviteId);
			ReviewMessageLabel.text = inviteDataModel.reviewConfig.message;
			ReceivedLabel.SetActive (false);
			if (inviteDataModel.isReviewed) {
				ReceivedLabel.SetActive (true);
			}
			ReceiveDisabled.SetActive (false);
			if (inviteDataModel.isReceived) {
				ReceiveDisabled.SetActive (true);
			}
		}
		HideReviewContent ();
	}

	/// <summary>
	/// The review section stays visible only when all three hold: the review config exists, "1.2.1"
	/// sorts at or before its Android version string, and reviewEnabled is true. For example,
	/// "1.3.0" compares greater than "1.2.1", so that version keeps the section shown if reviews
	/// are enabled.
	/// </summary>
	private void HideReviewContent() {
		if (inviteDataModel == null) {
			return;
		}
		bool isHide = true;
		if (inviteDataModel.reviewConfig != null) {
			if ("1.2.1".CompareTo(inviteDataModel.reviewConfig.validVersion.android) <= 0) {
				isHide = false;
			}
		}
		if (inviteDataModel.reviewEnabled == false) {
			isHide = true;
		}
		if (isHide == true) {
			ReviewContent.SetActive (false);
			// When the section is hidden, the sibling "2.ReceiveContents" under the same parent is
			// moved to y -510, keeping its x and z. FindChild needs that exact child name.
			Transform contentTransform = ReviewContent.transform.parent.FindChild ("2.ReceiveContents");
			contentTransform.localPosition = new Vector3 (contentTransform.localPosition.x, (-170 + -340), contentTransform.localPosition.z);
		}
	}

	#region ボタンイベント
	// 招待IDコピーボタン
	public void OnInviteIdCopyButtonClicked() {
		// Copies the raw invite ID, not the label's formatted text.
		UIControllerUtility.CopyToClipBoard(inviteDataModel.inviteId);
        var BodyText = Daldatra.Localization.getText("text_confirm_copy");
        var TitleText = Daldatra.Localization.getText("msg_id_copy_done");
		OpenNoticePopupWindow(BodyText, TitleText);
	}
	// facebook投稿ボタン
	public void OnFacebookButtonClicked() {
		string titleText = Daldatra.Localization.getText("text_facebook_post_confirm");
		string bodyText = string.Format(Daldatra.Localization.getText("msg_facebook_post_confirmation"), System.Environment.NewLine);
		// The dialog's OK button is bound to OnFacebookPostButtonClicked by name, so nothing is
		// posted until the player confirms.
		OpenConfirmPopupWindow(titleText, bodyText, "OnFacebookPostButtonClicked");
	}
	// facebook投稿処理
	public void OnFacebookPostButtonClicked() {
		ClosePopupWindow();
		// Closes the dialog, then starts the coroutine with a freshly built message, so each post
		// gets a new random value.
		StartCoroutine(Facebook_Feed_Message(GetReplacedPlaceholderInviteMessage()));
	}
	// twitter投稿ボタン
	public void OnTwitterButtonClicked() {
		string titleText = Daldatra.Localization.getText("text_twitter_post_confirm");
		string bodyText = string.Format(Daldatra.Localization.getText("msg_twitter_post_confirmation"), System.Environment.NewLine);
		OpenConfirmPopupWindow(titleText, bodyText, "OnTwitterPostButtonClicked");
	}
	// twitter投稿処理
	public void OnTwitterPostButtonClicked() {
		ClosePopupWindow();
		// The native plugin is initialised before every post, and the message goes through the
		// same placeholder substitution as the Facebook post.
		NativePlugin.NativeInterfacePlugin.InitPlugin();
		NativePlugin.NativeInterfacePlugin.twitterUpdateStatus(GetReplacedPlaceholderInviteMessage());
	}
	/// <summary>
	/// The two outcome handlers for the native post only show a notice; neither reads the result
	/// string.
	/// </summary>
	public void tweetSuccessCallback(string result) {
		string titleText = Daldatra.Localization.getText("text_twitter_post");
		string bodyText = Daldatra.Localization.getText("msg_twitter_post_done");
		OpenNoticePopupWindow(titleText, bodyText);
	}
	public void tweetErrorCallback(string result) {
		string titleText = Daldatra.Localization.getText("text_twitter_post");
		string bodyText = Daldatra.Localization.getText("msg_twitter_post_fail");
		OpenNoticePopupWindow(titleText, bodyText);
	}

	// 口コミを書くボタン
	public void OnReviewButtonClicked() {
		// Opens the review page and asks the server for the reward straight away, without waiting
		// for the player to come back. The reply goes to OnGetReviewRewardResult.
		Application.OpenURL (inviteDataModel.reviewConfig.url.android);
		string url = "/menu/get_review_reward";
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<InviteDataRes>(url, OnGetReviewRewardResult);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
	}
	public void OnGetReviewRewardResult (InviteDataRes res) {
		// On success, the server's invite data replaces the stored model and the page is redrawn,
		// which can turn on the received label. On failure, only a warning is logged and no popup
		// is shown.
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<InviteDataModel> (res.inviteData);
			InitData ();
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	// 口コミ内容コピーボタン
	public void OnReviewCopyButtonClicked() {
		// Copies the label text, which InitData has already filled with the invite ID.
		UIControllerUtility.CopyToClipBoard(ReviewMessageLabel.text);
        var BodyText = Daldatra.Localization.getText("text_confirm_copy");
        var TitleText = Daldatra.Localization.getText("msg_review_copy");
		OpenNoticePopupWindow(BodyText, TitleText);
	}

	// 招待IDを受けとるボタン
	public void ReceiveButtonClicked() {
		// An empty label, or one still showing the tap-to-input prompt, counts as no entry, so an
		// error notice is shown instead of sending a request.
		if(ReceiveInviteLabel.text.Length <= 0 || ReceiveInviteLabel.text == Daldatra.Localization.getText("msg_tap_input")) {
            var BodyText = Daldatra.Localization.getText("msg_entry_error");
            var TitleText = string.Format( Daldatra.Localization.getText( "text_13_628"));
			OpenNoticePopupWindow(BodyText, TitleText);
		} else {
            var TitleText = Daldatra.Localization.getText("text_invite_id_authorize");
            var BodyText = string.Format(Daldatra.Localization.getText("msg_invite_id_authorize"), System.Environment.NewLine );
			OpenConfirmPopupWindow(TitleText, BodyText, "OnReceiveButtonClickd");
		}
	}

	public void OnReceiveButtonClickd() {
		ClosePopupWindow();
		// Sends the label text as the invite ID to redeem. The reply goes to
		// OnReceiveInviteResult.
		InviteIdReq req = new InviteIdReq(ReceiveInviteLabel.text);
		MsgPackDataAPI api = MsgPackDataAPI.CreatePostConnection<InviteIdReq, InviteDataRes>("/menu/receive_invite", req, OnReceiveInviteResult);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
	}


	/// <summary>
	/// Hides the return button and the popup and restores the default input layer and the footer
	/// layer. The other three popup buttons keep their registrations, whereas ClosePopupWindow
	/// clears them.
	/// </summary>
	public void OnPopupButtonClicked()
	{
		PopupWindowButton.CenterReturnButton.SetActive( false );
		if( NGUICamera != null ){ NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT; }
		PopupWindow.SetActive( false );
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Restores the default input layer and the footer layer without touching the popup itself.
	/// </summary>
	public void ExecuteBackMessage()
	{
		Debug.Log ("ExecuteBackMessage  UnitTopPageController");
		if( NGUICamera != null ){ NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT; }
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	#endregion

	/// <summary>
	/// On success it logs an analytics event, stores the returned model, redraws the page and shows
	/// a success notice. On failure, the notice body is the server's own error message.
	/// </summary>
	public void OnReceiveInviteResult (InviteDataRes res) {
		string titleText;
		string bodyText;
		if (res.header.IsSuccess ()) {
			// flurry
			FlurryManager.Instance.LogEvent("Install from invite");
			// データ処理
			Singleton<DataBase>.Instance.SetModel<InviteDataModel>(res.inviteData);
			InitData ();
			titleText = Daldatra.Localization.getText ("text_authorize_success");
            bodyText = string.Format(Daldatra.Localization.getText("msg_authorize_success_present"), System.Environment.NewLine);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			titleText = Daldatra.Localization.getText ("msg_authorize_error");
			bodyText = res.header.errorMessage;
		}
		OpenNoticePopupWindow (titleText, bodyText);
	}


	#region ポップアップウィンドウ
	/// <summary>
	/// Cancel closes the dialog, and OK calls the method whose name is passed in. All buttons are
	/// cleared first, so a callback bound by an earlier dialog cannot fire. While the dialog is
	/// open, the camera delivers events only to the "2dPOPUP" layer, and the footer menu is moved
	/// to the default layer, which no longer gets input. The device back key also closes the
	/// dialog.
	/// </summary>
	public void OpenConfirmPopupWindow( string TitleText, string BodyText, string OkButtonCallBackFunction )
	{
		InitPopupWindowButton();
		if( TitleLabel != null ){ TitleLabel.text = TitleText; }
		if( BodyLabel != null ){ BodyLabel.text = BodyText; }
        if( PopupWindowButton.LeftCancelButton != null ){ PopupWindowButton.LeftCancelButton.SetActive( true ); RegistUIButton( PopupWindowButton.LeftCancelButton, "ClosePopupWindow" ); }
		if( PopupWindowButton.RightOKButton != null ){ PopupWindowButton.RightOKButton.SetActive( true ); RegistUIButton( PopupWindowButton.RightOKButton, OkButtonCallBackFunction ); }
		if( PopupWindow != null ){ PopupWindow.SetActive( true ); }
		if( NGUICamera != null ){ NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP"); }
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

		RegistNativeButton( PopupWindow, NativeButtonUtility.buttonType.Escape, ClosePopupWindow );
	}

	/// <summary>
	/// Same setup as the confirm dialog, but with a single centre OK button that only closes it.
	/// </summary>
	public void OpenNoticePopupWindow( string TitleText, string BodyText )
	{
		InitPopupWindowButton();
		if( TitleLabel != null ){ TitleLabel.text = TitleText; }
		if( BodyLabel != null ){ BodyLabel.text = BodyText; }
        if( PopupWindowButton.CenterOKButton != null ){ PopupWindowButton.CenterOKButton.SetActive( true ); RegistUIButton( PopupWindowButton.CenterOKButton, "ClosePopupWindow" ); }
		if( PopupWindow != null ){ PopupWindow.SetActive( true ); }
		if( NGUICamera != null ){ NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP"); }
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

		RegistNativeButton( PopupWindow, NativeButtonUtility.buttonType.Escape, ClosePopupWindow );
	}

	/// <summary>
	/// Undoes an open: clears the buttons, hides the window, returns input to the Default layer and
	/// puts the footer back on its own layer.
	/// </summary>
	public void ClosePopupWindow()
	{
		InitPopupWindowButton();
		if( PopupWindow != null ){ PopupWindow.SetActive( false ); }
		if( NGUICamera != null ){ NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default"); }
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Unregisters and hides all four popup buttons, so every open and close starts from a blank
	/// state.
	/// </summary>
	private void InitPopupWindowButton()
	{
		if( PopupWindowButton.CenterOKButton != null ){ UnregistUIButton( PopupWindowButton.CenterOKButton ); PopupWindowButton.CenterOKButton.SetActive( false ); }
		if( PopupWindowButton.CenterReturnButton != null ){ UnregistUIButton( PopupWindowButton.CenterReturnButton ); PopupWindowButton.CenterReturnButton.SetActive( false ); }
		if( PopupWindowButton.LeftCancelButton != null ){ UnregistUIButton( PopupWindowButton.LeftCancelButton ); PopupWindowButton.LeftCancelButton.SetActive( false ); }
		if( PopupWindowButton.RightOKButton != null ){ UnregistUIButton( PopupWindowButton.RightOKButton ); PopupWindowButton.RightOKButton.SetActive( false ); }
	}

	/// <summary>
	/// Serializable so that the four popup buttons can be assigned as one group in the inspector.
	/// </summary>
	[System.Serializable]
	public class ButtonList
	{
		public GameObject CenterOKButton;
        public GameObject CenterReturnButton;
        public GameObject LeftCancelButton;
        public GameObject RightOKButton;
    }
	#endregion
	
	#region Facebook
	/// <summary>
	/// Three stages run in order, each waiting one frame at a time on its flag. First comes SDK
	/// init, skipped if the manager reports it already done. Next is login with email and publish
	/// permissions, skipped if already logged in. Last is a POST to me/feed. A failed or cancelled
	/// login ends the coroutine; the login callback has already shown the notice.
	/// </summary>
	private IEnumerator Facebook_Feed_Message(string message) {
		facebook_init = false;
		facebook_login_end = false;
		facebook_login_success = false;
		facebook_feed_end = false;
		facebook_feed_success = false;
		
		// facebookの初期化
		if (FacebookManager.Instance.IsInit()) {
			facebook_init = true;
		} else {
			FB.Init (Facebook_OnInitComplete);
		}
		
		while( !facebook_init) {
			yield return null;
		}
		
		// facebookにログインしているかどうか
		if (FB.IsLoggedIn) {
			facebook_login_end = true;
			facebook_login_success = true;
		} else {
			FB.Login ("email,publish_actions", Facebook_LoginCallback);
		}
		
		while( !facebook_login_end) {
			yield return null;
		}
		
		if (!facebook_login_success) {
			Debug.Log ("Facebook Login Error.");
			yield break; // コルーチン終了
		}
		
		if (FB.IsLoggedIn) {
			// Passes the Facebook user ID to the tracking manager once login is confirmed.
			MATManager.Instance.setFBUserID(FB.UserId);
		}
		
		// The form carries the built message plus fixed link, caption and picture fields for the
		// feed post.
		WWWForm form = new WWWForm ();
		form.AddField ("message", message);
		form.AddField ("link", "game-site.example/");
		form.AddField ("linkCaption", Daldatra.Localization.getText( "text_crosssummoner" ));
		form.AddField ("picture", "game-site.example/uploads/sites/3/2014/09/ogimg.jpg");
		FB.API("me/feed", Facebook.HttpMethod.POST, Facebook_FeedCallback, form);
		// The result is only logged here; the notices come from Facebook_FeedCallback.
		while( !facebook_feed_end ) {
			yield return null;
		}
		
		// フィード投稿完了
		if (facebook_feed_success) {
			Debug.Log ("Facebook Success.");
		} else {
			Debug.Log ("Facebook Success Error.");
		}
	}
	
	private void Facebook_OnInitComplete() {
		facebook_init = true;
	}
	
	/// <summary>
	/// Every branch sets facebook_login_end, so the coroutine's wait always ends once this runs. An
	/// error and a cancel both count as failure but show different notices.
	/// </summary>
	private void Facebook_LoginCallback(FBResult result) {
		Debug.Log ("Facebook_LoginCallback IsLoggedIn = " + FB.IsLoggedIn );
		if (FB.IsLoggedIn) {
			// ログイン成功
			facebook_login_end = true;
			facebook_login_success = true;
			Debug.Log ("Facebook Login Successful!");
		} else if (result.Error != null) {
			// なんらかのエラー
			facebook_login_end = true;
			facebook_login_success = false;
			Debug.Log ("Facebook Login Error: " + result.Error);
			OpenNoticePopupWindow(Daldatra.Localization.getText("msg_error"), Daldatra.Localization.getText("msg_cannot_login_facebook"));
		} else {
			// キャンセル
			facebook_login_end = true;
			facebook_login_success = false;
			Debug.Log ("Facebook Login Canceled");
			OpenNoticePopupWindow(Daldatra.Localization.getText("text_confirm"), Daldatra.Localization.getText("msg_facebook_login_cancelled"));
		}
	}
	
	private void Facebook_FeedCallback (FBResult result) {
		// Parses the response text as JSON to find a "cancelled" flag. If the text is not a JSON
		// object, dict is null and the post is treated as not cancelled.
		var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
		bool cancelled = false;
		if (dict != null && dict.ContainsKey("cancelled")) {
			cancelled = (bool)dict["cancelled"];
		}
		
		facebook_feed_end = true;
		// An error string takes precedence over the cancelled flag, and a cancel shows no notice
		// at all.
		if (!string.IsNullOrEmpty(result.Error)) {
			// エラー
			facebook_feed_success = false;
			OpenNoticePopupWindow(Daldatra.Localization.getText("msg_error"), Daldatra.Localization.getText("msg_facebook_post_fail"));
		} else if (cancelled) {
			// キャンセル
			facebook_feed_success = false;
		} else {
			// 成功
			facebook_feed_success = true;
			OpenNoticePopupWindow(Daldatra.Localization.getText("text_confirm"), Daldatra.Localization.getText("msg_facebook_post_done"));
		}
	}
	
	/// <summary>
	/// 紹介プレースホルダ置換済みのメッセージ取得
	/// </summary>
	private string GetReplacedPlaceholderInviteMessage() {
		// Re-reads the model, so the message uses the currently stored data rather than the copy
		// InitData cached.
		this.inviteDataModel = Singleton<DataBase>.Instance.GetModel<InviteDataModel>();
		var message = this.inviteDataModel.inviteConfig.message.Replace("%invite_id%", this.inviteDataModel.inviteId);
		// GetRandomFileName returns a random 8.3 name such as "abcdefgh.ijk". Dropping the dot
		// leaves 11 random characters, so each built message differs.
		message = message.Replace("%random_value%", System.IO.Path.GetRandomFileName().Replace(".", string.Empty));
		return message;
	}
	#endregion
	
}
