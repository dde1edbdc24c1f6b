/*
 * Runs the title and login screen. Awake wires the button handlers, creates the opening animation
 * under OpeningRoot and queues a background home-data request. OnEnable loads localized text and,
 * unless the user is banned, starts an asset download, keeping the login, continue, agreement and
 * settings buttons hidden until onDownloadSuccess shows them. Update removes the opening once its
 * animation stops, or on Escape. The login button either walks through tutorial state and a
 * pending-battle Yes/No popup that talks to the server, or logs out and logs in again, reloading
 * this page through OnFinishLogin.
 */
using UnityEngine;

public class LoginPageController : UIControllerBase
{
	public GameObject	OpeningRoot;
	public GameObject	OpeningCI;
	public GameObject	OpeningTitle;
	public GameObject	NGUIRoot;
	public GameObject	OpeningTouch;
	public GameObject	LoginButton;
	public GameObject	ContinueButton;
	public GameObject 	ToAgreementPageButton;
	public UILabel		BuildTimeLabel;
	public UILabel		InviteIDLabel;
	public UILabel      VersionLabel;

	public GameObject   PendingBattlePopupWindow;			// 貫通ポップアップ
	public UILabel      PendingBattleTitleLabel;			// 貫通アイテム使用確認・貫通ポップタイトル
	public UILabel      PendingBattleTextLabel;				// 貫通アイテム使用確認・貫通ポップテキスト
	public string       PendingBattleNoticeTitle;			// 使用確認通知タイトル
	/// <summary>
	/// The localized notice text is used as a format string: {0} receives the model's finishTime
	/// and {1} its remainCount in ShowPendingBattleNoticePopup.
	/// </summary>
	[LongText]
	public string       PendingBattleNoticeText;			// 使用確認通知テキスト
	public string       PendingBattleConfirmTitle;			// 使用確認再確認通知確認タイトル
	[LongText]
	public string       PendingBattleConfirmText;			// 使用確認再確認通知確認テキスト
	public GameObject   PendingBattlePopupYesButton;		// 貫通ポップアップ・はいボタン
	public GameObject   PendingBattlePopupNoButton;			// 貫通ポップアップ・いいえボタン
	public UICamera     NguiCamera; 						// NGUI の UICamera

	/// <summary>
	/// Set by OnFailedRequest so that the next login press goes straight to StartGame instead of
	/// reopening the pending-battle popup.
	/// </summary>
	private bool isFailedStartPendingBattle = false;

	public GameObject	SettingsButton;
	public GameObject 	HostButton;
	public UISlider DownloadSlider;
	public UILabel DownloadNowValue;
	public UILabel DownloadMaxValue;


	void Awake()
	{
		if(OpeningTouch != null)
		{
			RegistUIButton(OpeningTouch, "OnOpeningAreaClicked");
			
			// The click sounds on the opening area and the login button are switched off; the
			// login handler plays its own "start01" sound instead.
			var sound = OpeningTouch.GetComponent<CustomUIPlaySound>();
			if(sound != null)
				sound.enabled = false;
		}
		
		if(LoginButton != null)
		{
			RegistUIButton(LoginButton, "OnLoginButtonClicked");
			
			var sound = LoginButton.GetComponent<CustomUIPlaySound>();
			if(sound != null)
				sound.enabled = false;
		}
		if(ToAgreementPageButton != null)
		{
			RegistUIButton(ToAgreementPageButton, "OnToAgreementPageButtonClicked");
		}
		
		if(ContinueButton != null)
		{
			RegistUIButton(ContinueButton, "OnContinueButtonClicked");
		}
		
		if(SettingsButton != null)
		{
			RegistUIButton(SettingsButton, "OnSettingsButtonClicked");
		}
		
		// BuildTimeLabel is blanked and nothing else in this class fills it.
		BuildTimeLabel.text = string.Empty;
		
		// 毎回、オープニングを再生
		OpeningCI 		= NGUITools.AddChild(OpeningRoot, OpeningCI);
		// AddChild instantiates the assigned objects under OpeningRoot, and the fields are
		// overwritten with those instances, so later Destroy calls remove the copies rather than
		// the assigned originals.
		OpeningTitle 	= NGUITools.AddChild(OpeningRoot, OpeningTitle);
		
		UserDataModel user = Singleton<DataBase>.Instance.GetModel<UserDataModel>();	
		// Both labels are appended to, so any text already set on them in the scene stays in
		// front, e.g. a label reading "ID:" becomes "ID:12345".
		InviteIDLabel.text += user.inviteId.ToString();
		VersionLabel.text += "1.2.1";

		preloadHomeData();
	}

