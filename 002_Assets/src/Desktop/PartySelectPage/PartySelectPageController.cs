/*
 * Drives the screen where the player picks one of five parties before a quest and then starts the
 * battle. Each time the page is enabled, OnEnable sets the page mode from the battle type, loads
 * the PartyModel array and binds each party row's five slot controllers to its unit models. Most
 * methods share one piece of state: the SelectorPanel's index. CheckIndex, UpdateSkillStatus,
 * IsPartyEmpty and SaveLastUsedParty clamp it to 0..4 before using it; checkDeckCost only raises
 * negatives to 0. Starting a quest runs a deck-cost check, optional server requests and then the
 * battle or conversation scene, and input is blocked throughout by zeroing the cameras' event
 * masks.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Button handlers are registered by method-name strings through RegistUIButton, so renaming a
/// public On...Clicked method also means changing the string that refers to it.
/// </summary>
public class PartySelectPageController : UIControllerBase
{
	/// <summary>
	/// Possible values of PageSeggings. The switch in OnEnable matches the literal numbers 1, 0 and
	/// 3, so changing a value here means changing that switch too.
	/// </summary>
	public const int DEFAULT_SETTINGS = 0;
	public const int MATH_BATTLE_SETTINGS = 1;
	public const int TOWER_SETTINGS = 3;
	public GameObject PartyEditButton;
	public GameObject ReturnButton;
	public GameObject StartButton;
	public GameObject AreaSelectButton;
	public GameObject QuestSelectButton;
	public GameObject NoPartyLabel;
	/// <summary>
	/// Indexed directly by party index in Start and CheckIndex, so it needs at least five entries
	/// in party order.
	/// </summary>
	public GameObject[] PartyButton;
	public UIGradientLabel PartyEditButtonLabel;
	public UIGradientLabel SkillButtonLabel;
	public GameObject LeftButton;
	public GameObject RightButton;
	public GameObject Panel;
	/// <summary>
	/// One row per party. OnEnable pairs row n with party_model[n], and each row's first child must
	/// hold children named Unit_Sprite_BG_1 to Unit_Sprite_BG_5.
	/// </summary>
	public GameObject[] Parties;
	public UICamera Front2DCamera;
	public UICamera NGUICamera;
	public GameObject GridCamera;
	public UICamera PopupCamera;
	public GameObject SkillButton;
	public GameObject SkillPopup;
	public GameObject SkillPopupReturnButton;
	public UILabel LeaderSkillName;
	public UILabel LeaderSkillStatement;
	public UILabel FriendSkillName;
	public UILabel FriendSkillStatement;
	public GameObject WarningWindow;
	public UILabel WarningTitleLabel;
	public UILabel WarningLabel;
	public GameObject WarningReturnButton;

	private PartyModel[] party_model;
	/// <summary>
	/// Maps a party button's GameObject name to its party index. Awake fills it only on the
	/// non-tutorial path. When a lookup misses, TryGetValue leaves the index at 0.
	/// </summary>
	Dictionary<string, int> partyDic = new Dictionary<string, int> ();
	/// <summary>
	/// Counts the pending 0.5 s re-enable coroutines for the start button. The button comes back
	/// only when this count returns to zero.
	/// </summary>
	private int partyTransitionButtonPushedTimes;
	/// <summary>
	/// Static, so its value outlives this page instance and is read by any code that refers to it.
	/// </summary>
	public static int PageSeggings = 0;
	/// <summary>
	/// Looked up once and cached. Its main camera is turned off while this page is enabled and
	/// turned back on in OnDisable.
	/// </summary>
	private QuestSelectionPageController qspc;

	public int DefaultIndex {
		get;
		set;
	}
	/// <summary>
	/// Set once a start press passes the deck-cost check. It makes the party-switching handlers do
	/// nothing until OnEnable clears it again.
	/// </summary>
	private bool IsQuestStartButtonPressed = false;

	public PartySkillGroup SkillGroup;
	public PartyBackgroudGroup BackgroupGroup;

	/// <summary>
	/// Serializable so Unity can show and save the nested group in the inspector.
	/// </summary>
	[Serializable]
	public class PartyBackgroudGroup{
		public GameObject[] BackItems;
		public GameObject TransBack;
	}

	void Awake()
	{
		// In these tutorial steps the page is locked down: the start collider is off until
		// OnEnable's delayed callback turns it on, panel dragging is off, and the return, edit and
		// skill buttons are unregistered and greyed.
		if (TutorialManager.IsSixthMap () || TutorialManager.IsFirstQuest () || TutorialManager.IsSecondQuest ())
		{
			if (StartButton != null) {
				StartButton.GetComponent<BoxCollider>().enabled = false;
			}
			Panel.GetComponent<UIDraggablePanel>().enabled = false;
			if (ReturnButton != null)
			{
				UnregistUIButton(ReturnButton);
				ReturnButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			
			if (PartyEditButton != null)
			{
				UnregistUIButton(PartyEditButton);
				PartyEditButton.GetComponentInChildren<UISprite>().color = Color.gray;
				PartyEditButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
			}

			if (SkillButton != null)
			{
				UnregistUIButton(SkillButton);
				SkillButton.GetComponentInChildren<UISprite>().color = Color.gray;
				SkillButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;

			}
			// Returning here also skips the partyDic entries, the initial GoIndex call and the
			// page cleanup below.
			return;
		}
		else
		{
			if(ReturnButton != null)
			{
				RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
				ReturnButton.GetComponentInChildren<UISprite>().color = Color.white;
				if(ReturnButton.activeSelf)
				{
					// The escape key is bound only if the return button is visible at wake time.
					RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
				}
			}

			if (SkillButton != null)
			{
				RegistUIButton(SkillButton, "OnSkillButtonClicked", UIButtonMessage.Trigger.OnClick, 0f);
			}

			if (SkillPopupReturnButton != null)
			{
				RegistUIButton(SkillPopupReturnButton, "OnSkillPopupReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
			}
		
			if (StartButton != null)
			{
				// The start button gets its handler only after the 1.5 s delay in
				// QuestStartButtonRegistration.
				StartCoroutine(QuestStartButtonRegistration());
			}
			
			if (PartyEditButton != null)
			{
				RegistUIButton(PartyEditButton, "OnPartyEditButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
				PartyEditButton.GetComponentInChildren<UISprite>().color = Color.white;
			}
			
			if (PartyButton != null)
			{
				foreach (GameObject go in PartyButton)
				{
					RegistUIButton(go, "OnPartyButtonClicked");
				}
			}
			
			if (AreaSelectButton != null)
			{
				RegistUIButton(AreaSelectButton, "OnAreaSelectButtonClicked");
			}
			
			if (QuestSelectButton != null)
			{
				RegistUIButton(QuestSelectButton, "OnQuestSelectButtonClicked");
				if(QuestSelectButton.activeSelf)
				{
					RegistNativeButton(QuestSelectButton, NativeButtonUtility.buttonType.Escape, OnQuestSelectButtonClicked);
				}
			}
			
			if (LeftButton != null)
			{
				RegistUIButton(LeftButton, "OnLeftButtonClicked");
			}
			
			if (RightButton != null)
			{
				RegistUIButton(RightButton, "OnRightButtonClicked");
			}
			
			if (WarningReturnButton != null)
			{
				RegistUIButton(WarningReturnButton, "OnWarningReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
			}
		}

		// These keys must equal the GameObject names of the PartyButton entries.
		partyDic.Add("Button_Party_1", 0);
		partyDic.Add("Button_Party_2", 1);
		partyDic.Add("Button_Party_3", 2);
		partyDic.Add("Button_Party_4", 3);
		partyDic.Add("Button_Party_5", 4);
		
		DefaultIndex = 0;
		// Puts the panel on the first party. Start may then move it to a remembered party.
		Panel.GetComponent<SelectorPanel>().GoIndex(DefaultIndex, true);

		// 部隊編成ページがキャッシュされたままになっているので破棄
		PageRoot partyEditPage = Singleton<PageLoader>.Instance.GetPage("party_edit_page");
		if(partyEditPage != null)
		{
			Singleton<PageLoader>.Instance.DestroyPage("party_edit_page");
		}

		//２回月面クエストからモンスタレア選択に暗い絵が表示される不具合のため
		PageRoot quest_select = Singleton<PageLoader>.Instance.GetPage ("quest_selection_page");
		if(quest_select != null) {
			quest_select.gameObject.SetActive (true);
		}
	}
	
	void OnEnable()
	{
		// 背景テクスチャ描画
		SetAtlasTexture(false);
		
		// 文字液晶描画
		SetLabelText(false);

		// Cleared on every enable so a page shown again allows party switching once more.
		IsQuestStartButtonPressed = false;

		if(TutorialManager.IsSixthMap () || TutorialManager.IsFirstQuest () || TutorialManager.IsSecondQuest ()) {

			if(TutorialManager.IsSixthMap()){
				foreach(GameObject obj in PartyButton)
				{
					obj.GetComponent<UIToggle> ().enabled = false;
					UnregistUIButton(obj);
				}
			}

			// One second after enabling, the tutorial overlay is loaded additively. Only then does
			// the start button get its handler and an enabled collider.
			Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, () => {
				TutorialManager.ppt_id = 237;
				Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
				if (StartButton != null) {
					RegistUIButton(StartButton, "OnStartButtonClicked");
					StartButton.GetComponent<BoxCollider>().enabled = true;
				}
			});
		}

		BattleSelectedModel bsm = BattleSelectedModel.Get();
		// Mass becomes MATH_BATTLE_SETTINGS, Tower becomes TOWER_SETTINGS, and every other battle
		// type becomes DEFAULT_SETTINGS.
		if (bsm.battleType == BattleType.Mass) {
						PageSeggings = MATH_BATTLE_SETTINGS;
				} else if (bsm.battleType == BattleType.Tower) {
						PageSeggings = TOWER_SETTINGS;
				} else {
						PageSeggings = DEFAULT_SETTINGS;
				}
		party_model = Singleton<DataBase>.Instance.GetModel<PartyModel[]>();
		int cnt = 0;
		int k = 0;
		int i = 0;
		
		// cnt walks party_model in step with the rows, so party_model must have at least as many
		// entries as Parties has rows.
		foreach(GameObject row in Parties)
		{
			int lv = 0;
			for(i = 0; i < 5;i++ ){
				if(party_model[cnt].partyUnit[i].isLeaderUnit == 1){
					lv = party_model[cnt].partyUnit[i].unitLevel;
					break;
				}
			}
			for(k = 0;k < 5;k++){
				// Binds slot k+1 of this row to unit k of the party. In tower mode the slot is
				// told not to show a partner.
				Transform tr = row.transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (k + 1));
				tr.gameObject.GetComponent<PartySelectBaseController>().model = party_model[cnt].partyUnit[k];
				if(PageSeggings == TOWER_SETTINGS) {
					tr.gameObject.GetComponent<PartySelectBaseController>().ShowPartner = false;
				}
				// All loaded PageRoot objects are scanned for every slot. If a quest-selection or
				// area page is loaded, a partner slot gets _init set to false. A loaded tower page
				// also hides the partner.
				PageRoot[] objs=FindObjectsOfType<PageRoot>();
				foreach (PageRoot root in objs) {
					if(root.gameObject.name.Equals("quest_selection_page") || root.gameObject.name.StartsWith("area_page")) {
						PartyUnitModel model=tr.gameObject.GetComponent<PartySelectBaseController>().model;
						if(model.isPartnerUnit == 1) {
							tr.gameObject.GetComponent<PartySelectBaseController>()._init=false;
						}
					}
					else if(root.gameObject.name.Equals("tower_pages/tower_page")) {
						PartyUnitModel model=tr.gameObject.GetComponent<PartySelectBaseController>().model;
						tr.gameObject.GetComponent<PartySelectBaseController>().ShowPartner = false;
						if(model.isPartnerUnit == 1) {
							tr.gameObject.GetComponent<PartySelectBaseController>()._init=false;
						}
					}
				}
			}
			cnt++;
			k = 0;
		}

		LayerManager.EnableBackInput(Config.LAYER_DEFAULT);
		// The front 2D camera takes events only from the LAYER_FRONT2D layer from here on.
		Front2DCamera.eventReceiverMask = (1 << Config.LAYER_FRONT2D);

		// Runs before the button switch below. Among other things it writes the selected
		// partyDataId into BattleSelectedModel.
		CheckIndex();

		// Case labels 1, 0 and 3 are the MATH_BATTLE, DEFAULT and TOWER settings. Each mode shows
		// exactly one way back, and tower mode also hides the friend-skill toggle.
		switch(PageSeggings){
		case 1:
			AreaSelectButton.SetActive(true);
			QuestSelectButton.SetActive(false);
			ReturnButton.SetActive(false);
			break;
		case 0:
			AreaSelectButton.SetActive(false);
			QuestSelectButton.SetActive(true);
			ReturnButton.SetActive(false);
			break;
		case 3:
			AreaSelectButton.SetActive(false);
			QuestSelectButton.SetActive(false);
			ReturnButton.SetActive(true);
			SkillGroup.FriendSkill.transform.gameObject.SetActive (false);
			break;
		}

		SkillGroup.CachedPageSettings = PartyEditPageController.PageSettings;

		// Registered on every enable, after the skill group has cached the edit page's settings.
		RegistUIButton (SkillGroup.CloseButton, "OnSkillGroupCloseButtonClicked");

		InitPartySkillGroup ();
		InitBackgroundGroup ();
		// The popup camera ignores input until ShowWarningWindow gives it a layer.
		PopupCamera.eventReceiverMask = 1 << Config.LAYER_NONE;

		// 部隊の切り替えボタンを連続して押した回数を初期化
		partyTransitionButtonPushedTimes = 0;

		// クエスト開始ボタンを再度押せるように設定
		StartButton.GetComponent<BoxCollider>().enabled = true;

		if (qspc == null) {
			qspc = FindObjectOfType<QuestSelectionPageController> ();
		}
		if (qspc != null) {
			// クエスト選択ページのカメラを切る
			qspc.SetMainCameraEnable (false);
		}
	}

	void OnDisable() {
		if (qspc != null) {
			qspc.SetMainCameraEnable(true);
		}
	}

	void Start()
	{
		int i = GetLastSelectedParty ();
		int lastindex = 0;
		if (i == 0) {
			lastindex = GetLastUsedParty ();
		} else {
			lastindex = i - 1;
			DeleteLastSelectedParty ();
		}
		if (lastindex > 0 && Singleton<CoroutineUtility>.Instance != null) {
			Singleton<CoroutineUtility>.Instance.WaitOneFrame(()=>{
				OnPartyButtonClicked(PartyButton[lastindex]);
			});
		}

		// Deactivating and reactivating the grid camera makes Unity run its OnDisable and OnEnable
		// again.
		if (GridCamera != null) {
			GridCamera.gameObject.SetActive (false);
			GridCamera.gameObject.SetActive (true);
		}
	}
	
	/// <summary>
	/// Blocks all further input, then picks a destination from the battle type. Mass goes to the
	/// area page with the field and world ids, Competition to the event detail page, Tower to the
	/// tower page, and anything else to quest selection for the stored area. The history entry is
	/// popped after the switch is requested.
	/// </summary>
	public void OnReturnButtonClicked()
	{
		// 戻れなくする
		NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;
		Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		
		BattleSelectedModel model = BattleSelectedModel.Get();

		switch (model.battleType)
		{
		case BattleType.Mass:
			int fieldId = model.fieldId;
			int worldId = model.worldId;
			string pageName = "area_page";
			//ポップヒストリーを兼ねてエリア選択ページに戻る
			Singleton<PageSwitchManager>.Instance.SwitchPage(pageName, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(fieldId, worldId));
			break;
		case BattleType.Competition:
			Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestDetailPagePretask());
			break;
		case BattleType.Tower:
			Singleton<PageSwitchManager>.Instance.SwitchPage("tower_pages/tower_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new TowerPagePretask());
			break;
		default:
			int selectedAreaId = model.areaId;
			Singleton<PageSwitchManager>.Instance.SwitchPage("quest_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new QuestSelectionPagePretask(selectedAreaId, false, 0));
			break;
		}
		PageRoot.PopHistory (true);
	}
	
	/// <summary>
	/// Same destination as the Mass branch of OnReturnButtonClicked, but it leaves the page history
	/// alone.
	/// </summary>
	public void OnAreaSelectButtonClicked()
	{
		NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;
		Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		
		BattleSelectedModel model = BattleSelectedModel.Get();
		int fieldId = model.fieldId;
		int worldId = model.worldId;
		string pageName = "area_page";
		//ポップヒストリーを兼ねてエリア選択ページに戻る
		Singleton<PageSwitchManager>.Instance.SwitchPage(pageName, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(fieldId, worldId));
	}
	
	/// <summary>
	/// Daily and Competition quests go back to their detail pages. Any other type marks the model
	/// with IsReturn, writes it back to the DataBase and then opens quest selection for its area.
	/// </summary>
	public void OnQuestSelectButtonClicked()
	{
		//ネイティブアクションを無視する事がないように
		NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;
		Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		
		BattleSelectedModel model = BattleSelectedModel.Get();
		
		switch (model.battleType)
		{
		case BattleType.Daily:
			Singleton<PageSwitchManager>.Instance.SwitchPage("events/daily_quest_detail_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new DailyQuestDatailPagePretask());
			break;
		case BattleType.Competition:
			Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestDetailPagePretask());
			break;
		default:
			model.IsReturn = true;
			Singleton<DataBase>.Instance.SetModel<BattleSelectedModel>(model);
			int selectedAreaId = model.areaId;
			Singleton<PageSwitchManager>.Instance.SwitchPage("quest_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new QuestSelectionPagePretask(selectedAreaId, false, 0));
			break;
		}
	}

	/// <summary>
	/// フリークエストで行なわれているクエストを確認する（モデル比較）
	/// </summary>
	/// <returns><c>true</c>, if current quest type was checked, <c>false</c> otherwise.</returns>
	private bool CheckCurrentQuestType(BattleSelectedModel bsm, int questType)
	{
		QuestDataModel[] quest_data = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();
		// フリークエストリストからquest_typeを比較して該当部分をチェックする
		if (quest_data != null)
		{
			foreach(var data in quest_data)
			{
				if (bsm.questId == data.questId && data.questType == questType)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Sums deckCost over the five slots of the shown party, leaving out the partner, and compares
	/// the sum with the user's limit. Example: units costing 10, 12, 8 and 0 plus a partner costing
	/// 15 give 30. That passes against a limit of 30 (equal is allowed) and fails against 29.
	/// </summary>
	private bool checkDeckCost() {
		int party_cost = 0;
		int index = Panel.GetComponent<SelectorPanel>().Index;
		// A negative panel index is raised to 0. The upper end is not clamped here.
		if (index < 0) {
			index = 0;
		}
		for(int i = 0;i < 5;i++ ){
			Transform tr = Parties[index].transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (i+1));
			PartyUnitModel temp = tr.gameObject.GetComponent<PartySelectBaseController>().model;
			if(temp.isPartnerUnit != 1) {
				party_cost += temp.deckCost;
			}
		}
		UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

		if (party_cost > userData.deckCost) { //超えている場合
			return false;
		}
		return true;
	}
	
	IEnumerator QuestStartButtonRegistration() {
		yield return new WaitForSeconds(1.5f);
		RegistUIButton(StartButton, "OnStartButtonClicked");
	}

	/// <summary>
	/// クエスト開始ボタンが押された時に呼ばれるメソッド
	/// </summary>
	public void OnStartButtonClicked()
	{
		
		// The collider doubles as a re-entry guard: it is disabled on the next line, so a second
		// click before it is turned back on returns immediately.
		if (StartButton.GetComponent<BoxCollider> ().enabled == false) {
			return;
		}
		
		StartButton.GetComponent<BoxCollider>().enabled = false;
		
		bool flag = checkDeckCost ();
		if (flag == false) {
			string text_id = "text_13_647";
			string text_message = Daldatra.Localization.getText("text_13_648");
			string title = Daldatra.Localization.getText(text_id);
			// The localized message contains a format placeholder, which is filled with the
			// platform newline.
			text_message = string.Format(text_message,System.Environment.NewLine);
			ShowWarningWindow(title,text_message);
			// Re-enabled only on this failure path, so the player can pick another party and try
			// again.
			StartButton.GetComponent<BoxCollider>().enabled = true;
			return;
		}
		
		IsQuestStartButtonPressed = true;
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		// In this tutorial battle the selection model is overwritten with fixed values and the
		// battle opens at once, skipping the last-used save and all server requests.
		if (TutorialManager.IsFifthBattle()) {
			bsm.questId = 90005;
			bsm.questStepId = 1;
			bsm.battleType = BattleType.Normal;
			
			PageSwitchUtility.GotoBattleScene();
			return;
		}
		
		// Remembers the party index for the next visit before any request goes out.
		SaveLastUsedParty ();

		// Clears any story and serif models left from an earlier quest, so the values read after
		// the requests below come from those requests.
		Singleton<DataBase>.Instance.SetModel<StoryMstModel>(null);
		Singleton<DataBase>.Instance.SetModel<SerifListModel>(null);

		//クエストがイベントかどうかの判定
		if (bsm.battleType != BattleType.Mass && bsm.battleType != BattleType.Tower && bsm.questStepStatus == 1)
		{
			var task = new GroupConnectionTask();
			if (bsm.questStepId == 1)
			{
				// カテゴリータイトル名取得
				var categoryRequest = task.AddRequest<QuestStoryTitleRequest, StoryMstModel>();
				categoryRequest.SetQuestId(bsm.questId);
			}
			var request = task.AddRequest<QuestGetSerifListRequest, SerifListModel>();
			request.SetIds(bsm.questId, bsm.questStepId, 1);
			task.OnSuccess = () => OnReceiveSerifList(Singleton<DataBase>.Instance.GetModel<SerifListModel>());
			task.Enqueue(PageSwitchManager.Effect.InPageLoading);
		}
		else
		{
			if (bsm.battleType == BattleType.Daily)
			{
				FlurryManager.Instance.LogEvent("Start Daily Quest");
			}
			else if (CheckCurrentQuestType(bsm, 3))
			{
				FlurryManager.Instance.LogEvent("Start Free Quest");
			}
			else if (CheckCurrentQuestType(bsm, 2))
			{
				FlurryManager.Instance.LogEvent("Start Unit Quest");
			}
			
			// Edit and return are unregistered so the player cannot leave while the request or
			// scene switch is in progress.
			UnregistUIButton(PartyEditButton);
			UnregistUIButton(ReturnButton);
			switch (bsm.battleType)
			{
			// Normal and Tower battles make one server request with the selected partyDataId. On
			// success, OnReceiveEmptyResponse enters the battle.
			case BattleType.Normal:
				var transaction = new GroupConnectionTask();
				var request = transaction.AddRequest<BattleCanPlayBattleRequest>();
				request.SetIds(bsm.questId, bsm.questStepId, bsm.partyDataId);
				transaction.OnSuccess = OnReceiveEmptyResponse;
				transaction.Enqueue(PageSwitchManager.Effect.InPageLoading);
				break;
			case BattleType.Tower:
				var transaction2 = new GroupConnectionTask();
				var request2 = transaction2.AddRequest<TowerGetBattleDataRequest>();
				request2.SetIds(bsm.partyDataId, bsm.towerMstId, bsm.towerDifficulty, bsm.towerStageNum);
				transaction2.OnSuccess = OnReceiveEmptyResponse;
				transaction2.Enqueue(PageSwitchManager.Effect.InPageLoading);
				break;
			default:
				// Other battle types need no request, so input is blocked and the battle scene
				// opens directly.
				NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;
				Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

				PageSwitchUtility.GotoBattleScene();
				break;
			}
		}
	}

	/// <summary>
	/// Ignores the response body. It only blocks input, keeps the start button disabled and enters
	/// the battle scene.
	/// </summary>
	private void OnReceiveEmptyResponse()
	{

		NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;
		Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

		StartButton.GetComponent<BoxCollider>().enabled = false;

		PageSwitchUtility.GotoBattleScene();
	}

	private void OnReceiveSerifList(SerifListModel serifListModel)
	{
		// Any serif lines mean a pre-battle conversation: the model is marked Before and the
		// conversation page is opened. With no lines the battle opens directly.
		if (serifListModel.serifList.Length > 0)
		{
			BattleSelectedModel model = BattleSelectedModel.Get();
			model.conversationState = BattleSelectedModel.ConversationState.Before;
			Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new ConversationPagePretask());
		}
		else
		{
			PageSwitchUtility.GotoBattleScene();
		}
	}

	/// <summary>
	/// 部隊編成ボタンが押された時に呼ばれるメソッド
	/// </summary>
	public void OnPartyEditButtonClicked()
	{
		// Blocks input, then saves the party index plus one under LastSelectedParty so Start can
		// reselect it when this page reloads. Tower mode passes 1 to the edit page's pretask and
		// every other mode passes 2.
		NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;
		Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		
		int index = Mathf.Clamp(Panel.GetComponent<SelectorPanel>().Index, 0, 4);
		PlayerPrefs.SetInt("LastSelectedParty", index + 1);
		PlayerPrefs.Save();
		
		// 助っ人を見せる
		PartyRuntimeModel prm = PartyRuntimeModel.Get();
		prm.ShowPartner = true;
		PartyEditPageController.PageSettings = 2;
		if(PageSeggings == TOWER_SETTINGS) {
			Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask(1));
		} else {
			Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask(2));
		}
	}

	public void DisableAllUnit(bool disable = true) {
		foreach (GameObject obj in Parties) {
			obj.GetComponent<BoxCollider>().enabled = disable;
		}
	}
	
	/// <summary>
	/// 部隊選択ボタン（番号のついたボタン）が押されたときに呼ばれるメソッド
	/// </summary>
	/// <param name='sender'>
	/// 押されたボタンのGameObjectが格納される
	/// </param>
	public void OnPartyButtonClicked(GameObject sender)
	{
		// Ignored once a quest start is under way.
		if (IsQuestStartButtonPressed)
		{
			return;
		}
		
		// 3番目をクリックされたらパーティのトグルが失敗して消えることがあるので対策
		DisableStartButtonBetweenPartyTransition();

		// Screen input is off for 0.5 s while the panel scrolls.
		StartCoroutine (DisableNguiCameraTemporary(0.5f));

		foreach (GameObject obj in PartyButton)
		{
			obj.GetComponent<UIButton>().isEnabled = true;
		}

		// CheckIndex below sets isEnabled on every party button again, including this one, and
		// marks the selected party through its UIToggle.
		sender.GetComponent<UIButton>().isEnabled = false;
		int num = 0;
		// A name missing from partyDic leaves num at 0, so the first party is shown.
		partyDic.TryGetValue(sender.name, out num);

		Panel.GetComponent<SelectorPanel>().GoIndex(num, false );
		
		CheckIndex();
	}

	/// <summary>
	/// Always restores LAYER_DEFAULT when the wait ends, whatever mask was set before.
	/// </summary>
	IEnumerator DisableNguiCameraTemporary(float time) {
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		yield return new WaitForSeconds(time);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}
	
	public void OnLeftButtonClicked()
	{
		if (IsQuestStartButtonPressed)
		{
			return;
		}
		// Same guard and start-button lockout as a party button. CheckIndex then updates the
		// arrows for the new index.
		DisableStartButtonBetweenPartyTransition();
		Panel.GetComponent<SelectorPanel>().GoLeft(null);
		CheckIndex();
	}
	
	public void OnRightButtonClicked()
	{
		if (IsQuestStartButtonPressed)
		{
			return;
		}
		DisableStartButtonBetweenPartyTransition();
		Panel.GetComponent<SelectorPanel>().GoRight(null);
		CheckIndex();
	}

	/// <summary>
	/// 部隊選択の画面の切り替えが始まった時に呼ばれるメソッド
	/// </summary>
	private void DisableStartButtonBetweenPartyTransition()
	{
		StartButton.GetComponent<BoxCollider>().enabled = false;
		partyTransitionButtonPushedTimes++;
		StartCoroutine(EnableStartButtonAfterPartyTransition(0.5f));
	}

	/// <summary>
	/// 部隊選択の画面の切り替えが終わった時に呼ばれるメソッド
	/// </summary>
	/// <returns>スリープ割り込みのためのIEnumerator</returns>
	/// <param name='waitTime'>部隊選択の画面の切り替えに要するの時間</param>
	private IEnumerator EnableStartButtonAfterPartyTransition(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		partyTransitionButtonPushedTimes--;
		if (partyTransitionButtonPushedTimes == 0)
		{
			StartButton.GetComponent<BoxCollider>().enabled = true;
			if (StartButton.GetComponentInChildren<UISprite>() != null)
			{
				StartButton.GetComponentInChildren<UISprite>().color = Color.white;
			}
		}
	}

	/// <summary>
	/// Syncs the whole page to the clamped panel index.
	/// </summary>
	public void CheckIndex()
	{
		int index = Mathf.Clamp(Panel.GetComponent<SelectorPanel>().Index, 0, 4);
		
		// At index 0 the right arrow is disabled, and at index 4 the left one. Between them both
		// arrows are enabled.
		if (index == 0) {
			LeftButton.GetComponent<UIButton> ().isEnabled = true;
			RightButton.GetComponent<UIButton> ().isEnabled = false;
			RightButton.GetComponent<UIButton> ().UpdateColor(false,true);
		} else if (index == 4) {
			LeftButton.GetComponent<UIButton> ().isEnabled = false;
			RightButton.GetComponent<UIButton> ().isEnabled = true;
			LeftButton.GetComponent<UIButton> ().UpdateColor(false,true);
		} else {
			LeftButton.GetComponent<UIButton> ().isEnabled = true;
			RightButton.GetComponent<UIButton> ().isEnabled = true;
		}

		foreach (GameObject obj in PartyButton) {
			obj.GetComponent<UIButton> ().isEnabled = true;
		}

		PartyButton [index].GetComponent<UIToggle> ().value = true;
		
		// パーティID保持
		BattleSelectedModel model = BattleSelectedModel.Get();
		// This is the party id that the Normal and Tower start requests send.
		model.partyDataId = party_model [index].partyDataId;

		UpdateSkillStatus ();
		
		// A party with no own units hides the start button and shows the no-party label instead.
		if(IsPartyEmpty())
		{
			NoPartyLabel.SetActive(true);
			StartButton.SetActive(false);
		}
		else
		{
			NoPartyLabel.SetActive(false);
			StartButton.SetActive(true);
		}

		// During the first-quest tutorial, party buttons stop taking clicks after every refresh.
		if(TutorialManager.IsFirstQuest ()){
			foreach(GameObject tmp in PartyButton) {
				tmp.GetComponent<BoxCollider>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Clears all eight texts first, so a party without a leader or partner shows blanks rather
	/// than another party's skills.
	/// </summary>
	public void UpdateSkillStatus()
	{
		int index = Mathf.Clamp(Panel.GetComponent<SelectorPanel>().Index, 0, 4);
		
		LeaderSkillName.text = string.Empty;
		LeaderSkillStatement.text = string.Empty;
		FriendSkillName.text = string.Empty;
		FriendSkillStatement.text = string.Empty;
		SkillGroup.LeaderSkillTitleString = string.Empty;
		SkillGroup.LeaderSkillStatementString = string.Empty;
		SkillGroup.FriendSkillTitleString = string.Empty;
		SkillGroup.FriendSkillStatementString = string.Empty;
		
		// If more than one unit is flagged as leader, the last one wins. The SkillGroup copy of
		// the statement has its newlines removed, while the label keeps them.
		foreach( PartyUnitModel model in party_model[index].partyUnit) {
			if (model.isLeaderUnit == 1) {
				LeaderSkillName.text = model.leaderSkillName;
				LeaderSkillStatement.text=UILabelUtility.ReplaceNewLine(model.leaderSkillStatement,"nl");
				SkillGroup.LeaderSkillTitleString = LeaderSkillName.text;
				SkillGroup.LeaderSkillStatementString = LeaderSkillStatement.text.Replace(System.Environment.NewLine,string.Empty);
			}
			if (model.isPartnerUnit == 1) {			
				if(PartyRuntimeModel.Get().isFriend)
				{
					FriendSkillName.text = model.leaderSkillName;
					FriendSkillStatement.text = UILabelUtility.ReplaceNewLine(model.leaderSkillStatement,"nl");
					SkillGroup.FriendSkillTitleString = FriendSkillName.text;
					SkillGroup.FriendSkillStatementString = FriendSkillStatement.text.Replace(System.Environment.NewLine,string.Empty);
				}
				else
				{
					FriendSkillName.text = Daldatra.Localization.getText("msg_nonfriend_no_skill");
					SkillGroup.FriendSkillTitleString = FriendSkillName.text;
				}
			}
		}
	}
	
	/// <summary>
	/// A party counts as empty unless some non-partner slot holds a unit with unitMstId above 0, so
	/// a party holding only the partner is empty.
	/// </summary>
	public bool IsPartyEmpty()
	{
		int index = Mathf.Clamp(Panel.GetComponent<SelectorPanel>().Index, 0, 4);
		
		for (int k = 0; k < 5; k++)
		{
			Transform tr
				= Parties[index].transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (k + 1));
			PartyUnitModel model = tr.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0) {
				return false;
			}
		}
		return true;
	}
	
	public void OnSkillPopupReturnButtonClicked()
	{
		// Gives input back to the main UI and takes it from the popup layer, reversing the masks
		// used for popups.
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		PopupCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		
		SkillPopup.SetActive(false);
	}

	/// <summary>
	/// Calls RefreshNameType on every UnitStatusBaseController in the scene. It does not touch
	/// SkillPopup itself.
	/// </summary>
	public void OnSkillButtonClicked()
	{
		UnitStatusBaseController[] status = FindObjectsOfType<UnitStatusBaseController>();
		foreach(var s in status)
		{
			s.RefreshNameType();
		}
	}

	/// <summary>
	/// Stored as index plus one, so the default 0 means nothing was saved.
	/// </summary>
	public int GetLastSelectedParty()
	{
		return PlayerPrefs.GetInt ("LastSelectedParty", 0);
	}

	public void DeleteLastSelectedParty()
	{
		PlayerPrefs.DeleteKey("LastSelectedParty");
	}

	/// <summary>
	/// Stored as the raw 0-based index, so 0 means both the first party and nothing saved.
	/// </summary>
	public int GetLastUsedParty()
	{
		return PlayerPrefs.GetInt ("LastUsedParty", 0);
	}

	public void SaveLastUsedParty()
	{
		int index = Mathf.Clamp(Panel.GetComponent<SelectorPanel>().Index, 0, 4);
		PlayerPrefs.SetInt ("LastUsedParty", index);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// True only for an index from 0 to 4 whose party has a leader with unitMstId above 0.
	/// Out-of-range indexes return false.
	/// </summary>
	public bool CheckPartyNotCleard(int index) {
		if (index < 0 || index > 4) {
			return false;
		}
		foreach(PartyUnitModel model in party_model [index].partyUnit){
			if (model.isLeaderUnit == 1 && model.unitMstId > 0) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Moves input from the main UI to the popup layer while the window is open.
	/// OnWarningReturnButtonClicked undoes this.
	/// </summary>
	public void ShowWarningWindow(string title,string message)
	{
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		PopupCamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		
		WarningTitleLabel.text = title;
		WarningLabel.text = message;
		
		WarningWindow.SetActive(true);
	}
	
	public void OnWarningReturnButtonClicked()
	{
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		PopupCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		
		WarningWindow.SetActive(false);
	}

	/// <summary>
	/// Starts with both toggles off and all skill labels and sprites hidden. optionCanBeNone lets
	/// both toggles be off together.
	/// </summary>
	public void InitPartySkillGroup()
	{
		SkillGroup.SkillTitleLabel.enabled = false;
		SkillGroup.SkillStatementLabel.enabled = false;
		SkillGroup.LeaderSkillSprite.enabled = false;
		SkillGroup.FriendSkillSprite.enabled = false;

		SkillGroup.LeaderSkill.optionCanBeNone = true;
		SkillGroup.FriendSkill.optionCanBeNone = true;
		SkillGroup.LeaderSkill.value = false;
		SkillGroup.FriendSkill.value = false;

		// EventDelegate.Set replaces any existing handlers, so running this on every enable does
		// not stack them. Each change locks the group's clicks for 0.5 s. Turning a toggle on
		// shows the labels and its sprite. When both toggles are off, a fade-out starts.
		EventDelegate.Set (SkillGroup.LeaderSkill.onChange, 
		                   delegate() {
			SkillGroup.EnableSkillGroupClick(false);
			StartCoroutine(ReEnableSkillGroupClick());
			SkillGroup.LeaderState = SkillGroup.LeaderSkill.value;
			if(SkillGroup.LeaderSkill.value)
			{
				SkillGroup.SetAlphaAnimation(true);
				SkillGroup.SkillTitleLabel.enabled = SkillGroup.LeaderSkill.value;
				SkillGroup.SkillStatementLabel.enabled = SkillGroup.LeaderSkill.value;
				SkillGroup.LeaderSkillSprite.enabled = SkillGroup.LeaderSkill.value;
			}
			if(!SkillGroup.FriendSkill.value && !SkillGroup.LeaderSkill.value)
			{
				SkillGroup.SetAlphaAnimation(false);
			}
		}
		);

		EventDelegate.Set (SkillGroup.FriendSkill.onChange, 
		                   delegate() {
			SkillGroup.EnableSkillGroupClick(false);
			StartCoroutine(ReEnableSkillGroupClick());
			// LeaderState records which skill was picked last: it is false while the friend skill
			// is on.
			SkillGroup.LeaderState = !SkillGroup.FriendSkill.value;
			if(SkillGroup.FriendSkill.value)
			{
				SkillGroup.SetAlphaAnimation(true);
				SkillGroup.SkillTitleLabel.enabled = SkillGroup.FriendSkill.value;
				SkillGroup.SkillStatementLabel.enabled = SkillGroup.FriendSkill.value;
				SkillGroup.FriendSkillSprite.enabled = SkillGroup.FriendSkill.value;
			}
			if(!SkillGroup.FriendSkill.value && !SkillGroup.LeaderSkill.value)
			{
				SkillGroup.SetAlphaAnimation(false);
			}
		}
		);
	}

	private IEnumerator ReEnableSkillGroupClick()
	{
		yield return new WaitForSeconds(0.5f);
		SkillGroup.EnableSkillGroupClick(true);
	}

	/// <summary>
	/// Locks clicks, fades out and shrinks the frame's X scale to 0 over 0.3 s. The one-shot
	/// callback then turns both toggles off, which runs their onChange handlers.
	/// </summary>
	public void OnSkillGroupCloseButtonClicked(){
		SkillGroup.EnableSkillGroupClick(false);
		StartCoroutine(ReEnableSkillGroupClick());
		SkillGroup.SetAlphaAnimation(false);
		var tween = TweenScale.Begin (SkillGroup.Frame, 0.3f, new Vector3(0f, 1f, 1f));
		EventDelegate.Add (tween.onFinished,
		                   delegate() {
			SkillGroup.LeaderSkill.value = false;
			SkillGroup.FriendSkill.value = false;
		},
		true
		);
	}

	/// <summary>
	/// Hides whatever is not selected. Labels go only when neither toggle is on, and each sprite
	/// goes when its own toggle is off.
	/// </summary>
	public void OnSetAlphaAnimationFinished () {
		if(!SkillGroup.FriendSkill.value && !SkillGroup.LeaderSkill.value)
		{
			SkillGroup.SkillTitleLabel.enabled = false;
			SkillGroup.SkillStatementLabel.enabled = false;
		}
		if(!SkillGroup.FriendSkill.value)
		{
			SkillGroup.FriendSkillSprite.enabled = false;
		}
		if(!SkillGroup.LeaderSkill.value)
		{
			SkillGroup.LeaderSkillSprite.enabled = false;
		}
	}

	/// <summary>
	/// When a quest-selection or area page is loaded, this page is shown over it. The back items
	/// give way to the transparent backdrop, and the quest button is rebound to
	/// OnPartySelectReturnButtonClicked. The friend page is hidden, and so are the area page's
	/// icon, stone label, banners and arrow.
	/// </summary>
	public void InitBackgroundGroup () {
		bool flag=false;
		PageRoot[] objs=FindObjectsOfType<PageRoot>();
		foreach (PageRoot root in objs) {
			if(root.gameObject.name.Equals("quest_selection_page") || root.gameObject.name.StartsWith("area_page")) {
				flag = true;
				break;
			}
		}

		if (flag) {

			foreach(GameObject obj in BackgroupGroup.BackItems){
				obj.SetActive (false);
			}
			BackgroupGroup.TransBack.SetActive (true);
			RegistUIButton(QuestSelectButton, "OnPartySelectReturnButtonClicked");
			if(QuestSelectButton.activeSelf)
			{
				RegistNativeButton(QuestSelectButton, NativeButtonUtility.buttonType.Escape,OnPartySelectReturnButtonClicked);
			}
			Singleton<PageLoader>.Instance.SetPageActive("friend_select_page", false);
			AreaPageController controller = FindObjectOfType<AreaPageController> ();
			if (controller != null) {
				controller.charaIcon.SetActive(false);
				controller.SummonStoneLabel.transform.parent.gameObject.SetActive(false);
				controller.EventBanners.SetActive(false);
				controller.NextArrow.SetActive(false);
				// The quest button is forced visible only when an area page controller is found.
				QuestSelectButton.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Undoes InitBackgroundGroup. This page is hidden, the friend-select page returns with its
	/// camera enabled (except during the first-quest tutorial), the area page decorations are
	/// restored, and history is popped.
	/// </summary>
	public void OnPartySelectReturnButtonClicked () {
		Singleton<PageLoader>.Instance.SetPageActive("party_select_page", false);
		Singleton<PageLoader>.Instance.SetPageActive("friend_select_page", true);
		FriendSelectPageController friendSelectPageController = FindObjectOfType<FriendSelectPageController> ();
		if (friendSelectPageController != null && !TutorialManager.IsFirstQuest ()) {
			friendSelectPageController.EnableCamera ();
		}
		AreaPageController controller = FindObjectOfType<AreaPageController> ();
		if (controller != null) {
			controller.charaIcon.SetActive(true);
			controller.SummonStoneLabel.transform.parent.gameObject.SetActive(true);
			controller.EventBanners.SetActive(true);
			controller.NextArrow.SetActive(true);
		}

		PageRoot.PopHistory (false);
	}
}
