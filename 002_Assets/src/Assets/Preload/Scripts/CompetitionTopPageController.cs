/*
 * Builds and drives the competition top page. When the component is enabled it starts the page
 * music and shows a stored competition error popup if there is one; otherwise it reads a
 * CompetitionTopModel from the DataBase singleton and fills four panels (top, career, ranking,
 * rewards), the user status bar and the gate key row. Awake binds each inspector-assigned button
 * to a handler by method name. Those handlers swap which panel or reward tab is visible, open
 * modal windows while narrowing the NGUI camera's event mask, or switch to another page. The
 * competitionTop field, set in Init, is the shared state that every builder and most handlers
 * read. Charging a gate key goes through a confirm window, a server request and a callback that
 * updates the model and redraws the status bar and the start button.
 */
using UnityEngine;
using System;
using Daldatra;



/// <summary>
/// Scene references are grouped into nested serializable classes, so each screen region is assigned
/// as one block in the inspector. Awake and the builders reach through these groups directly, for
/// example GateKey.ChargeButton or Reward.RankReward.Button.
/// </summary>
public class CompetitionTopPageController : UIControllerBase
{
	/// <summary>
	/// ゲートキー最大値
	/// </summary>
	public const int GATE_KEY_MAX = 4;

	/// <summary>
	/// UIカメラ
	/// </summary>
	public GameObject NGUICamera;
	
	/// <summary>
	/// 戻るボタン
	/// </summary>
	public GameObject BackButton;

	/// <summary>
	/// インフォメーションボタン
	/// </summary>
	public GameObject InfomationButton;

	/// <summary>
	/// 無効色
	/// </summary>
	public Color DisableColor;

	/// <summary>
	/// アイテムベースプレハブ
	/// </summary>
	public GameObject ItemBasePrefab;

	/// <summary>
	/// 常時表示：ユーザーステータス関連
	/// </summary>
	[Serializable]
	public class UserStatusContents
	{
		/// <summary>
		/// 	ランク文言
		/// </summary>
		public UILabel RankLabel;
		
		/// <summary>
		/// 	ランクスライダー
		/// </summary>
		public UISlider RankSlider;
		
		/// <summary>
		/// 	ランク詳細文言
		/// </summary>
		public UILabel RankDetailLabel;
		
		/// <summary>
		/// 	灯文言
		/// </summary>
		public UILabel ApLabel;
		
		/// <summary>
		/// 	灯スライダー
		/// </summary>
		public UISlider ApSlider;
	}

	/// <summary>
	/// ユーザーステータス関連
	/// </summary>
	public UserStatusContents UserStatus;

	/// <summary>
	/// ゲートキー関連
	/// </summary>
	[Serializable]
	public class GateKeyContents
	{
		/// <summary>
		/// 	キー1
		/// </summary>
		public UISprite Key01;
		
		/// <summary>
		/// 	キー2
		/// </summary>
		public UISprite Key02;
		
		/// <summary>
		/// 	キー3
		/// </summary>
		public UISprite Key03;

		/// <summary>
		/// 	キー4
		/// </summary>
		public UISprite Key04;
		
		/// <summary>
		/// 残り時間カウント
		/// </summary>
		public GameObject TimeCount;
		
		/// <summary>
		/// ゲートキーチャージボタン
		/// </summary>
		public GameObject ChargeButton;
	}

	/// <summary>
	/// ゲートキー関連
	/// </summary>
	public GateKeyContents GateKey;

	/// <summary>
	/// 確認関連
	/// </summary>
	[Serializable]
	public class ConfirmContents
	{
		/// <summary>
		/// 	確認ウィンドウ
		/// </summary>
		public GameObject Window;
		
		/// <summary>
		/// 	確認タイトル文言
		/// </summary>
		public UILabel TileLabel;
		
		/// <summary>
		/// 	確認本文文言
		/// </summary>
		public UILabel BodyLabel;
		
		/// <summary>
		/// 	中央戻るボタン
		/// </summary>
		public GameObject CenterReturnButton;

		/// <summary>
		/// 	左戻るボタン
		/// </summary>
		public GameObject LeftReturnButton;

		/// <summary>
		/// 	右OKボタン(Yボタン)
		/// </summary>
		public GameObject RightOkButton;

		/// <summary>
		/// ショップボタン
		/// </summary>
		public GameObject ShopButton;
	}

	/// <summary>
	/// 確認関連
	/// </summary>
	public ConfirmContents Confirm;

	/// <summary>
	/// 説明関連
	/// </summary>
	[Serializable]
	public class HelpContents
	{
		/// <summary>
		/// 説明ウィンドウ
		/// </summary>
		public GameObject Window;
		
		/// <summary>
		/// ヘルプ表示ボタン
		/// </summary>
		public GameObject OpenButton;
		
		/// <summary>
		/// ヘルプ非表示ボタン
		/// </summary>
		public GameObject CloseButton;
	}

	/// <summary>
	/// 説明関連
	/// </summary>
	public HelpContents Help;

	/// <summary>
	///　クラス関連
	/// </summary>
	[Serializable]
	public class ClassContents
	{
		/// <summary>
		/// 説明ウィンドウ
		/// </summary>
		public GameObject Window;
		
		/// <summary>
		/// 現在のクラス名
		/// </summary>
		public UILabel CurrentClassLabel;
		
		/// <summary>
		/// 次のクラス名
		/// </summary>
		public UILabel NextClassLabel;
		
		/// <summary>
		/// 昇格条件
		/// </summary>
		public UILabel ConditionsLabel;

		/// <summary>
		/// クローズボタン
		/// </summary>
		public GameObject CloseButton;
	}

	/// <summary>
	///　クラス関連
	/// </summary>
	public ClassContents Class;
	
	/// <summary>
	/// トップ画面
	/// </summary>
	[Serializable]
	public class TopContents
	{
		/// <summary>
		/// 表示コンテンツ
		/// </summary>
		public GameObject Contents;
		
		/// <summary>
		/// 開始ボタン
		/// </summary>
		public GameObject StartButton;
		
		/// <summary>
		/// 開始ボタン背景
		/// </summary>
		public UISprite StartButtonSplite;
		
		/// <summary>
		/// 開始ボタンラベル
		/// </summary>
		public UIGradientLabel StartButtonLabel;
		
		/// <summary>
		/// 現在のランキング情報表示コンテンツ
		/// </summary>
		public GameObject RankingContents;
		
		/// <summary>
		/// ランキンググリッド
		/// </summary>
		public UIGrid RankingGrid;
		
		/// <summary>
		/// ランキングベースプレハブ
		/// </summary>
		public GameObject RakingBasePrefab;
		
		/// <summary>
		/// 開催中のランキング情報表示コンテンツ
		/// </summary>
		public GameObject DuringRankingContents;
		
		/// <summary>
		/// 戦歴詳細ボタン
		/// </summary>
		public GameObject CareerButton;
		
		/// <summary>
		/// ランキング詳細ボタン
		/// </summary>
		public GameObject RunkButton;
		
		/// <summary>
		/// ランキング詳細ボタンスプライト
		/// </summary>
		public UISprite RankButtonSprite;

		/// <summary>
		///クラス詳細ボタン
		/// </summary>
		public GameObject ClassButton;

		/// <summary>
		///クラス詳細ボタンスプライト
		/// </summary>
		public UISprite ClassButtonSprite;

		/// <summary>
		/// ポップアップウィンドウ
		/// </summary>
		public GameObject PopupWindow;

		/// <summary>
		/// ポップアップタイトル文言
		/// </summary>
		public UILabel PopupTitleLabel;
		
		/// <summary>
		/// ポップアップメッセージ文言
		/// </summary>
		public UILabel PopupMessageLabel;

		/// <summary>
		/// ポップアップクローズボタン
		/// </summary>
		public GameObject PopupEscapeButton;

		#region 定常報酬情報
		/// <summary>
		/// 定常報酬情報
		/// </summary>
		[Serializable]
		public class AchievementRewardContents
		{
			/// <summary>
			/// 定常報酬情報コンテンツ
			/// </summary>
			public GameObject Contents;

			/// <summary>
			/// 報酬情報ボタン
			/// </summary>
			public GameObject Button;

			/// <summary>
			/// アイテムボックス
			/// </summary>
			public GameObject ItemBox;

			/// <summary>
			/// 報酬文言
			/// </summary>
			public UILabel RewardText;

			/// <summary>
			/// 残りの距離
			/// </summary>
			public UILabel RemainingDistance;
		}

