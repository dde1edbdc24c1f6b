/*
 * Runs the post-battle result screen as a chain of step controllers that advance on taps, then
 * hands off to the next scene. Awake gives each QuestResultStepController the GoNext delegate and
 * a reference back to this page. GoNext walks the steps array through the shared index, skipping
 * any step whose IsSkip returns true, and calls EndStep once the index passes the end. Step_7
 * shows one captured screenshot per call: manual captures get Facebook and Twitter share buttons,
 * and automatic ones get achievement reward text. Sharing and server requests run as coroutines
 * that poll boolean fields set by callback methods. EndStep then picks a post-quest conversation,
 * a tutorial stage end or the normal return from battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Daldatra;
using Facebook;

public class QuestResultPageController:UIControllerBase {
	
	public bool isBetaVersion;

	public GameObject NGUICamera;
	public GameObject TouchButton;
	/// <summary>
	/// Shown in array order by GoNext; Awake hands each one the GoNext delegate so a step can
	/// advance the page itself.
	/// </summary>
	public QuestResultStepController[] steps;
	public GameObject ErrorPopup;
	public UILabel ErrorPopupBody;
	public GameObject ErrorBackBtn;

	public GameObject Step6;// ボナ表示エリア
	public GameObject Step7;
	public GameObject Step7_Achievement;// アチーブ達成SS表示エリア
	public GameObject Step7_ScreenShot; // スクショ表示エリア
	public UILabel Step7_AchievementLabel;// アチーブ達成用のテキスト
	public UILabel Step7_ScreenShotLabel;// 通常用のテキスト
	public UILabel Step7_RewardSummonStone;// 報酬表示
	public UILabel Step7_RewardMedal;
	public UILabel Step7_RewardMedalEnd;// Medal_End
	public UISprite Step7_RewardMedalEnd_Facebook;
	public UISprite Step7_RewardMedalEnd_Twitter;	
	public UITexture Step7_Capture; // 撮ったSS
	public GameObject Step7_Capture_Frame;// 撮ったSS枠
	public GameObject Step7_Facebook;// Facebook投稿ボタン
	public GameObject Step7_Twitter;// Twitter投稿ボタン
	public GameObject Step7_CompReward;// 達成報酬テキスト群
	public UILabel Step7_CompRewardLabel1;
	public UILabel Step7_CompRewardLabel2;
	public UILabel Step7_CompRewardLabel3;
	public UILabel Step7_CompRewardLabel4;
	public GameObject Step7_SNSShareWindow; 	//SNS共有確認ウィンドウ
	public UILabel Step7_SNSShareLabel;			//SNS共有確認画像テキスト
	public GameObject Step7_SNSShareOKButton;	//SNS共有確認OKボタン
	/// <summary>
	/// Cleared when Step_7 first opens and set to true by OnReceiveCanBattleNormalSubmit, on
	/// success or failure. RequestCanBattleNormalSubmit polls it.
	/// </summary>
	public bool IsConfirmSNSNormalShared;		// ノーマルSNS報酬受け取り確認処理終了したか？
	public GameObject Step7_SNSWarningWindow;	// SNS報酬受け取りウィンド
	public GameObject Step7_SNSWarningYesButton;// SNS報酬受け取りはいボタン
	public GameObject Step7_SNSWarningNoButton; // SNS報酬受け取りいいえボタン

	/// <summary>
	/// Step that receives forwarded taps. It is null before the first step is shown and briefly
	/// while a skipped step is passed over.
	/// </summary>
	private QuestResultStepController _currentStep;
	private bool _enableQuickSkip =false;

	// SNS関連変数
	private List<CaptureManager.CaptureData> captureDataList;
	/// <summary>
	/// Position of the next capture to show. Step_7 post-increments it, so captureIndex - 1 is the
	/// capture currently on screen.
	/// </summary>
	private int	captureIndex = 0;
	private CaptureManager.CaptureData captureData;
	/// <summary>
	/// Compared with the SNSTYPE constants in the submit reply handlers to choose the SNS name and
	/// whether a reward is reported.
	/// </summary>
	private int requestSubmitType;
	/// <summary>
	/// Reset for each capture in Step_7; set to true only when an achievement submit succeeds for
	/// Facebook or Twitter.
	/// </summary>
	private bool achivement_submitted;
	/// <summary>
	/// Polled by RequestBattleAchievementSubmit; OnReceiveBattleAchievementSubmit sets it whether
	/// the request succeeded or not.
	/// </summary>
	private bool achivement_submitted_end;


	// twitter
	bool twitter_upload_end;
	/// <summary>
	/// Both Twitter flags are reset by Twitter_ShareScreenshot_Auto and set by the tweetWithImg
	/// callbacks.
	/// </summary>
	bool twitter_upload_success;
	
	// Facebook
	bool facebook_init;
	/// <summary>
	/// The Facebook flags are shared by both Facebook coroutines, and each coroutine resets all of
	/// them when it starts.
	/// </summary>
	bool facebook_login_end;
	bool facebook_login_success;
	bool facebook_upload_end;
	bool facebook_upload_success;
	
	/// <summary>
	/// Seconds the tap lock stays on after a click before the delayed callback releases it.
	/// </summary>
	float WaitTime = 1f;
	/// <summary>
	/// Index of the next step to show. GoNext post-increments it, so it never moves backwards.
	/// </summary>
	int index = 0;
	bool wait = false;
	private BattleSelectedModel battleSelectedModel;
	private BattleEffectModel battleEffectModel;
	
	/// <summary>
	/// A pending OnErrorModel replaces the whole flow: the popup is shown, the model is deleted so
	/// it appears once, and the method returns before any step starts. The back button is then the
	/// only way out.
	/// </summary>
	void Awake(){
		OnErrorModel error = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
		if (error != null)
		{
			ErrorPopupBody.text = error.header.errorMessage;
			ErrorPopup.SetActive(true);
			RegistUIButton( ErrorBackBtn, "OnErrorBackBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
			return;
		}

		// Limits the NGUI camera's event mask to the single layer Config.LAYER_NONE. EndStep later
		// widens it to the popup and default layers.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

		// A tap anywhere on this page's object goes to OnTouchButtonClicked, which forwards it to
		// the current step.
		RegistUIButton( gameObject, "OnTouchButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);

		battleSelectedModel = BattleSelectedModel.Get();
		battleEffectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		BattleMainPage battlePage = Singleton<PageLoader>.Instance.GetPage("battle_page") as BattleMainPage;
		if (battlePage != null)	{
			battlePage.ChangeBattleResultView();
		}
		// Steps must be wired before the GoNext call below, because the first step shown may call
		// GoNext back.
		foreach(QuestResultStepController step in steps){
			step.GoNext = GoNext;
			step.resultPageController = this;
		}
		
		index = 0;
		GoNext();
		// Runs only after the first step has been shown.
		deleteModel();
	}
	
	void OnEnable(){
		SetAtlasTexture(false);
		SetLabelText(false);
	}

	/// <summary>
	/// Chooses where to go by battle type: Daily goes to the event quest top page, Joint and
	/// Competition go to the event quest detail page, and anything else goes home.
	/// </summary>
	private void OnErrorBackBtnClicked()
	{
		battleSelectedModel = BattleSelectedModel.Get();
		switch (battleSelectedModel.battleType)
		{
			case BattleType.Daily:
				Singleton<PageSwitchManager>.Instance.SwitchScene( "main_scene" , "events/event_quest_top_page" , PageSwitchManager.Effect.Loading,  new EventQuestTopPagePretask());
				break;
			case BattleType.Joint:
			case BattleType.Competition:
				Singleton<PageSwitchManager>.Instance.SwitchScene( "main_scene" , "events/event_quest_detail_page" , PageSwitchManager.Effect.Loading,  new EventQuestDetailPagePretask());
				break;
			default:
				Singleton<PageSwitchManager>.Instance.SwitchScene( "main_scene" , "home_page" , PageSwitchManager.Effect.Loading,  new HomePagePretask(true));
				break;
		}
	}
	
	/// <summary>
	/// Ons the touch button clicked.
	/// </summary>
	/// <param name="sender">Sender.</param>
	private void OnTouchButtonClicked( GameObject sender) {
		// The singleton flag drops repeat taps. It is cleared WaitTime seconds (1 by default)
		// after a tap, so taps within that window are ignored.
		if (Singleton<ButtonUtility>.Instance.IsWorkingForBattleResult)
		{
			return;
		}
		
		Singleton<ButtonUtility>.Instance.IsWorkingForBattleResult = true;
		
		if (_currentStep != null)
		{
			_currentStep.OnClick();
		}
		
		Singleton<CoroutineUtility>.Instance.WaitIgnoreTimeScaleAndExecute( WaitTime , () =>
		                                                                   {
			Singleton<ButtonUtility>.Instance.IsWorkingForBattleResult = false;       
		}
		                                                                   );
	}
	
	/// <summary>
	/// Example with three steps where step 1 skips: the first call shows step 0. The next call
	/// hides step 0, finds step 1 skipping and recurses to show step 2. The call after that sees
	/// index 3 &gt;= 3 and runs EndStep without hiding step 2.
	/// </summary>
	private void GoNext(){
		if (index >= steps.Length)
		{
			EndStep();
			return;
		}

		if( _currentStep != null)
			_currentStep.Hide();
		
		_currentStep = steps[index++];

		if( _currentStep.IsSkip())
		{
			// Cleared so the recursive call does not Hide a step that was never shown.
			_currentStep = null;
			GoNext();
			return;	
		}
		
		_currentStep.Show();
	}

	// SNS・アチーブメント投稿結果表示
	public void Step_7()
	{
		// Each call shows the next capture. On first entry, detected by Step7 still being
		// inactive, the captures are loaded, the share buttons are registered and the counters are
		// reset. With no captures at all, the page moves straight on to the next step.
		Step6.SetActive(false);

		if (Step7.active == false) {
			captureDataList = Singleton<CaptureManager>.Instance.GetAllCaptureData();
			if( captureDataList.Count == 0)
			{
				GoNext();
				return;
			}


			Step7.SetActive(true);
			RegistUIButton( Step7_Facebook, "Step7_Facebook_OnClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			RegistUIButton( Step7_Twitter, "Step7_Twitter_OnClicked", UIButtonMessage.Trigger.OnClick, 0.5f);

			Step7_RewardSnsStateIconUpdate();

			captureIndex = 0;
			this.IsConfirmSNSNormalShared = false;
		}
		
		// With two captures, the first call shows capture 0, the second shows capture 1, and the
		// third clears the stored captures and advances.
		if (captureIndex >= captureDataList.Count)
		{
			CaptureManager.Instance.CleanCaptureData();
			GoNext();
			return;
		}

		captureData = captureDataList[captureIndex++];
		achivement_submitted = false;

		// 手動SS or 自動SSの準備
		if( captureData.isManual)
		{
			Step7_ScreenShot.SetActive (true);
			Step7_ScreenShotLabel.gameObject.SetActive (true);
	
			// If no submit status is cached, the server is asked and the medal text updates when
			// the reply arrives; otherwise it updates immediately.
			BattleNormalSubmitModel submitlist = Singleton<DataBase>.Instance.GetModel<BattleNormalSubmitModel>();
			if(submitlist == null){
				StartCoroutine (RequestCanBattleNormalSubmit ());
			}else{
				Step7_RewardMedalTextUpdate();
			}
				
			Step7_Capture.gameObject.SetActive (true);
			Step7_Capture_Frame.SetActive( true);
			Step7_Facebook.SetActive( true);
			Step7_Twitter.SetActive( true);
			Step7_CompReward.SetActive( false);
			Step7_Achievement.SetActive (false);
			Step7_AchievementLabel.gameObject.SetActive (false);
			Step7_RewardSummonStone.gameObject.SetActive (false);
			Step7_RewardMedalEnd_Facebook.gameObject.SetActive (false);
			Step7_RewardMedalEnd_Twitter.gameObject.SetActive (false);

			// Formats the localized photo text with the capture time and a newline as its two
			// arguments.
			Step7_ScreenShotLabel.text = string.Format( Localization.getText ("text_photo_count")
		                                          , captureData.capture_time
		                                          , System.Environment.NewLine
		                                          );
			Step7_Capture.mainTexture = CaptureManager.Instance.GetScreenshot_Manual( captureData.index );
		}else
		{
			Step7_Facebook.SetActive( false);
			Step7_Twitter.SetActive( false);

			Step7_RewardMedalEnd_Facebook.gameObject.SetActive (false);
			Step7_RewardMedalEnd_Twitter.gameObject.SetActive (false);
			Step7_RewardMedal.gameObject.SetActive (false);
			Step7_ScreenShot.SetActive (false);
			Step7_ScreenShotLabel.gameObject.SetActive (false);

			Step7_Achievement.SetActive (true);
			Step7_CompReward.SetActive( true);
			Step7_Capture.gameObject.SetActive (false);
			Step7_Capture_Frame.SetActive( false);

			// captureIndex was already incremented, so subtracting 1 gives this capture's
			// position. This relies on compAchievementEffect lining up entry for entry with the
			// capture list.
			CompAchievementEffectModel achievementModel = battleEffectModel.compAchievementEffect[captureIndex - 1];
			string type = string.Empty;
			// achievementType values other than 1 to 3 leave the type text empty.
			switch( achievementModel.achievementType)
			{
			case 1:
				type = Localization.getText("text_13_651");
				break;
			case 2:
				type = Localization.getText("text_13_652");
				break;
			case 3:
				type = Localization.getText("text_13_653");
				break;
			}
			string reward = string.Empty;
			// rewardType values 1 to 9 each map to their own text; any other value leaves the
			// reward text empty.
			switch(achievementModel.rewardType)
			{
			case 1:
				reward = Localization.getText("text_13_654");
				break;
			case 2:
				reward = Localization.getText("text_13_655");
				break;
			case 3:
				reward = Localization.getText("text_13_656");
				break;
			case 4:
				reward = Localization.getText("text_13_657");
				break;
			case 5:
				reward = Localization.getText("text_13_658");
				break;
			case 6:
				reward = Localization.getText("text_13_659");
				break;
			case 7:
				reward = Localization.getText("text_13_660");
				break;
			case 8:
				reward = Localization.getText("text_13_661");
				break;
			case 9:
				reward = Localization.getText("text_13_662");
				break;
			}
			
			Step7_CompRewardLabel1.text = string.Format( Localization.getText ("text_13_663"), achievementModel.achievementTarget, type);
			Step7_CompRewardLabel2.text = string.Format( Localization.getText ("text_13_664"));
			// Nine spaces are passed as the second format argument.
			Step7_CompRewardLabel3.text = string.Format(  Localization.getText ("text_13_665"), reward, "         ");
			Step7_CompRewardLabel4.text = string.Format(  Localization.getText ("text_13_6651"), achievementModel.rewardId);

			// Every direct child of Step7_CompReward is shown only when rewardType is 3 and hidden
			// otherwise. The group object itself stays active in both cases.
			if( achievementModel.rewardType == 3)
			{
				foreach(Transform child in Step7_CompReward.transform)
				{
					child.gameObject.SetActive(true);
				}
			}else
			{
				foreach(Transform child in Step7_CompReward.transform)
				{
					child.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Step7 is already active at this point, so this skips the first-entry setup and shows the
	/// next capture.
	/// </summary>
	public void Step7_Restart()
	{
		this.Step_7();
	}

	float GetiOSVersion()
	{
		return -1f;
	}

	/// <summary>
	/// Per SNS, the sprite is "btn_notget" when any cached submission of that type has gotReward
	/// set, and "btn_get" otherwise, including when nothing is cached.
	/// </summary>
	private void Step7_RewardSnsStateIconUpdate(){

		BattleNormalSubmitModel[] submitlist = Singleton<DataBase>.Instance.GetModel<BattleNormalSubmitModel[]>();
		var facebook_reward_gottden = false;
		var twitter_reward_gottden = false;
		if(submitlist != null){
			facebook_reward_gottden = isSNSSubmitGotReward(submitlist, BattleNormalSubmitModel.SNSTYPE_FACEBOOK);
			twitter_reward_gottden = isSNSSubmitGotReward(submitlist, BattleNormalSubmitModel.SNSTYPE_TWITTER);
		}

		Step7_RewardMedalEnd_Facebook.spriteName = facebook_reward_gottden ?  "btn_notget" : "btn_get";
		Step7_RewardMedalEnd_Twitter.spriteName = twitter_reward_gottden ?  "btn_notget" : "btn_get";
	}
	
	/// <summary>
	/// The "end" medal label appears only when both Facebook and Twitter rewards are marked as
	/// received; otherwise the normal medal label is shown.
	/// </summary>
	private void Step7_RewardMedalTextUpdate(){

		BattleNormalSubmitModel[] submitlist = Singleton<DataBase>.Instance.GetModel<BattleNormalSubmitModel[]>();
		var facebook_gottreward = false;
		var twitter_gottreward = false;
		if(submitlist != null){
			facebook_gottreward = isSNSSubmitGotReward(submitlist, BattleNormalSubmitModel.SNSTYPE_FACEBOOK);
			twitter_gottreward = isSNSSubmitGotReward(submitlist, BattleNormalSubmitModel.SNSTYPE_TWITTER);
		}
		
		if(facebook_gottreward && twitter_gottreward){
			Step7_RewardMedal.gameObject.SetActive (false);
			Step7_RewardMedalEnd.gameObject.SetActive (true);
		}else{
			Step7_RewardMedalEnd.gameObject.SetActive (false);
			Step7_RewardMedal.gameObject.SetActive (true);
		}
	}

	// SNS投稿処理
	void Step7_Facebook_OnClicked()
	{
		// Ignores clicks before Step_7 has picked a capture.
		if( captureData == null)
		{
			return;
		}

		// Both branches post raw image bytes through the Graph API coroutine. Manual captures go
		// with an empty message; automatic ones carry the capture's sns_message.
		if( captureData.isManual)
		{
			byte[] screen = CaptureManager.Instance.GetScreenshotBinary_Manual( captureData.index);
			StartCoroutine( Facebook_ShareScreenshot_Auto( screen, string.Empty, delegate(bool success) {
				if (success){
				Debug.Log("Facebook ShareScreenshot Success!");
				}
				else{
					Debug.Log("Facebook ShareScreenshot Failed.");
				}
			}));
		}else
		{
			byte[] screen = CaptureManager.Instance.GetScreenshotBinary_Auto( captureData.index);
			StartCoroutine( Facebook_ShareScreenshot_Auto( screen, captureData.sns_message, delegate(bool success) {
				if (success){
					Debug.Log("Facebook ShareScreenshot Success!");
				}
				else{
					Debug.Log("Facebook ShareScreenshot Failed.");
				}
			}));
		}
	}

	void Step7_Twitter_OnClicked()
	{
		if( captureData == null)
		{
			return;
		}

		// Manual and automatic captures differ only in where the path and bytes are read from;
		// both carry sns_message.
		if( captureData.isManual)
		{
			string textureurl = CaptureManager.Instance.GetScreenshotPath_Manual( captureData.index);
			byte[] screen = CaptureManager.Instance.GetScreenshotBinary_Manual( captureData.index);
			StartCoroutine(Twitter_ShareScreenshot_Auto(textureurl, screen, captureData.sns_message, delegate(bool success) {
				if(success){
					Debug.Log("Twitter ShareScreenshot Normal Success!");
				}
				else{
					Debug.Log("Twitter ShareScreenshot Normal Failed.");
				}
			}));
		}else
		{
			string textureurl = CaptureManager.Instance.GetScreenshotPath_Auto( captureData.index);
			byte[] screen = CaptureManager.Instance.GetScreenshotBinary_Auto( captureData.index);
			StartCoroutine(Twitter_ShareScreenshot_Auto(textureurl, screen, captureData.sns_message, delegate(bool success) {
				if(success){
					Debug.Log("Twitter ShareScreenshot Success!");
				}
				else{
					Debug.Log("Twitter ShareScreenshot Failed.");
				}
			}));

		}
	}

	/// <summary>
	/// Waits one frame, starts the native plugin and sends the message with the bytes and their
	/// length. It then polls every frame until tweetWithImgSuccessCallback or
	/// tweetWithImgErrorCallback sets the end flag.
	/// </summary>
	IEnumerator Twitter_ShareScreenshot_Auto(string texture_path, byte[] texture_data, string message, System.Action<bool> callback)
	{
		twitter_upload_end =false;
		twitter_upload_success =false;
		
		yield return null;
		
		NativePlugin.NativeInterfacePlugin.InitPlugin();
		
		NativePlugin.NativeInterfacePlugin.twitterUpdateStatusWithImage(message, texture_data, texture_data.LongLength);
		
		
		while (!twitter_upload_end) {
			yield return new WaitForSeconds (0f);
		}
		
		if (twitter_upload_success) {
			callback.Invoke (true);
		} else {
			callback.Invoke(false);
		}
	}

	void tweetWithImgSuccessCallback(string result){
		
		Debug.Log("Twitter Res:"+result);
		
		// The flags are set before the window opens, so the waiting coroutine finishes on its next
		// poll.
		twitter_upload_end = true;
		twitter_upload_success = true;
		ShowSNSSharedWindow( Localization.getText("msg_twitter_post_done"));
	}
	
	void tweetWithImgErrorCallback(string result){
		
		Debug.Log("Twitter Res:"+result);
		
		twitter_upload_end = true;
		twitter_upload_success = false;
		ShowSNSSharedWindow( Localization.getText("msg_twitter_post_fail"));
	}

	/// <summary>
	/// Follows the same init and login sequence as the Auto variant, then opens a feed post that
	/// uses texture_url as the picture and the localized share text.
	/// </summary>
	IEnumerator Facebook_ShareScreenshot_Manual( string texture_url, System.Action<bool> callback)
	{
		facebook_init =false;
		facebook_login_end = false;
		facebook_login_success = false;
		facebook_upload_end =false;
		facebook_upload_success=false;
		
		// 初期化処理
		if ( FacebookManager.Instance.IsInit()) {
			facebook_init = true;
		}
		else {
			FB.Init(Facebook_OnInitComplete);
		}
		
		// 初期化まで待つ
		while (!facebook_init) {
			yield return new WaitForSeconds (0f);
		}
		
		// ログインが必要であればログイン
		if (FB.IsLoggedIn) {
			facebook_login_end = true;
			facebook_login_success = true;
		}else{
			// Facebook_LoginCallback sets facebook_login_end in every branch, so the wait loop
			// below ends on success, error or cancel.
			FB.Login ("email,publish_actions", Facebook_LoginCallback);
		}
		
		// ログインまで待つ
		while (!facebook_login_end) {
			yield return new WaitForSeconds(0f);
		}
		
		if (!facebook_login_success) {
			Debug.Log("Facebook Login Error.");
			callback.Invoke(false);
			yield break;
		}
		
		// MATworks
		if( FB.IsLoggedIn){
			// Passes the logged-in Facebook user id to MATManager before posting.
			MATManager.Instance.setFBUserID( FB.UserId);
		}
		
		FacebookDelegate callback2 = Facebook_ScreenshotCallback;
		FB.Feed(string.Empty, "www.facebook.com", Localization.getText ("msg_share_play"), string.Empty, string.Empty, texture_url, string.Empty, string.Empty, string.Empty,string.Empty,  null, callback2);
		while (!facebook_upload_end) {
			yield return new WaitForSeconds (0f);
		}		
		
		if (facebook_upload_success) {
			callback.Invoke (true);
		} else {
			callback.Invoke(false);
		}
		
	}
	
	IEnumerator Facebook_ShareScreenshot_Auto( byte[] screenshot, string message, System.Action<bool> callback)
	{
		facebook_init =false;
		facebook_login_end = false;
		facebook_login_success = false;
		facebook_upload_end =false;
		facebook_upload_success=false;
		
		// 初期化処理
		if ( FacebookManager.Instance.IsInit()) {
			facebook_init = true;
		}
		else {
			FB.Init(Facebook_OnInitComplete);
		}

		// 初期化まで待つ
		while (!facebook_init) {
			yield return new WaitForSeconds (0f);
		}
		
		// ログインが必要であればログイン
		if (FB.IsLoggedIn) {
			facebook_login_end = true;
			facebook_login_success = true;
		}else{
			FB.Login ("email,publish_actions", Facebook_LoginCallback);
		}
		
		// ログインまで待つ
		while (!facebook_login_end) {
			yield return new WaitForSeconds(0f);
		}
		
		if (!facebook_login_success) {
			Debug.Log("Facebook Login Error.");
			callback.Invoke(false);
			yield break;
		}
		
		// MATworks : post to fb
		if( FB.IsLoggedIn){
			MATManager.Instance.setFBUserID( FB.UserId);
		}
		
		// Sends the screenshot bytes as the "image" field with a fixed file name, plus the
		// message, to me/photos. Facebook_ScreenshotCallback ends the wait loop.
		WWWForm form = new WWWForm();
		form.AddBinaryData("image", screenshot, "crosssummoner_screenshot.png");
		form.AddField("message", message);
		
		FB.API ( "me/photos", HttpMethod.POST, Facebook_ScreenshotCallback, form);
		
		while (!facebook_upload_end) {
			yield return new WaitForSeconds (0f);
		}		
		
		if (facebook_upload_success) {
			callback.Invoke (true);
		} else {
			callback.Invoke(false);
		}
		
	}
	
	void Facebook_OnInitComplete() {
		facebook_init = true;
	}
	
	/// <summary>
	/// There are three outcomes. A logged-in user counts as success. A non-null Error shows the
	/// cannot-login popup. Anything else is treated as a cancel.
	/// </summary>
	void Facebook_LoginCallback(FBResult result){
		Debug.Log("Facebook_LoginCallback");
		if(FB.IsLoggedIn){
			facebook_login_end = true;
			facebook_login_success = true;
			Debug.Log("Facebook Login Successful!");
		}else{
			if(result.Error != null){
				facebook_login_end = true;
				facebook_login_success = false;
				Debug.Log("Facebook Login Error: "+result.Error);
				ShowSNSSharedWindow(Localization.getText("msg_cannot_login_facebook"));
			}else{
				facebook_login_end = true;
				facebook_login_success = false;
				Debug.Log("Facebook Login Canceled");
				ShowSNSSharedWindow(Localization.getText("msg_facebook_login_cancelled"));
			}
		}
		return;
	}
	void Facebook_ScreenshotCallback(FBResult result){
		// Any non-empty Error counts as a failed post; a null or empty one counts as success.
		if( string.IsNullOrEmpty(result.Error) == false)//エラー
		{
			facebook_upload_end = true;
			facebook_upload_success = false;
			ShowSNSSharedWindow(Localization.getText("msg_facebook_post_fail"));
		}else{
			facebook_upload_end = true;
			facebook_upload_success = true;
			ShowSNSSharedWindow(Localization.getText("msg_facebook_post_done"));
		}

		return;
	}

	/// <summary>
	/// Starts the status request and waits for its reply handler, which sets the flag even on a
	/// server error, before refreshing the medal text.
	/// </summary>
	IEnumerator RequestCanBattleNormalSubmit(){

		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<BattleNormalSubmitRes>(
			"/battle/can_submit_normal_ss",
			OnReceiveCanBattleNormalSubmit
		);
		Singleton<BasicConnectionUtility>.Instance.StartConnection( api, null, PageSwitchManager.Effect.None);

		while (!IsConfirmSNSNormalShared) {
			yield return new WaitForSeconds (0f);
		}

		Step7_RewardMedalTextUpdate();
	}
	
	/// <summary>
	/// The SNS type is passed as a query parameter; the reply goes to OnReceiveBattleNormalSubmit.
	/// </summary>
	private void RequestBattleNormalSubmit(int snsType){
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<BattleNormalSubmitRes>(
			"/battle/completed_normal_ss?sns_type="+snsType,
			OnReceiveBattleNormalSubmit
		);
		Singleton<BasicConnectionUtility>.Instance.StartConnection( api, null, PageSwitchManager.Effect.None);
	}
	
	/// <summary>
	/// Sends the achievement id and SNS type, then yields each frame until the reply handler sets
	/// achivement_submitted_end.
	/// </summary>
	private IEnumerator RequestBattleAchievementSubmit(int achievementid, int snsType){
		this.achivement_submitted_end = false;
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<BaseMsgPackDataRes>(
			"/battle/completed_achievement_ss?battle_achievement_mst_id="+achievementid+"&sns_type="+snsType,
			OnReceiveBattleAchievementSubmit
		);
		Singleton<BasicConnectionUtility>.Instance.StartConnection( api, null, PageSwitchManager.Effect.None);
		
		while (!this.achivement_submitted_end) {
			yield return new WaitForSeconds (0f);
		}
	}
	
	/// <summary>
	/// On failure only a warning is logged and the cached submit list is left unchanged; the
	/// confirm flag is set either way.
	/// </summary>
	private void OnReceiveCanBattleNormalSubmit(BattleNormalSubmitRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<BattleNormalSubmitModel[]>( res.battleNormalSubmit);		
		}
		else {
			Debug.LogWarning("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}
		
		this.IsConfirmSNSNormalShared = true;
	}
	
	/// <summary>
	/// Only the SNS that matches requestSubmitType is checked. For example, with the Twitter type
	/// and a reply whose Twitter entry has gotReward, the page shows "Twitter" plus the complete
	/// message and refreshes the icons and medal text. Any other type leaves the name empty and
	/// shows the failure message.
	/// </summary>
	private void OnReceiveBattleNormalSubmit(BattleNormalSubmitRes res)
	{
		this.StopLoadingIndicator();

		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<BattleNormalSubmitModel[]>( res.battleNormalSubmit);

			var facebook_reward_gottden = false;
			var twitter_reward_gottden = false;
			var sns_name = string.Empty;
			if(this.requestSubmitType == BattleNormalSubmitModel.SNSTYPE_FACEBOOK){
				facebook_reward_gottden = this.isSNSSubmitGotReward(res.battleNormalSubmit, BattleNormalSubmitModel.SNSTYPE_FACEBOOK);
				sns_name = "Facebook";
			}else if(this.requestSubmitType == BattleNormalSubmitModel.SNSTYPE_TWITTER){
				twitter_reward_gottden = this.isSNSSubmitGotReward(res.battleNormalSubmit, BattleNormalSubmitModel.SNSTYPE_TWITTER);
				sns_name = "Twitter";
			}
			if(facebook_reward_gottden || twitter_reward_gottden){
				this.ShowSNSSharedWindow(sns_name + Localization.getText("msg_post_reward_complete"));
				Step7_RewardMedalTextUpdate();
				Step7_RewardSnsStateIconUpdate();
			}else{
				this.ShowSNSSharedWindow(sns_name + Localization.getText("msg_post_reward_fail"));
			}
		}
		else {
			Debug.LogWarning("server error: ["+res.header.status+"]"+res.header.errorMessage);
			this.ShowSNSSharedWindow( Localization.getText("msg_servererror_reward_fail"));
		}
	}
	
	private void OnReceiveBattleAchievementSubmit(BaseMsgPackDataRes res)
	{
		this.StopLoadingIndicator();
		// Set before the result is checked, so the waiting coroutine finishes on both success and
		// failure.
		this.achivement_submitted_end = true;

		if (res.header.IsSuccess()) {
			if(requestSubmitType == BattleNormalSubmitModel.SNSTYPE_FACEBOOK || requestSubmitType == BattleNormalSubmitModel.SNSTYPE_TWITTER){
				this.achivement_submitted = true; 
				this.ShowSNSSharedWindow( Localization.getText("msg_complete_reward_received"));
			}
		}
		else {
			Debug.LogWarning("server error: ["+res.header.status+"]"+res.header.errorMessage);
			this.ShowSNSSharedWindow( Localization.getText("msg_servererror_reward_fail"));
		}
	}
	
	/// <summary>
	/// Returns true if any entry of the given type has gotReward set; an empty array gives false.
	/// </summary>
	bool isSNSSubmitGotReward(BattleNormalSubmitModel[] submitlist, int snstype){
		foreach(BattleNormalSubmitModel model in submitlist){
			if(model.snsType == snstype){
				if(model.gotReward){
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Narrows the camera's input to the 2dPOPUP layer so that only the popup responds until
	/// OnSNSShareOKButtonClicked resets the mask. The OK button is registered again each time the
	/// window is shown.
	/// </summary>
	void ShowSNSSharedWindow(string message)
	{
		if( NGUICamera != null)
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");

		this.Step7_SNSShareWindow.SetActive(true);
		
		if(Step7_SNSShareOKButton != null){
			RegistUIButton( Step7_SNSShareOKButton, "OnSNSShareOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		this.Step7_SNSShareLabel.text = message;
	}
	
	/// <summary>
	/// Uses the same input narrowing as the share window. Yes resumes Step_7 at its next capture,
	/// and No only closes the window.
	/// </summary>
	void ShowSNSWarningWindow(){
		
		if( NGUICamera != null)
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		
		this.Step7_SNSWarningWindow.SetActive(true);
		
		if(this.Step7_SNSWarningYesButton != null){
			RegistUIButton( this.Step7_SNSWarningYesButton, "OnSNSWarningYesButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		
		if(Step7_SNSWarningNoButton != null){
			RegistUIButton( Step7_SNSWarningNoButton, "OnSNSWarningNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}

	/// <summary>
	/// Starts the small device activity indicator; the submit reply handlers stop it.
	/// </summary>
	IEnumerator StartLoadingIndicator(){
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
		yield return new WaitForSeconds(0f);
	}

	void StopLoadingIndicator(){
		Handheld.StopActivityIndicator();
	}

	/// <summary>
	/// Opens input to the popup and default layers first. For battles other than Mass and Tower
	/// whose questStepStatus is 1 or 2, it requests the dialogue list and leaves navigation to
	/// OnReceiveSerifList.
	/// </summary>
	private void EndStep(){
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
		// This local shadows the field of the same name set in Awake.
		var battleSelectedModel = BattleSelectedModel.Get();
		if(battleSelectedModel.battleType != BattleType.Mass && battleSelectedModel.battleType != BattleType.Tower){
			if(battleSelectedModel.questStepStatus == 1 || battleSelectedModel.questStepStatus == 2){
				var url = "/quest/get_serif_list?quest_id=" + battleSelectedModel.questId + "&quest_step_id=" + battleSelectedModel.questStepId + "&quest_self_position=" + 2;
				MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<SerifListRes>( url, OnReceiveSerifList);
				Singleton<APIManager>.Instance.StartConnection( api);
				return;
			}
		}

		// The third, fourth and fifth tutorial battles record their end status and move to
		// area_page with arguments (1, 1, false) once that connection completes.
		if (TutorialManager.IsThirdBattle())
		{
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.ThirdBattleEnd,
			
			                                  (api) => Singleton<BasicConnectionUtility>.Instance.StartConnection( api, () =>
			{
				Singleton<PageSwitchManager>.Instance.SwitchScene( "main_scene" , "area_page" , PageSwitchManager.Effect.Loading,  new AreaPagePretask(1, 1, false));
			}, PageSwitchManager.Effect.None)
			);
			return;
		}
		else if (TutorialManager.IsFourthBattle())
		{
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FourthBattleEnd, 
			                                  (api) => Singleton<BasicConnectionUtility>.Instance.StartConnection( api, () =>
			{
				Singleton<PageSwitchManager>.Instance.SwitchScene( "main_scene" , "area_page" , PageSwitchManager.Effect.Loading,  new AreaPagePretask(1, 1, false));
			}, PageSwitchManager.Effect.None)
			);
			return;
		}
		else if (TutorialManager.IsFifthBattle())
		{
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FifthBattleEnd, 
			                                  (api) => Singleton<BasicConnectionUtility>.Instance.StartConnection( api, () =>
			{
				Singleton<PageSwitchManager>.Instance.SwitchScene( "main_scene" , "area_page" , PageSwitchManager.Effect.Loading,  new AreaPagePretask(1, 1, false));
			}, PageSwitchManager.Effect.None)
			);
			return;
		}


		PageSwitchUtility.ReturnFromBattleScene();
	}

	/// <summary>
	/// Stores the dialogue list. A non-empty list marks the conversation state as After, and only
	/// Normal battles (checked with the field set in Awake) open the conversation page. Every other
	/// case returns from battle.
	/// </summary>
	void OnReceiveSerifList(SerifListRes res)
	{
		if (res != null && res.serifList != null)
		{
			Singleton<DataBase>.Instance.SetModel<SerifListModel>( res.serifList);

			if (res.serifList.serifList != null && res.serifList.serifList.Length > 0)
			{
				var selectedModel = BattleSelectedModel.Get();
				selectedModel.conversationState = BattleSelectedModel.ConversationState.After;

				if (battleSelectedModel.battleType == BattleType.Normal)
				{
					Singleton<PageSwitchManager>.Instance.SwitchScene( "main_scene" , "conversation_page" , PageSwitchManager.Effect.Loading,  new ConversationPagePretask());	
				}
				else
				{
					PageSwitchUtility.ReturnFromBattleScene();
				}
			}
			else
			{
				PageSwitchUtility.ReturnFromBattleScene();
			}
		}
		else
		{
			PageSwitchUtility.ReturnFromBattleScene();
		}
	}

	public void OnSNSShareOKButtonClicked()
	{
		this.Step7_SNSShareWindow.SetActive(false);

		// Resets the event mask to the Default layer alone, not the popup-plus-default mask that
		// EndStep sets.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");// raycast可能なカメラレイヤーに設定
	}
	
	public void OnSNSWarningYesButtonClicked()
	{
		this.Step7_SNSWarningWindow.SetActive(false);
		if( NGUICamera != null)
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");// raycast可能なカメラレイヤーに設定

		Step7_Restart();// 投稿画面に復帰
	}
	
	public void OnSNSWarningNoButtonClicked()
	{
		this.Step7_SNSWarningWindow.SetActive(false);
		if( NGUICamera != null)
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");// raycast可能なカメラレイヤーに設定
	}
	
	/// <summary>
	/// The quick-skip flag is only stored and returned here.
	/// </summary>
	public void SetQuickSkipState(bool state){
		this._enableQuickSkip = state;
	}
	
	public bool GetQuickSkipState(){
		return this._enableQuickSkip;
	}

	/// <summary>
	/// Removes the cached PartyModel[] from DataBase; Awake calls this after the first step is
	/// shown.
	/// </summary>
	private void deleteModel()
	{
		Singleton<DataBase>.Instance.DeleteModel<PartyModel[]>() ;
	}
}