	private void OnEnable()
	{
		// A found dictionary is installed first, and SceneRoot is told to refresh so labels
		// already on screen pick up the new language.
		DictionaryModel dict = DictionaryListModel.GetDictionaryModel();
		if (dict != null)
		{
			Daldatra.Localization.setDictionary(dict.Dictionary);

			// テキストを読みなおす必要あり
			SceneRoot sceneroot = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
			if (sceneroot != null)
			{
				sceneroot.UpdateData();
			}
		}

		//表示文言の設定
		PendingBattleNoticeTitle = Daldatra.Localization.getText(PendingBattleNoticeTitle);
		// The four popup strings hold lookup keys in the inspector and are replaced in place by
		// the localized text, which the popup methods later copy into the labels.
		PendingBattleNoticeText = Daldatra.Localization.getText(PendingBattleNoticeText);
		PendingBattleConfirmTitle = Daldatra.Localization.getText(PendingBattleConfirmTitle);
		PendingBattleConfirmText = Daldatra.Localization.getText(PendingBattleConfirmText);

		// 画像差し替え
		SetLabelText(false);

		//BANユーザーだったら強制メンテナンス
		//※CheckStateボタンを置いているが、タイミングによっては表示されてしまっているので、
		//念のためオープニングで判断しています。
		if (Singleton<PageSwitchManager>.Instance.IsBanUser())
		{
			// For a banned user the opening is removed and no download starts, so
			// onDownloadSuccess never runs and the buttons keep whatever state they already had.
			DestroyOpeningCI();
		}
		else
		{
			//アセットダウンロード
			Singleton<PageSwitchManager>.Instance.RunPreTask(new PreDownloadPretask(), onDownloadSuccess, PageSwitchManager.Effect.PretaskNone);
			
			// The slider stays visible and every entry button stays hidden until the download
			// pretask reports success.
			DownloadSlider.gameObject.SetActive(true);
			
			LoginButton.SetActive(false);
			ToAgreementPageButton.SetActive(false);
			ContinueButton.SetActive(false);
			SettingsButton.SetActive(false);
			
			// With max 0 both number labels are emptied and the slider is reset to 0.
			updateProgress(0, 0);
		}
	}
	
	/// <summary>
	/// Turns a count into a slider fraction. For example, now 30 and max 120 give 0.25 and the
	/// labels "30" and "/120". A ratio outside 0 to 1 is clamped only on the slider: now 150 and
	/// max 100 show a full bar but still read "150" and "/100".
	/// </summary>
	public void updateProgress(int now, int max)
	{
		float value = 0;
		
		if(max != 0)
		{
			value = (float)now / (float)max;
			
			if(value < 0)		value = 0;
			else if(value > 1)	value = 1;
			
			DownloadMaxValue.text = "/" + max;
			DownloadNowValue.text = now.ToString();
			DownloadSlider.value = value;
		}
		else
		{
			DownloadMaxValue.text = string.Empty;
			DownloadNowValue.text = string.Empty;
			DownloadSlider.value = 0;
		}
	}
	
	private void onDownloadSuccess()
	{
		// Swaps the atlas texture after the download finishes, then hides the progress slider and
		// shows the entry buttons.
		SetAtlasTexture(true);
		DownloadSlider.gameObject.SetActive(false);
		
		LoginButton.SetActive(true);
		ToAgreementPageButton.SetActive(true);
		ContinueButton.SetActive(true);

		SettingsButton.SetActive(true);
	}

	void Update()
	{
		// The opening is removed as soon as its legacy Animation component stops playing.
		if(OpeningCI != null && !OpeningCI.animation.isPlaying)	//アニメーションが終了したら、リソースを破棄する
		{
			DestroyOpeningCI();
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape first skips the opening. Once DestroyOpeningCI has cleared both fields, the
			// next Escape quits the application.
			if(OpeningCI != null && OpeningTouch != null)
			{
				DestroyOpeningCI();
			}
			else
			{
				Application.Quit();
			}
		}
	}

	// オープニングムービーの破棄
	private void DestroyOpeningCI()
	{
		// Each reference is nulled after Destroy, so repeated calls and the checks in Update see
		// the opening as gone.
		if(OpeningCI != null)
		{
			Destroy(OpeningCI);
			OpeningCI = null;
		}
		if(OpeningTouch != null)
		{
			Destroy(OpeningTouch);
			OpeningTouch = null;
		}
	}



