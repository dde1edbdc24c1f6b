/*
 * Runs page and scene switches one at a time from a queue, through a per-frame state machine in
 * Update: fade or loading overlay out, optional connection pretask, page or scene load, fade back
 * in, then finish callbacks and the next queued item. SwitchScene, SwitchPage and RunPreTask build
 * Items and enqueue them; DequeueIfNeeded starts an item only while the state is Idle.
 * PreTaskRunner drives the pretask through ConnectionTaskManager, shows download progress and
 * error dialogs, and reports completion or cancellation. The fadeDone, sceneChanged and loading
 * flags are shared between Update, the overlay callbacks and the scene-loaded event, and each is
 * reset before the step that waits on it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PageSwitchManager : Singleton<PageSwitchManager>
{
	/// <summary>
	/// Update walks these roughly in declared order; Pretask can be re-entered from LoadPage for
	/// maintenance or version-up redirects, and a canceled pretask jumps straight back to Idle.
	/// </summary>
	public enum State
	{
		Idle,
		StartLoading,
		Pretask,
		WaitingFadeOut,
		WaitingPretask,
		LoadPage,
		WaitingLoad,
		WaitingScene,
		FadeIn,
		WaitingFadeIn,
		Finished
	}

	/// <summary>
	/// None skips the overlay entirely in Enqueue, while PretaskNone still goes through
	/// showLoading, whose default branch sets fadeDone at once; both skip the FadeIn step after a
	/// plain page load.
	/// </summary>
	public enum Effect
	{
		None,
		Fade,
		Loading,
		InPageLoading,
		PretaskNone
	}

	// ページロードタイプ
	public enum LoadType {
		Null,       // ロードなし(シーン切り替えのみ)
		Normal,     // 通常のページ切り替え
		Additional, // 追加ロード
		Clean,      // 削除して追加ロード
		Reload,     // PageCacheからシーンのページキャッシュ再ロード
		MustClean,  // PageCacheがなくとも強制的に削除
	}

	public GameObject DownloadUI;
	public GameObject ErrorUI;
	public NetUIController NetUICon;

	/// <summary>
	/// Pending items in FIFO order; CheckRepeatedItem compares against the most recently enqueued
	/// one.
	/// </summary>
	private Queue<PageSwitchManager.Item> itemQueue;
	private PageSwitchManager.Item currentItem;
	/// <summary>
	/// Created per item in the Pretask state and left set afterwards, so Finished and setFooterMenu
	/// can still ask whether it was canceled.
	/// </summary>
	private PageSwitchManager.PreTaskRunner mPreTaskRunner;
	private State state;
	/// <summary>
	/// Set false by showLoading or hideLoading and set true by their overlay callback;
	/// WaitingFadeOut and WaitingFadeIn poll it.
	/// </summary>
	private bool fadeDone;
	private bool sceneChanged;
	/// <summary>
	/// True when Enqueue has already shown the overlay, so StartLoading does not show it a second
	/// time.
	/// </summary>
	private bool loading;
	/// <summary>
	/// Copied from currentItem in Finished before DequeueIfNeeded replaces currentItem, so
	/// setFooterMenu sees the page that just completed.
	/// </summary>
	private string finishPage;
	private LoadType finishLoadType;
	
	/**
	 * 永続的メモリ上に持つページ
	 */
	private readonly string[] persistentPages = {
		"party_edit_page", "unit_top_page",
		"unit_sale_page", "unit_detail_page",
		"footer_menu_page"
	};
	/// <summary>
	/// isViewMaintenance latches once the maintenance redirect fires, so the redirect happens at
	/// most once while it stays true.
	/// </summary>
	public bool isMaintenance {get;set;}
	public bool isViewMaintenance {get;set;}	//メンテナンスのエラー再Download防止
	public bool isViewVersionUp {get;set;}	//バージョンの更新
	
	/// <summary>
	/// One queued request. The scene is empty for an in-scene page switch, and both scene and page
	/// are empty for a pretask-only run. Scene, page and preTask can be rewritten mid-flight by the
	/// redirect and empty-page setters.
	/// </summary>
	private class Item
	{
		private string _scene;
		private string _page;
		private Effect _effect;
		private LoadType _loadType;
		public ConnectionTask preTask;
		public Action onPretaskSuccess;
		private List<string> _preloadpages = new List<string>();

		public Item(string scene, string page, Effect effect, LoadType loadType,
		            ConnectionTask preTask = null, Action onPretaskSuccess = null)
		{
			_scene = scene;
			_page = page;
			_effect = effect;
			_loadType = loadType;
			this.preTask = preTask;
			this.onPretaskSuccess = onPretaskSuccess;
		}
	
		public string scene {get{return _scene;}}
		public string page {get{return _page;}}
		public Effect effect {get{return _effect;}}
		public LoadType loadType {get{return _loadType;}}
		/// <summary>
		/// Fills the list that preload() passes to PageLoader.PreLoad after the scene or page load
		/// starts.
		/// </summary>
		public void AddPreload(string page)
		{
			_preloadpages.Add(page);
		}
		public List<string> PreloadPage {get{return _preloadpages;}}
		/// <summary>
		/// Replaces the destination in place; the caller must call OnStartConnection on the new
		/// preTask and loop back to the Pretask state so it actually runs.
		/// </summary>
		public void SetMaintenancePage()
		{
			_scene = "main_scene";
			_page = "maintenance_page";
			preTask = new MaintenancePagePretask();
		}
		public void SetVersionUpPage()
		{
			_scene = "main_scene";
			_page = "version_up_page";
			preTask = new VersionUpPagePretask();
		}
		/// <summary>
		/// Empty scene and page make LoadPage skip the load, and make CheckRepeatedItem treat the
		/// item as a plain pretask.
		/// </summary>
		public void SetEmptyPage()
		{
			_scene = string.Empty;
			_page = string.Empty;
		}
	}

	/// <summary>
	/// Wraps one ConnectionTask run. The constructor starts the connection, and Update then calls
	/// Process once per frame until it returns true, checking Canceled to choose between loading
	/// the page and dropping the whole queue.
	/// </summary>
	private class PreTaskRunner
	{
		private enum WorkState
		{
			PRETASK,		//pretask中 effectなど含む
			WAIT_EFFECT,	//pretask正常終了時にeffect終了を待つ
			CANCELED		//pretaskキャンセル時
		}
		
		private WorkState mState;
		
		private NetUIController netUICon;
		private ConnectionTask preTask;
		private NetUIProgressController netProgressCtr;
		private NetUIErrorController netErrorCtr;

		//Constructor
		public PreTaskRunner(ConnectionTask preTask, LoadType loadType)
		{
			this.preTask = preTask;

			// Only additive loads keep the current resources; every other load type unloads them
			// before the connection starts.
			if (loadType != LoadType.Additional)
				preTask.ResourceUnload();

			netUICon = FindObjectOfType(typeof(NetUIController)) as NetUIController;
			UI_Init();
			
			//process start
			ConnectionTaskManager.Instance.StartConnection(preTask);
			
			mState = WorkState.PRETASK;
			
			// Fetched again here because UI_Init only fetches it for DownloadSlider tasks, and
			// UI_DownloadAssetBundle needs it after completion.
			netProgressCtr = PageSwitchManager.Instance.DownloadUI.GetComponent<NetUIProgressController>() as NetUIProgressController;
			netProgressCtr.SetVisible(false);
		}

		public bool Canceled { get {return mState == WorkState.CANCELED;} }
		
		/// <summary>
		/// Returns false while the task is still running. It returns true once the task succeeds
		/// (WAIT_EFFECT) or an error dialog has canceled it; any other CheckFinish result keeps
		/// polling.
		/// </summary>
		public bool Process()
		{
			switch(mState)
			{
			case WorkState.PRETASK:
				ConnectionTaskManager.Res ret = ConnectionTaskManager.Instance.CheckFinish();
				switch(ret)
				{
				case ConnectionTaskManager.Res.Processing:
					process();
					break;
				case ConnectionTaskManager.Res.Success:
					finish();
					mState = WorkState.WAIT_EFFECT;
					break;
				}
				break;
				
			case WorkState.WAIT_EFFECT:
				return true;

			case WorkState.CANCELED:
				return true;
			}
			
			return false;
		}
		/// <summary>
		/// Called from hideLoading so the download overlay closes together with the loading effect;
		/// only DownloadSlider tasks opened it.
		/// </summary>
		public void HideUI()
		{
			switch(preTask.uiType)
			{
			case ConnectionTask.UIType.None:
				break;
			case ConnectionTask.UIType.EffectOnly:
				break;
			case ConnectionTask.UIType.DownloadSlider:
				netUICon.SetNetUIActive( NetUIController.NetUIType.Download_Type, false );
				break;
			}	
		}

		/// <summary>
		/// Per-frame reaction to the manager state. The API, PVP and tower errors cancel
		/// immediately and open a one-shot dialog, while Error and Retry re-enter UI_ErrorInput
		/// each frame until the user picks an action.
		/// </summary>
		private void process()
		{
			ConnectionTaskManager.State ctm_state = ConnectionTaskManager.Instance.GetState();

			bool isRetry = false;	// retry画面表示の場合、リトライ可能かどうかフラグを立てます。

			switch(ctm_state)
			{
			case ConnectionTaskManager.State.WaitDownloadAssetBundle:
				UI_DownloadAssetBundle();
				UI_DownloadProgress();
				break;
			case ConnectionTaskManager.State.WaitDownloadTexture:
				UI_DownloadProgress();	//アイコンとローディング
				break;
			case ConnectionTaskManager.State.ApiError:
				mState =  WorkState.CANCELED;
				openConfirmDialog();
				break;
			case ConnectionTaskManager.State.PvpError:
				mState =  WorkState.CANCELED;
				openPvpErrorDialog();
				break;
			case ConnectionTaskManager.State.TowerError:
				mState =  WorkState.CANCELED;
				openTowerErrorDialog();
				break;
			// isRetry is still false here, so the error number comes from the login failure model
			// rather than the retry code.
			case ConnectionTaskManager.State.Error:
				if(UI_ErrorInput(isRetry))
					ConnectionTaskManager.Instance.StartRetry();
				break;
			case ConnectionTaskManager.State.Retry:
				isRetry = true;

				if(UI_ErrorInput(isRetry))
					ConnectionTaskManager.Instance.StartRetry();
				break;
			default:
				break;
			}
		}
		/// <summary>
		/// One last progress update so the slider shows the final count, for example 10 of 10,
		/// before the effect closes.
		/// </summary>
		private void finish()
		{
			UI_DownloadAssetBundle();
		}

		/// <summary>
		/// Only DownloadSlider tasks activate the download overlay; None and EffectOnly show
		/// nothing extra.
		/// </summary>
		private void UI_Init()
		{
			switch(preTask.uiType)
			{
			case ConnectionTask.UIType.None:
				break;
			case ConnectionTask.UIType.EffectOnly:
				break;
			case ConnectionTask.UIType.DownloadSlider:
				netUICon.SetNetUIActive( NetUIController.NetUIType.Download_Type, true );
				netProgressCtr = PageSwitchManager.Instance.DownloadUI.GetComponent<NetUIProgressController>() as NetUIProgressController;
				netProgressCtr.SetVisible(false);
				break;
			}		
		}
		private void UI_DownloadAssetBundle()
		{
			if(preTask.uiType != ConnectionTask.UIType.DownloadSlider) return;
			
			int maxNum = ConnectionTaskManager.Instance.GetMaxAssetBundleDownloadNum();
			// A zero total means no asset bundles are queued, so the slider stays hidden instead
			// of showing 0 of 0. With 3 of 10 done, SetProgress(3, 10, Math_Lerp) is called.
			if(maxNum == 0) return;
			
			int nowNum = ConnectionTaskManager.Instance.GetNowAssetBundleDownloadNum();
			
			netProgressCtr.SetVisible(true);
			netProgressCtr.SetProgress(nowNum, maxNum, NetUIProgressController.Effect.Math_Lerp);
		}
		/// <summary>
		/// Drives the login page's own slider, and only when that slider's object is active, so
		/// other pages are not affected.
		/// </summary>
		private void UI_DownloadProgress()
		{
			int maxNum = ConnectionTaskManager.Instance.GetMaxDownloadNum();
			if(maxNum == 0) return;

			int nowNum = ConnectionTaskManager.Instance.GetNowDownloadNum();

			LoginPageController login = FindObjectOfType<LoginPageController>();
			if( login && login.DownloadSlider.gameObject.activeSelf )
			{
				login.updateProgress(nowNum, maxNum);
			}
		}
		/// <summary>
		/// Polled every frame while the manager is in Error or Retry. The first call, while ErrorUI
		/// is hidden, fills and opens the dialog and clears its result flags. Later calls read the
		/// flags the dialog sets: retry closes it and returns true so the caller restarts the
		/// connection; relogin unloads bundles, stops the switch, logs out and logs in again;
		/// otherwise it keeps waiting.
		/// </summary>
		private bool UI_ErrorInput(bool doRetry)
		{
	        UICustomButtonMessage.noMessage = false;
	        
			// netErrorCtr is kept in a field because later frames skip this block and still need
			// it to read the button results.
			if(!PageSwitchManager.Instance.ErrorUI.activeSelf)
			{
				netErrorCtr = PageSwitchManager.Instance.ErrorUI.GetComponent<NetUIErrorController>() as NetUIErrorController;

				// エラーメッセージセット
				netErrorCtr.ErrorMessage = ConnectionTaskManager.Instance.GetLastErrorMessage();

				// 実行中のタスクから得たエラー番号と、リトライするかどうかを得る。
				if (doRetry)
				{
					//リトライ中のエラー表示となる時、リトライ可能なエラー番号とする
					netErrorCtr.ErrorNo = 100;
				}
				else
				{
					// APIから受けたエラー番号を取得する。
					LoginFailurModel loginFailure = DataBase.Instance.GetModel<LoginFailurModel>();
					if (loginFailure != null)
					{
						netErrorCtr.ErrorNo = loginFailure.errorCode;
					}
				}
				
				PageSwitchManager.Instance.ErrorUI.SetActive(true);
				netErrorCtr.IsRetry = false;
				netErrorCtr.IsCancel = false;
				netErrorCtr.IsRelogin = false;


				// 再ログインに切り替える場合があるので、処理を変更
				if (preTask.retryType == ConnectionTask.RetryType.Possible)
					netErrorCtr.CancelButton.SetActive(true);
				else
					netErrorCtr.CancelButton.SetActive(false);
			}

			// IsRetry is set by the dialog, not here; it was cleared when the dialog opened, so a
			// stale result from a previous error is not reused.
			if(netErrorCtr.IsRetry)
			{
				PageSwitchManager.Instance.ErrorUI.SetActive(false);
				
				return true;
			}
			else if (netErrorCtr.IsRelogin )
			{
				// AssetBundle全解放
				AssetbundleListModel.UnloadAllAssetbundle(false);

				PageSwitchManager.Instance.ErrorUI.SetActive(false);

				PageSwitchManager.Instance.StopLoadPage();
				LoginManager.Instance.Logout();
				LoginManager.Instance.AddLoginOnFinishCallBack( onFinishLogin );
				LoginManager.Instance.ReLogin();
				return false;
			}
			return false;
		}
		
		/// <summary>
		/// Runs after the relogin started in UI_ErrorInput and restarts from the login page with a
		/// fresh LoginPagePretask.
		/// </summary>
		private void onFinishLogin()
		{
			//再度ログインした場合に2回通知が飛んでしまうので、通知受けた状態をリセット
			ConnectionTaskManager.Instance.ResetReceiveEvent();
			
			PageSwitchManager.Instance.SwitchScene("main_scene",
			                                       "login_page",
			                                       PageSwitchManager.Effect.Loading,
			                                       new LoginPagePretask(true));	
		}
		
		/// <summary>
		/// The caller has already set CANCELED, so Process returns true on the next frame and
		/// Update drops the queue while this dialog stays visible; the return handler only hides
		/// it.
		/// </summary>
		private void openConfirmDialog()
		{
			NetUIErrorController netErrorCtr = PageSwitchManager.Instance.ErrorUI.GetComponent<NetUIErrorController>() as NetUIErrorController;
			
			// エラーメッセージセット
			netErrorCtr.ErrorMessage = ConnectionTaskManager.Instance.GetApiErrorMessages();
			netErrorCtr.ErrorNo = 30000; // ユーザー強化でエラーなので
			netErrorCtr.SetOnReturn(() => {
				PageSwitchManager.Instance.ErrorUI.SetActive(false);
				mState = WorkState.CANCELED;
			});
			PageSwitchManager.Instance.ErrorUI.SetActive(true);
		}
		
		/// <summary>
		/// After the dialog's return button, control re-enters through SwitchScene. By then the
		/// canceled item has put the manager back to Idle, so the new switch starts at once.
		/// </summary>
		private void openPvpErrorDialog()
		{
			NetUIErrorController netErrorCtr = PageSwitchManager.Instance.ErrorUI.GetComponent<NetUIErrorController>() as NetUIErrorController;
			
			// エラーメッセージセット
			netErrorCtr.ErrorMessage = ConnectionTaskManager.Instance.GetApiErrorMessages();
			netErrorCtr.ErrorNo = 2001; // PVPマッチング中でエラーなので
			netErrorCtr.SetOnReturn(() => {
				PageSwitchManager.Instance.ErrorUI.SetActive(false);
				mState = WorkState.CANCELED;

				// PVPメイン画面に遷移
				PageSwitchManager.Instance.SwitchScene("main_scene",
				                                        "pvp_pages/pvp_pages_match",
				                                        PageSwitchManager.Effect.Loading,
				                                        new PvpMainPagePretask(1));
			});
			PageSwitchManager.Instance.ErrorUI.SetActive(true);

			// All tasks are ended right after the dialog opens, so nothing keeps running behind
			// it.
			ConnectionTaskManager.Instance.FinishAllTask();
		}
		
		private void openTowerErrorDialog()
		{
			NetUIErrorController netErrorCtr = PageSwitchManager.Instance.ErrorUI.GetComponent<NetUIErrorController>() as NetUIErrorController;
			
			// エラーメッセージセット
			netErrorCtr.ErrorMessage = ConnectionTaskManager.Instance.GetApiErrorMessages();
			netErrorCtr.ErrorNo = 3001; // タワー中でエラーなので
			netErrorCtr.SetOnReturn(() => {
				PageSwitchManager.Instance.ErrorUI.SetActive(false);
				mState = WorkState.CANCELED;
				
				// タワー画面に遷移
				PageSwitchManager.Instance.SwitchScene("main_scene",
				                                        "tower_pages/tower_page",
				                                        PageSwitchManager.Effect.Loading,
				                                        new TowerPagePretask());
			});
			PageSwitchManager.Instance.ErrorUI.SetActive(true);

			ConnectionTaskManager.Instance.FinishAllTask();
		}
	}

	/// <summary>
	/// Creates the queue and subscribes to SceneLoader, so switches rely on Start having run first.
	/// </summary>
	private void Start()
	{
		if(NetUICon == null) NetUICon = FindObjectOfType(typeof(NetUIController)) as NetUIController;


		isMaintenance = false;
		isViewMaintenance = false;
		isViewVersionUp = false;

		itemQueue = new Queue<PageSwitchManager.Item>();
		SceneLoader.Instance.OnSceneLoaded += onSceneLoaded;
	}
	/// <summary>
	/// True for pretask-only runs as well as page or scene switches, from dequeue until Finished
	/// returns to Idle.
	/// </summary>
	public bool IsPageSwitching()
	{
		return state != State.Idle;
	}
	
	/**
	 * シーン切り替え
	 */
	public void SwitchScene(string nextScene, string nextPage, Effect effect, ConnectionTask preTask = null)
	{
		// The footer pretask is enqueued first, so it runs before the scene switch. A scene switch
		// always uses Clean, so the scene item itself always takes the scene-changing path in
		// loadPage.
		setFooterPreTask(nextScene, nextPage, LoadType.Clean);
		Enqueue(new Item(nextScene, nextPage, effect, LoadType.Clean, preTask));
		DequeueIfNeeded();
		FooterMenuUtility.UnsetFooterMenu();
	}

	/**
	 * ページ切り替え
	 */
	public void SwitchPage(string nextPage, Effect effect,
	                       LoadType loadType, ConnectionTask preTask = null, Action onSuccess = null)
	{
		// An empty scene keeps the switch inside the current scene; loadPage picks the PageLoader
		// call from loadType.
		setFooterPreTask(string.Empty, nextPage, loadType);
		Enqueue(new Item(string.Empty, nextPage, effect, loadType, preTask, onSuccess));
		DequeueIfNeeded();
		FooterMenuUtility.UnsetFooterMenu();
	}
	/**
	 * Pretaskのみ実行
	 */
	public void RunPreTask(ConnectionTask preTask, Action onSuccess = null, Effect effect = Effect.PretaskNone)
	{
		// A null task is ignored. The item has empty scene and page, so CheckRepeatedItem never
		// rejects it and loadPage is skipped.
		if (preTask == null)
			return;
		Enqueue(new Item(string.Empty, string.Empty, effect, LoadType.Null, preTask, onSuccess));
		DequeueIfNeeded();
	}
	
	/// <summary>
	/// Returns false to drop a request that targets the same scene and page as the last queued item
	/// or, when the queue is empty, the item being processed. Pretask-only items with both names
	/// empty are always accepted.
	/// </summary>
	private bool CheckRepeatedItem(Item itemToBeEnqueued)
	{
		Item itemToBeProcessed = null;

		// キューにまだ入っていた場合のチェック
		if (itemQueue.Count > 0)
		{
			// Leaves the last element, which is the most recently enqueued item.
			foreach (Item item in itemQueue)
			{
				itemToBeProcessed = item;
			}
		}
		// キューから取出後から処理の最後まで処理中かどうかチェック
		else if (state != State.Idle)
		{
			itemToBeProcessed = currentItem;
		}

		// 処理中の項目と同じ場合は重複のためキューに積まないようにする
		if (itemToBeProcessed != null &&
		    itemToBeProcessed.scene == itemToBeEnqueued.scene &&
		    itemToBeProcessed.page == itemToBeEnqueued.page)
		{
			// シーケンス管理が特殊だった場合など予定外に同じものを呼び出してしまった場合はWarning
			// 単純にPretaskを複数動かしたい場合は重複とみなさない
			if (!string.IsNullOrEmpty(itemToBeEnqueued.scene) ||
			    !string.IsNullOrEmpty(itemToBeEnqueued.page))
			{
				Debug.LogWarning(string.Format(Daldatra.Localization.getText("debug_15_8"), itemToBeEnqueued, itemToBeProcessed));
				return false;
			}
		}
		return true;
	}
	private void Enqueue(Item item)
	{
		if (!CheckRepeatedItem(item))
		{
			return;
		}

		// Shows the overlay at enqueue time, so it covers the screen even while an earlier item is
		// still running.
		if (item.effect != Effect.None)
		{
			showLoading(item.effect);
			loading = true;
		}
		itemQueue.Enqueue(item);
	}
	private void preloadPages()
	{
	}
	/// <summary>
	/// Starts the next item only when Idle, so repeated calls while busy just leave items queued
	/// until Finished calls this again.
	/// </summary>
	private void DequeueIfNeeded()
	{
		if (state == State.Idle && itemQueue.Count != 0)
		{
			currentItem = itemQueue.Dequeue();
			// Any item with a page sets the global noMessage flag for the duration of the switch;
			// Finished clears it.
			if (!string.IsNullOrEmpty(currentItem.page))
				UICustomButtonMessage.noMessage = true;
			state = State.StartLoading;
			if (currentItem.preTask != null)
			{
				currentItem.preTask.OnStartConnection();
			}
			if (!string.IsNullOrEmpty(currentItem.page)) {
				Debug.Log("<b><color=green>SwitchPage: </color></b> "
				          + (string.IsNullOrEmpty(currentItem.scene) ? string.Empty : currentItem.scene + " ")
				          + currentItem.page);
			} else if (currentItem.preTask != null) {
				Debug.Log("<b><color=green>RunPretask: </color></b> "
				          + currentItem.preTask.GetType().ToString());
			}

			if (currentItem.page != string.Empty)
			{
				//main_scene以外では例外を追加
				//TownResultAnimation から呼び出されています。
				SceneRoot sceneRoot = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
				// Because && binds tighter than ||, this reads as: the current root is main_scene
				// and the item stays in that scene, or the item targets main_scene. Every
				// persistent page except the destination itself is registered and queued for
				// preload.
				if (sceneRoot.gameObject.name == "main_scene" && currentItem.scene == string.Empty || currentItem.scene == "main_scene")
				{
					foreach (string page in persistentPages)
					{
						if (currentItem.page != page)
						{
							PageLoader.Instance.AddPersistentPage(page);
							currentItem.AddPreload(page);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Called from Finished after DequeueIfNeeded. The runtime footer is set for the finished page
	/// unless it was a pretask-only run, an additive load or a canceled pretask, and the full
	/// footer is restored only when nothing else is running or queued.
	/// </summary>
	private void setFooterMenu(string page, LoadType loadType)
	{
		if (!string.IsNullOrEmpty(page) &&
		    loadType != LoadType.Null )

		{
			if (mPreTaskRunner == null || !mPreTaskRunner.Canceled )
			{
				if (loadType != LoadType.Additional)
				{
					FooterMenuUtility.SetFooterMenuRuntime(page);
				}
			}
		}
		if (state == State.Idle && itemQueue.Count == 0)
			FooterMenuUtility.SetFooterMenu();	
	}
	/// <summary>
	/// Queues a FooterMenuPagePretask ahead of main_scene switches that replace the page. Additive
	/// loads and pretask-only runs get none.
	/// </summary>
	private void setFooterPreTask(string scene, string page, LoadType loadType)
	{
		//main_scene以外では例外を追加
		SceneRoot sceneRoot = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
		if (sceneRoot.gameObject.name == "main_scene" && scene == string.Empty || scene == "main_scene" )
		{
			if (!string.IsNullOrEmpty(page) && 
			    loadType != LoadType.Null && 
			    loadType != LoadType.Additional)
			{
				Enqueue(new Item(string.Empty, string.Empty, Effect.PretaskNone, LoadType.Null, new FooterMenuPagePretask(false)));
			}
		}
	}

	/// <summary>
	/// Advances at most one state per frame. Waiting states poll flags set by callbacks, so a fade
	/// or load takes as many frames as it needs.
	/// </summary>
	private void Update()
	{
		switch (state)
		{
		case State.Idle:
			break;
		case State.StartLoading:
			// If Enqueue did not show the overlay (effect None), it is shown here, and the error
			// dialog's return handler is reset first.
			if (!loading)
			{
				showLoading(currentItem.effect);
				ErrorUI.GetComponent<NetUIErrorController>().ResetReturn();
			}
			state = State.WaitingFadeOut;

			// ローディング開始前に抑止されていたダウンロードフラグを許可
			ConnectionTaskManager.Instance.HoldDownloading = true;
			break;
		case State.WaitingFadeOut:
			if (fadeDone)
			{
				state = State.Pretask;

				// フェードアウト後、ローディングを表示した場合のダウンロードフラグをクリア。
				ConnectionTaskManager.Instance.HoldDownloading = false;
			}
			break;
		// Items without a pretask go straight to LoadPage with no runner, so later Canceled checks
		// see null.
		case State.Pretask:
			if (currentItem.preTask == null)
			{
				mPreTaskRunner = null;
				state = State.LoadPage;
			}
			else
			{
				mPreTaskRunner = new PreTaskRunner(currentItem.preTask, currentItem.loadType);
				state = State.WaitingPretask;
			}
			break;
		case State.WaitingPretask:
			// On cancel, the item is emptied and the overlay hidden, and the queue is replaced.
			// Finished never runs, so onPretaskSuccess, the footer update and dequeuing are all
			// skipped.
			if (mPreTaskRunner.Process())
			{
				if (mPreTaskRunner.Canceled)
				{
					// 遷移先を強制的に空にする
					currentItem.SetEmptyPage();
					hideLoading(currentItem.effect);
					loading = false;

					state = State.Idle;

					// キューを捨てる
					itemQueue = new Queue<Item>();
				}
				else
				{
					state = State.LoadPage;
				}
			}
			break;
		// The maintenance check runs before the version check, and both reroute through Pretask
		// with the overlay still shown. A banned user gets an error and an empty load, and
		// finishes without loading anything.
		case State.LoadPage:
			//SceneへのLastSceneをなしにした場合をとりあえず対応。
			if (IsMaintenance())
			{
				currentItem.SetMaintenancePage();
				currentItem.preTask.OnStartConnection();
				state = State.Pretask;
				return;
			}
			// アプリケーションバージョンチェック
			if (IsAppVersionUp() && !isViewVersionUp)
			{
				isViewVersionUp = true;
				currentItem.SetVersionUpPage();
				currentItem.preTask.OnStartConnection();
				state = State.Pretask;
				return;
			}
			if (IsBanUser())
			{
				currentItem.SetEmptyPage();
				ShowBanUserError();
				state = State.Finished;
				break;
			}

			// WaitingLoad is the default, so a pretask-only item with no page or scene just waits
			// for PageLoader to be idle.
			state = State.WaitingLoad;
			if (!string.IsNullOrEmpty(currentItem.page) ||
			    !string.IsNullOrEmpty(currentItem.scene))
			{
				if (loadPage())
				{
					state = State.WaitingScene;
				}
			}
			break;
		// Pretask-only and None-effect items finish without a fade-in. Others hide the overlay
		// first.
		case State.WaitingLoad:
			if (!PageLoader.Instance.Busy)
			{
				if (currentItem.effect == Effect.None || currentItem.effect == Effect.PretaskNone)
				{
					state = State.Finished;
				}
				else
				{
					state = State.FadeIn;
				}
			}
			break;
		// Scene changes always pass through FadeIn, even with effect None; hideLoading then sets
		// fadeDone at once.
		case State.WaitingScene:
			if (sceneChanged)
			{
				state = State.FadeIn;
			}
			break;
		// hideLoading clears fadeDone before starting the overlay's close, so WaitingFadeIn does
		// not see the earlier true.
		case State.FadeIn:
			hideLoading(currentItem.effect);
			state = State.WaitingFadeIn;
			break;
		case State.WaitingFadeIn:
			if (fadeDone)
			{
				NetUICon.SetNetUIActive(NetUIController.NetUIType.None, true);
				state = State.Finished;
				loading = false;
			}
			break;
		// The page and load type are saved because DequeueIfNeeded below can replace currentItem.
		case State.Finished:
			finishPage = currentItem.page;
			finishLoadType = currentItem.loadType;

			// The success callback runs only for items that reach Finished and whose runner, if
			// any, was not canceled.
			if (currentItem.onPretaskSuccess != null)
			{
				if (mPreTaskRunner == null || !mPreTaskRunner.Canceled)
				{
					currentItem.onPretaskSuccess();
				}
			}
		
			state = State.Idle;
			
	        UICustomButtonMessage.noMessage = false;
	        
			// State is set to Idle first so DequeueIfNeeded can start the next item, and so
			// setFooterMenu can tell whether one started.
			DequeueIfNeeded();
			setFooterMenu(finishPage, finishLoadType);
			break;
		default:
			Debug.LogError("unknown state: " + state);
			break;
		}
	}

	/// <summary>
	/// Opens the overlay for the effect. The overlay's callback sets fadeDone; effects with no
	/// overlay (None, PretaskNone) call it immediately.
	/// </summary>
	private void showLoading(Effect effect)
	{
		Action callback = () => fadeDone = true;

		// Cleared before activation so a callback that fires synchronously still leaves it true.
		fadeDone = false;
		switch (effect)
		{
		case Effect.Loading:
			NetUICon.Activate(NetUIController.NetUIType.Loading_Type, callback);
			break;
		case Effect.Fade:
			NetUICon.Activate(NetUIController.NetUIType.Fade_Type, callback);
			break;
		case Effect.InPageLoading:
			NetUICon.Activate(NetUIController.NetUIType.InPageLoading_Type, callback);
			break;
		default:
			callback();
			break;
		}
	}

	/// <summary>
	/// Closes the overlay the same way showLoading opens it, then lets the pretask runner hide its
	/// download slider.
	/// </summary>
	private void hideLoading(Effect effect)
	{
		Action callback = () => fadeDone = true;
		fadeDone = false;
		switch (effect)
		{
		case Effect.Loading:
			NetUICon.Deactivate(NetUIController.NetUIType.Loading_Type, callback);
			break;
		case Effect.Fade:
			NetUICon.Deactivate(NetUIController.NetUIType.Fade_Type, callback);
			break;
		case Effect.InPageLoading:
			NetUICon.Deactivate(NetUIController.NetUIType.InPageLoading_Type, callback);
			break;
		default:
			callback();
			break;
		}
		// The runner is not cleared between items, so this can reach the last item's runner when
		// the current item had no pretask.
		if (mPreTaskRunner != null)
			mPreTaskRunner.HideUI();
	}
	
	/// <summary>
	/// Returns to Idle without clearing the queue; remaining items wait for the next Switch or
	/// RunPreTask call to dequeue them.
	/// </summary>
	public void StopLoadPage()
	{
		state = State.Idle;
		currentItem = null;
	}
	
	/// <summary>
	/// Sets sceneChanged for any scene load, and starts preloading only when the loaded scene is
	/// the current item's target.
	/// </summary>
	private void onSceneLoaded(string scene, bool cached)
	{
		if (currentItem != null && scene == currentItem.scene)
		{
			preload();
		}
		sceneChanged = true;
	}
	
	/// <summary>
	/// PreloadPage is filled in DequeueIfNeeded with the persistent pages; for in-scene switches
	/// loadPage calls this right after starting the load.
	/// </summary>
	private void preload()
	{
		foreach (string page in currentItem.PreloadPage)
		{
			PageLoader.Instance.PreLoad(page);
		}
	}
	
	/**
	 * LoadPage
	 *
	 * ページをload
	 *
	 * return false: UIは準備完了、すぐfade_outしてOK
	 *        true : 待ずならfade_outしない
	*/
	private bool loadPage()
	{
		// sceneChanged is cleared before the load so WaitingScene waits for this load's event and
		// not an earlier one.
		GameObject pageObj = null;
		bool isSceneChanging = false;
		sceneChanged = false;

		// A page prefab already in the "page" asset bundle is passed as an object; otherwise the
		// loaders are given the page name.
		if (AssetbundleListModel.hasAssetBundle("page", currentItem.page))
		{
			pageObj = AssetbundleListModel.getAssetBundle<GameObject>("page", currentItem.page, false);
		}

		// An empty scene means an in-scene switch dispatched on loadType, and it returns false so
		// Update waits on PageLoader.Busy. A named scene always goes through SceneLoader.CleanLoad
		// and returns true.
		if (currentItem.scene == string.Empty)
		{
			switch (currentItem.loadType)
			{
			case LoadType.Null:
				break;
			case LoadType.Normal:
				if (pageObj == null)
				{
					PageLoader.Instance.Load(currentItem.page,
					                         currentItem.preTask);
				}
				else
				{
					PageLoader.Instance.Load(pageObj,
					                         currentItem.preTask);
				}
				break;
			case LoadType.Additional:
				if (pageObj == null)
				{
					PageLoader.Instance.AddLoad(currentItem.page,
					                            currentItem.preTask);
				}
				else
				{
					PageLoader.Instance.AddLoad(pageObj,
					                            currentItem.preTask);
				}
				break;
			case LoadType.Clean:
				if (pageObj == null)
				{
					PageLoader.Instance.CleanLoad(currentItem.page,
					                              currentItem.preTask);
				}
				else
				{
					PageLoader.Instance.CleanLoad(pageObj,
					                              currentItem.preTask);
				}
				break;
			case LoadType.Reload:
				if (pageObj == null)
				{
					PageLoader.Instance.Reload(currentItem.page,
					                           currentItem.preTask);
				}
				else
				{
					PageLoader.Instance.Reload(pageObj,
					                           currentItem.preTask);
				}
				break;

			case LoadType.MustClean:
				if (pageObj == null)
				{
					PageLoader.Instance.MustCleanLoad(currentItem.page,
					                                  currentItem.preTask);
				}
				else
				{
					PageLoader.Instance.MustCleanLoad(pageObj,
					                                  currentItem.preTask);
				}
				break;
			default:
				Debug.LogError("unexpected load type: " + currentItem.loadType);
				break;
			}
			
			// In-scene loads have no scene-loaded event, so preloading starts here.
			preload();
		}
		else
		{
			// The preload for this path runs later, from onSceneLoaded.
			isSceneChanging = true;
			if (pageObj == null)
			{
				SceneLoader.Instance.CleanLoad(currentItem.scene,
				                               currentItem.page,
				                               currentItem.preTask);
			}
			else
			{
				SceneLoader.Instance.CleanLoad(currentItem.scene,
				                               pageObj,
				                               currentItem.preTask);
			}
		}
		
		return isSceneChanging;
	}
	/// <summary>
	/// Fires only once per isViewMaintenance reset. If SceneRoot or PageLoader is not found yet it
	/// returns false without latching, so a later item can still redirect.
	/// </summary>
	private bool IsMaintenance()
	{
		if (isMaintenance && !isViewMaintenance)
		{
			SceneRoot sceneRoot = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
			// The latch is set only after both lookups succeed.
			if (sceneRoot == null) return false;
			
			PageLoader pageLoader = FindObjectOfType(typeof(PageLoader)) as PageLoader;
			if (pageLoader == null) return false;
			//エラーを一回だけ表示して2度目はださない対応
			isViewMaintenance = true;
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/**
	 * BAN対象ユーザー用エラー表示
	 */
	public void ShowBanUserError()
	{
		// Called after IsBanUser returned true in Update, so the model and its ban data were
		// present at that check.
		UserDataModel udm = DataBase.Instance.GetModel<UserDataModel>();
		
		NetUIErrorController netErrorCtr = ErrorUI.GetComponent<NetUIErrorController>() as NetUIErrorController;
		
		int err_code = 0;
		
		// Ban types other than 0, 1 and 2 leave the error number at 0; the custom message is shown
		// in every case.
		switch(udm.banUserData.banType)
		{
		case 0:
			err_code = 241;		//通報
			break;
		case 1:
			err_code = 242;		//禁止用語
			break;
		case 2:
			err_code = 243;		//射幸性
			break;
		}

		netErrorCtr.ErrorNo = err_code;
		netErrorCtr.CustomMessage = udm.banUserData.customMessage;
		
		PageSwitchManager.Instance.ErrorUI.SetActive(true);
	}

	/**
	 * BANユーザーかどうかチェック
	 * @return true : 対象ユーザー
	 */
	public bool IsBanUser()
	{
		// Missing user or ban data counts as not banned. Ban data only applies when its uid
		// matches the current user's uid.
		UserDataModel udm = DataBase.Instance.GetModel<UserDataModel>();
		
		if (udm == null || udm.banUserData == null)
		{
			return false;
		}
		
		if (udm.banUserData.uid == udm.uid)
		{
			return true;
		}
		return false;
	}

	/**
	 * アプリケーションのバージョンアップが必要かどうかチェック
	 * @return true : バージョンアップが必要
	 */
	public static bool IsAppVersionUp()
	{
		// Missing version data means no update is required, and the update flag is ignored when
		// isReview is set.
		UserDataModel udm = DataBase.Instance.GetModel<UserDataModel>();
		
		if (udm == null || udm.appVersion == null)
		{
			return false;
		}
		
		// アプリケーションがレビュー用だった場合早期return
		if (udm.appVersion.isReview)
		{
			return false;
		}
		
		if (udm.appVersion.isNeedUpdate)
		{
			return true;
		}
		return false;
	}
}
