/*
 * Runs a mission history page with three tabbed card lists: daily, normal and event. Each time the
 * page is enabled, Init loads the background, reads MissionListModel from DataBase and picks the
 * first tab. That is the event tab if any event missions exist; otherwise the daily tab is chosen
 * and the event button is hidden. Init then rebuilds all three grids. Tab handlers only recolor
 * buttons, tween ArrowBg and switch which list panel is active. Clicking a daily or normal card
 * opens a popup that takes input until OK closes it, while clicking an event card stores its model
 * and switches page. Update scrolls LimitLabel every frame between bounds that PresentBoxMaxText
 * computes.
 */
using UnityEngine;
using System;

/// <summary>
/// 入手履歴ページ用 コントローラクラス
/// </summary>
public class MissionHistoryPageController : UIControllerBase
{
		#region 定数
		// 1280px時の変数
		const int LabelStartPositionRef = 480;
		/// <summary>
		/// The label bounds are tuned for a reference width of 704, and PresentBoxMaxText widens
		/// them by Screen.width minus 704 on both sides.
		/// </summary>
		const int LabelEndPositionRef = -1550;
		/// <summary>
		/// Example: at width 1280 the difference is 576, so the start x is 480 + 576 = 1056 and the
		/// end x is -1550 - 576 = -2126.
		/// </summary>
		const int WidhtReference = 704;
		#endregion

		#region publicメンバ
		// UICamera
		public UICamera NGUICamera;

		// BGのTextureコンポーネント
		public UITexture BG;
		// 戻るボタン
		public GameObject ReturnButton;

		/// <summary>
		/// Toggled by the Create methods and the tab handlers. It is active when the selected list
		/// has no entries.
		/// </summary>
		public GameObject Mahoujin;

		/// <summary>
		/// Tweened to a local y for each tab: 125 for daily, 50 for normal and -25 for event. Init
		/// moves it to 25 only when event missions exist.
		/// </summary>
		public GameObject ArrowBg;

		/// <summary>限定ラベルと周りの板関係</summary>
		public GameObject Limit;

		/// <summary>限定ラベル</summary>
		public UILabel LimitLabel;

		/// <summary>限定テキストのスクロールスピード</summary>
		public float speed;

		#endregion

		#region privateメンバ
		// ラベルが移動を開始する点
		private Vector3 labelStartPosition;

		// ラベルが移動を終了する点。
		private int labelEndPosition;

		// 所持数
		public UILabel DifficultyNumLabel;
		// サブタイトルのラベル
		public UILabel SubTitleLabel;

		// 初期化済みか？
		private bool _init = false;
		/// <summary>
		/// Fetched in Init. The Create methods and tab handlers index dailyMission[0] and
		/// normalMission[0], so both arrays need at least one element before Init runs.
		/// </summary>
		private MissionListModel missionListModel;


		/// <summary>
		/// Serializable so the nested fields can be wired in the Inspector. The selected tab's
		/// sprite and label are tinted gray and the others white.
		/// </summary>
		[Serializable]
		public class LeftButtonContents
		{
				// デイリーボタン
				public GameObject DailyButton;
				// 通常ボタン
				public GameObject NormalButton;
				// イベントボタン
				public GameObject EventButton;

				public UIGradientLabel DailyButtonLabel;

				public UIGradientLabel NormalButtonLabel;

				public UIGradientLabel EventButtonLabel;
		}

		/// <summary>
		/// Its buttons are bound in Awake, and each of them is null-checked there.
		/// </summary>
		public LeftButtonContents LeftButton;

		/// <summary>
		/// Each Create method clears Grid and clones MissionBase into it once per entry. Contents
		/// is the panel the tab handlers show or hide, and ScrollBar is shown only for longer
		/// lists.
		/// </summary>
		[Serializable]
		public class MissionListDailyHistoryContents
		{
				// ページコンテンツ
				public GameObject Contents;
				// カードベース
				public GameObject MissionBase;
				// スクロールバー
				public GameObject ScrollBar;
				// ロコンテンツグリッドータリストのベース
				public GameObject Grid;
		}