		/// <summary>
		/// 定常報酬情報
		/// </summary>
		public AchievementRewardContents AchievementReward;
		#endregion

		#region イベント報酬情報
		/// <summary>
		/// イベント報酬情報
		/// </summary>
		[Serializable]
		public class EventRewardContents
		{
			/// <summary>
			/// イベント報酬情報コンテンツ
			/// </summary>
			public GameObject Contents;
			
			/// <summary>
			/// 報酬情報ボタン
			/// </summary>
			public GameObject Button;

			/// <summary>
			/// タイトルロゴ
			/// </summary>
			public UITexture titleLogo;
			
			/// <summary>
			/// 期間
			/// </summary>
			public UILabel date;
			
			/// <summary>
			/// 距離
			/// </summary>
			public UILabel distance;

			/// <summary>
			/// 累積距離
			/// </summary>
			public UILabel totalDistance;
			
			/// <summary>
			/// 順位
			/// </summary>
			public UILabel rank;
		}

		/// <summary>
		/// イベント報酬情報
		/// </summary>
		public EventRewardContents EventReward;
		#endregion

		#region 未集計
		/// <summary>
		/// 未集計
		/// </summary>
		[Serializable]
		public class UnsummarizedContents
		{
			/// <summary>
			/// 未集計情報コンテンツ
			/// </summary>
			public GameObject Contents;

			/// <summary>
			/// メッセージ
			/// </summary>
			public UILabel message;

			/// <summary>
			/// もっとみるボタン
			/// </summary>
			public GameObject buttonMore;
		}

		/// <summary>
		/// 未集計
		/// </summary>
		public UnsummarizedContents Unsummarized;
		#endregion
	}

	/// <summary>
	/// トップ画面
	/// </summary>
	public TopContents Top;
	
	/// <summary>
	/// 戦歴詳細画面
	/// </summary>
	[Serializable]
	public class CareerContents
	{
		/// <summary>
		/// 表示コンテンツ
		/// </summary>
		public GameObject Contents;
		
		/// <summary>
		/// ユーザー名
		/// </summary>
		public UILabel UserName;
		
		/// <summary>
		/// ユーザーランク
		/// </summary>
		public UILabel UserRank;
		
		/// <summary>
		/// ユニットベース
		/// </summary>
		public GameObject UnitBase;
		
		/// <summary>
		/// 最高到達距離
		/// </summary>
		public UILabel HighestReachingDistance;
		
		/// <summary>
		/// 討伐数
		/// </summary>
		public UILabel SubdueNum;
		
		/// <summary>
		/// 最高コンボ数
		/// </summary>
		public UILabel BestComboNum;
		
		/// <summary>
		/// 参加回数
		/// </summary>
		public UILabel ParticipationNum;
		
		/// <summary>
		/// 爆裂回数
		/// </summary>
		public UILabel FeverNum;
	}

	/// <summary>
	/// 戦歴詳細画面
	/// </summary>
	public CareerContents Career;

	#region ランキング
	/// <summary>
	/// ランキング詳細画面
	/// </summary>
	[Serializable]
	public class RankContents
	{
		/// <summary>
		/// 表示コンテンツ
		/// </summary>
		public GameObject Contents;

		/// <summary>
		/// ランキンググリッド
		/// </summary>
		public UIGrid RankingGrid;
		
		/// <summary>
		/// ランキングベースプレハブ
		/// </summary>
		public GameObject RakingBasePrefab;
	}

	/// <summary>
	/// ランキング詳細画面
	/// </summary>
	public RankContents Rank;
	#endregion

	#region 報酬
	/// <summary>
	/// 報酬画面
	/// </summary>
	[Serializable]
	public class RewardContents
	{
		/// <summary>
		/// 表示コンテンツ
		/// </summary>
		public GameObject Contents;

		#region 定常報酬
		/// <summary>
		/// 定常報酬
		/// </summary>
		[Serializable]
		public class AchievementRewardContents
		{
			/// <summary>
			/// 定常報酬コンテンツ
			/// </summary>
			public GameObject Contents;
			
			/// <summary>
			/// ボタン
			/// </summary>
			public GameObject Button;

			/// <summary>
			/// 報酬リストグリッド
			/// </summary>
			public UIGrid RewardGrid;
			
			/// <summary>
			/// 報酬リストベースプレハブ
			/// </summary>
			public GameObject RewardBasePrefab;
		}

		/// <summary>
		/// 定常報酬
		/// </summary>
		public AchievementRewardContents AchievementReward;
		#endregion

		#region ランキング報酬
		/// <summary>
		/// ランキング報酬
		/// </summary>
		[Serializable]
		public class RankRewardContents
		{
			/// <summary>
			/// ランキング報酬コンテンツ
			/// </summary>
			public GameObject Contents;

			/// <summary>
			/// ボタン
			/// </summary>
			public GameObject Button;

			/// <summary>
			/// 報酬リストグリッド
			/// </summary>
			public UIGrid RewardGrid;

			/// <summary>
			/// 報酬リストベースプレハブ
			/// </summary>
			public GameObject RewardBasePrefab;
		}

		/// <summary>
		/// ランキング報酬
		/// </summary>
		public RankRewardContents RankReward;
		#endregion

		#region イベント報酬
		/// <summary>
		/// イベント報酬
		/// </summary>
		[Serializable]
		public class EventRewardContents
		{
			/// <summary>
			/// イベント報酬コンテンツ
			/// </summary>
			public GameObject Contents;
			
			/// <summary>
			/// ボタン
			/// </summary>
			public GameObject Button;
			
			/// <summary>
			/// 報酬リストグリッド
			/// </summary>
			public UIGrid RewardGrid;
			
			/// <summary>
			/// 報酬リストベースプレハブ
			/// </summary>
			public GameObject RewardBasePrefab;
		}

		/// <summary>
		/// イベント報酬
		/// </summary>
		public EventRewardContents EventReward;
		#endregion
	}
	
	/// <summary>
	/// 報酬画面
	/// </summary>
	public RewardContents Reward;
	#endregion

	#region トップページ上部のコンテンツ切り替え用
	/// <summary>
	/// 表示するコンテンツタイプ
	/// </summary>
	private enum ContentsType
	{
		/// <summary>
		/// Each value selects the one panel that ViewContents leaves active after hiding the others
		/// first.
		/// </summary>
		Top,
		Career,
		Rank,
		Reward,
	}
	#endregion

	#region 報酬ページ上部のコンテンツ切り替え用
	/// <summary>
	/// 報酬ページで表示するコンテンツタイプ
	/// </summary>
	private enum RewardContentsType
	{
		/// <summary>
		/// Each value selects the reward tab that ViewRewardContents shows and highlights; the
		/// Event tab button itself is hidden outside events.
		/// </summary>
		Achievement,
		Rank,
		Event,
	}
	#endregion

	#region データベースモデル格納
	/// <summary>
	/// 表示に使用するデータを格納する.
	/// </summary>
	CompetitionTopModel competitionTop;
	#endregion

	/// <summary>
	/// Cached on the first Init by a scene-wide FindObjectOfType search and reused by the
	/// information button and the redirect handler. Both of those skip their webview work while it
	/// is null.
	/// </summary>
	private NetUIController NetUIControllerObject;