	private void OnOpeningAreaClicked()
	{
		DestroyOpeningCI();
	}

	private void OnLoginButtonClicked()
	{
		//------------------------------
		// ログイン可否判断変更
		//[変更仕様]
		//ログインボタンを押してゲーム進行か判断する処理追加。
		//貫通フラグの受け取り先追加。
		//------------------------------

		BoxCollider col= LoginButton.GetComponent<BoxCollider>();
		if(col != null)
		{
			// The collider is disabled at once so the button takes no more taps while login or the
			// tutorial check is in progress.
			col.enabled = false;
		}

		Singleton<SoundManager>.Instance.PlaySE("start01");
		// チュートリアル最後まで進んでいたら、
		// 強制的に冒険ページに飛ばせなくしよう
		UserDataModel userModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		TutorialDebugMode tutorial = GameObject.FindObjectOfType<TutorialDebugMode>();
		// The tutorial path runs only when both the user model and a TutorialDebugMode object
		// exist; otherwise the else branch tears down every page and pending task and logs in
		// again from scratch.
		if (userModel !=null && tutorial != null) {
			FooterMenuUtility.SetIsFooterDisable(false);
			// A step at or below lastStep marks the tutorial as active. The clamp raises a step
			// below firstStep up to firstStep before it becomes StartFrom.
			if (userModel.tutorialStep <= TutorialManager.lastStep ) {
				TutorialManager.inTutorial = true;

				// 直接Enumにキャストするとエラーが発生するため、一旦intに入れてからキャストする
				userModel.tutorialStep = Mathf.Clamp(userModel.tutorialStep,TutorialManager.firstStep, TutorialManager.lastStep);
				tutorial.StartFrom = (TutorialDebugMode.TutorialStep)userModel.tutorialStep;
			}

			// The tutorial flag set above decides what StartGame and the pending-battle success
			// handler do next.
			InquirePendingBattle();
		} else {

		Singleton<PageLoader>.Instance.DestroyPageAll(string.Empty);
		Singleton<ConnectionTaskManager>.Instance.FinishAllTask();
		Singleton<LoginManager>.Instance.Logout();

		// ログイン完了イベントに登録
		Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(new LoginOnFinish(OnFinishLogin));

		// ログイン
		Singleton<LoginManager>.Instance.ReLogin();
		}
		//重複クリック対策
		UnregistUIButton(LoginButton);

	}