		/// <summary>
		/// Holds the daily tab's panel, shown by default when there are no event missions.
		/// </summary>
		public MissionListDailyHistoryContents MissionListDailyHistory;

		[Serializable]
		public class MissionListNormalHistoryContents
		{
				// ページコンテンツ
				public GameObject Contents;
				// カードベース
				public GameObject MissionBase;
				// スクロールバー
				public GameObject ScrollBar;
				// ロコンテンツグリッドータリストのベース
				public GameObject Grid;
		}

		/// <summary>
		/// Holds the normal tab's panel, which Init always starts hidden.
		/// </summary>
		public MissionListNormalHistoryContents MissionListNormalHistory;

		[Serializable]
		public class MissionListEventHistoryContents
		{
				// ページコンテンツ
				public GameObject Contents;
				// カードベース
				public GameObject MissionBase;
				// スクロールバー
				public GameObject ScrollBar;
				// ロコンテンツグリッドータリストのベース
				public GameObject Grid;
		}

		/// <summary>
		/// Holds the event tab's panel, which lists one card per event rather than one per mission
		/// entry.
		/// </summary>
		public MissionListEventHistoryContents MissionListEventHistory;

		/// <summary>
		/// Filled by createCompleteRewradContents from the first reward of the first mission info
		/// passed in.
		/// </summary>
		[Serializable]
		public class CompleteRewardContents
		{
				// 報酬内容
				public GameObject Contents;
				// クリア回数
				public UILabel ClearNum;
				// 難易度 
				public UILabel DifficultyNum;
				// デイリーミッションの入手条件
				[Serializable]
				public class ConditionsContents
				{
						// 難易度
						public GameObject Contents;
						// 難易度
						public UILabel DifficultyNumLabel;
						// クリア回数
						public UILabel Label_Clear_Num;
				}

				public ConditionsContents Conditions;
				// 報酬アイテムのアイコン
				public GameObject itemIcon;
				// タイトルのラベル
				public UILabel TitleLabel;
				// 報酬名
				public UILabel ItemNameLabel;
				// 報酬数数
				public UILabel ItemNumLabel;
				// この報酬は～
				public UILabel RewardGetLabel;
		}

		public CompleteRewardContents CompleteReward;

		/// <summary>
		/// OnMissionDetailClicked shows it with only OkButton visible, and both close handlers hide
		/// Contents again.
		/// </summary>
		[Serializable]
		public class PopupWindowContents
		{
				public GameObject Contents;

				public GameObject OkButton;

				public GameObject ReturnButton;
				// プレボタン
				public GameObject PresentBoxButton;
				// タイトルラベル
				public UILabel Title;
				// 説明ラベル
				public UILabel ExplainLabel;
		}

		public PopupWindowContents PopupWindow;

		#endregion

		#region MonoBehaviourイベント

		/// <summary>
		/// Handlers are bound by method name once per object lifetime, unlike Init, which reruns on
		/// every enable. Any button left unassigned is simply not bound.
		/// </summary>
		void Awake ()
		{
				//ボタンにイベントバインド
				if (ReturnButton != null) {
						RegistUIButton (ReturnButton, "OnReturnButtonClicked");
				}
				if (LeftButton.DailyButton != null) {
						RegistUIButton (LeftButton.DailyButton, "OnDailyButtonClicked");
				}
				if (LeftButton.NormalButton != null) {
						RegistUIButton (LeftButton.NormalButton, "OnNormalButtonClicked");
				}
				if (LeftButton.EventButton != null) {
						RegistUIButton (LeftButton.EventButton, "OnEventButtonClicked");
				}
				//ポップアップのボタンにイベントバインド
				if (PopupWindow.OkButton != null) {
						RegistUIButton (PopupWindow.OkButton, "OnOkButtonClicked");
				}

				if (PopupWindow.ReturnButton != null) {
						RegistUIButton (PopupWindow.ReturnButton, "OnPopupReturnButtonClicked");
				}

				if (PopupWindow.PresentBoxButton != null) {
						RegistUIButton (PopupWindow.PresentBoxButton, "OnPopupPresentBoxButtonClicked");
				}
		}

		void Start ()
		{

		}