	/// <summary>
	/// Awake
	/// 渡されるオブジェクトごとに、インスタンスの呼び出しイベントを登録する
	/// </summary>
	private void Awake()
	{
		// 戻るボタン
		if(BackButton != null) {
			// Every registration names its handler as a string, so the string must match the
			// method name exactly and renaming a handler means updating its string here too. Each
			// registration is skipped when its inspector slot is empty.
			RegistUIButton( BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		// インフォメーションボタン
		if(InfomationButton != null) {
			RegistUIButton( InfomationButton, "OnInfomationButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		//ゲートキーチャージ
		if(GateKey.ChargeButton != null) {
			RegistUIButton( GateKey.ChargeButton, "OnGateKeyChargeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}

		// 確認ウィンドウ右OKボタン
		if(Confirm.RightOkButton != null) {
			RegistUIButton( Confirm.RightOkButton, "OnConfirmRightOkButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
		// 確認ウィンドウ左戻るボタン
		if(Confirm.LeftReturnButton != null) {
			RegistUIButton( Confirm.LeftReturnButton, "OnConfirmLeftReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
		// 確認ウィンドウ中央戻るボタン
		if(Confirm.CenterReturnButton != null) {
			RegistUIButton( Confirm.CenterReturnButton, "OnConfirmCenterReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
		// 確認ウィンドウショップボタン
		if(Confirm.ShopButton != null) {
			RegistUIButton( Confirm.ShopButton, "OnShopButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		// ヘルプ表示ボタン
		if(Help.OpenButton != null) {
			RegistUIButton( Help.OpenButton, "OnHelpOpenButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
		// ヘルプ非表示ボタン
		if(Help.CloseButton != null) {
			RegistUIButton( Help.CloseButton, "OnHelpCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		// 戦績詳細ボタン
		if(Top.CareerButton != null) {
			RegistUIButton( Top.CareerButton, "OnTopCareerButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
		// ランキング詳細ボタン
		if(Top.RunkButton != null) {
			RegistUIButton( Top.RunkButton, "OnTopRunkButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
		// クラス詳細ボタン
		if(Top.ClassButton != null) {
			RegistUIButton( Top.ClassButton, "OnTopClassButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
		// イベント報酬ボタン
		if(Top.EventReward.Button != null) {
			RegistUIButton( Top.EventReward.Button, "OnTopEventRewardButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
		// 定常報酬ボタン
		if(Top.AchievementReward.Button != null) {
			RegistUIButton( Top.AchievementReward.Button, "OnTopAchievementRewardButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
		// 未集計用のボタン
		if(Top.Unsummarized.buttonMore != null) {
			// The 'more' button in the unsummarized notice reuses the top achievement-reward
			// handler, so it opens the reward panel on the achievement tab.
			RegistUIButton( Top.Unsummarized.buttonMore, "OnTopAchievementRewardButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		// クラス閉じるボタン
		if(Class.CloseButton != null) {
			RegistUIButton( Class.CloseButton, "OnClassCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		// 定常報酬ボタン
		if(Reward.AchievementReward.Button != null) {
			RegistUIButton( Reward.AchievementReward.Button, "OnRewardAchievementButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
		// ランキング報酬ボタン
		if(Reward.RankReward.Button != null) {
			RegistUIButton( Reward.RankReward.Button, "OnRewardRankButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
		// イベント報酬ボタン
		if(Reward.EventReward.Button != null) {
			RegistUIButton( Reward.EventReward.Button, "OnRewardEventButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
	}

	/// <summary>
	/// Start
	/// </summary>
	private void Start()
	{
	}

	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
	}

	/// <summary>
	/// 有効
	/// </summary>
	private void OnEnable()
	{
		//ページのBGM切替
		var bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_home");
		// When the home BGM clip is missing, the method logs and returns before the error check
		// and before Init, so the page is left unbuilt.
		if( bgm == null ){
			Debug.LogError(Localization.getText("debug_15_7"));
			return;
		}
		Singleton<SoundManager>.Instance.PlayBGM(bgm, true);

		// エラー情報が入っていればポップアップを表示するのみ
		var errorModel = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
		if (errorModel != null) {
			// Only a competition-quest error whose header status equals 2 takes the popup path.
			// Any other stored error falls through to a normal Init and stays in the DataBase.
			if (errorModel.category == OnErrorModel.ErrorCategory.CompetitionQuest && errorModel.header.status == 2) {
				Top.PopupTitleLabel.text = Localization.getText("text_15_1666");
				Top.PopupMessageLabel.text = errorModel.header.errorMessage;
				// コンテンツボタンはもう一度ページ更新をかける
				RegistUIButton(Top.PopupEscapeButton, "OnPopupEscapeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
				Top.PopupEscapeButton.SetActive(true);

				Top.PopupWindow.SetActive(true);

				//処理が終わった不要なので破棄
				Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();

				// The error model is deleted before returning, which keeps the next OnEnable from
				// showing the same popup again. Init and SetAtlasTexture are both skipped on this
				// path.
				return;
			}
		}

		// Init rebuilds everything from the model currently stored in the DataBase, and then
		// SetAtlasTexture runs with false. Both happen on each enable that gets past the checks
		// above.
		Init();
		
		SetAtlasTexture(false);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		// モデル取得
		competitionTop = Singleton<DataBase>.Instance.GetModel<CompetitionTopModel>();

		// The NetUIController lookup runs only while the cache is null, so later Init calls reuse
		// the first object found.
		if(NetUIControllerObject == null) {
			NetUIControllerObject = FindObjectOfType<NetUIController>();
		}

		// ユーザーステータス
		CreateUserStatus();
		// トップページ
		CreateTopContents();
		// 戦歴ページ
		CreateCareerContents();
		// ランキングページ
		CreateRankContents();
		// 報酬ページ
		CreateRewardContents();

		// 開始ボタン
		InitBattleStartButton();

		// 初期表示はトップへ
		ViewContents(ContentsType.Top);
		// 初期表示は定常報酬へ
		ViewRewardContents(RewardContentsType.Achievement);


		// イベント中かどうか
		if(competitionTop.isEvent) {
			//エントリー状態でないなら各種ボタンを無効化する
			if( ! competitionTop.isEntry ) {
				// During an event without entry, the ranking, class and start buttons are greyed
				// and disabled. This overrides whatever InitBattleStartButton set just above, and
				// the start label gets its own text key.
				Top.RankButtonSprite.color = Color.gray;
				Top.RunkButton.GetComponent<UIButton>().isEnabled = false;
				Top.ClassButtonSprite.color = Color.gray;
				Top.ClassButton.GetComponent<UIButton>().isEnabled = false;
				Top.StartButtonSplite.color = Color.gray;
				Top.StartButton.GetComponent<UIButton>().isEnabled = false;
				Top.StartButtonLabel.text = Localization.getText("text_15_1667");
			}
            else if( ! competitionTop.isCompetitionOpen ) {
                // ボタンを無効化
                Top.StartButtonSplite.color = Color.gray;
                // Entered, but the competition is not open: only the start button is disabled, so
                // the ranking and class buttons stay usable.
                Top.StartButton.GetComponent<UIButton>().isEnabled = false;
                Top.StartButtonLabel.text = Localization.getText("text_15_1668");
            }
		}
		// 開催中ではないとき
		else {
			// Outside an event the page falls into CloseMode unless the competition is both open
			// and entered. For example, open but not entered makes the && false, the negation
			// true, and CloseMode runs.
			if ( ! (competitionTop.isCompetitionOpen && competitionTop.isEntry) ) {
				CloseMode();
			}
		}

		// 初回時は説明を表示させる
		if(competitionTop.isFirst) {
			// On a first visit the help window opens automatically. This also narrows the camera's
			// event mask to the popup layer until the help close button restores it.
			OnHelpOpenButtonClicked();
		}
	}

	/// <summary>
	/// 「競争スタート」ボタンの初期化
	/// </summary>
	private void InitBattleStartButton()
	{
		// The start handler is attached only when the player holds at least one gate key and the
		// competition is both open and entered. For example, gateKey 0 with an open, entered
		// competition still unregisters the handler and greys the button. Init may grey it again
		// afterwards for event or closed states, and the charge callback calls this method again
		// after updating the key count.
		if (Top.StartButton != null) {
			// 開始ゲートキーがあれば起動
			if (competitionTop.userData.gateKey > 0 && competitionTop.isCompetitionOpen && competitionTop.isEntry) {
				RegistUIButton (Top.StartButton, "OnTopStartButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
				Top.StartButton.GetComponent<UIButton>().isEnabled = true;
				Top.StartButtonSplite.color = Color.white;

			} else {
				UnregistUIButton (Top.StartButton);
				Top.StartButton.GetComponent<UIButton>().isEnabled = false;
				Top.StartButtonSplite.color = Color.gray;
			}
		}
	}

	/// <summary>
	/// Puts the top panel in its closed state. The start, ranking and class buttons are greyed and
	/// disabled, the ranking list and both reward summaries are hidden, and the unsummarized notice
	/// is shown with its own message and without the 'more' button. Init calls this after
	/// CreateTopContents, so it overrides the panel visibility that builder chose.
	/// </summary>
	private void CloseMode()
	{
		// ボタンを無効化
		Top.StartButtonSplite.color = Color.gray;
		Top.StartButton.GetComponent<UIButton>().isEnabled = false;
		Top.StartButtonLabel.text = Localization.getText("text_15_1669");

		// ランキングなども終了しているので、無効化
		Top.RankButtonSprite.color = Color.gray;
		Top.RunkButton.GetComponent<UIButton>().isEnabled = false;
		Top.ClassButtonSprite.color = Color.gray;
		Top.ClassButton.GetComponent<UIButton>().isEnabled = false;

		// ランキングを非表示
		Top.RankingContents.SetActive(false);
		// The 'during ranking' placeholder takes the place of the ranking list. CreateTopContents
		// toggles the same pair when there are no ranking rows.
		Top.DuringRankingContents.SetActive(true);
		Top.RankingContents.SetActive(false);
		
		// 報酬ボタンを非表示
		Top.AchievementReward.Contents.SetActive(false);

		Top.EventReward.Contents.SetActive(false);

		Top.Unsummarized.message.text = Localization.getText("text_15_1670");
		Top.Unsummarized.buttonMore.SetActive(false);
		Top.Unsummarized.Contents.SetActive(true);
	}

	/// <summary>
	/// ユーザーステータスの作成
	/// </summary>
	private void CreateUserStatus()
	{
		// The stamina and rank bars are filled only when userData is present.
		var userData = competitionTop.userData;

		if( userData != null ) {
			// 灯
			UserStatus.ApLabel.text= string.Format(Localization.getText("text_15_1671"), userData.stamina, userData.staminaMax);
			// The float cast keeps the ratio fractional. Stamina 30 of staminaMax 60 gives 0.5,
			// where integer division would give 0.
			UserStatus.ApSlider.value = (float)userData.stamina / userData.staminaMax;
			
			// ランク
			UserStatus.RankLabel.text = string.Format(Localization.getText("text_info_rank"), userData.level);
			// Rank progress is measured from the experience total at which the current level
			// starts. For example, exp 1250, accumExp 1000 and nextExp 500 give a slider value of
			// 0.5 and a detail label of 250/500.
			UserStatus.RankSlider.value = (float)( userData.exp - userData.playerParameterMst.accumExp ) / userData.playerParameterMst.nextExp;
			UserStatus.RankDetailLabel.text = (userData.exp - userData.playerParameterMst.accumExp) + "/" + userData.playerParameterMst.nextExp;
		}


		// The remaining-time label uses one text key normally and a second key when the key count
		// is exactly GATE_KEY_MAX. Both are formatted with gateKeyRecoverMinute converted to a
		// string.
		string gateKeyMessage = "text_15_1672";

		// 4になるとアイテムの入手になる
		if( competitionTop.userData.gateKey == GATE_KEY_MAX ) {
			gateKeyMessage = "text_15_1673";
		}

		//ゲートキー次回復時間残時間
		GateKey.TimeCount.GetComponent<UILabel>().text = string.Format(Localization.getText(gateKeyMessage), competitionTop.gateKeyRecoverMinute.ToString());

		// On every call the charge button starts greyed with its collider off, and only the
		// zero-key case below turns it back on. Rerunning this method after a charge relies on
		// that reset to disable charging again.
		GateKey.ChargeButton.GetComponent<UISprite>().color = DisableColor;
		GateKey.ChargeButton.GetComponent<BoxCollider>().enabled = false;

		//ゲートキー
		switch (userData.gateKey)
		{
		// Key sprites light from the left: with n keys, the first n are white and the rest use
		// DisableColor, so 2 keys gives Key01 and Key02 white. A count outside 0 to GATE_KEY_MAX
		// matches no case and leaves the key colours as they were.
		case 0:
			GateKey.Key01.color = DisableColor;
			GateKey.Key02.color = DisableColor;
			GateKey.Key03.color = DisableColor;
			GateKey.Key04.color = DisableColor;

			// Zero keys is the only state in this switch that enables the charge button.
			GateKey.ChargeButton.GetComponent<UISprite>().color = Color.white;
			GateKey.ChargeButton.GetComponent<BoxCollider>().enabled = true;
			break;
		case 1:
			GateKey.Key01.color = Color.white;
			GateKey.Key02.color = DisableColor;
			GateKey.Key03.color = DisableColor;
			GateKey.Key04.color = DisableColor;
			break;
		case 2:
			GateKey.Key01.color = Color.white;
			GateKey.Key02.color = Color.white;
			GateKey.Key03.color = DisableColor;
			GateKey.Key04.color = DisableColor;
			break;
		case 3:
			GateKey.Key01.color = Color.white;
			GateKey.Key02.color = Color.white;
			GateKey.Key03.color = Color.white;
			GateKey.Key04.color = DisableColor;
			break;
		case GATE_KEY_MAX:
			GateKey.Key01.color = Color.white;
			GateKey.Key02.color = Color.white;
			GateKey.Key03.color = Color.white;
			GateKey.Key04.color = Color.white;
			break;
		}
	}

	/// <summary>
	/// トップ画面の作成
	/// </summary>
	private void CreateTopContents()
	{
		// Fills the class window labels, picks which reward summary the top panel shows, and
		// builds the top ranking rows. CloseMode may hide parts of this afterwards.
		CompetitionClusterModel cluster = competitionTop.cluster;

		CompetitionRankModel[] rankingData = competitionTop.rankingData;
		
		//現在クラス
		Class.CurrentClassLabel.text = cluster.competitionClusterName;
		//次回クラス
		Class.NextClassLabel.text = cluster.nextCompetitionClusterName;
		//昇格条件
		Class.ConditionsLabel.text = cluster.competitionClusterCondition.ReplaceNewLine();

		// During an event the event summary is shown. Otherwise the achievement summary is shown,
		// although the branch below hides it again when there is no next distance reward.
		if( competitionTop.isEvent ){
			//イベント報酬情報
			Top.EventReward.Contents.SetActive(true);
		} else {
			//定常報酬情報を表示する
			Top.AchievementReward.Contents.SetActive(true);
		}

		//イベント情報取得チェック
		if( competitionTop.eventInfo ) {
			//イベント情報の表示
			InfomationButton.SetActive(true);
		} else {
			//イベント情報の非表示
			InfomationButton.SetActive(false);
		}

		//定常報酬または累積距離
		if( ! competitionTop.isEvent ) {
			//報酬情報取得チェック
			if( competitionTop.nextDistanceReward == null ) {
				//定常報酬情報を非表示にする
				Top.AchievementReward.Contents.SetActive(false);

				//現在未集計のお知らせの切り替え
				Top.Unsummarized.message.text = Localization.getText("text_15_1674");
				// With no next distance reward, the achievement summary is swapped for the
				// unsummarized notice. Its 'more' button leads to the reward panel.
				Top.Unsummarized.Contents.SetActive(true);

				Top.Unsummarized.buttonMore.SetActive(true);
			}
			else {
				//定常報酬情報作成
				Top.Unsummarized.buttonMore.SetActive(false);
				
				//アイテムボックス
				var achievementRewardItem = NGUITools.AddChild(Top.AchievementReward.ItemBox, ItemBasePrefab);
				// A fresh icon is instantiated under ItemBox. Its category, object id and card
				// image are assigned first and Init is called last, the same order every item icon
				// in this class follows.
				var itemIconController = achievementRewardItem.GetComponent<ItemIconController>();
				itemIconController.CategoryId = competitionTop.nextDistanceReward.dataType;
				itemIconController.ObjectId = competitionTop.nextDistanceReward.dataId;
				itemIconController.CardImg = competitionTop.nextDistanceReward.unitImg;
				itemIconController.Init();
				
				// アイテム個数がマイナスであれば [名称]x1　アイテム個数0以上であれば[名称]x[総数]
				if(competitionTop.nextDistanceReward.quantity > 0) {
					// A positive quantity is shown as is; zero or a negative quantity is shown as
					// 1. For example, quantity 3 formats the name with 3, and quantity -1 formats
					// the name with 1.
					Top.AchievementReward.RewardText.text = string.Format(Localization.getText("text_15_1675"), competitionTop.nextDistanceReward.name, competitionTop.nextDistanceReward.quantity );
				} else {
					Top.AchievementReward.RewardText.text = string.Format(Localization.getText("text_15_1676"), competitionTop.nextDistanceReward.name, 1 );
				}

				// NGUI colour markup wraps the number: distance 1200 renders as 1200 in colour
				// ffd800, followed by an uncoloured m.
				Top.AchievementReward.RemainingDistance.text = string.Format("[ffd800]{0}[-]m", competitionTop.nextDistanceReward.distance );
			}
		}
		//イベント時
		else {
			//イベント情報を表示する
			TextureModel logoTexture = TextureListModel.GetTextureModel("banner", competitionTop.competitionQuestMst.eventTitleLogo);
			// The banner texture is looked up in the banner list by the quest's title logo key. It
			// is applied only when found; otherwise the previous texture stays.
			if(null != logoTexture){
				Top.EventReward.titleLogo.mainTexture = logoTexture.Texture;
			}
			
			if( competitionTop.competitionQuestMst != null ){
				// The period line joins the quest master's two display date strings with a tilde.
				Top.EventReward.date.text = string.Format("{0} ~ {1}", competitionTop.competitionQuestMst.dispEventStartDate, competitionTop.competitionQuestMst.dispEventEndDate );
			}
			
			// Rank and distances are filled only when event ranking data exists; otherwise these
			// labels keep their prefab text.
			if( competitionTop.eventRankingData != null ){
				Top.EventReward.rank.text = string.Format(Localization.getText("text_15_1677"), competitionTop.eventRankingData.rank );
				Top.EventReward.distance.text = string.Format("[ffd800]{0}[-]m", competitionTop.eventRankingData.distance );
				Top.EventReward.totalDistance.text = string.Format("[ffd800]{0}[-]m", competitionTop.eventRankingData.totalDistance );
			}
		}

		// An empty ranking array shows the 'during ranking' placeholder instead of the list.
		if( rankingData.Length > 0 ) {
			// ランキング情報あるので、公開
			Top.RankingContents.SetActive(true);
			Top.DuringRankingContents.SetActive(false);
			
			// ランキング情報作製
			foreach( CompetitionRankModel rank in rankingData ) {
				
				// Rows are named with a prefix plus the rank padded to two digits, so rank 7 gives
				// RankingBox07. Rank 0 gets the z prefix, and zRankingBox00 sorts after every
				// RankingBox name, which is how it ends up placed last.
				string folder = "RankingBox";
				// 0番目に関しては最下段に配置したい（普段は0がないにゃ）
				if( rank.rank == 0 ) {
					folder = "zRankingBox";
				}
				
				// AddChild names the row and parents it under the grid's object. Every lookup that
				// follows uses child paths inside the row prefab, so renaming those children in
				// the prefab breaks this loop.
				GameObject rankingBox = GameObjectUtility.AddChild( folder + rank.rank.ToString("00"), Top.RankingGrid.gameObject, Top.RakingBasePrefab);
				// ユニット情報
				GameObject unitBase = rankingBox.transform.FindChild("UnitBase").gameObject;
				UnitBaseController unitBaseController = unitBase.GetComponent<UnitBaseController>();
				if(unitBaseController != null) {
					unitBaseController.PartyModel = rank.leaderUnit;
					unitBaseController.Init();
				}
				
				// ユーザー名
				GameObject userLabelGroup = rankingBox.transform.FindChild("UserName_Label").gameObject;
				UILabel userNameLabel = userLabelGroup.GetComponent<UILabel>();
				userNameLabel.text = rank.userData.name;
				
				// ランク情報
				GameObject rankObject = rankingBox.transform.FindChild("bg_Rank/Rank_Label").gameObject;
				UILabel rankLabel = rankObject.GetComponent<UILabel>();
				// Ranks above 0 are formatted into the rank text; rank 0 uses a separate key with
				// no arguments.
				if(rank.rank > 0) {
					rankLabel.text = string.Format(Localization.getText("text_15_1678"), rank.rank);
				} else {
					rankLabel.text = string.Format(Localization.getText("text_15_1679"));
				}
				
				// 距離情報
				GameObject rangeObject = rankingBox.transform.FindChild("Range_Label").gameObject;
				UILabel rangeLabel = rangeObject.GetComponent<UILabel>();
				rangeLabel.text = string.Format(Localization.getText("text_15_1680"), rank.distance);
				
				// 累積距離情報
				GameObject allRangeObject = rankingBox.transform.FindChild("Total_Range_Label").gameObject;
				UILabel allRangeLabel = allRangeObject.GetComponent<UILabel>();
				allRangeLabel.text = string.Format(Localization.getText("text_15_1681"), rank.totalDistance);
				
				GameObject myIcon = rankingBox.transform.FindChild("Rank_Icon").gameObject;
				// The player's own row is found by matching its uid against the page's user, and
				// that row gets its icon enabled. Other rows keep the prefab default for the icon.
				if(rank.userData.uid == competitionTop.userData.uid) {
					// 自分なら色変えて表示させる
					myIcon.SetActive(true);
				}
				
				// Rows are activated explicitly. Reposition runs after the loop so the grid lays
				// out all the newly added rows at once.
				rankingBox.SetActive(true);
			}
			
			// 非表示しているため、Reposition
			Top.RankingGrid.Reposition();
		} else {
			
			// ランキング情報がないので非表示
			Top.RankingContents.SetActive(false);
			Top.DuringRankingContents.SetActive(true);
		}
	}

	/// <summary>
	/// 戦績ページの初期作成
	/// </summary>
	private void CreateCareerContents()
	{
		// Fills the career panel from the user and the competition record. The distance uses NGUI
		// colour markup, and the counters are formatted through localized text keys.
		UserDataModel user = competitionTop.userData;

		CompetitionRecordModel record = competitionTop.record;
		
		// ユーザー名
		Career.UserName.text = user.name;
		
		// ユーザーランク
		Career.UserRank.text = string.Format(Localization.getText("text_15_1682"), user.level );
		
		// ユニットベース
		UnitBaseController unitBaseController = Career.UnitBase.GetComponent<UnitBaseController>();
		// The leader unit is shown only if the UnitBase object carries a UnitBaseController.
		if(unitBaseController != null) {
			unitBaseController.PartyModel = competitionTop.leaderUnit;
			unitBaseController.Init();
		}
		
		// 最高到達距離
		Career.HighestReachingDistance.text = "[ffd11b]" + (record.distance) + "[-] m";
		
		// 撃破数
		Career.SubdueNum.text = string.Format(Localization.getText("text_15_1683"), record.enemySubjugation );
		
		// 最大コンボ数
		Career.BestComboNum.text = string.Format(Localization.getText("text_15_1684"), record.combo );
		
		// 参加数
		Career.ParticipationNum.text = string.Format(Localization.getText("text_15_1685"), record.playCount );

		// 爆裂回数
		Career.FeverNum.text = string.Format(Localization.getText("text_15_1686"), record.fever );
	}

	/// <summary>
	/// ランキング詳細ページの作成
	/// </summary>
	private void CreateRankContents()
	{
		// Builds the detailed ranking list from the same rankingData as the top panel, but with a
		// different row prefab, different label paths and a medal icon.
		CompetitionRankModel[] rankingData = competitionTop.rankingData;
		
		// ランキング情報作製
		foreach( CompetitionRankModel rank in rankingData ) {
			
			// Uses the same two-digit naming and the same z prefix for rank 0 as the top list.
			string folder = "RankingBox";
			// 0番目に関しては最下段に配置したい（普段は0がないにゃ）
			if( rank.rank == 0 ) {
				folder = "zRankingBox";
			}
			
			GameObject rankingBox = GameObjectUtility.AddChild( folder + rank.rank.ToString("00"), Rank.RankingGrid.gameObject, Rank.RakingBasePrefab);
			// ユニット情報
			GameObject unitBase = rankingBox.transform.FindChild("UnitBase").gameObject;
			UnitBaseController unitBaseController = unitBase.GetComponent<UnitBaseController>();
			if(unitBaseController != null) {
				unitBaseController.PartyModel = rank.leaderUnit;
				unitBaseController.Init();
			}
			
			// ユーザー名
			GameObject userLabelGroup = rankingBox.transform.FindChild("User_Name").gameObject;
			UILabel userNameLabel = userLabelGroup.GetComponent<UILabel>();
			userNameLabel.text = rank.userData.name;
			
			// 距離情報
			GameObject rangeObject = rankingBox.transform.FindChild("Range_Label").gameObject;
			UILabel rangeLabel = rangeObject.GetComponent<UILabel>();
			rangeLabel.text = string.Format(Localization.getText("text_15_1687"), rank.distance);
			
			// 累積距離情報
			GameObject allRangeObject = rankingBox.transform.FindChild("Total_Range_Label").gameObject;
			UILabel allRangeLabel = allRangeObject.GetComponent<UILabel>();
			allRangeLabel.text = string.Format(Localization.getText("text_15_1688"), rank.totalDistance);
			
			// The player's own row also turns on a highlight background group.
			if(rank.userData.uid == competitionTop.userData.uid) {
				// 自分なら色変えて表示させる
				GameObject myIcon = rankingBox.transform.FindChild("MainRank_Icon").gameObject;
				GameObject bgGroup = rankingBox.transform.FindChild("BgGroup").gameObject;
				myIcon.SetActive(true);
				bgGroup.SetActive(true);
			}
			
			// ランク計算
			GameObject rankIcon = rankingBox.transform.FindChild("RinkingIcon").gameObject;
			UISprite rankIconSprite = rankIcon.GetComponent<UISprite>();
			GameObject rankIconNum = rankingBox.transform.FindChild("RinkingIcon/Num").gameObject;
			UILabel rankIconNumLabel = rankIconNum.GetComponent<UILabel>();
			
			// 0位については「-」表示
			if(rank.rank > 0) {
				// Rank 0 shows a dash instead of a number.
				rankIconNumLabel.text = rank.rank.ToString();
			} else {
				rankIconNumLabel.text = "-";
			}
			
			// Ranks 1 to 3 get dedicated sprites and hide the number. Every other rank, including
			// 0, uses the generic sprite with the number label visible: rank 4 shows 4, and rank 0
			// shows the dash.
			switch(rank.rank) {
			case 1:
				rankIconSprite.spriteName = "img_rank01";
				rankIconNum.SetActive(false);
				break;
			case 2:
				rankIconSprite.spriteName = "img_rank02";
				rankIconNum.SetActive(false);
				break;
			case 3:
				rankIconSprite.spriteName = "img_rank03";
				rankIconNum.SetActive(false);
				break;
			default:
				rankIconSprite.spriteName = "rank_4";
				rankIconNum.SetActive(true);
				break;
			}
			
			rankingBox.SetActive(true);
		}
		
		// 非表示しているため、Reposition
		Rank.RankingGrid.Reposition();
	}

	/// <summary>
	/// 報酬ページの初期作成
	/// </summary>
	private void CreateRewardContents()
	{
		// 定常ボタン作製
		CompetitionDistanceRewardModel[] distanceReward = competitionTop.distanceReward;
		// Achievement reward rows are named by distance padded to five digits, so 1500 becomes
		// RewardBox01500.
		foreach( CompetitionDistanceRewardModel rank in distanceReward ) {
			string folder = "RewardBox" + rank.distance.ToString("00000");
			
			GameObject rewardObject = GameObjectUtility.AddChild( folder, Reward.AchievementReward.RewardGrid.gameObject, Reward.AchievementReward.RewardBasePrefab);

			// 距離情報
			GameObject rankObject = rewardObject.transform.FindChild("Distance_Label").gameObject;
			UILabel rankLabel = rankObject.GetComponent<UILabel>();
			rankLabel.text = "[ffd11b]" + rank.distance + "[-]m";
			
			GameObject itemObject = rewardObject.transform.FindChild("Item_Label").gameObject;
			UILabel itemLabel = itemObject.GetComponent<UILabel>();

			// アイテム個数がマイナスであれば [名称]x1　アイテム個数0以上であれば[名称]x[総数]
			if(rank.quantity > 0) {
				// Same quantity rule as the top summary: a positive quantity is shown, and zero or
				// less shows 1.
				itemLabel.text = string.Format(Localization.getText("text_15_1689") , rank.name, rank.quantity);
			} else {
				itemLabel.text = string.Format(Localization.getText("text_15_1690"), rank.name, 1);
			}

			//すでに受け取り済みの報告である場合は、「受け取り済み」のアイコンを表示する
			if(rank.isGet) {
				// Rewards already collected show the Get_Sprite marker. Uncollected ones leave it
				// as the prefab sets it.
				GameObject spriteComp = rewardObject.transform.FindChild("Get_Sprite").gameObject;
				spriteComp.SetActive(true);
			}

			//取得アイテム:アイコン
			var itemBox = rewardObject.transform.FindChild("ItemBox").gameObject;
			// Each row gets its own item icon instance inside that row's ItemBox.
			var item = NGUITools.AddChild(itemBox, ItemBasePrefab);
			var itemIconController = item.GetComponent<ItemIconController>();
			itemIconController.CategoryId = rank.dataType;
			itemIconController.ObjectId = rank.dataId;
			itemIconController.CardImg = rank.unitImg;
			itemIconController.Init();
			
			rewardObject.SetActive(true);
		}
		// Reposition after the loop lays out all the added achievement reward rows.
		Reward.AchievementReward.RewardGrid.Reposition();

		// ランキングボタン作製
		CompetitionRankingRewardModel[] rankingReward = competitionTop.rankingReward;
		foreach( CompetitionRankingRewardModel rank in rankingReward ) {
			// Ranking reward rows are named by rank padded to five digits, so rank 12 becomes
			// RewardBox00012.
			string folder = "RewardBox" + rank.rank.ToString("00000");
			
			GameObject rewardObject = GameObjectUtility.AddChild( folder, Reward.RankReward.RewardGrid.gameObject, Reward.RankReward.RewardBasePrefab);

			//十の位のランキング報酬を追加
			GameObject itemObject = rewardObject.transform.FindChild("Item_Label").gameObject;
			UILabel itemLabel = itemObject.GetComponent<UILabel>();
			itemLabel.text = rank.name;
			// The plain name written just above is replaced in both branches: a positive quantity
			// shows the count, otherwise 1.
			if(rank.quantity > 0) {
				itemLabel.text = string.Format(Localization.getText("text_15_1691") , rank.name, rank.quantity);
			} else {
				itemLabel.text = string.Format(Localization.getText("text_15_1692"), rank.name, 1);
			}
			
			//ランキング報酬:アイテム作製
			var itemBox = rewardObject.transform.FindChild("ItemBox").gameObject;
			var item = NGUITools.AddChild(itemBox, ItemBasePrefab);
			var itemIconController = item.GetComponent<ItemIconController>();
			itemIconController.CategoryId = rank.dataType;
			itemIconController.ObjectId = rank.dataId;
			itemIconController.CardImg = rank.unitImg;
			itemIconController.Init();
			
			// ランク計算
			GameObject rankIcon = rewardObject.transform.FindChild("RinkingIcon").gameObject;
			UISprite rankIconSprite = rankIcon.GetComponent<UISprite>();
			GameObject rankIconNum = rewardObject.transform.FindChild("RinkingIcon/Num").gameObject;
			UILabel rankIconNumLabel = rankIconNum.GetComponent<UILabel>();
			rankIconNumLabel.text = rank.rank.ToString();
			// Same medal rule as the ranking page. Ranks 1 to 3 use their own sprites with the
			// number hidden; every other rank uses the generic sprite with the number shown.
			switch(rank.rank) {
			case 1:
				rankIconSprite.spriteName = "img_rank01";
				rankIconNum.SetActive(false);
				break;
			case 2:
				rankIconSprite.spriteName = "img_rank02";
				rankIconNum.SetActive(false);
				break;
			case 3:
				rankIconSprite.spriteName = "img_rank03";
				rankIconNum.SetActive(false);
				break;
			default:
				rankIconSprite.spriteName = "rank_4";
				rankIconNum.SetActive(true);
				break;
			}
			
			rewardObject.SetActive(true);
		}
		Reward.RankReward.RewardGrid.Reposition();


		//イベント報酬作製
		var eventRankingReward = competitionTop.eventRankingReward;
		foreach( var rank in eventRankingReward ) {
			// Event reward rows use the same five-digit rank naming. Their label shows only the
			// reward name, with no quantity.
			var folder = "RewardBox" + rank.rank.ToString("00000");

			var rewardObject = GameObjectUtility.AddChild( folder, Reward.EventReward.RewardGrid.gameObject, Reward.EventReward.RewardBasePrefab);

			//文言
			GameObject itemObject = rewardObject.transform.FindChild("Item_Label").gameObject;
			UILabel itemLabel = itemObject.GetComponent<UILabel>();
			itemLabel.text = rank.name;

			//取得アイテム:アイテム作製
			GameObject itemBox = rewardObject.transform.FindChild("ItemBox").gameObject;
			GameObject item = NGUITools.AddChild(itemBox, ItemBasePrefab);
			ItemIconController ctrl = item.GetComponent<ItemIconController>();
			ctrl.CategoryId = rank.dataType;
			ctrl.ObjectId = rank.dataId;
			ctrl.CardImg = rank.unitImg;
			ctrl.Init();
			
			//ランク
			GameObject rankIcon = rewardObject.transform.FindChild("RinkingIcon").gameObject;
			UISprite rankIconSprite = rankIcon.GetComponent<UISprite>();

			// rankIconKey selects one of ten icon sprites by a two-digit suffix, so 4 gives
			// icon_rank_04. Any other key sets the sprite name to an empty string.
			switch(rank.rankIconKey) {
			case 1:
				rankIconSprite.spriteName = "icon_rank_01";
				break;
			case 2:
				rankIconSprite.spriteName = "icon_rank_02";
				break;
			case 3:
				rankIconSprite.spriteName = "icon_rank_03";
				break;
			case 4:
				rankIconSprite.spriteName = "icon_rank_04";
				break;
			case 5:
				rankIconSprite.spriteName = "icon_rank_05";
				break;
			case 6:
				rankIconSprite.spriteName = "icon_rank_06";
				break;
			case 7:
				rankIconSprite.spriteName = "icon_rank_07";
				break;
			case 8:
				rankIconSprite.spriteName = "icon_rank_08";
				break;
			case 9:
				rankIconSprite.spriteName = "icon_rank_09";
				break;
			case 10:
				rankIconSprite.spriteName = "icon_rank_10";
				break;
			default:
				rankIconSprite.spriteName = string.Empty;
				break;
			}

			rewardObject.SetActive(true);
		}
		// Reposition after the loop lays out the event reward rows.
		Reward.EventReward.RewardGrid.Reposition();
		
	}

	/// <summary>
	/// 報酬表示切り替え
	/// </summary>
	/// <param name="type">報酬タイプ</param>
	private void ViewRewardContents(RewardContentsType type)
	{
		//定常報酬ボタン
		GameObject rewardAchievementBg = Reward.AchievementReward.Button.transform.FindChild("Background/Label").gameObject;
		// All three tabs are first reset to DisableColor and their contents hidden, so only the
		// tab chosen in the switch below ends up highlighted and visible.
		GameObject tabAchievementBg = Reward.AchievementReward.Button.transform.FindChild("Background").gameObject;
		//非表示時の色に戻しておく
		Reward.AchievementReward.Button.GetComponent<UIButton>().defaultColor = DisableColor;
		rewardAchievementBg.GetComponent<UIGradientLabel>().color = DisableColor;
		Reward.AchievementReward.Contents.SetActive(false);

		//ランキング報酬ボタン
		GameObject rewardRankBg = Reward.RankReward.Button.transform.FindChild("Background/Label").gameObject;
		GameObject tabRankBg = Reward.RankReward.Button.transform.FindChild("Background").gameObject;
		//非表示時の色に戻しておく
		Reward.RankReward.Button.GetComponent<UIButton>().defaultColor = DisableColor;
		rewardRankBg.GetComponent<UIGradientLabel>().color = DisableColor;
		Reward.RankReward.Contents.SetActive(false);

		//イベント報酬ボタン
		GameObject rewardEventBg = Reward.EventReward.Button.transform.FindChild("Background/Label").gameObject;
		GameObject tabEventBg = Reward.EventReward.Button.transform.FindChild("Background").gameObject;
		//非表示時の色に戻しておく
		Reward.EventReward.Button.GetComponent<UIButton>().defaultColor = DisableColor;
		rewardEventBg.GetComponent<UIGradientLabel>().color = DisableColor;
		Reward.EventReward.Contents.SetActive(false);

		//イベントボタンを表示する
		if ( competitionTop.isEvent ) {
			// The event tab button is shown only during events. Outside one it is hidden,
			// whichever tab is requested.
			Reward.EventReward.Button.SetActive(true);
		} else {
			Reward.EventReward.Button.SetActive(false);
		}

		//コンテンツの切り替え
		switch(type) {
		// The selected tab's button default colour, label and background turn white. Its
		// TweenColor target is also set to white so a colour tween ends on the highlight, and the
		// other two backgrounds are set back to DisableColor.
		case RewardContentsType.Achievement:
			Reward.AchievementReward.Contents.SetActive(true);
			Reward.AchievementReward.Button.GetComponent<UIButton>().defaultColor = Color.white;
			rewardAchievementBg.GetComponent<UIGradientLabel>().color = Color.white;
			tabAchievementBg.GetComponent<UISprite>().color = Color.white;
			if(tabAchievementBg.GetComponent<TweenColor>() != null ) {
				tabAchievementBg.GetComponent<TweenColor>().to = Color.white;
			}
			tabRankBg.GetComponent<UISprite>().color = DisableColor;
			tabEventBg.GetComponent<UISprite>().color = DisableColor;
			break;
		case RewardContentsType.Rank:
			Reward.RankReward.Contents.SetActive(true);
			Reward.RankReward.Button.GetComponent<UIButton>().defaultColor = Color.white;
			rewardRankBg.GetComponent<UIGradientLabel>().color = Color.white;
			tabRankBg.GetComponent<UISprite>().color = Color.white;
			tabRankBg.GetComponent<TweenColor>().to = Color.white;
			tabAchievementBg.GetComponent<UISprite>().color = DisableColor;
			tabEventBg.GetComponent<UISprite>().color = DisableColor;
			break;
		case RewardContentsType.Event:
			Reward.EventReward.Contents.SetActive(true);
			Reward.EventReward.Button.GetComponent<UIButton>().defaultColor = Color.white;
			rewardEventBg.GetComponent<UIGradientLabel>().color = Color.white;
			tabEventBg.GetComponent<UISprite>().color = Color.white;
			tabEventBg.GetComponent<TweenColor>().to = Color.white;
			tabAchievementBg.GetComponent<UISprite>().color = DisableColor;
			tabRankBg.GetComponent<UISprite>().color = DisableColor;
			break;
		}
	}

	/// <summary>
	/// 定常報酬ボタンクリック時
	/// </summary>
	private void OnRewardAchievementButtonClicked()
	{
		// 定常報酬の表示
		ViewRewardContents(RewardContentsType.Achievement);
	}

	/// <summary>
	/// ランキング報酬ボタンクリック時
	/// </summary>
	private void OnRewardRankButtonClicked()
	{
		// ランキング報酬の表示
		ViewRewardContents(RewardContentsType.Rank);
	}

	/// <summary>
	/// イベント報酬ボタンクリック時
	/// </summary>
	private void OnRewardEventButtonClicked()
	{
		//イベント報酬の表示
		ViewRewardContents(RewardContentsType.Event);
	}

	/// <summary>
	/// 表示切り替え
	/// </summary>
	/// <param name="type">コンテンツタイプ</param>
	private void ViewContents(ContentsType type)
	{
		// 一度非表示にする
		Top.Contents.SetActive(false);
		// The information button is hidden along with every panel and shown again only on the top
		// panel when eventInfo tests true. Switching away from the top panel therefore hides it.
		InfomationButton.SetActive(false);
		Career.Contents.SetActive(false);
		Rank.Contents.SetActive(false);
		Reward.Contents.SetActive(false);
		
		// 切り替え
		switch(type) {
		case ContentsType.Top:
			Top.Contents.SetActive(true);
			//イベント情報があるなら表示させる
			if( competitionTop.eventInfo ) {
				InfomationButton.SetActive(true);
			}
			break;
		case ContentsType.Career:
			Career.Contents.SetActive(true);
			break;
		case ContentsType.Rank:
			Rank.Contents.SetActive(true);
			break;
		case ContentsType.Reward:
			Reward.Contents.SetActive(true);
			break;
		}
	}

	/// <summary>
	/// 戻るボタンクリック時のイベント
	/// </summary>
	private void OnBackButtonClicked()
	{
		// 前のページヘ（トップページなら、ホームページへ）
		if(Top.Contents.activeSelf) {
			// The back button leaves the page only from the top panel, loading the home page with
			// a clean load. From any other panel it returns to the top panel.
			var pretask = new HomePagePretask(true);
			Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask );
		} else {
			// トップへ戻る
			ViewContents(ContentsType.Top);
		}
	}

	/// <summary>
	/// ヘルプ表示ボタンクリック時のイベント
	/// </summary>
	private void OnHelpOpenButtonClicked()
	{
		Help.Window.SetActive(true);
		// Setting the UICamera's event receiver mask to just the popup layer keeps clicks from
		// reaching widgets on other layers while the help window is open. The close handler sets
		// it back to the default layer.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_2DPOPUP;
	}

	/// <summary>
	/// ヘルプ非表示ボタンクリック時のイベント
	/// </summary>
	private void OnHelpCloseButtonClicked()
	{
		Help.Window.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
	}

	/// <summary>
	/// ゲートキーチャージボタンクリック時
	/// </summary>
	private void OnGateKeyChargeButtonClicked()
	{
		// Opens the charge confirmation. The window, the chosen action button and the narrowed
		// event mask stay in place until a return button or the charge callback changes them.
		var userData = competitionTop.userData;

		Confirm.Window.SetActive(true);
		Confirm.TileLabel.text = Localization.getText("text_15_1693");

		// A player with at least one coin is offered the OK button, with the coin count in the
		// text. A player with none is offered the shop button instead.
		if( 0 < userData.coin ) {
			Confirm.BodyLabel.text = string.Format(Localization.getText("text_15_1694"), System.Environment.NewLine, userData.coin);
			Confirm.RightOkButton.SetActive(true);
		} else {
			Confirm.BodyLabel.text = string.Format(Localization.getText("text_15_1695"), System.Environment.NewLine );
			Confirm.ShopButton.SetActive(true);
		}

		Confirm.LeftReturnButton.SetActive(true);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_2DPOPUP;
	}

	/// <summary>
	/// 確認ウィンドウのYボタンクリック時
	/// </summary>
	private void OnConfirmRightOkButtonClicked()
	{
		// The confirm window is closed before the request starts and reopened by OnGateKeyCharged.
		// The event mask stays on the popup layer for the whole request.
		Confirm.Window.SetActive(false);
		Confirm.LeftReturnButton.SetActive(false);
		Confirm.RightOkButton.SetActive(false);
		Confirm.CenterReturnButton.SetActive(false);
		
		//ゲートキーチャージAPIアクセス
		var api = MsgPackDataAPI.CreateConnection<EmptyRes>("/competition/charge_gate_key", OnGateKeyCharged );
		Singleton<BasicConnectionUtility>.Instance.StartConnection ( api, null, PageSwitchManager.Effect.None );
	}

	/// <summary>
	/// ゲートキーをチャージした際のレスポンス
	/// </summary>
	/// <param name="res"></param>
	private void OnGateKeyCharged( EmptyRes res )
	{
		// The window is reopened to show the result. The centre return button closes it later and
		// also restores the event mask.
		Confirm.Window.SetActive(true);
		
		// 成功
		if(res.header.status == 6)
		{
			// A header status of 6 takes the success branch. Any other status shows the server's
			// error message under the failure title.
			Confirm.TileLabel.text = Localization.getText("text_15_1696");
			Confirm.BodyLabel.text = res.header.errorMessage;

			// データベース上も更新し、戻る
			competitionTop.userData.gateKey = 4;
			// The local model is updated to mirror the charge, with keys set to 4 and one coin
			// spent, and stored back in the DataBase. Later reads see the new counts without
			// another request.
			competitionTop.userData.coin -= 1;
			Singleton<DataBase>.Instance.SetModel(competitionTop);

			// 更新
			InitBattleStartButton();
			// Redrawing after the model update re-registers the start handler when open and entry
			// allow it. It also lights all four keys and disables the charge button again, since
			// the count is no longer zero.
			CreateUserStatus();
		}
		// 失敗
		else {
			Confirm.TileLabel.text = Localization.getText("text_15_1697");
			Confirm.BodyLabel.text = res.header.errorMessage;
		}
		Confirm.CenterReturnButton.SetActive(true);
	}

	/// <summary>
	/// 確認ウィンドウの左戻るボタンクリック時
	/// </summary>
	private void OnConfirmLeftReturnButtonClicked()
	{
		// Closing the confirm window hides all three dialog buttons and restores the default event
		// mask. The centre return handler below does the same teardown.
		Confirm.Window.SetActive(false);
		Confirm.LeftReturnButton.SetActive(false);
		Confirm.RightOkButton.SetActive(false);
		Confirm.CenterReturnButton.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
	}

	/// <summary>
	/// 確認ウィンドウの中央戻るボタンクリック時
	/// </summary>
	private void OnConfirmCenterReturnButtonClicked()
	{
		Confirm.Window.SetActive(false);
		Confirm.LeftReturnButton.SetActive(false);
		Confirm.RightOkButton.SetActive(false);
		Confirm.CenterReturnButton.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
	}

	/// <summary>
	/// 競争スタートボタンクリック時のイベント
	/// </summary>
	private void OnTopStartButtonClicked()
	{
		// The mask is narrowed to the popup layer before the friend select page is loaded
		// additively on top of this one.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_2DPOPUP;
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_select_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new FriendSelectPretask(false));

	}

	/// <summary>
	/// 戦績ボタンクリック時のイベント
	/// </summary>
	private void OnTopCareerButtonClicked()
	{
		ViewContents(ContentsType.Career);
	}

	/// <summary>
	/// ランキングボタンクリック時のイベント
	/// </summary>
	private void OnTopRunkButtonClicked()
	{
		ViewContents(ContentsType.Rank);
	}

	/// <summary>
	/// イベント報酬ボタンクリック時
	/// </summary>
	private void OnTopEventRewardButtonClicked()
	{
		// Both top reward buttons open the reward panel, but only the achievement one also resets
		// the tab. The event button therefore keeps whichever tab was shown last.
		ViewContents(ContentsType.Reward);
	}

	/// <summary>
	/// 定常報酬ボタンクリック時のイベント
	/// </summary>
	private void OnTopAchievementRewardButtonClicked()
	{
		ViewContents(ContentsType.Reward);
		
		// 定常報酬の表示
		ViewRewardContents(RewardContentsType.Achievement);
	}

	/// <summary>
	/// クラスボタンクリック時のイベント
	/// </summary>
	private void OnTopClassButtonClicked()
	{
		// The class window follows the same popup-mask pattern: opening narrows events to the
		// popup layer, and the close handler restores the default layer.
		Class.Window.SetActive(true);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_2DPOPUP;
	}

	/// <summary>
	/// クラス閉じるボタンクリック時のイベント
	/// </summary>
	private void OnClassCloseButtonClicked()
	{
		Class.Window.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
	}

	/// <summary>
	/// インフォメーションボタンクリック時のイベント
	/// </summary>
	private void OnInfomationButtonClicked()
	{
		// Without a cached NetUIController this button does nothing.
		if(NetUIControllerObject != null) {
			// UICameraの設定
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_2DCOMMON;
			// The mask is switched to the common 2D layer so the webview frame receives input. The
			// close callback puts it back on the default layer.
			GameObject webview = NetUIControllerObject.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			
			WebviewUIController webviewUIController = webview.GetComponent<WebviewUIController>();
			webviewUIController.SetFrameActive(true);
			webviewUIController.CloseCallback = () => {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			};

			//渡ってくるイベントタイトルを設定する
			webviewUIController.SetTitleLabel(competitionTop.eventInfo.title);
			
			// マージンの指定
			WebviewLoader webviewLoader = webview.GetComponent<WebviewLoader>();
			// Four fixed margins are applied before loading. The URL is the API server base
			// followed by the event's link path.
			webviewLoader.SetMargins(12,68,18,20);
			//イベント情報の設定
			WebviewLoader.LoadURL(APIConfig.API_SERVER_URL + competitionTop.eventInfo.link);
		}
	}

	/// <summary>
	/// ショップボタンクリック
	/// </summary>
	private void OnShopButtonClicked()
	{
		// The coin-less branch of the charge confirmation leads here. The shop page replaces this
		// one with a clean load.
		Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(1));
	}

	/// <summary>
	/// ポップアップエスケープボタンが押された
	/// </summary>
	private void OnPopupEscapeButtonClicked()
	{
		// Hides the error popup and builds the page, which OnEnable skipped while the error was
		// showing.
		Top.PopupWindow.SetActive(false);
		Top.PopupEscapeButton.SetActive(false);

		Init();
	}

	/// <summary>
	/// Webviewなどから遷移してくる処理.
	/// </summary>
	public void CompetitionRedirectPage(Boomlagoon.JSON.JSONObject data)
	{
		// The target page name comes from the 'page' field of the JSON object.
		string pageName = data.GetString("page");

		// Webviewが開いている場合は閉じる
		if(NetUIControllerObject != null) {

			// Webview閉じる
			GameObject webview = NetUIControllerObject.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
			WebviewUIController webviewUIController = webview.GetComponent<WebviewUIController>();
			webviewUIController.SetFrameActive(false);
			// Any open webview is closed and the default event mask restored before navigating.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
		}

		// A request for the event quest detail page stops after the webview is closed, with no
		// page switch.
		if( pageName == "events/event_quest_detail_page" ) {
			return;
		}
			
		// Pages that have a pretask are switched to with a clean load. A name without a pretask is
		// handed to the summon-page extension.
		var pretask = PretaskUtility.getPagePretask(pageName);
		if(pretask != null) {
			// 前処理のあるページは、遷移
			Singleton<PageSwitchManager>.Instance.SwitchPage(pageName, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask);
		} else {
			// ガチャ処理の場合は、ガチャ管理画面へ遷移
			UIControllerBaseWithBanners.UIControllerExtensions.SwitchToSummonPage(this, pageName);
		}
			
	}
}