	public void OnSettingsButtonClicked()
	{
		// 全てのUIを光らせない
		FooterMenuUtility.SetIsFooterDisable(true);
		
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_setting_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuSettingPagePretask(), null);
	}

	public void OnContinueButtonClicked()
	{
		// 全てのUIを光らせない
		FooterMenuUtility.SetIsFooterDisable(true);
		
		// 「初めから」から「引き継ぎ番号入力」に飛んで「戻る」を押すと
		// タイトルに戻ってここに飛ぶので、移動情報を更新
		MenuMigrationEnterPageController.IS_FROM_TOP_PAGE = true;
		
		// 移動情報の作成に移動
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_migration_enter_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuMigrationPublicationPretask(), null);
	}
	
	// 規約同意ページ表示
	public void OnToAgreementPageButtonClicked()
	{
		// 全てのUIを光らせない
		FooterMenuUtility.SetIsFooterDisable(true);
		
		// Tells the agreement page which section to open before the page switch creates it.
		MenuAgreementPageController.PageSettings = (int)MenuAgreementPageController.PageNum.MaintenanceNotice;
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_agreement_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new MenuAgreementPagePretask());
	}
	

	public void InquirePendingBattle()
	{
		// After a failed pending-battle request, the check is skipped entirely so the player is
		// not stuck behind the popup.
		if (isFailedStartPendingBattle)
		{
			StartGame();
		}
		else
		{
			PendingBattleModel model = Singleton<DataBase>.Instance.GetModel<PendingBattleModel>();
			
			//貫通があるかチェック
			//なかったらそのままゲームを動かす
			if (model == null || model.pendingBattleId == 0)
			{
				StartGame();
			}
			else
			{
				//通知が合った場合は、通知ポップアップを作り開く
				ShowPendingBattleNoticePopup();
				
				// Limits the NGUI camera to the popup layer so only the popup receives input while
				// it is open; OnFailedRequest sets the mask back to the default layer.
				NguiCamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
				PendingBattlePopupWindow.SetActive(true);
			}
		}
	} 
	
	//通知ポップアップで、はいボタンを押したとき
	private void OnClickPendingBattleNoticeYesButton()
	{
		//貫通バトル可能かをリクエストで聞く
		PendingBattleModel model = Singleton<DataBase>.Instance.GetModel<PendingBattleModel>();
		GroupConnectionTask task = new GroupConnectionTask();
		BattleCanStartPendingBattleRequest request = task.AddRequest<BattleCanStartPendingBattleRequest>(null, false);
		// Sends the stored pendingBattleId to the server. The popup closes right after the request
		// is queued, before any result arrives.
		request.SetId(model.pendingBattleId);
		request.SetOnError(OnFailedRequest);
		task.OnSuccess = OnFinishCanStartPendingBattleTask;
		task.Enqueue(PageSwitchManager.Effect.InPageLoading);
		
		//ポップアップを閉じる
		PendingBattlePopupWindow.SetActive(false);
	}

	private void OnFailedRequest(MsgPackDataHeader header)
	{
		NguiCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT ;

		// Undoes what the login handler did (collider disabled, button unregistered) so the player
		// can press login again.
		LoginButton.GetComponent<BoxCollider>().enabled = true;
		RegistUIButton(LoginButton, "OnLoginButtonClicked");
		isFailedStartPendingBattle = true;
		
	}

	//貫通可能かの確認リクエストが終了
	private void OnFinishCanStartPendingBattleTask()
	{
		// モデルを取得
		BattleSelectedModel model = BattleSelectedModel.Get();

		// バトル中に戦闘セットアップページに戻ったときのため
		model.IsPendingBattle = true;
		
		// ゲームスタート
		if (TutorialManager.inTutorial)
		{
			//チュートリアル
			UserDataModel userModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
			// In the tutorial, the current step is copied into TutorialManager before entering the
			// battle scene; both branches then make the same scene switch.
			TutorialManager.step = userModel.tutorialStep;
			
			PageSwitchUtility.GotoBattleScene();
		}
		else
		{
			//通常
			PageSwitchUtility.GotoBattleScene();
		}
	}

	//通知ポップアップで、いいえボタンを押したとき
	private void OnClickPendingBattleNoticeNoButton()
	{
		//確認ポップアップに切り替える
		ShowPendingBattleConfirmPopup();
	}

	//確認ポップアップで、はいボタンを押したとき
	private void OnClickPendingBattleConfirmYesButton()
	{
		GroupConnectionTask task = new GroupConnectionTask();
		// Tells the server the pending battle is declined and only calls StartGame on success; a
		// failure goes through OnFailedRequest.
		BattleDenyPendingBattleRequest request = task.AddRequest<BattleDenyPendingBattleRequest>(null, false);
		request.SetOnError(OnFailedRequest);
		task.OnSuccess = delegate()
		{
			StartGame();
		};
		task.Enqueue(PageSwitchManager.Effect.InPageLoading);
	}

	//確認ポップアップで、いいえボタンを押したとき
	private void OnClickPendingBattleConfirmNoButton()
	{
		//通知ポップアップに切り替える
		ShowPendingBattleNoticePopup();
	}

	//通知ポップアップを表示する
	private void ShowPendingBattleNoticePopup()
	{
		PendingBattleModel model = Singleton<DataBase>.Instance.GetModel<PendingBattleModel>();
		
		PendingBattleTitleLabel.text = PendingBattleNoticeTitle;
		PendingBattleTextLabel.text = string.Format(PendingBattleNoticeText, model.finishTime, model.remainCount);
		
		// The same Yes and No objects are rebound each time the popup switches between notice and
		// confirm, and Escape is bound to the No handler of whichever one is showing.
		RegistUIButton(PendingBattlePopupYesButton, "OnClickPendingBattleNoticeYesButton");
		RegistUIButton(PendingBattlePopupNoButton, "OnClickPendingBattleNoticeNoButton");
		
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnClickPendingBattleNoticeNoButton);
	}

	//確認ポップアップを表示する
	private void ShowPendingBattleConfirmPopup()
	{
		PendingBattleTitleLabel.text = PendingBattleConfirmTitle;
		PendingBattleTextLabel.text = PendingBattleConfirmText;
		
		RegistUIButton(PendingBattlePopupYesButton, "OnClickPendingBattleConfirmYesButton");
		RegistUIButton(PendingBattlePopupNoButton, "OnClickPendingBattleConfirmNoButton");
		
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnClickPendingBattleConfirmNoButton);
	}

	//ゲームスタート
	public void StartGame()
	{
		// In the tutorial, play starts from the TutorialDebugMode StartFrom set at login, and
		// nothing happens if no such object exists; otherwise the home page loads with a clean
		// load.
		if (TutorialManager.inTutorial)
		{
			TutorialDebugMode tutorial = GameObject.FindObjectOfType<TutorialDebugMode>();
			if (tutorial != null)
			{
				tutorial.StartTutorial();
			}
		}
		else
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(false));
		}
	}

	public static string GetScriptBuildDateTime()
	{
		string ret = string.Empty;
		// Returns the build time string as supplied by the native plugin.
		ret = NativePlugin.NativeInterfacePlugin.GetBuildTime();
		return ret;
	}

    /// <summary>
    /// Mirrors the PE/COFF file header in field order; Marshal.SizeOf of these fields comes to 20
    /// bytes.
    /// </summary>
    private struct _IMAGE_FILE_HEADER {
        public ushort Machine;
        public ushort NumberOfSections;
        public uint TimeDateStamp;
        public uint PointerToSymbolTable;
        public uint NumberOfSymbols;
        public ushort SizeOfOptionalHeader;
        public ushort Characteristics;
    }

	public static System.DateTime GetBuildDateTime(string objectPath) {
		if (System.IO.File.Exists(objectPath)) {
			// The buffer is at least 4 bytes because it is also used for the two 4-byte reads
			// before the header.
			byte[] buffer = new byte[System.Math.Max(System.Runtime.InteropServices.Marshal.SizeOf(typeof(_IMAGE_FILE_HEADER)), 4)];

			using (System.IO.FileStream fileStream = new System.IO.FileStream (objectPath, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
				// In the PE format, offset 0x3C holds a 4-byte little-endian offset, which the
				// next line uses as the seek position.
				fileStream.Position = 0x3C;
				fileStream.Read (buffer, 0, 4);

				fileStream.Position = System.BitConverter.ToUInt32 (buffer, 0); // COFF header offset
				fileStream.Read (buffer, 0, 4); // "PE\0\0"
				// After skipping the 4-byte signature, the bytes that follow are read straight
				// into the buffer as the header.
				fileStream.Read (buffer, 0, buffer.Length);
			}

			// The buffer is pinned so its address stays fixed while PtrToStructure copies it into
			// the struct, and it is freed in the finally block.
			System.Runtime.InteropServices.GCHandle pinnedBuffer = System.Runtime.InteropServices.GCHandle.Alloc (buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
			try {
				_IMAGE_FILE_HEADER coffHeader = (_IMAGE_FILE_HEADER)System.Runtime.InteropServices.Marshal.PtrToStructure (pinnedBuffer.AddrOfPinnedObject (), typeof(_IMAGE_FILE_HEADER));

				// TimeDateStamp is read as seconds since 1970-01-01 and converted to local time.
				// For example, a stamp of 86400 gives 1970-01-02 00:00 before the conversion.
				return System.TimeZone.CurrentTimeZone.ToLocalTime (new System.DateTime (1970, 1, 1) + new System.TimeSpan (coffHeader.TimeDateStamp * System.TimeSpan.TicksPerSecond));
			} finally {
				pinnedBuffer.Free ();
			}
		}
		// A missing file yields default(DateTime), 0001-01-01 00:00.
		return new System.DateTime ();
	}
	
	// ログイン完了時に呼ばれるメソッド
	private void OnFinishLogin()
	{
		Singleton<ConnectionTaskManager>.Instance.ResetReceiveEvent();
		// After login, the receive events are reset and main_scene is reloaded at login_page with
		// a LoginPagePretask built with true.
		Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene","login_page", PageSwitchManager.Effect.Loading, new LoginPagePretask(true));
	}

	void preloadHomeData()
	{
		GroupConnectionTask task = new GroupConnectionTask();

		// The four requests are grouped into one task, each paired with a model type, and queued
		// with no loading effect so they run behind the title screen.
		task.AddRequest<HomeRequest, HomeDataModel>(null, false);
		task.AddRequest<HomeGetFieldSummaryListRequest, FieldSummaryModel[]>(null, false);
		task.AddRequest<HomeGetRankingRewardRequest, EventQuestGetRankingRewardModel[]>(null, false);
		task.AddRequest<InfoGetHomeBannersRequest, BannerInfoModel[]>(null, false);

		task.Enqueue(PageSwitchManager.Effect.PretaskNone);
	}
}
