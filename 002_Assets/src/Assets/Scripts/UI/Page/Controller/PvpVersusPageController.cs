/*
 * Drives the PvP versus page. When the page is enabled it fetches both parties from the server, or
 * reuses the stored PvpPartyModel[] once fetched, then pushes each unit into the slot controllers
 * under Parties[0] and Parties[1]. The start button shows only when the player's grid holds a
 * unit. Awake wires the buttons and removes a leftover party edit page, OnEnable fills the names
 * and starts the fetch, and OnReceivePartiesInfo stores the two parties and calls LoadUnits. Input
 * is gated by toggling the start button's BoxCollider and by switching camera event receiver masks
 * between the default, popup and none layers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PvpVersusPageController : UIControllerBase {

	// デフォルト値
	public const int DEFAULT_SETTINGS = 0;

	// マスバトル用の設定値
	public const int MATH_BATTLE_SETTINGS = 1;

	#region Public プロパティ
	// パーティを編集するボタン
	public GameObject PartyEditButton;
	// 戻るボタン
	public GameObject ReturnButton;
	// 出発ボタン
	public GameObject StartButton;
	// 出発不可警告の戻るボタン
	public GameObject WarningReturnButton;
	// パーティを編集するボタンのラベル
	public UIGradientLabel PartyEditButtonLabel;
	
	// エネミーPanel
	public GameObject Panel;
	/// <summary>
	/// Index 0 is the player's party grid and index 1 the enemy's. Each needs a Party_Grid child
	/// with Unit_1 to Unit_4, each holding a Unit_Sprite_BG that carries a
	/// PvpPartySelectBaseController, or LoadUnits and IsPartyEmpty fail on the lookup.
	/// </summary>
	public GameObject[] Parties;
	
	// カメラ類
	public UICamera Front2DCamera;
	public UICamera NGUICamera;
	public GameObject GridCamera;
	public UICamera PopupCamera;

	// プレイヤーの名前
	public UILabel PlayerName;
	// エネミーの名前
	public UILabel EnemyName;

	// 自分と敵のパーティモデル
	public PvpPartyModel[] pvp_party_model;

	// ユーザーのデータ
	UserDataModel userData;

	public static int PageSeggings;
	/// <summary>
	/// Static, so it keeps its value across page instances. It is handed to the pretasks when
	/// leaving for the match page or the party edit page.
	/// </summary>
	public static int returnPage;

	#endregion

	/// <summary>
	/// Counts party transitions still waiting to re-enable the start button.
	/// DisableStartButtonBetweenPartyTransition adds one and each
	/// EnableStartButtonAfterPartyTransition removes one, so only the last pending wait turns the
	/// button back on.
	/// </summary>
	int partyTransitionButtonPushedTimes = 0;

	#region Private プロパティ

	private Dictionary<string, int> partyDic = new Dictionary<string, int>();

	private static System.Action onHistoryBack;

	/// <summary>
	/// Set to true only in OnReceivePartiesInfo after a successful response. Once true, OnEnable
	/// calls LoadUnits on the stored models instead of calling the server again.
	/// </summary>
	private bool api_request = false;

	private int playerPartyId;

	#endregion

	public int DefaultIndex { get; set; }

	// ロード
	void Awake() {

		// 戻るボタン初期化
		if(ReturnButton != null) {
			RegistUIButton(ReturnButton, "OnReturnButtonClicked");
			ReturnButton.GetComponentInChildren<UISprite>().color = Color.white;

			if(ReturnButton.activeSelf == true) {
				// The escape key is bound to the same handler only when the return button is
				// active at Awake.
				RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
			}
		}

		// スタートボタン初期化
		if(StartButton != null) {
			// StartButtonRegistration waits 1.5 seconds before registering the click handler, so
			// taps on the start button right after load do nothing.
			IEnumerator coroutine = StartButtonRegistration();
			this.StartCoroutine(coroutine);
		}

		// パーティ編集ボタン初期化
		if(PartyEditButton != null) {
			RegistUIButton(PartyEditButton, "OnPartyEditButtonClicked");
			PartyEditButton.GetComponentInChildren<UISprite>().color = Color.white;
		}

		// 出発不可警告の戻るボタン初期化
		if(WarningReturnButton != null) {
			RegistUIButton(WarningReturnButton, "OnWarningReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}

		// パーティ編集ページが残っていると操作を奪われてしまうので破棄しておく
		PageRoot partyEditPage = PageLoader.Instance.GetPage("party_edit_page");
		if(partyEditPage != null) {
			PageLoader.Instance.DestroyPage("party_edit_page");
		}
		PageRoot questSelectionPage = PageLoader.Instance.GetPage("quest_selection_page");
		if(questSelectionPage != null) {
			questSelectionPage.gameObject.SetActive(true);
		}
	}

	// 有効になったとき
	void OnEnable() {

		SetAtlasTexture (false);
		SetLabelText (false);

		// Cleared each time the page is enabled, so a return to this page starts with no recorded
		// start press.
		IsStartButtonPressed = false;

		userData = DataBase.Instance.GetModel<UserDataModel>();
		PvpSelectRuntimeModel selectedParty = DataBase.Instance.GetModel<PvpSelectRuntimeModel>();

		PlayerName.text = userData.name;
		EnemyName.text = selectedParty.enemyName;

		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		if(api_request) {
			LoadUnits();
		} else {
			// The enemy uid and the player's party id come from BattleSelectedModel and go into
			// the query string. The response arrives in OnReceivePartiesInfo.
			MsgPackDataAPI dataApi = MsgPackDataAPI.CreateConnection<PvpVsPartyRes>("/pvp/get_vs_party_data?enemy_uid=" + battleSelectedModel.enemyUid + "&party_data_id=" + battleSelectedModel.partyDataId, OnReceivePartiesInfo);
			BasicConnectionUtility.Instance.StartConnection(dataApi, null, PageSwitchManager.Effect.None);
		}


		LayerManager.EnableBackInput(Config.LAYER_DEFAULT);

		InitBackgroundGroup();
	}

	/// <summary>
	/// On success, replaces the stored PvpPartyModel[] with a two-entry array: index 0 is the
	/// player's party and index 1 the enemy's defense party, the order LoadUnits relies on. It also
	/// writes the player's partyDataId back to BattleSelectedModel, which OnStartButtonClicked
	/// later sends. On failure it only logs the status and message, so LoadUnits does not run and
	/// the slots stay unfilled.
	/// </summary>
	void OnReceivePartiesInfo(PvpVsPartyRes res) {
		if(res.header.IsSuccess()) {
			DataBase.Instance.DeleteModel<PvpPartyModel[]>();

			PvpPartyModel[] content = new PvpPartyModel[2];

			content[0] = ScriptableObject.CreateInstance<PvpPartyModel>();
			content[0].partyDataId = res.userParty.partyDataId;
			content[0].partyUnit = res.userParty.partyUnit;

			content[1] = ScriptableObject.CreateInstance<PvpPartyModel>();
			content[1].partyDataId = res.enemyDefenseParty.partyDataId;
			content[1].partyUnit = res.enemyDefenseParty.partyUnit;


			DataBase.Instance.SetModel<PvpPartyModel[]>(content);

			BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
			battleSelectedModel.partyDataId = res.userParty.partyDataId;

			playerPartyId = res.userParty.partyDataId;

			this.api_request = true;

			LoadUnits();
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// Clones each stored party into pvp_party_model. It then gives each slot controller its unit
	/// model and clears that controller's _init flag; the slot controllers receive the stored
	/// models, not the clones. Finally it plays the panel parent's animation, shows or hides the
	/// start button through CheckIndex, and enables the button's collider.
	/// </summary>
	public void LoadUnits() {

		pvp_party_model = new PvpPartyModel[2];

		int i = 0; //pvp_party_models ループ用変数
		int j = 0; //パーティ ループ用変数
		// The stored array must hold at most two parties, since pvp_party_model has room for two.
		foreach(PvpPartyModel model in DataBase.Instance.GetModel<PvpPartyModel[]>()) {

			PvpPartyModel pvp_model = ScriptableObject.CreateInstance<PvpPartyModel> ();
			pvp_model = model.Clone ();

			pvp_party_model [i] = pvp_model;

			i++;
		}


		// Myパーティ
		for (j = 0; j < 4; j ++) {
			// Each party's partyUnit must hold at least four entries, one per slot.
			Transform t = Parties[0].transform.FindChild("Party_Grid").FindChild("Unit_" + (j+1)).FindChild("Unit_Sprite_BG");
			t.gameObject.GetComponent<PvpPartySelectBaseController>().isEditPage = false;
			t.gameObject.GetComponent<PvpPartySelectBaseController>().model = DataBase.Instance.GetModel<PvpPartyModel[]>()[0].partyUnit[j];
			t.gameObject.GetComponent<PvpPartySelectBaseController>()._init = false;

		}

		j = 0;

		// Enemyバーティ
		for (j = 0; j < 4; j ++) {
			// The slot is 4 - j, so the enemy order is mirrored: j = 0 fills Unit_4 and j = 3
			// fills Unit_1.
			Transform t = Parties[1].transform.FindChild("Party_Grid").FindChild("Unit_" + (4 - j)).FindChild("Unit_Sprite_BG");
			t.gameObject.GetComponent<PvpPartySelectBaseController>().isEditPage = false;
			t.gameObject.GetComponent<PvpPartySelectBaseController>().model = DataBase.Instance.GetModel<PvpPartyModel[]>()[1].partyUnit[j];
			t.gameObject.GetComponent<PvpPartySelectBaseController>()._init = false;

		}

		j = 0;

		Transform parent = Panel.transform.parent;
		Panel.SetActive(true);

		parent.animation.Play();

		CheckIndex();

		// The collider is enabled even when CheckIndex has just hidden the button.
		StartButton.GetComponent<BoxCollider>().enabled = true;
	}

	void OnDisable() {

	}

	void Start(){

		// Picks the party to show. A stored LastSelectedParty of n above 0 means party n - 1, and
		// the key is deleted so it applies once; for example, a stored 3 gives party 2. Zero or a
		// missing key falls back to LastUsedParty.
		int nextSelected = GetLastSelectedParty();
		int nextParty = 0;
		if (nextSelected == 0) { //ページを開いただけの時、最後に使用したパーティを表示する。
			nextParty = GetLastUsedParty ();
		} else { //一度クエストへ行った後ページに戻るとき、常に最後に編集したパーティを表示する
			nextParty = nextSelected - 1;
			DeleteLastSelectedParty();
		}

		if (nextParty > 0 && CoroutineUtility.Instance != null) {
			CoroutineUtility.Instance.WaitOneFrame (delegate {
			});
		}

		if (GridCamera != null) {
			// Deactivating and reactivating the GridCamera object runs its components' OnDisable
			// and OnEnable again.
			GridCamera.gameObject.SetActive(false);
			GridCamera.gameObject.SetActive(true);
		}
	}

	// NGUIからのメッセージ処理
	// 戻るボタン
	public void OnReturnButtonClicked() {
		// History is popped with false before the switch to the match page and with true after it.
		// returnPage goes to PvpMainPagePretask.
		PageRoot.PopHistory(false);
		PageSwitchManager.Instance.SwitchPage("pvp_pages/pvp_pages_match", 
		                                      PageSwitchManager.Effect.Loading, 
		                                      PageSwitchManager.LoadType.Clean,
		                                      new PvpMainPagePretask(returnPage));
		PageRoot.PopHistory(true);
	}
	// パーティ編集に移行
	public void OnPartyEditButtonClicked() {
		// Masking NGUICamera to the none layer stops further taps while the party edit page loads.
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		PageSwitchManager.Instance.SwitchPage("pvp_pages/pvp_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PvpPartyEditPagePretask(1, returnPage));
	}

	IEnumerator StartButtonRegistration(){
		yield return new WaitForSeconds(1.5f);
		RegistUIButton(StartButton, "OnStartButtonClicked");
	}

	// 出陣ボタンを押してすぐダンジョン画面が表示してしまう現象の対応
	private bool IsStartButtonPressed = false;

	/// <summary>
	/// The start button's BoxCollider doubles as a re-entry guard: a disabled collider means a
	/// press is already in progress, so a second call returns at once. With no unit in the player's
	/// grid (IsPartyEmpty false), it shows the warning and re-enables the collider. Otherwise it
	/// records the press and queues a PvpGetBattleDataRequest for the selected party and enemy,
	/// which leads to OnReceiveEmptyResponse on success.
	/// </summary>
	public void OnStartButtonClicked() {

		//2回押してしまい二重に通信が入るのを防ぐためBoxColliderOffで無視するように背対応
		if(!StartButton.GetComponent<BoxCollider>().enabled) return;
		StartButton.GetComponent<BoxCollider>().enabled = false;

		bool IsPartyEmpty = this.IsPartyEmpty ();
		
		if (!IsPartyEmpty) {
			
			string text = "Party Empty";
			// The localized text receives the platform newline as its {0} argument.
			string mes = string.Format (Daldatra.Localization.getText ("text_15_1785"), System.Environment.NewLine);
			
			ShowWarningWindow (text, mes);
			StartButton.GetComponent<BoxCollider>().enabled = true;
		} else {

			this.IsStartButtonPressed = true;

			BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();

			SaveLastUsedParty ();
			battleSelectedModel.battleType = BattleType.Pvp;

			GroupConnectionTask task;
			task = new GroupConnectionTask();
			PvpGetBattleDataRequest req = task.AddRequest<PvpGetBattleDataRequest>();
			req.SetIds(battleSelectedModel.partyDataId, battleSelectedModel.enemyUid);

			task.OnSuccess = OnReceiveEmptyResponse;
			task.Enqueue(PageSwitchManager.Effect.InPageLoading);
		}
	}

	void OnReceiveEmptyResponse() {
		// The collider stays off, so the button cannot fire again while the battle scene loads.
		StartButton.GetComponent<BoxCollider>().enabled = false;
		
		PageSwitchUtility.GotoBattleScene();
	}

	public void DisableAllUnit(bool disable = true) {
	
	}

	/// <summary>
	/// Blocks NGUICamera input for the given number of seconds, then sets the mask to the default
	/// layer.
	/// </summary>
	IEnumerator DisableNguiCameraTemporary(float time) {
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		yield return new WaitForSeconds(time);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}


	/// <summary>
	/// Each call disables the start button for 0.5 seconds from its own start.
	/// </summary>
	void DisableStartButtonBetweenPartyTransition() {
		//出発ができるまでの時間をDisableしておく
		StartButton.GetComponent<BoxCollider> ().enabled = false;
		partyTransitionButtonPushedTimes++;
		StartCoroutine (EnableStartButtonAfterPartyTransition (0.50f));
	}

	/// <summary>
	/// Only the call that brings the counter to zero restores the collider and whitens the sprite.
	/// For example, two calls 0.2 s apart keep the button off until 0.5 s after the second.
	/// </summary>
	IEnumerator EnableStartButtonAfterPartyTransition(float waitTime) {
		yield return new WaitForSeconds (waitTime);
		//全ての遷移が終わったタイミングでのみ有効に戻す
		partyTransitionButtonPushedTimes--;
		if (partyTransitionButtonPushedTimes == 0) {
			StartButton.GetComponent<BoxCollider> ().enabled = true;
			if(StartButton.GetComponentInChildren<UISprite>() != null) {
				StartButton.GetComponentInChildren<UISprite>().color = Color.white;
			}
		}

	}

	/// <summary>
	/// Shows the start button only when IsPartyEmpty reports a unit in the player's grid.
	/// </summary>
	public void CheckIndex () {

		bool IsPartyEmpty = this.IsPartyEmpty ();

		if (IsPartyEmpty == true) {
			StartButton.SetActive (true);
		} else {
			StartButton.SetActive (false);
		}

	}

	public void UpdateSkillStatus()
	{
		PlayerName.text = string.Empty;
		EnemyName.text = string.Empty;
	}

	// パーティにユニットがいるかどうか調べます
	public bool IsPartyEmpty() {
		// Returns true as soon as any of Unit_1 to Unit_4 in the player's grid has a unitMstId
		// above 0. It returns false when all four are 0 or below.
		for (int i = 0; i < 4; i ++) {
			Transform t = Parties[0].transform.FindChild("Party_Grid").FindChild("Unit_" + (i+1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = t.gameObject.GetComponent<PvpPartySelectBaseController>().model;
			if(model.unitMstId > 0) {
				return true;
			}
		}
		return false;
	}

	public void OnSkillButtonClicked() {
		// Refreshes the name display of every UnitStatusBaseController found in the scene.
		UnitStatusBaseController[] controllers = FindObjectsOfType<UnitStatusBaseController>();
		foreach(UnitStatusBaseController cntrl in controllers) {
			cntrl.RefreshNameType();
		}
	}

	public int GetLastSelectedParty(){
		// Reads the value from PlayerPrefs, which gives 0 when the key is missing.
		return PlayerPrefs.GetInt("LastSelectedParty", 0);
	}
	public void DeleteLastSelectedParty(){
		PlayerPrefs.DeleteKey("LastSelectedParty");
	}
	public int GetLastUsedParty(){
		int result = PlayerPrefs.GetInt ("LastUsedParty", 0);
		return result;
	}
	public void SaveLastUsedParty(){

	}

	public bool CheckPartyNotCleard(int index){

		// Returns true when the party at index has a unit with isLeaderUnit 1 and unitMstId above
		// 0. Indexes outside 0 to 4 give false. After LoadUnits, pvp_party_model holds two
		// parties.
		if (index<0 || index>4) return false;

		foreach (PartyUnitModel uu in pvp_party_model[index].partyUnit) {
			if(uu.isLeaderUnit == 1 && uu.unitMstId > 0) {
				return true;
			}
		}
		return false;
	}
	
	public void ShowWarningWindow (string title, string message) {
		// Routes input to the popup: NGUICamera stops receiving events and PopupCamera takes only
		// the 2D popup layer. OnWarningReturnButtonClicked reverses both masks.
		this.NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;
		this.PopupCamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
	}
	
	public void OnWarningReturnButtonClicked() {
		// 警告画面のカメライベントを管轄するカメラの切り替え
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		this.PopupCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
	}
	
	
	
	/// <summary>
	/// Serializable, so BackgroupGroup's fields can be set in the Inspector.
	/// </summary>
	[System.Serializable]
	public class PartyBackgroudGroup {
		public GameObject[] BackItems;
		public GameObject TransBack;
	}
	
	public PartyBackgroudGroup BackgroupGroup;
	
	
	public void InitBackgroundGroup() {
		
		bool isFirstEnter = false;
		
		PageRoot[] roots = FindObjectsOfType<PageRoot>();
		
		if(isFirstEnter) {
			foreach(GameObject ob in BackgroupGroup.BackItems){
				ob.SetActive(false);
			}
			BackgroupGroup.TransBack.SetActive(true);
		}
	}


	/// <summary>
	/// Hides party_select_page and shows friend_select_page. It re-enables the friend page camera
	/// outside the first-quest tutorial and restores the area page's icon, summon stone label,
	/// event banners and next arrow, then pops history with false.
	/// </summary>
	public void OnPartySelectReturnButtonClicked() {
		PageLoader.Instance.SetPageActive("party_select_page", false);
		PageLoader.Instance.SetPageActive("friend_select_page", true);
		
		FriendSelectPageController friend = FindObjectOfType<FriendSelectPageController>();
		if(friend != null && !TutorialManager.IsFirstQuest()) {
			friend.EnableCamera();
		}
		
		AreaPageController area = FindObjectOfType<AreaPageController>();
		if(area != null) {
			area.charaIcon.SetActive(true);
			area.SummonStoneLabel.transform.parent.gameObject.SetActive(true);
			area.EventBanners.SetActive(true);
			area.NextArrow.SetActive(true);	      
		}
		
		PageRoot.PopHistory(false);
	}
}