		//アクティブ化された際の呼び出し
		void OnEnable ()
		{
				// OnDisable clears _init, so every re-enable reruns Init and rebuilds the lists
				// from the current model.
				if (!_init)
						Init ();
		}

		//非アクティブ化された際の呼び出し
		void OnDisable ()
		{
				_init = false;
		}

		void Update ()
		{
				// Runs every frame, whether or not Limit is active.
				TextMarquee ();
		}

		#endregion

		#region メソッド
		/// <summary>
		/// The order matters because the model must be loaded before the tab choice and the grid
		/// builds, which all read missionListModel.
		/// </summary>
		public void Init ()
		{
				SetAtlasTexture ();
				SetLabelText ();

				//背景テクスチャ
				TextureModel m_BGTextureModel = TextureListModel.GetTextureModel ("background", "bg_presentbox.png", true);
				if (m_BGTextureModel != null) {
						BG.mainTexture = m_BGTextureModel.Texture;
				}

				missionListModel = DataBase.Instance.GetModel<MissionListModel> ();

				// When event missions exist, the event tab starts selected. Otherwise the event
				// button is deactivated, which is why the tab handlers check its activeSelf before
				// recoloring it.
				if (missionListModel.eventMission.Length > 0) {
						//イベントボタンの色を変更し、通常ボタンとデイリーボタンを活性化
						LeftButton.EventButton.GetComponentInChildren<UISprite> ().color = Color.gray;
						LeftButton.EventButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;

						LeftButton.NormalButton.GetComponentInChildren<UISprite> ().color = Color.white;
						LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;

						// Shows the first event's mission level.
						DifficultyNumLabel.text = string.Format ("{0}", missionListModel.eventMission [0].missionLevel);
				
						//左下水晶台の位置設定
						iTween.MoveTo (ArrowBg, iTween.Hash ("y", 25, "islocal", true, "time", 0.5f));

						MissionListDailyHistory.Contents.SetActive (false);
						MissionListNormalHistory.Contents.SetActive (false);
						MissionListEventHistory.Contents.SetActive (true);
				} else {
						//デイリーミッションボタンの色を変更
						LeftButton.EventButton.SetActive (false);

						LeftButton.NormalButton.GetComponentInChildren<UISprite> ().color = Color.white;
						LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;

						LeftButton.DailyButton.GetComponentInChildren<UISprite> ().color = Color.gray;
						LeftButton.DailyButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;

						// The daily tab shows "-" as its difficulty, matching
						// OnDailyButtonClicked.
						DifficultyNumLabel.text = "-";

						MissionListDailyHistory.Contents.SetActive (true);
						MissionListNormalHistory.Contents.SetActive (false);
						MissionListEventHistory.Contents.SetActive (false);
				}
						
				// All three grids are built up front, so a tab switch only toggles visibility.
				// Each Create call sets Mahoujin, so the last write wins. Normal runs first, then
				// daily sets Mahoujin from the daily count, and event hides it if any events
				// exist, which matches the tab chosen above.
				MissionListNormalHistoryCreate ();
				MissionListDailyHistoryCreate ();
				MissionEventListHistoryCreate ();

				_init = true;

				// Maps the platform Escape key to the same action as the return button.
				RegistNativeButton (gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
		}

		/// <summary>
		/// デイリーミッションのカードリストを作成する
		/// </summary>
		public void MissionListDailyHistoryCreate ()
		{
				// グリッド配下の Prefabを削除
				foreach (Transform n in MissionListDailyHistory.Grid.transform) {
						// Destroy takes effect only at the end of the frame. DetachChildren
						// empties the grid immediately, so the new clones and the reposition never
						// see the old cards.
						Destroy (n.gameObject);
				}
				// グリッドの子設定を解除
				MissionListDailyHistory.Grid.transform.DetachChildren ();
						
				//カード
				if (missionListModel.dailyMission [0].missionDataList.Length > 0) {

						//カードリスト
						MissionDataModel[] missionDataModelList = missionListModel.dailyMission [0].missionDataList;

						//カードリストの数だけ回す
						foreach (MissionDataModel missionDataModel in missionDataModelList) {
								//ミッションベースを生成
								var missionBaseClone = NGUITools.AddChild (MissionListDailyHistory.Grid, MissionListDailyHistory.MissionBase);

								// Every card takes its level from the first daily entry and opens
								// the detail popup when clicked.
								var MissionHistoryCont = missionBaseClone.GetComponent<MissionBaseController> ();

								MissionHistoryCont.CurrentLevel = missionListModel.dailyMission [0].missionLevel;
								MissionHistoryCont.onMissionBaseClicked += OnMissionDetailClicked;

								// CurrentLevel and the click handler are assigned before Init is
								// called with the card's data.
								MissionHistoryCont.Init (missionDataModel);
						}

						//	 レポジションする
						if (MissionListDailyHistory.Grid != null && MissionListDailyHistory.Grid.GetComponent<UIGrid> () != null) {
								// Asks UIGrid to lay out the new children on its next update.
								MissionListDailyHistory.Grid.GetComponent<UIGrid> ().repositionNow = true;
						}
						Mahoujin.SetActive (false);
				} else {
						Mahoujin.SetActive (true);
				}

				// The scrollbar appears at four or more entries: three entries hide it, and four
				// show it.
				if (missionListModel.dailyMission [0].missionDataList.Length >= 4) {
						MissionListDailyHistory.ScrollBar.SetActive (true);
				} else {
						MissionListDailyHistory.ScrollBar.SetActive (false);
				}

				// Also sets _init, so calling this method alone still marks the page as
				// initialized.
				_init = true;
		}

		/// <summary>
		/// 通常ミッションのカードリストを作成する
		/// </summary>
		public void MissionListNormalHistoryCreate ()
		{
				// グリッド配下の Prefabを削除
				foreach (Transform n in MissionListNormalHistory.Grid.transform) {
						// The old cards are cleared the same way as in the daily build, through a
						// deferred Destroy followed by detaching.
						Destroy (n.gameObject);
				}
				// グリッドの子設定を解除
				MissionListNormalHistory.Grid.transform.DetachChildren ();
						
				//カード
				if (missionListModel.normalMission [0].missionDataList.Length > 0) {

						//カードリスト
						MissionDataModel[] missionDataModelList = missionListModel.normalMission [0].missionDataList;

						//カードリストの数だけ回す
						foreach (MissionDataModel missionDataModel in missionDataModelList) {
								//ミッションベースを生成
								var missionBaseClone = NGUITools.AddChild (MissionListNormalHistory.Grid, MissionListNormalHistory.MissionBase);

								var MissionHistoryCont = missionBaseClone.GetComponent<MissionBaseController> ();

								// Cards use the level of the first normal entry.
								MissionHistoryCont.CurrentLevel = missionListModel.normalMission [0].missionLevel;
								MissionHistoryCont.onMissionBaseClicked += OnMissionDetailClicked;

								MissionHistoryCont.Init (missionDataModel);
						}

						//	 レポジションする
						if (MissionListNormalHistory.Grid != null && MissionListNormalHistory.Grid.GetComponent<UIGrid> () != null) {
								MissionListNormalHistory.Grid.GetComponent<UIGrid> ().repositionNow = true;
						}
						Mahoujin.SetActive (false);
				} else {
						Mahoujin.SetActive (true);
				}

				// Uses the same four-entry threshold for the scrollbar as the daily list.
				if (missionListModel.normalMission [0].missionDataList.Length >= 4) {
						MissionListNormalHistory.ScrollBar.SetActive (true);
				} else {
						MissionListNormalHistory.ScrollBar.SetActive (false);
				}

				_init = true;
		}

		public void MissionEventListHistoryCreate ()
		{
				// グリッド配下の Prefabを削除
				foreach (Transform n in MissionListEventHistory.Grid.transform) {
						Destroy (n.gameObject);
				}
				// グリッドの子設定を解除
				MissionListEventHistory.Grid.transform.DetachChildren ();

				//カード
				if (missionListModel.eventMission.Length > 0) {
						// Builds one card per MissionInfoModel (one per event). The daily and
						// normal lists instead build one card per MissionDataModel inside the
						// first info.
						MissionInfoModel[] MissionInfoModelList = missionListModel.eventMission;

						foreach (MissionInfoModel missionInfoModel in MissionInfoModelList) {
								//ミッションベースを生成
								var missionBaseClone = NGUITools.AddChild (MissionListEventHistory.Grid, MissionListEventHistory.MissionBase);

								var MissionEventBaseController = missionBaseClone.GetComponent<MissionEventBaseController> ();

								// Event cards route clicks to the page switch, not to the popup.
								MissionEventBaseController.onEventBaseButtonClicked += onEventBaseButtonClicked;

								MissionEventBaseController.Init (missionInfoModel);
						}

						// Only hides Mahoujin. With no events, its state from the earlier builds
						// is left as it is.
						Mahoujin.SetActive (false);
				}
						
				//	 レポジションする
				if (MissionListEventHistory.Grid != null && MissionListEventHistory.Grid.GetComponent<UIGrid> () != null) {
						// Repositions even when the grid has just been emptied.
						MissionListEventHistory.Grid.GetComponent<UIGrid> ().repositionNow = true;
				}

				// The threshold counts the first event's missionDataList, not the number of event
				// cards. Example: two events whose first has five entries shows the scrollbar.
				if (missionListModel.eventMission.Length > 0 && missionListModel.eventMission [0].missionDataList.Length >= 4) {
						MissionListEventHistory.ScrollBar.SetActive (true);
				} else {
						MissionListEventHistory.ScrollBar.SetActive (false);
				}

				_init = true;
		}

		public void onEventBaseButtonClicked (GameObject sender)
		{
		
				// sender is the clicked card, and its Model is the event's MissionInfoModel.
				MissionEventBaseController MissionEventBaseController = sender.GetComponent<MissionEventBaseController> ();

				MissionInfoModel MissionInfoModel = DataBase.Instance.GetModel<MissionInfoModel> ();

				if (MissionInfoModel == null) {
						MissionInfoModel = ScriptableObject.CreateInstance<MissionInfoModel> ();
				}

				MissionInfoModel = MissionEventBaseController.Model;

				// The clicked card's model is stored in DataBase before the switch to the detail
				// page.
				DataBase.Instance.SetModel<MissionInfoModel> (MissionInfoModel);

				// Uses a fade transition with no pretask.
				PageSwitchManager.Instance.SwitchPage ("mission_history_detail_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Normal, null, null);
		}

		/// <summary>
		/// リターンボタンクリック
		/// </summary>
		void OnReturnButtonClicked ()
		{
				// Returns with the Loading effect and runs MissionTopPagePretask during the
				// switch.
				PageSwitchManager.Instance.SwitchPage ("mission_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new MissionTopPagePretask (), null);
		}

		/// <summary>
		/// デイリーな報酬獲得状況ボタンクリック
		/// </summary>
		void OnDailyButtonClicked ()
		{
				//通常ボリズムの色をもとに戻す
				LeftButton.NormalButton.GetComponentInChildren<UISprite> ().color = Color.white;
				LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;
				//デイリーボリズムの色を変更
				LeftButton.DailyButton.GetComponentInChildren<UISprite> ().color = Color.gray;
				LeftButton.DailyButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;

				// The event button may have been deactivated by Init, so it is recolored only
				// while active.
				if (LeftButton.EventButton.activeSelf) {
						LeftButton.EventButton.GetComponentInChildren<UISprite> ().color = Color.white;
						LeftButton.EventButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;
				}

				// The daily tab shows "-" as its difficulty rather than a level.
				DifficultyNumLabel.text = "-";

				//左下水晶台の位置設定
				iTween.MoveTo (ArrowBg, iTween.Hash ("y", 125, "islocal", true, "time", 0.5f));

				// Exactly one of the three panels is left active.
				MissionListDailyHistory.Contents.SetActive (true);
				MissionListNormalHistory.Contents.SetActive (false);
				MissionListEventHistory.Contents.SetActive (false);

				//条件まだ
				if (missionListModel.dailyMission [0].missionDataList.Length > 0) {
						// Mahoujin reflects the daily entry count.
						Mahoujin.SetActive (false);
				} else {
						Mahoujin.SetActive (true);
				}
		}

		/// <summary>
		/// 通常な報酬獲得状況ボタンクリック
		/// </summary>
		void OnNormalButtonClicked ()
		{

				//通常ボリズムの色を変更
				LeftButton.NormalButton.GetComponentInChildren<UISprite> ().color = Color.gray;
				LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;
				//デイリーボリズムの色をもとに戻す
				LeftButton.DailyButton.GetComponentInChildren<UISprite> ().color = Color.white;
				LeftButton.DailyButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;

				if (LeftButton.EventButton.activeSelf) {
						LeftButton.EventButton.GetComponentInChildren<UISprite> ().color = Color.white;
						LeftButton.EventButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;
				}

				// Shows the level of the first normal entry.
				DifficultyNumLabel.text = string.Format ("{0}", missionListModel.normalMission [0].missionLevel);

				//左下水晶台の位置設定
				iTween.MoveTo (ArrowBg, iTween.Hash ("y", 50, "islocal", true, "time", 0.5f));

				MissionListDailyHistory.Contents.SetActive (false);
				MissionListNormalHistory.Contents.SetActive (true);
				MissionListEventHistory.Contents.SetActive (false);

				//条件まだ
				if (missionListModel.normalMission [0].missionDataList.Length > 0) {
						Mahoujin.SetActive (false);
				} else {
						Mahoujin.SetActive (true);
				}
		}

		/// <summary>
		/// イベント報酬獲得状況ボタンクリック
		/// </summary>
		void OnEventButtonClicked ()
		{
				//イベントボタンの色を変更
				LeftButton.EventButton.GetComponentInChildren<UISprite> ().color = Color.gray;
				LeftButton.EventButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;

				LeftButton.NormalButton.GetComponentInChildren<UISprite> ().color = Color.white;
				LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;

				LeftButton.DailyButton.GetComponentInChildren<UISprite> ().color = Color.white;
				LeftButton.DailyButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;
				// Defaults to "-" and is overwritten only when an event exists, so an empty event
				// list never gets indexed.
				DifficultyNumLabel.text = "-";

				if (missionListModel.eventMission.Length > 0) {
						DifficultyNumLabel.text = String.Format ("{0}", missionListModel.eventMission [0].missionLevel);
				}

				//左下水晶台の位置設定
				iTween.MoveTo (ArrowBg, iTween.Hash ("y", -25, "islocal", true, "time", 0.5f));

				MissionListDailyHistory.Contents.SetActive (false);
				MissionListNormalHistory.Contents.SetActive (false);
				MissionListEventHistory.Contents.SetActive (true);

				//条件まだ
				if (missionListModel.eventMission.Length > 0) {
						// Shows Mahoujin only when there are no events at all.
						Mahoujin.SetActive (false);
				} else {
						Mahoujin.SetActive (true);
				}
		}


		/// <summary>
		/// ミッションベースのボタンクリック
		/// </summary>
		public void OnMissionDetailClicked (GameObject sender)
		{
				// sender is the clicked daily or normal card, and its Model supplies the text for
				// the popup.
				MissionBaseController missionBaseController = sender.GetComponent<MissionBaseController> ();

				// ミッションのモデル取得
				MissionDataModel missionDataModel = missionBaseController.Model;

				// ポップアップのコンテンツをACTIVE
				PopupWindow.Contents.SetActive (true);

				// Only the OK button is shown, and the present-box and return buttons are hidden.
				PopupWindow.OkButton.SetActive (true);
				PopupWindow.PresentBoxButton.SetActive (false);
				PopupWindow.ReturnButton.SetActive (false);

				// タイトルに名前を入れる
				PopupWindow.Title.text = string.Format ("{0}", missionDataModel.missionMst.missionName);
			
				// ポップアップウィンドウの説明文表示
				string explain = missionDataModel.missionMst.missionName;
				// Falls back to the mission name when the description is null or empty. Otherwise
				// the three <br> forms become newlines, so "A<br/>B" turns into A, a newline, then
				// B.
				if (!string.IsNullOrEmpty (missionDataModel.missionMst.description)) {
						explain = missionDataModel.missionMst.description;
						explain = explain.Replace ("<br>", Environment.NewLine).Replace ("<br/>", Environment.NewLine).Replace ("<br />", Environment.NewLine);
				}
		   
				PopupWindow.ExplainLabel.text = explain;

				// While the popup is open, Escape closes it instead of leaving the page.
				RegistNativeButton (gameObject, NativeButtonUtility.buttonType.Escape, OnOkButtonClicked);

				// Limits UI events to the popup layer so the list behind cannot be clicked. The
				// footer is moved to the default layer, which the mask no longer includes.
				NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
				FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
		}

		/// <summary>
		/// 「この報酬は入手済みです。」を作成
		/// </summary>
		/// <param name="missionInfoDataList">Mission info data list.</param>
		private void createCompleteRewradContents (MissionInfoModel[] missionInfoDataList)
		{
				// ミッションの情報DataList
				if (missionInfoDataList != null && (missionInfoDataList.Length > 0 && missionInfoDataList [0].compRewardList.Length > 0)) {
						// Only the first mission info and its first reward are used.
						var missionInfoModel = missionInfoDataList [0];
						var missionRewardModel = missionInfoModel.compRewardList [0];
								
						CompleteReward.ItemNameLabel.text = missionRewardModel.itemName;
						// The label's current text serves as the format template. For example,
						// "x{0}" with num 3 becomes "x3", and after that the text no longer
						// contains {0}.
						CompleteReward.ItemNumLabel.text = String.Format (CompleteReward.ItemNumLabel.text, missionRewardModel.num.ToString ());

						// Hides the conditions block and shows the already-obtained label.
						CompleteReward.Conditions.Contents.SetActive (false);
						CompleteReward.RewardGetLabel.gameObject.SetActive (true);
						ItemIconController itemIconController = CompleteReward.itemIcon.GetComponent<ItemIconController> ();
						itemIconController.CategoryId = missionRewardModel.rewardType;
						itemIconController.CategoryId = missionRewardModel.dataId;
						itemIconController.CardImg = missionRewardModel.img;
						itemIconController.Init ();

				} else {
						// With null or empty input, or no rewards, the whole reward block is
						// hidden.
						CompleteReward.Contents.SetActive (false);
				}
		}

		/// <summary>
		/// ポップアップウィンドウのOKボタンを押した時の処理
		/// </summary>
		void OnOkButtonClicked ()
		{
				//ポップアップのコンテンツをINACTIVE
				PopupWindow.Contents.SetActive (false);
				// Undoes OnMissionDetailClicked by restoring the default event mask, moving the
				// footer back to its own layer and pointing Escape at the return action.
				NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
				FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
				RegistNativeButton (gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
		}

		/// <summary>
		/// ポップアップウィンドウで獲得リストへボタンを押した時の処理
		/// </summary>
		void OnPopupReturnButtonClicked ()
		{
				//ポップアップのコンテンツをINACTIVE
				PopupWindow.Contents.SetActive (false);
				// Restores the mask and the footer layer like OnOkButtonClicked, but leaves the
				// Escape binding as it is.
				NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
				FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		}

		//Maxの時の変更
		private void PresentBoxMaxText ()
		{
				// Shows the limit panel and resets the marquee label to its start position.
				Limit.SetActive (true);

				// Start and end move outward by the same screen-width difference, so a wider
				// screen gives a longer scroll path.
				labelStartPosition = new Vector3 (LabelStartPositionRef + (Screen.width - WidhtReference), 0.0f, 0.0f);
				LimitLabel.transform.localPosition = labelStartPosition;

				labelEndPosition = LabelEndPositionRef - (Screen.width - WidhtReference);
		}

		//通常時の
		private void TextMarquee ()
		{
				// Moves left by speed units per second, scaled by deltaTime so the speed does not
				// depend on frame rate.
				LimitLabel.transform.Translate (Vector3.left * Time.deltaTime * speed);

				// Once x reaches the end bound or passes it, the label jumps back to the start, so
				// it loops.
				if (LimitLabel.transform.localPosition.x <= labelEndPosition) {
						LimitLabel.transform.localPosition = labelStartPosition;
				}
		}
		#endregion
}
