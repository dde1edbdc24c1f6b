/*
 * Runs the home screen. Each time the object is enabled, it rebuilds the scrolling banner strip
 * and queues any full-screen big banners. Init then fills the player labels and notice bubbles
 * from models held in the DataBase singleton and selects the starting field. Selecting a field
 * replaces GoQuestOrEventCb, so the main start button leads to an area, event, competition or PvP
 * page, and it replays the world artwork tweens. Startup popups share the camera's event mask:
 * queued big banners come first, then the login bonus check, then the partner bonus window, and
 * each limits input to the popup layer until it is closed. Update drives the five-second banner
 * auto-scroll, a half-second stamina refresh and polling of the big banner toggle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UIControllerBaseWithBanners;


/// <summary>
/// Scene-assigned fields are bound to handlers in Awake and initBanner by passing the handler's
/// method name as a string, so renaming a handler also means changing that string.
/// </summary>
public class HomePageController : UIControllerBase {
	public UICamera NGUICamera;

	public GameObject PresentButton;					// プレゼントボックス遷移ボタン
	public GameObject GoQuestButton;					// クエストに行くボタン
	public GameObject WorldBgParent;					// 右上背景のワールド表示
	public GameObject WorldDetailParent;				// 左のオーメットのワールド表示
	public GameObject EventBannersParent;				// イベントバナー表示親
	public GameObject InfoButton;						// お知らせボタン
	public GameObject PlayerButton;						// プレイヤーボタン
	public GameObject PentaButton;						// ペンタグラムボタン
	public GameObject MateriaButton;					// マテリアボタン
	public GameObject MissionButton;					// ミッションボタン
	public GameObject FriendButton;						// フレンドボタン
	public GameObject EventButton;						// イベントボタン
	public GameObject TowerButton;						// 協力バトルボタン
	public GameObject ArenaButton;						// アリーナボタン
	public GameObject ChargeGoldButton;					// ゴールドチャージボタン
	public GameObject ChargeStoneButton;				// ストーンチャージボタン
	public GameObject EventIcon;						// イベントアイコン
	public GameObject QuestIcon;						// クエストアイコン
	/// <summary>
	/// Shown only for PvP fields by OnRotationPanelSelected; EventIcon and QuestIcon cover the
	/// other cases.
	/// </summary>
	public GameObject EnterIcon;
	public GameObject PartnerBonusWindow;				// パートナー利用ボーナスウィンドウ
	public GameObject PartnerBonusOKButton;				// パートナー利用ボーナスOKボタン
	public UILabel BattleNumLabel;						// パートナー利用ボーナスバトル数ラベル
	public UILabel PointNumLabel;						// パートナー利用ボーナスポイント数ラベル
	public GameObject PopUpPanel;						// バナーをおいてるところ
	public GameObject BigBannerWindow;					// 大バナー
	/// <summary>
	/// The big banner window currently on screen, or null when none is showing; Update polls its
	/// toggle, and OnBigBannerCancelClicked hides it and moves to the next one.
	/// </summary>
	private GameObject BigBannerWin;					// 大バナーの中身
	private GameObject ToggleNoDisplay;					// 「今日は表示しない」トグル
	/// <summary>
	/// Ensures the toggle sends only one server request per shown window even though Update sees it
	/// as set on every frame; it is reset whenever the next window is dequeued.
	/// </summary>
	private bool isToggleClicked = false;				// 今日はトグルをクリックしたか
	/// <summary>
	/// Records which window the last toggle request belongs to, so OnReceiveBigBannerUserData
	/// closes a window only if that same window is still showing when the reply arrives.
	/// </summary>
	private GameObject bigBannerRequestWin;				// 更新を要求した大バナー
	/// <summary>
	/// Built windows waiting to be shown one at a time, in the order of the banner list;
	/// initBigBanner fills it, and Init and OnBigBannerCancelClicked take from it.
	/// </summary>
	Queue<GameObject> BigBannerWinQueue = new Queue<GameObject>( );
	public GameObject ExitWindow;						// 終了確認ウィンドウ
	public GameObject ExitCancelButton;					// 終了確認ウィンドウのキャンセルボタン
	public GameObject ExitOkButton;						// 終了確認ウィンドウのOKボタン

	public UILabel LabelHomeSerif;						// ゴルファーのセリフ
	public UITexture TextureChara;						// キャラクター画像
	public UILabel LabelRank;							// プレイヤーランク
	public UILabel LabelRankDetail;						// プレイヤーランク経験値詳細
	public UILabel LabelAp;								// アクションPt
	public UILabel LabelApTime;							// アクションPt回復まで
	public UILabel LabelName;							// プレイヤー名
	public UILabel LabelStones;							// 魔法石
	public UILabel LabelGold;							// 所持金
	public UILabel LabelPvpPoint;						// PvpPoint;
	public UILabel BubbleInfo;							// お知らせ吹き出し
	public UILabel LabelStartInfo;						// スタートボタンのお知らせ
	public GameObject BubblePresent;					// プレゼントボックス吹き出し
	public GameObject BubblePentagram;                  // ペンタグラム吹き出し
	public GameObject BubbleMission;					// ミッション吹き出し
	public GameObject BubbleFriend;						// フレンド吹き出し
	public UILabel LabelInfo;							// お知らせメニューラベル
	public UILabel LabelPresent;						// プレゼントメニューラベル
	public UILabel LabelMaterial;						// マテリアメニューラベル
	public UILabel LabelMission;						// ミッションメニューラベル
	public UILabel LabelFriend;							// フレンドメニューラベル
	public UILabel LabelEvent;							// イベントメニューラベル
	public UILabel LabelTower;							// 協力バトルメニューラベル
	public UILabel LabelArena;							// アリーナメニューラベル
	public GameObject RankProgressBar;					// ランク経験値プログレック
	public GameObject StaminaProgressBar;				// アクションPtプログレック

	public GameObject BannerContainer;					// バナー赤枠
	public GameObject BannerGrid;						// バナーグリッド
	public GameObject BannerArrowLeft;					// バナー左矢印
	public GameObject BannerArrowRight;					// バナー右矢印
	/// <summary>
	/// True between a press and a release on a strip banner; while it is set, Update holds
	/// BannerTime at zero so the auto-scroll waits.
	/// </summary>
	bool bannerMoving = false;
	float previousBannerX = 0;

	public GameObject EventBannerBase;

	// 期間限定の中央バナー
	string CenterEventBannerText = null;
	/// <summary>
	/// The Center fields are copied from the first type 0 or 2 banner in initBanner;
	/// OnCenterEventBannerClicked uses the link and ids, and the event branch of
	/// OnRotationPanelSelected shows the text.
	/// </summary>
	string CenterEventLinkPage = null;
	int CenterEventQuestId;
	int CenterEventAreaId;
	int CenterEventFieldId;
	int CenterEventWorldId;

	public NetUIController NetUICon;					// NetUIController
	public GameObject GetRankingRewardPopup;
	public UILabel GetRankingRewardLabel;
	public GameObject GetRankingRewardOkBtn;
	public GameObject GetRankingRewardPresentBoxBtn;

	/// <summary>
	/// Spring strength that setAllAnimation(false) restores on the grid's CustomUICenterOnChild;
	/// setAllAnimation(true) sets it to 0.
	/// </summary>
	int SpringPanelStrength = 24;

	/// <summary>
	/// Field id of the field now shown, or -1 for none; -1 never equals a real id, so the first
	/// selection always proceeds and skips the fade-out of a previous world.
	/// </summary>
	int world_previous_id = -1;

	/// <summary>
	/// Maps a field id to "world_" plus the id, for example 4 to "world_4"; these names must match
	/// child object names under WorldBgParent and WorldDetailParent for the animations to find
	/// them.
	/// </summary>
	Dictionary<int, string> idWorldDic = new Dictionary<int, string>() ;

	/// <summary>
	/// Set at the end of a successful Init and cleared in OnDisable, so every re-enable runs Init
	/// again; it stays false when HomeDataModel is missing.
	/// </summary>
	private bool _init = false;

	/// <summary>
	/// Seconds since the last auto-scroll or banner interaction; Update scrolls once it passes 5.
	/// </summary>
	private float BannerTime;

	private HomeDataModel model;
	private FieldSummaryModel currentFieldModel;

	/// <summary>
	/// Action run by the main start button through OnGoQuestOrEvent; Awake sets it to
	/// OnGoQuestButtonClicked and OnRotationPanelSelected replaces it for each field type.
	/// </summary>
	private System.Action GoQuestOrEventCb;

	private UserDataModel userDataModel;

	/// <summary>
	/// Static, so it outlives this controller instance; once set, initBigBanner builds nothing more
	/// for the rest of the process. It is set on the first type 9 banner even when that banner's
	/// texture turns out to be missing.
	/// </summary>
	private static bool onBigBannerProcess = false;

	// Awake -> OnEnable -> Start -> Update

	private void Awake() {
		// Each optional button is registered only when it is assigned in the scene, with the same
		// trigger and 0.5f argument, so an unassigned button is simply left inert.
		if ( PresentButton != null ) {
			RegistUIButton( PresentButton, "OnPresentButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		if ( GoQuestButton != null ) {
			RegistUIButton( GoQuestButton, "OnGoQuestOrEvent", UIButtonMessage.Trigger.OnClick, 0.5f, "push02" );
		}

		if ( InfoButton != null ) {
			RegistUIButton( InfoButton, "OnInfoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		if ( PlayerButton != null ) {
			RegistUIButton( PlayerButton, "OnPlayerButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		if ( PartnerBonusOKButton != null ) {
			RegistUIButton( PartnerBonusOKButton, "OnPartnerBonusOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		if ( ExitOkButton != null ) {
			RegistUIButton( ExitOkButton, "OnExitApp", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		if ( ExitCancelButton != null ) {
			RegistUIButton( ExitCancelButton, "OnExitCancelClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		if ( FriendButton != null ) {
			RegistUIButton( FriendButton, "OnFriendClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		if ( EventButton != null ) {
			RegistUIButton( EventButton, "OnEventClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}

		if ( TowerButton != null ) {
			RegistUIButton( TowerButton, "OnTowerClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}

		if ( ArenaButton != null ) {
			RegistUIButton( ArenaButton, "OnArenaClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}

		if ( ChargeGoldButton != null ) {
			RegistUIButton( ChargeGoldButton, "OnChargeGoldClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}

		if ( ChargeStoneButton != null ) {
			RegistUIButton( ChargeStoneButton, "OnChargeStoneClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}

		// ペンタグラム、マテリアボタンを登録
		if ( PentaButton != null ) {
			// The pentagram button is always hidden here, which also keeps BubblePentagram hidden
			// in Init, because Init checks PentaButton.activeSelf.
			PentaButton.SetActive(false);
		}

		if ( MateriaButton != null ) {
			// The materia button appears and gets its handler only once the tutorial allows it;
			// otherwise it stays inactive and is never registered.
			if ( TutorialManager.CanOpenMaterial() ) {
				MateriaButton.SetActive(true);
				RegistUIButton( MateriaButton, "OnMateriaButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
				MateriaButton.GetComponentInChildren<UISprite>().color = Color.white;
			}
			else {
				MateriaButton.SetActive(false);
			}
		}

		if ( MissionButton != null ) {
			RegistUIButton( MissionButton, "OnMissionButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		if ( GetRankingRewardOkBtn != null ) {
			RegistUIButton( GetRankingRewardOkBtn, "OnGetRankingRewardOkBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		if ( GetRankingRewardPresentBoxBtn != null ) {
			RegistUIButton( GetRankingRewardPresentBoxBtn, "OnGetRankingRewardPresentBoxBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		// Both ranking popups use the same close handler name.
		if ( competitionRanking.closeButton != null ) {
			RegistUIButton( competitionRanking.closeButton, "OnCompetitionRankPopupCloseBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		if ( competitionEventRanking.closeButton != null ) {
			RegistUIButton( competitionEventRanking.closeButton, "OnCompetitionRankPopupCloseBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

		// ゴールボタンを設定
		GoQuestOrEventCb = OnGoQuestButtonClicked;
		// Any page history model stored by earlier pages is discarded when this controller wakes.
		Singleton<DataBase>.Instance.DeleteModel<PageHistoryRuntimeModel>();
	}

	/// <summary>
	/// Rebuilds the scrollable banner strip from BannerInfoModel[] and sets up the single center
	/// event banner. Example: types [3, 2, 0] with all textures loaded put banners 0 and 2 in the
	/// strip (count 2, so both arrows show and dragging is enabled), and the type 2 banner becomes
	/// the center banner.
	/// </summary>
	void initBanner () {
		BannerInfoModel[] banners = Singleton<DataBase>.Instance.GetModel<BannerInfoModel[]>();

		// Old banners are cleared first because this runs on every OnEnable; Unity's Destroy takes
		// effect at the end of the frame, not immediately.
		foreach (Transform b in BannerGrid.transform) {
			Destroy(b.gameObject);
		}

		int count = 0;
		foreach (BannerInfoModel model in banners) {
			// Only types 0 and 3 go into the strip; the external image path is used only when both
			// the external domain and the image name are non-empty.
			if (model.type == 0 || model.type == 3) {
				TextureModel texturemodel;
				if (!string.IsNullOrEmpty(model.externalImgDomain) && !string.IsNullOrEmpty(model.externalImg)) {
					texturemodel = TextureListModel.GetTextureModel("banner/external", model.externalImg);
					Debug.LogWarning("external banner content" + model.externalImg);
				} else {
					texturemodel = TextureListModel.GetTextureModel("banner", model.img);
					Debug.LogWarning("banner content" + model.img);
				}
				// A banner with no loaded texture is skipped and not counted, so it affects
				// neither the arrows nor the container's visibility.
				if (texturemodel == null) {
					continue;
				}
				GameObject BannerBase = NGUITools.AddChild(BannerGrid, EventBannerBase);
				BannerBase.collider.enabled = true;
				BannerBase.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().mainTexture = texturemodel.Texture;
				BannerBase.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().alpha = 1f;
				BannerBase.transform.FindChild("bg").gameObject.SetActive(true);
				// The shadow background is shown only when shadow is above 0; otherwise it stays
				// active but fully transparent.
				BannerBase.transform.FindChild("bg").gameObject.GetComponent<UITexture>().alpha = (model.shadow > 0) ? 1f : 0f;
				BannerBase.AddComponent<UIDragPanelContents>();
				// OnEventBannerClicked later recovers the model with
				// GetBannerModelFromButton(sender) and ignores the click when that returns null.
				this.SetBannerButtonName(BannerBase, model);
				RegistUIButton( BannerBase, "OnEventBannerClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
				// Press and release are added alongside the click handler so touching a banner
				// pauses the auto-scroll timer.
				RegistUIButtonAdditive( BannerBase, "OnBannerPress", UIButtonMessage.Trigger.OnPress, 0.0f );
				RegistUIButtonAdditive( BannerBase, "OnBannerRelease", UIButtonMessage.Trigger.OnRelease, 0.0f );

				count++;
			}
		}

		// The grid's parent holds the SelectorPanel and UIDraggablePanel that scrollBanner and the
		// drag setting use.
		GameObject Container = BannerGrid.transform.parent.gameObject;

		// With no banners the whole strip is hidden; with exactly one it shows, but the arrows and
		// dragging stay off.
		Container.SetActive(count > 0);

		BannerArrowRight.SetActive(count > 1);
		BannerArrowLeft.SetActive(count > 1);
		Container.GetComponent<UIDraggablePanel>().enabled = (count > 1);

		// centerの画像をセット
		foreach (BannerInfoModel model in banners) {
			// Only the first type 0 or 2 banner is considered: the break at the end of the loop
			// body stops the search even when that banner's texture is missing, and in that case
			// the center banner keeps its previous content.
			if (model.type != 0 && model.type != 2) {
				continue;
			}
			TextureModel texturemodel = TextureListModel.GetTextureModel("banner", model.img);
			if (texturemodel != null) {
				if (EventBannersParent != null) {
					EventBannersParent.transform.FindChild("Banner_10001").gameObject.GetComponent<UITexture>().mainTexture = texturemodel.Texture;
					// The click handler is registered again on every enable, and the Center fields
					// read on click are overwritten here each time.
					RegistUIButton( EventBannersParent.transform.FindChild("Banner_10001").gameObject, "OnCenterEventBannerClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
					CenterEventBannerText = model.text;
					CenterEventLinkPage = model.link;
					CenterEventAreaId = model.areaId;
					CenterEventQuestId = model.questId;
					CenterEventFieldId = model.fieldId;
					CenterEventWorldId = model.worldId;
				}
			}
			break;
		}
		// repositionNowでgridの位置をセット
		BannerGrid.gameObject.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Builds one popup window under PopUpPanel for each type 9 banner and queues it without
	/// showing it. Init shows the first window, and each cancel shows the next.
	/// </summary>
	void initBigBanner () {
		if (!onBigBannerProcess) {
			BannerInfoModel[] banners = Singleton<DataBase>.Instance.GetModel<BannerInfoModel[]>();
			// 見栄えのために並び順固定にしてます
			foreach (BannerInfoModel model in banners) {
				// 大バナー
				if (model.type == 9) {
					onBigBannerProcess = true;
					// This local hides the BigBannerWin field; a window reaches the field only
					// when Init or OnBigBannerCancelClicked dequeues it.
					GameObject BigBannerWin = NGUITools.AddChild(PopUpPanel, BigBannerWindow);
					BigBannerWin.transform.localPosition = new Vector3( 0, 55, 0 );
					TextureModel texturemodel = TextureListModel.GetTextureModel("banner", model.img);
					if (texturemodel == null) {
						// The window was already instantiated, so it is destroyed before moving on
						// when its texture is missing.
						Destroy(BigBannerWin);
						continue;
					}
					GameObject BannerObject = BigBannerWin.transform.FindChild("Sprite_Popup_bg/Banner").gameObject;
					BannerObject.GetComponent<UITexture>().mainTexture = texturemodel.Texture;
					// The banner id is kept as the text of a label inside the window; Update reads
					// it back, trimmed, to build the do-not-display request.
					GameObject bannerIdLabel = BigBannerWin.transform.FindChild("Sprite_Popup_bg/Banner/Label_banner_mst_id").gameObject;
					UILabel bannerIdLabel_ = bannerIdLabel.GetComponent<UILabel>();
					bannerIdLabel_.text = model.bannerId.ToString();
					GameObject BigBannerCancel = BigBannerWin.transform.FindChild("Sprite_Popup_bg/Button_cancel").gameObject;
					if (BigBannerCancel != null) {
						RegistUIButton( BigBannerCancel, "OnBigBannerCancelClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
					}
					GameObject NoDisplayLabel = BigBannerWin.transform.FindChild("Sprite_Popup_bg/Toggle_no_display/Label_do_not_display").gameObject;
					NoDisplayLabel.GetComponent<UILabel>().text = Daldatra.Localization.getText("text_big_banner_do_not_display");
					// Queued windows stay inactive until they are dequeued.
					BigBannerWinQueue.Enqueue(BigBannerWin);
				}
			}
		}
	}

	/// <summary>
	/// Used as GoQuestOrEventCb for event fields; the camera renders nothing while the event top
	/// page loads.
	/// </summary>
	private void OnEventBannerClickedCb() {
		if (NGUICamera != null) {
			NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestTopPagePretask());
	}

	/// <summary>
	/// Navigates to the link stored from the center banner. "home_page" does nothing, and quest
	/// selection first writes the stored area, field, world and quest ids into the shared
	/// BattleSelectedModel.
	/// </summary>
	void OnCenterEventBannerClicked()
	{
		String linkPage = CenterEventLinkPage;

		if (linkPage == "home_page") {
			return;
		}
		if (NGUICamera != null) {
			NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
		}
		if (linkPage == "quest_selection_page") {
			BattleSelectedModel model = BattleSelectedModel.Get();
			model.areaId = CenterEventAreaId;
			model.fieldId = CenterEventFieldId;
			model.worldId = CenterEventWorldId;
			model.questId = CenterEventQuestId;
			model.IsBanner = true;
		}
		// Pages with a known pretask load through PageSwitchManager; any other link goes to
		// SwitchToSummonPage.
		ConnectionTask task = PretaskUtility.getPagePretask(linkPage);
		if (task != null) {
			Singleton<PageSwitchManager>.Instance.SwitchPage(linkPage, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, task);
		}
		else {
			this.SwitchToSummonPage(linkPage);
		}
	}

	/// <summary>
	/// Input is blocked before anything else so a second tap cannot start another page switch. The
	/// null-model and "home_page" exits restore the default mask, while the info and help cases
	/// hand input to the webview, whose close callbacks restore it.
	/// </summary>
	void OnEventBannerClicked(GameObject sender) {
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		BannerInfoModel model = this.GetBannerModelFromButton(sender);
		
		if (model == null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			return ;
		}
		string linkPage = model.link;
		ConnectionTask task = null;

		switch (linkPage) {
			// はカット
			case "home_page":
				NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
				return;

			// Example: a banner with areaId 5 and questId 12 stores these ids in
			// BattleSelectedModel and creates QuestSelectionPagePretask(5, false, 12) for
			// "quest_selection_page".
			case "quest_selection_page":

				BattleSelectedModel QSmodel = BattleSelectedModel.Get();
				QSmodel.areaId = model.areaId;
				QSmodel.fieldId = model.fieldId;
				QSmodel.worldId = model.worldId;
				QSmodel.questId = model.questId;
				QSmodel.IsBanner = true;
				int _selectedQuest = QSmodel.questId;
				task = new QuestSelectionPagePretask(QSmodel.areaId, false, _selectedQuest);
				break;

			// お知らせボタン
			case "info_page":
				// お知らせページを起動する
				OnInfoButtonClicked();
				return;

			// ヘルプページ
			case "help_page":
				// ヘルプページを起動する
				OnHelpClicked();
				return;

			// ショップページだが、特殊
			case "shop_page/stone":
				// The three shop links become "shop_top_page" with argument 1, 2 or 3; stone and
				// gold use the same values as OnChargeStoneClicked and OnChargeGoldClicked.
				task = new ShopTopPagePretask(1);
				linkPage = "shop_top_page";
				break;
			case "shop_page/gold":
				task = new ShopTopPagePretask(2);
				linkPage = "shop_top_page";
				break;
			case "shop_page/item":
				task = new ShopTopPagePretask(3);
				linkPage = "shop_top_page";
				break;

			default :
				// Any other link is resolved like the center banner: a known pretask, or else
				// SwitchToSummonPage.
				task = PretaskUtility.getPagePretask(linkPage);
				break;
		}
		if (NGUICamera != null) {
			NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
		}
		if (task != null) {
			Singleton<PageSwitchManager>.Instance.SwitchPage(linkPage, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, task);
		}
		else {
			this.SwitchToSummonPage(linkPage);
		}
	}

	/// <summary>
	/// Press and release both reset the timer, so after a drag the strip waits a full 5 seconds
	/// before it auto-scrolls.
	/// </summary>
	public void OnBannerPress(GameObject sender) {
		BannerTime = 0;
		bannerMoving = true;
	}

	public void OnBannerRelease(GameObject sender) {
		BannerTime = 0;
		bannerMoving = false;
	}

	/// <summary>
	/// Steps run in order on each enable: the camera is restored, the banners are rebuilt, the big
	/// banners are queued and Init runs. Init must come after initBigBanner so the queue is filled
	/// before Init checks it.
	/// </summary>
	private void OnEnable () {
		PartyRuntimeModel partyRuntimeModel = Singleton<DataBase>.Instance.GetModel<PartyRuntimeModel>();
		// Party data left over from another page is cleared on return to home.
		if (partyRuntimeModel) {
			Singleton<DataBase>.Instance.SetModel<PartyRuntimeModel>(null);
		}
		if (NGUICamera != null) {
			// Restores the culling mask that navigation handlers set to LAYER_NONE before leaving,
			// and also shows the 2D popup layer.
			NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_DEFAULT | 1 << Config.LAYER_2DPOPUP);
		}
		SetAtlasTexture(false);
		SetLabelText(false);

		initBanner();
		initBigBanner();

		if (!_init) {
			// 初期化処理
			Init();
		}
		// userDataModel is assigned in Init; elapsedSecond seeds the countdown so it starts part
		// way through the recovery interval instead of at zero.
		StaminaIntervalSecond = userDataModel.staminaRecoveryIntervalSec;
		StaminaUpdateTimer = userDataModel.elapsedSecond;
	}

	private float StaminaTimer;
	private float StaminaUpdateTimer;

	private float StaminaIntervalSecond;
	private float StaminaUpdateInterval = 0.5f;

	/// <summary>
	/// Shows the recovery countdown only while stamina is below its maximum. Each time
	/// StaminaUpdateTimer exceeds the interval, it adds staminaRecoveryVal once and resets the
	/// timer.
	/// </summary>
	void UpdateStamina() {
		if ( userDataModel.stamina < userDataModel.staminaMax) {
			LabelApTime.gameObject.SetActive(true);

			// スタミナタイマー更新
			if ( StaminaUpdateTimer > StaminaIntervalSecond ) {
				userDataModel.stamina += userDataModel.staminaRecoveryVal;
				// スタミナタイマー初期化
				StaminaUpdateTimer = 0;
			}

			// Example: interval 300 and timer 290.4 give (int)9.6 = 9, which the TimeSpan shows as
			// 0 minutes 9 seconds.
			int leftSec = (int)(StaminaIntervalSecond - StaminaUpdateTimer);
			System.TimeSpan time = new System.TimeSpan(0,0,leftSec);
			LabelApTime.text = string.Format(Daldatra.Localization.getText("text_stamina_time"), time.Minutes , time.Seconds );
		}
		else {
			// 満タンのため、表示オフ
			LabelApTime.gameObject.SetActive(false);
		}

		// The label's maximum comes from HomeDataModel, while the slider ratio divides by
		// userDataModel.staminaMax.
		LabelAp.text = string.Format( ":[FFD426]{0}[-]/{1}" , userDataModel.stamina , model.staminaMax );
		float progressValue = (float)userDataModel.stamina / (float)userDataModel.staminaMax;
		StaminaProgressBar.GetComponent<UISlider>().value = progressValue;
	}

	// 最初のUpdate前に呼び出される
	void Start () {
		if (NetUICon == null) {
			NetUICon = FindObjectOfType<NetUIController>();
		}	

	}

	void OnDisable ()
	{
		_init = false;
	}

	// 描画毎に呼ばれる
	// ステートによるアニメーション
	void Update () {

		// Holding a banner keeps the timer at zero; otherwise the strip advances one slot, the
		// same way as the left arrow, once more than 5 seconds have built up.
		if (bannerMoving) {
			BannerTime = 0;
		}
		else if (BannerTime > 5f) {
			BannerTime = 0;
			scrollBanner(1);
		}
		else {
			BannerTime += Time.deltaTime;
		}

		// The stamina countdown advances every frame, but the labels are redrawn only every 0.5
		// seconds through UpdateStamina.
		StaminaUpdateTimer += Time.deltaTime;
		StaminaTimer += Time.deltaTime;
		if (StaminaTimer > StaminaUpdateInterval) {
			UpdateStamina();
			StaminaTimer = 0;
		}

		// The do-not-display toggle is polled each frame instead of being given an event handler;
		// the first frame it reads true sends one request carrying that window's banner id.
		if (BigBannerWin != null) {
			GameObject ToggleNoDisplay = BigBannerWin.transform.FindChild("Sprite_Popup_bg/Toggle_no_display").gameObject;
			UIToggle uiToggle = ToggleNoDisplay.GetComponent<UIToggle>();
			if (uiToggle.value && ! isToggleClicked) {
				isToggleClicked = true;
				GameObject bannerIdLabel = BigBannerWin.transform.FindChild("Sprite_Popup_bg/Banner/Label_banner_mst_id").gameObject;
				UILabel bannerIdLabel_ = bannerIdLabel.GetComponent<UILabel>();
				bigBannerRequestWin = BigBannerWin;
				MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<BigBannerUserDataRes>("/home/updateBigBannerUserData/?banner_mst_id="+bannerIdLabel_.text.Trim(), OnReceiveBigBannerUserData);
				Singleton<APIManager>.Instance.StartConnection(api);
			}
		}
	}

	/// <summary>
	/// Shows the exit confirmation and limits input to the popup layer, then binds the native
	/// Escape button to cancel, so pressing Escape again closes the dialog.
	/// </summary>
	public void OnQuitApp () {
		ExitWindow.SetActive(true);
		
		// イベントを無効化
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		
		// こっちでキャンセルのコールバックを設定してる
		RegistNativeButton(ExitCancelButton, NativeButtonUtility.buttonType.Escape, OnExitCancelClicked);
	}
	
	public void OnExitApp () {
		Application.Quit();
	}

	/// <summary>
	/// Undoes OnQuitApp and binds Escape back to OnQuitApp on this page.
	/// </summary>
	public void OnExitCancelClicked () {
		ExitWindow.SetActive(false);
		
		// イベントを許可
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		// ホームページ用のコールバック設定
		RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, OnQuitApp);
	}

	/// <summary>
	/// The left arrow moves the index by +1, the same direction as the auto-scroll, and the right
	/// arrow by -1; both restart the auto-scroll wait.
	/// </summary>
	public void OnBannerArrowLeftClicked() {
		scrollBanner(1);
		BannerTime = 0;
	}

	public void OnBannerArrowRightClicked() {
		scrollBanner(-1);
		BannerTime = 0;
	}

	/// <summary>
	/// Moves the SelectorPanel by offset with wraparound. Example: with 3 banners, index 2 plus 1
	/// gives 3, which wraps to 0, and index 0 minus 1 gives -1, which wraps to 2.
	/// </summary>
	void scrollBanner(int offset) {
		GameObject Container = BannerGrid.transform.parent.gameObject;
		
		SelectorPanel sp = Container.GetComponent<SelectorPanel>();
		int nextIndex = sp.Index + offset;
		if (nextIndex < 0) {
			nextIndex = BannerGrid.transform.childCount - 1;
		}
		else if (nextIndex >= BannerGrid.transform.childCount) {
			nextIndex = 0;
		}
		sp.GoIndex(nextIndex);
	}

	/// <summary>
	/// The navigation handlers below blank the camera's culling mask before switching, and OnEnable
	/// restores it on return.
	/// </summary>
	public void OnPresentButtonClicked() {
		if ( NGUICamera != null ) {
			NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("present_box_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PresentBoxPagePretask());
	}

	public void OnPlayerButtonClicked() {
		if ( NGUICamera != null ) {
			NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
		}
		// This handler also blocks input, in addition to blanking the view.
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_playerinfo_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuPlayerinfoPagePretask());
	}

	public void OnPentaButtonClicked() {
		if ( NGUICamera != null ) {
			NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
		}
		// PentagramPageController's static settings must be set before the switch, because the
		// pentagram page reads them after it loads.
		PentagramPageController.PageSettings = 2;
		PentagramPageController.pentagramBGMToPlay = 0;
		Singleton<PageSwitchManager>.Instance.SwitchPage("pentagram_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PentagramPagePretask());
	}

	public void OnMateriaButtonClicked() {
		if ( NGUICamera != null ) {
			NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MaterialPagePretask());

	}

	public void OnMissionButtonClicked() {
		if ( NGUICamera != null ) {
			NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("mission_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MissionTopPagePretask());
	}

	/// <summary>
	/// Runs whichever action OnRotationPanelSelected last chose for the current field.
	/// </summary>
	public void OnGoQuestOrEvent() {
		if (GoQuestOrEventCb != null) {
			GoQuestOrEventCb();
		}
	}

	/// <summary>
	/// Opens the area page for the current field. With no field it uses world 1, field 1; field 1
	/// maps to world 1, and any other field maps to world 0, so field 3 gives area page (3, 0).
	/// </summary>
	public void OnGoQuestButtonClicked() {
		if ( NGUICamera != null ) {
			NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
		}

		BattleSelectedModel sModel = BattleSelectedModel.Get();
		if (currentFieldModel == null) {
			sModel.worldId = 1;
			sModel.fieldId = 1;
		}
		else {
			// ワールド:2のFieldIDを１で固定しているため
			if (currentFieldModel.fieldId == 1) {
				sModel.worldId = 1;
			}
			else {
				sModel.worldId = 0;
			}
			sModel.fieldId = currentFieldModel.fieldId;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(sModel.fieldId,sModel.worldId));
	}

	/// <summary>
	/// Opens the news webview and blocks the page's input and footer. Closing it restores both,
	/// then refreshes the news and present counts from the server.
	/// </summary>
	public void OnInfoButtonClicked() {
		if ( NetUICon != null && NGUICamera != null ) {
			//webview OPEN
			GameObject NetUI = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController controller = NetUI.GetComponent<WebviewUIController>();
			controller.SetFrameActive(true);
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			controller.CloseCallback = delegate {
				NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
				MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<HomeDataRes>("/home/getInfoNews/", OnReceiveInfoNews);
				Singleton<APIManager>.Instance.StartConnection(api);
				RefreshPresentNum();
				return;
			};
			controller.LabelTitle.text = WebviewConfig.MENU_INFO_TEXT;
			WebviewLoader loader = controller.GetComponent<WebviewLoader>();
			loader.SetMargins(12, 68, 18, 20);
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_INFO);
		}
	}

	public void OnHelpClicked() {
		if ( NetUICon != null && NGUICamera != null ) {
			//webview OPEN
			GameObject NetUI = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController controller = NetUI.GetComponent<WebviewUIController>();
			controller.SetFrameActive(true);
			controller.SetReturnButton ();
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			controller.CloseCallback = delegate {
				NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
				FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
				return;
			};
			controller.SetTitleLabel(WebviewConfig.MENU_HELP_TEXT);
			WebviewLoader loader = controller.GetComponent<WebviewLoader>();
			loader.SetMargins(12, 68, 18, 20);
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_HELP);
		}
	}

	/// <summary>
	/// Updates the news bubble from a server reply; a count of 0 hides it and larger counts are
	/// capped, so 1500 shows "999".
	/// </summary>
	public void OnReceiveInfoNews(HomeDataRes res) {
		if (res.header.IsSuccess()) {
			if (res.homeData.infoNewNum == 0) {
				BubbleInfo.transform.parent.gameObject.SetActive(false);
			}
			else {
				BubbleInfo.transform.parent.gameObject.SetActive(true);
				BubbleInfo.text = Mathf.Clamp(res.homeData.infoNewNum, 1, 999).ToString();
			}
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" +  res.header.errorMessage);
		}
	}

	/// <summary>
	/// Marks the login bonus as handled before opening news, so RecheckBonus can delete it later.
	/// Closing the webview also runs CheckPartnerBonus, so the partner bonus popup follows the
	/// news.
	/// </summary>
	public void OpenInfoPageAfterLoginBonus() {
		LoginBonusResultModel loginBonusResultModel = Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>();
		if ( loginBonusResultModel != null ) {
			loginBonusResultModel.processed = true;
		}
		if ( NetUICon != null && NGUICamera != null ) {
			//webview OPEN
			GameObject NetUI = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController controller = NetUI.GetComponent<WebviewUIController>();
			controller.SetFrameActive(true);
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			//閉じる処理
			controller.CloseCallback = delegate {
				NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
				MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<HomeDataRes>("/home/getInfoNews/", OnReceiveInfoNews);
				Singleton<APIManager>.Instance.StartConnection(api);
				RefreshPresentNum();
				CheckPartnerBonus();
				return;
			};
			controller.LabelTitle.text = WebviewConfig.MENU_INFO_TEXT;
			WebviewLoader loader = controller.GetComponent<WebviewLoader>();
			loader.SetMargins(12, 68, 18, 20);
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_INFO);
		}
	}
	
	
	// ロータリーパネル登録
	// nextButton以下にロータリー対象をとる時は、これを呼ぶ
	public void RegistRotationPanelContent( int field_id ) {
		// A duplicate field id is ignored, so the first mapping is kept.
		string world_name = string.Empty;
		if ( !idWorldDic.TryGetValue(field_id, out world_name) ) {
			// ワールド作品と対応付け
			idWorldDic.Add( field_id, "world_" + field_id);
		}
	}

	// 対象がSelectされた時＝テレポーターやり
	public void OnRotationPanelContentSelected(GameObject sender) {
		// A sender without FieldIconBaseController is ignored; otherwise the matching
		// FieldSummaryModel is looked up by the icon's FieldId.
		FieldIconBaseController icon = sender.GetComponent<FieldIconBaseController>();
		if (icon == null) {
			return;
		}
		OnRotationPanelSelected(Singleton<DataBase>.Instance.FindModel<FieldSummaryModel>((FieldSummaryModel m) => {
			return m.fieldId == icon.FieldId;
		}));
	}

	/// <summary>
	/// Switches the home display to a field. A null field, or the field already shown, returns at
	/// once, so reselecting does not replay the animations.
	/// </summary>
	public void OnRotationPanelSelected(FieldSummaryModel fieldModel) {
		if (fieldModel == null) {
			return;
		}

		int worldId = fieldModel.fieldId;
		if (worldId == world_previous_id) {
			return;
		}

		int previousId = world_previous_id;
		// The previous id is kept in previousId so its background can fade out below.
		world_previous_id = worldId;

		// Competition only leads to the event quest detail page; PvP only shows EnterIcon and
		// leads to the PvP match page; no flags gives a normal quest field with the new quest
		// count; any other mix, including every event field, leads to the event top page with the
		// center banner's text.
		if (fieldModel.isCompetition && !fieldModel.isEvent && !fieldModel.isPvp) {
			LabelStartInfo.text = "";
			// エリア・特殊バトルボタンを切り替え
			EventIcon.SetActive(false);
			QuestIcon.SetActive(true);
			EnterIcon.SetActive(false);
			// コールバックを設定
			GoQuestOrEventCb = delegate {
				Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestDetailPagePretask());
			};
		}
	    else if (fieldModel.isPvp && !fieldModel.isEvent && !fieldModel.isCompetition)
	    {
		    LabelStartInfo.text = "";
			EventIcon.SetActive(false);
			QuestIcon.SetActive(false);
		    EnterIcon.SetActive(true);
			GoQuestOrEventCb = delegate {
				Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_pages_match", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PvpMainPagePretask(1));
			};
	    }
		else if (!fieldModel.isEvent && !fieldModel.isCompetition && !fieldModel.isPvp)
	    {
			LabelStartInfo.text = String.Format( Daldatra.Localization.getText("text_new_quest_count"), fieldModel.questNum );
			// エリア・特殊バトルボタンを切り替え
			EventIcon.SetActive(false);
			QuestIcon.SetActive(true);
			EnterIcon.SetActive(false);
			// コールバックを設定
			GoQuestOrEventCb = OnGoQuestButtonClicked;
	    }
		else {
			LabelStartInfo.text = CenterEventBannerText;
			// エリア・特殊バトルボタンを切り替え
			EventIcon.SetActive(true);
			QuestIcon.SetActive(false);
			EnterIcon.SetActive(false);
			// コールバックを設定
			GoQuestOrEventCb = OnEventBannerClickedCb;
		}
		// The start button and currentFieldModel are updated even for unregistered fields; only
		// the artwork below needs a registered name.
		currentFieldModel = fieldModel;

		string worldName = string.Empty;
		// Inactive fields have no entry in idWorldDic, so selecting one changes the button but
		// leaves the world artwork as it was.
		if ( !idWorldDic.TryGetValue( worldId, out worldName ) ) {
			return;
		}

		// ワールドディテールのアニメーション
		if (fieldModel.isEvent) {
			// ワールド詳細非表示
			WorldDetailParent.SetActive(false);
			// ワールドバナー表示、アニメーション・再生
			EventBannersParent.SetActive(true);
			Transform EventBannerBg = EventBannersParent.transform.FindChild("Sprite_BG");
			if ( EventBannerBg != null ) {
				TweenPosition EventBannerBgTween = EventBannerBg.GetComponent<TweenPosition>();
				if ( EventBannerBgTween != null) {
					// NGUI's UITweener.Begin restarts the tween and resets its curve, so the
					// configured curve is saved first and put back before Play.
					AnimationCurve animationCurve = EventBannerBgTween.animationCurve;
					EventBannerBgTween = UITweener.Begin<TweenPosition>( EventBannerBg.gameObject, EventBannerBgTween.duration);
					EventBannerBgTween.animationCurve = animationCurve;
					EventBannerBgTween.Play();
				}
			}

			Transform EventBanner = EventBannersParent.transform.FindChild("Banner_10001");
			if ( EventBanner != null ) {
				TweenPosition EventBannerTween = EventBanner.GetComponent<TweenPosition>();
				if ( EventBannerTween != null ) {
					AnimationCurve animationCurve = EventBannerTween.animationCurve;
					EventBannerTween = UITweener.Begin<TweenPosition>( EventBanner.gameObject, EventBannerTween.duration);
					EventBannerTween.animationCurve = animationCurve;
					EventBannerTween.Play();
				}
			}
		}
		else {
			// ワールド詳細表示、アニメーション・再生
			WorldDetailParent.SetActive(true);
			// ワールドバナー非表示
			EventBannersParent.SetActive(false);
		}

		// 右上背景のアニメーション
		if ( WorldBgParent != null ) {
			// The new world's background fades in from 0 to 1 and replays its position tween, the
			// previous one fades out from 1 to 0, and every other background is made transparent
			// at once.
			foreach( Transform obj in WorldBgParent.transform ) {
				if ( obj.name == worldName ) {
					TweenAlpha ta = obj.GetComponent<TweenAlpha>();
					if ( ta == null ) {
						continue;
					}
					ta = UITweener.Begin<TweenAlpha>( obj.gameObject, ta.duration );
					ta.from = 0;
					ta.to = 1;
					ta.delay = 0;
					ta.Play();

					TweenPosition tp = obj.GetComponent<TweenPosition>();
					if ( tp == null ) {
						continue;
					}
					AnimationCurve animationCurve = tp.animationCurve;
					tp = UITweener.Begin<TweenPosition>( obj.gameObject, tp.duration );
					tp.animationCurve = animationCurve;
					tp.Play();



				}
				else if ( previousId >= 0 && obj.name == idWorldDic[previousId] ) {
					TweenAlpha ta = obj.GetComponent<TweenAlpha>();
					if ( ta == null ) {
						continue;
					}
					ta = UITweener.Begin<TweenAlpha>( obj.gameObject, ta.duration );
					ta.from = 1;
					ta.to = 0;
					ta.delay = 0;
					ta.Play();
				}
				else {
					obj.GetComponent<UITexture>().alpha = 0;
				}
			}
		}

		// ワールド詳細のアニメーション
		if ( WorldDetailParent != null ) {
			// Only the child named for the selected world stays active; its frame and title
			// position tweens are replayed with their configured curves.
			foreach( Transform obj in WorldDetailParent.transform ) {
				if ( obj.name == worldName ) {
					obj.gameObject.SetActive(true);

					Transform Frame = obj.FindChild("Sprite_BG");
					if ( Frame != null ) {
						TweenPosition FrameTween = Frame.GetComponent<TweenPosition>();
						// A frame without a tween skips the rest of this child, including the
						// title tween.
						if ( FrameTween == null ) {
							continue;
						}
						AnimationCurve animationCurve = FrameTween.animationCurve;
						FrameTween = UITweener.Begin<TweenPosition>( Frame.gameObject, FrameTween.duration );
						FrameTween.animationCurve = animationCurve;
						FrameTween.Play();
					}

					Transform Title = obj.FindChild("Sprite_Title");
					if ( Title != null ) {
						TweenPosition TitleTween = Title.GetComponent<TweenPosition>();
						if ( TitleTween == null ) {
							continue;
						}
						AnimationCurve animationCurve = TitleTween.animationCurve;
						TitleTween = UITweener.Begin<TweenPosition>( Title.gameObject, TitleTween.duration );
						TitleTween.animationCurve = animationCurve;
						TitleTween.Play();
					}
				}
				else {
					obj.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Registered as a callback but does nothing when a field is unselected.
	/// </summary>
	public void OnRotationPanelContentUnSelected(GameObject sender) {
	}

	/// <summary>
	/// Fills the page from HomeDataModel and UserDataModel, chooses the starting field, then starts
	/// the popup chain with a queued big banner or the login bonus check. Nothing runs and _init
	/// stays false when HomeDataModel is missing.
	/// </summary>
	public void Init() {
		//禁止⇔許可
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;

		model = Singleton<DataBase>.Instance.GetModel<HomeDataModel>();
		userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		if (model != null) {
			LabelHomeSerif.text = UILabelUtility.ReplaceNewLine(model.homeSerifText);
			// The localized placeholder word in the character's line is replaced with the player's
			// name.
			LabelHomeSerif.text = LabelHomeSerif.text.Replace(Daldatra.Localization.getText("text_title_hero"), userDataModel.name);
			TextureModel texturemodel = TextureListModel.GetTextureModel("unit/full", model.homeSerifCharaImg + ".png");
			if (texturemodel != null) {
				TextureChara.mainTexture = texturemodel.Texture;
			}
			
			LabelRank.text = String.Format( "Rank:[FFD426]{0}[-]" ,  model.rank );
			// At max level the bar is full and shows "MAX". Otherwise, for example, exp 1250 with
			// accumExp 1000 and nextExp 500 shows "250/500" and a slider value of 0.5.
			if (userDataModel.level >= userDataModel.playerParameterMst.maxLevel) {
				LabelRankDetail.text = String.Format( "MAX" );
				RankProgressBar.GetComponent<UISlider>().value = 1.0f;
			}
			else {
				LabelRankDetail.text = String.Format( "{0}/{1}" , userDataModel.exp - userDataModel.playerParameterMst.accumExp , userDataModel.playerParameterMst.nextExp );
				float progressValue = (float)(userDataModel.exp - userDataModel.playerParameterMst.accumExp) / (float)userDataModel.playerParameterMst.nextExp;
				RankProgressBar.GetComponent<UISlider>().value = progressValue;
			}
			LabelName.text = userDataModel.name;
			LabelStones.text = String.Format( ":[FFD426]{0}[-]" , userDataModel.coin );
			LabelGold.text = String.Format( ":[FFD426]{0}[-]" , userDataModel.virtualMoney );
			// A pvpPoint of -1 shows a dash instead of a number.
			if (userDataModel.pvpPoint == -1) {	// -1なら非表示
				LabelPvpPoint.text = String.Format(":[FFD426]-[-]");
			}
			else {
				LabelPvpPoint.text = String.Format(":[FFD426]{0}[-]",userDataModel.pvpPoint);
			}

			LabelAp.text = String.Format( ":[FFD426]{0}[-]/{1}" , userDataModel.stamina , model.staminaMax );
			float staminaProgressValue = (float)userDataModel.stamina / (float)userDataModel.staminaMax;
			StaminaProgressBar.GetComponent<UISlider>().value = staminaProgressValue;
			LabelApTime.gameObject.SetActive(false);

			// The news bubble is capped at 999 and the present and mission bubbles at 200; the
			// friend bubble shows its count uncapped.
			if (model.infoNewNum > 0) {
				BubbleInfo.transform.parent.gameObject.SetActive(true);
				BubbleInfo.text = Mathf.Clamp(model.infoNewNum, 1, 999).ToString();
			}
			else {
				BubbleInfo.transform.parent.gameObject.SetActive(false);
			}
			LabelInfo.text = Daldatra.Localization.getText("text_label_info");
			if ( model.presentNumOnCircle > 0 ) {
				BubblePresent.SetActive(true);
				BubblePresent.GetComponentInChildren<UILabel>().text = Mathf.Clamp( model.presentNumOnCircle, 1, 200 ).ToString();
			}
			else {
				BubblePresent.SetActive(false);
			}
			LabelPresent.text = Daldatra.Localization.getText("text_label_present");
			if ( model.friendNumOnCircle > 0 ) {
				BubbleFriend.SetActive(true);
				BubbleFriend.GetComponentInChildren<UILabel>().text = model.friendNumOnCircle.ToString();
			}
			else {
				BubbleFriend.SetActive(false);
			}
			LabelFriend.text = Daldatra.Localization.getText("text_label_friend");

            // With PentaButton hidden in Awake, this check fails, so the pentagram bubble stays
            // hidden.
            if (userDataModel.ap > 0 && PentaButton != null && PentaButton.activeSelf)
            {
                BubblePentagram.SetActive(true);
                BubblePentagram.GetComponentInChildren<UILabel>().text = userDataModel.ap.ToString();
            }
            else
            {
                BubblePentagram.SetActive(false);
            }

			if ( model.missionPresentNum > 0 ) {
				BubbleMission.SetActive(true);
				BubbleMission.GetComponentInChildren<UILabel>().text = Mathf.Clamp( model.missionPresentNum, 1, 200 ).ToString();
			}
			else {
				BubbleMission.SetActive(false);
			}
			LabelMission.text = Daldatra.Localization.getText("text_label_mission");
			LabelEvent.text = Daldatra.Localization.getText("text_label_event");
			LabelMaterial.text = Daldatra.Localization.getText("text_label_materia");
		    LabelTower.text = Daldatra.Localization.getText("text_label_tower");
		    LabelArena.text = Daldatra.Localization.getText("text_label_arena");

			// A ranking reward popup uses only the first entry, limits input to the popup layer
			// and clears the model so it appears once.
			EventQuestGetRankingRewardModel[] whole = Singleton<DataBase>.Instance.GetModel<EventQuestGetRankingRewardModel[]>();
			if ( whole != null && whole.Length > 0) {
				GetRankingRewardPopup.SetActive(true);

				// イベントを禁止
				NGUICamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;

				GetRankingRewardLabel.text  = Daldatra.Localization.getText("text_13_612") + whole[0].questName + Daldatra.Localization.getText("text_13_613") +
											  whole[0].userRanking + Daldatra.Localization.getText("text_13_614");

				//modelは削除する
				Singleton<DataBase>.Instance.SetModel<EventQuestGetRankingRewardModel[]>(null);
			}

			// Every active field is registered, and the first active field flagged isFirst becomes
			// the start selection; if none is flagged, OnRotationPanelSelected gets null and
			// returns.
			FieldSummaryModel[] models = Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>();
			FieldSummaryModel defaultModel = null;
			foreach (FieldSummaryModel m in models) {
				if (m.active) {
					RegistRotationPanelContent(m.fieldId);
					if (m.isFirst && defaultModel == null) {
						defaultModel = m;
					}
				}
			}
			OnRotationPanelSelected(defaultModel);

			// A queued big banner takes priority and blocks input; the login bonus check waits
			// until the last banner is cancelled.
			if (BigBannerWinQueue.Count > 0) {
				isToggleClicked = false;
				BigBannerWin = BigBannerWinQueue.Dequeue();
				BigBannerWin.SetActive(true);
				// イベントを禁止
				NGUICamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			}
			else {
				CheckLoginBonus();
			}

			// Runs whether or not a popup is showing, and refreshes the bonus models from the
			// server.
			RecheckBonus();
			
			//閉じる処理
			RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, OnQuitApp);
			
			_init = true;
		}
	}

	/// <summary>
	/// Deletes the login and partner bonus models only once they have been handled, then queues one
	/// grouped request to fetch both again.
	/// </summary>
	private void RecheckBonus() {
		LoginBonusResultModel loginBonus = Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>();
		if (loginBonus != null && loginBonus.processed) {
			Singleton<DataBase>.Instance.DeleteModel<LoginBonusResultModel>();
		}
		BattlePartnerBonusModel partnerBonus = Singleton<DataBase>.Instance.GetModel<BattlePartnerBonusModel>();
		if (partnerBonus != null && partnerBonus.processed) {
			Singleton<DataBase>.Instance.DeleteModel<BattlePartnerBonusModel>();
		}

		GroupConnectionTask group = new GroupConnectionTask();
		group.AddRequest<LoginbonusCheckRequest, LoginBonusResultModel>(null, false);
		group.AddRequest<HomeBattlePartnerBonusRequest, BattlePartnerBonusModel>(null, false);
		group.Enqueue(PageSwitchManager.Effect.PretaskNone);
	}

	// ログインボーナスチェック
	public void CheckLoginBonus() {
		// An unhandled login bonus opens its list page on top of home; otherwise the chain moves
		// straight to the partner bonus.
		LoginBonusResultModel loginBonusResultModel = Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>();
		if (loginBonusResultModel != null && !loginBonusResultModel.processed) {
			// ログインボーナスリストを取得する
			Singleton<PageSwitchManager>.Instance.SwitchPage("login_bonus_list_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new LoginBonusListPagePretask());
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		} else {
			CheckPartnerBonus();
		}
	}

	/// <summary>
	/// Updates the present bubble from /present/getCount/; counts above 200 are capped, so 250
	/// shows "200", and 0 hides the bubble.
	/// </summary>
	private void OnReceivePresentNum(HomeDataRes res) {
		if (res.header.IsSuccess()) {
			if (res.homeData.presentNumOnCircle > 0) {
				int PresentNum = Mathf.Clamp(res.homeData.presentNumOnCircle, 1, 200);
				BubblePresent.SetActive(true);
				BubblePresent.GetComponentInChildren<UILabel>().text = PresentNum + "" ;
			}
			else {
				BubblePresent.SetActive(false);
			}
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" +  res.header.errorMessage);
		}
	}

	public void RefreshPresentNum() {
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<HomeDataRes>("/present/getCount/", OnReceivePresentNum);
		Singleton<APIManager>.Instance.StartConnection(api);
	}

	/// <summary>
	/// The model is marked handled before the window opens, so the window appears at most once, and
	/// only when battleCount is above 0.
	/// </summary>
	public void CheckPartnerBonus() {
		BattlePartnerBonusModel battlePartnerBonusModel = Singleton<DataBase>.Instance.GetModel<BattlePartnerBonusModel>();
		
		if ( battlePartnerBonusModel != null && ! battlePartnerBonusModel.processed ) {
			battlePartnerBonusModel.processed = true;
			if (battlePartnerBonusModel.battleCount > 0) {
				ShowPartnerBonusWindow(battlePartnerBonusModel);
			}
		}
	}
	
	/// <summary>
	/// The battle count label receives a line break and then the count as format arguments; the
	/// points label puts strengthen points and gacha points on separate lines.
	/// </summary>
	public void ShowPartnerBonusWindow(BattlePartnerBonusModel model) {
		BattleNumLabel.text = string.Format(Daldatra.Localization.getText("text_times_used_partner"), System.Environment.NewLine, model.battleCount);
		PointNumLabel.text = string.Format("{0}{1}{2}", model.strengthenPoint , System.Environment.NewLine,  model.gachaPoint);
		PartnerBonusWindow.SetActive(true);
		// イベントを禁止
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		RegistNativeButton(PartnerBonusWindow, NativeButtonUtility.buttonType.Escape, OnPartnerBonusOKButtonClicked);
	}
	
	/// <summary>
	/// Closes the window, restores page and footer input, and binds Escape back to OnQuitApp.
	/// </summary>
	public void OnPartnerBonusOKButtonClicked() {
		PartnerBonusWindow.SetActive(false);
		// イベントを許可
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		
		RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, OnQuitApp);
	}

	/// <summary>
	/// Hides the current big banner without destroying it. The next queued window is then shown
	/// with its toggle cleared; if the queue is empty, the chain moves on to an unhandled login
	/// bonus or input is restored.
	/// </summary>
	void OnBigBannerCancelClicked() {
		BigBannerWin.SetActive(false);
		BigBannerWin = null;

		if (BigBannerWinQueue.Count > 0) {
			isToggleClicked = false;
			BigBannerWin = BigBannerWinQueue.Dequeue();
			GameObject ToggleNoDisplay = BigBannerWin.transform.FindChild("Sprite_Popup_bg/Toggle_no_display").gameObject;
			UIToggle uiToggle = ToggleNoDisplay.GetComponent<UIToggle>();
			uiToggle.value = false;
			BigBannerWin.SetActive(true);
			// イベントを禁止
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		} else {
			LoginBonusResultModel loginBonusResultModel = Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>();
			if (loginBonusResultModel != null && !loginBonusResultModel.processed) {
				CheckLoginBonus();
			}
			else {
				NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			}
		}
	}
	
	/// <summary>
	/// Closes the window only on a successful, updated reply for the window that sent the request,
	/// so a late reply cannot close a newer banner.
	/// </summary>
	public void OnReceiveBigBannerUserData(BigBannerUserDataRes res) {
		if (res.header.IsSuccess() && res.bigBannerResponse != null && res.bigBannerResponse.isUpdated
			&& BigBannerWin != null && BigBannerWin == bigBannerRequestWin) {
			OnBigBannerCancelClicked();
		}
	}

	/// <summary>
	/// The footer shortcuts below switch pages directly without blanking the camera first.
	/// </summary>
	private void OnFriendClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_notice_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new FriendListPagePretask());
	}

	// イベント通行の遷移
	private void OnEventClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestTopPagePretask());
	}

	private void OnTowerClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("tower_pages/tower_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new TowerPagePretask());
	}

	private void OnArenaClicked()
	{
	    string pageName = "pvp_pages/pvp_pages_match";
		Singleton<PageSwitchManager>.Instance.SwitchPage(pageName, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PvpMainPagePretask(1));
	}

	/// <summary>
	/// The value 2 matches the "shop_page/gold" banner link, and 1 in OnChargeStoneClicked matches
	/// "shop_page/stone".
	/// </summary>
	private void OnChargeGoldClicked()
	{
	    int fromWhere = 2;
        Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(fromWhere));
	}

    private void OnChargeStoneClicked()
    {
        int fromWhere = 1;
        Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(fromWhere));
    }

	/// <summary>
	/// Handles a page request from the webview: reads "page" from the JSON, closes the webview,
	/// restores input and routes the page the same way as banner links, where "home_page" only
	/// closes the webview.
	/// </summary>
	public void RedirectPage(JSONObject data) {
		String page = data.GetString("page");
		GameObject NetUI = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
		WebviewUIController controller = NetUI.GetComponent<WebviewUIController>();
		controller.SetFrameActive(false);
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		if (page == "home_page") {
			return;
		}

		ConnectionTask task = PretaskUtility.getPagePretask(page);
		if (task != null) {
			Singleton<PageSwitchManager>.Instance.SwitchPage(page, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, task);
		}
		else {
			this.SwitchToSummonPage(page);
		}
	}

	/// <summary>
	/// Hides the bubble, attaches alpha tweens to it and its first child, then after one second
	/// enables the tweens, shows the bubble and sets its label text; the bubble must have at least
	/// one child.
	/// </summary>
	private IEnumerator setBubbleVisible(GameObject BubbleObject, string message) {
		BubbleObject.SetActive(false);
		MyAnimationUtility.SetTweenAlpha(BubbleObject);
		MyAnimationUtility.SetTweenAlpha(BubbleObject.transform.GetChild(0).gameObject);
		yield return new WaitForSeconds(1);
		BubbleObject.transform.GetChild(0).GetComponent<TweenAlpha>().enabled = true;
		BubbleObject.GetComponent<TweenAlpha>().enabled = true;
		BubbleObject.SetActive(true);
		if (BubbleObject.GetComponentInChildren<UILabel>() != null) {
			BubbleObject.GetComponentInChildren<UILabel>().text = message;
		}
	}

	private void resetAllBubbles() {
		resetABubble(BubblePresent);
		resetABubble(BubblePentagram);
	}

	/// <summary>
	/// Both the bubble and its first child lose their TweenAlpha components.
	/// </summary>
	private void resetABubble(GameObject bubbleObject) {
		// outerglowがtweenalphaだから消さないと点滅してまうねん
		if (bubbleObject.GetComponent<TweenAlpha>()) {
			Destroy (bubbleObject.GetComponent<TweenAlpha>());
		}
		if (bubbleObject.transform.GetChild(0).GetComponent<TweenAlpha>()) {
			Destroy(bubbleObject.transform.GetChild(0).GetComponent<TweenAlpha>());
		}
	}

	/// <summary>
	/// Clears the bubble tweens, then after 0.1 seconds blanks the camera's culling mask.
	/// </summary>
	private IEnumerator hideAll() {
		resetAllBubbles();
		yield return new WaitForSeconds(0.1f);
		// チュートリアルでの使用を考えて姑息なカメラで一時的に隠蔽
		if (NGUICamera != null) {
			NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
		}

	}

	/// <summary>
	/// Passing true stops the start button's position tween and the grid's centering spring and
	/// runs the arrow alpha tweens; false does the reverse and restores SpringPanelStrength.
	/// </summary>
	public void FreezeAll(bool enable) {
		setAllAnimation(enable);
	}

	private void setAllAnimation(bool enable) {
		GoQuestButton.GetComponentInChildren<TweenPosition>().enabled = !enable;
		if (BannerArrowLeft.activeSelf) BannerArrowLeft.GetComponent<TweenAlpha>().enabled = enable;
		if (BannerArrowRight.activeSelf) BannerArrowRight.GetComponent<TweenAlpha>().enabled = enable;
		BannerGrid.GetComponent<CustomUICenterOnChild>().springStrength = enable ? 0 : SpringPanelStrength;
	}

	/// <summary>
	/// Serializable so the two ranking popups below can be set up in the Inspector; Awake registers
	/// each closeButton.
	/// </summary>
	[Serializable]
	public class CompetitionRanking {
		public bool isEventRank;
		public GameObject popup;
		public UIGradientLabel title;
		public GameObject rankBase;
		public UIGrid rankGrid;
		public GameObject closeButton;
	}

	/// <summary>
	/// The regular ranking popup and the event ranking popup use this same layout and close
	/// handler.
	/// </summary>
	public CompetitionRanking competitionRanking;
	public CompetitionRanking competitionEventRanking;
}
