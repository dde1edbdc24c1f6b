/*
 * Drives an edit screen for several parties of four unit slots each, where the party shown is
 * chosen by the SelectorPanel on Panel. Awake binds buttons to handler names. OnEnable loads the
 * stored JointPartyModel array into each slot's PartySelectBaseController, except when returning
 * from the card selection page, where UpdateChangedUnit instead copies the chosen unit into the
 * slot remembered in the static InChangeUnit. Slot controllers are given the very PartyUnitModel
 * objects held in party_model, so edits through either side are seen by both. Choosing a leader
 * moves candidate slots from Grid to TempPanel and back again, and saving posts every slot's model
 * and reloads from the server's reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JointPartyEditPageController : UIControllerBase {
	/// <summary>
	/// Declared with new, so it hides any MainCamera member of UIControllerBase; every mask change
	/// in this class goes to this camera.
	/// </summary>
	public new UICamera MainCamera;
	public UICamera Front2DCamera;
	public UIGrid Grid;
	/// <summary>
	/// Set while the player is picking a new leader, and cleared again by OnLeaderSelect or the
	/// decision button.
	/// </summary>
	private bool inLeaderChange = false;
	/// <summary>
	/// Slot object under Grid whose background sprite is bg_leader, as found by
	/// GetCurrentLeaderAndFriend; OnLeaderSelect and UpdateChangedUnit dereference it, so that scan
	/// must run first.
	/// </summary>
	private GameObject currentLeader = null;

	public GameObject DecisionButton;
	/// <summary>
	/// Maps party button names to party indices 0 to 4; filled in Awake.
	/// </summary>
	private Dictionary<string, int> partyDic = new Dictionary<string, int>();
	/// <summary>
	/// Stays -1 until GetCurrentLeaderAndFriend finds a leader slot; DisableButtonInLeaderChange
	/// indexes UpIcons with it, so it must hold 0 to 3 by then.
	/// </summary>
	private int currentLeaderIndex = -1;
	/// <summary>
	/// Static, so it survives the switch to the card selection page and back. A non-null value at
	/// OnEnable marks that return: the model reload is skipped and UpdateChangedUnit applies the
	/// choice, then clears it.
	/// </summary>
	public static GameObject InChangeUnit = null;
	public GameObject[] LeaderChangeButton;
	public GameObject ReturnButton;
	public GameObject ClearButton;
	public GameObject MapButton;
	public GameObject[] Parties;
	public GameObject StatusButton;
	public GameObject[] UpIcons;
	public GameObject SkillButton;
	public GameObject SkillPopup;
	public GameObject SkillPopupReturnButton;
	public UILabel LeaderSkillName;
	public UILabel LeaderSkillStatement;
	public GameObject[] ChangeUnitButtons;

	public GameObject DecisionPopupWindow;
	public GameObject DecisionOkButton;
	public UILabel DecisionLabel;
	public GameObject ClearPopupWindow;
	public GameObject ClearYesButton;
	public GameObject ClearNoButton;
	public UILabel ClearLabel;
	public UILabel CostLabel;

	public GameObject Panel;
	public GameObject TempPanel;

	private JointPartyModel[] party_model;
	private UserDataModel user_data;
	private bool isFromQuest = false;
	public int DefaultIndex { get; set; }

	public const int DEFAULT_SETTINGS = 0;
	public const int MAP_SETTINGS = 1;
	/// <summary>
	/// Read once by OnEnable and then reset to DEFAULT_SETTINGS, so a caller wanting the map button
	/// must set MAP_SETTINGS before each showing.
	/// </summary>
	public static int PageSettings = 0;

	void Awake () {
		// The tagged lookup replaces any inspector-assigned array with all active objects carrying
		// the tag, and returns an empty array rather than null when none match.
		LeaderChangeButton = GameObject.FindGameObjectsWithTag ("LeaderChangeButton");
		if (LeaderChangeButton != null) {
			foreach (GameObject go in LeaderChangeButton) {
				RegistUIButton (go, "OnLeaderChangeButtonClicked");
				// Each button's child sprite is reset to white at startup.
				go.GetComponentInChildren<UISprite> ().color = Color.white;
			}
		}

		if (DecisionButton != null) {
			RegistUIButton (DecisionButton, "OnDecisionButtonClicked");
		}

		if (ReturnButton != null) {
			RegistUIButton (ReturnButton, "OnReturnButtonClicked");
		}

		if (ClearButton != null) {
			RegistUIButton (ClearButton, "OnClearButtonClicked");
		}

		if (SkillButton != null) {
			RegistUIButton (SkillButton, "OnSkillButtonClicked");
			SkillButton.GetComponentInChildren<UISprite> ().color = Color.white;
		}

		if (SkillPopupReturnButton != null) {
			RegistUIButton (SkillPopupReturnButton, "OnSkillPopupReturnButtonClicked");
		}

		if (ClearNoButton != null) {
			RegistUIButton (ClearNoButton, "OnClearNoButtonClicked");
		}

		if (ClearYesButton != null) {
			RegistUIButton (ClearYesButton, "OnClearYesButtonClicked");
		}

		if (DecisionOkButton != null) {
			RegistUIButton (DecisionOkButton, "OnDecisionOkButtonClicked");
		}

		// Every active object tagged PartyEditUnit in the scene becomes a change-unit button,
		// whatever party it sits in.
		ChangeUnitButtons = GameObject.FindGameObjectsWithTag ("PartyEditUnit");
		foreach (GameObject go in ChangeUnitButtons) {
			RegistUIButton (go, "OnChangeUnitButtonClicked");
		}

		if (MapButton != null) {
			RegistUIButton (MapButton, "OnMapButtonClicked");
		}

		partyDic.Add ("Button_Party_1", 0);
		partyDic.Add ("Button_Party_2", 1);
		partyDic.Add ("Button_Party_3", 2);
		partyDic.Add ("Button_Party_4", 3);
		partyDic.Add ("Button_Party_5", 4);

		// The newest history entry tells whether this page was reached from party_select_page.
		var lastHistory = PageRoot.PeekHistory ();
		isFromQuest = lastHistory != null && lastHistory.Equals ("party_select_page");
	}

	void OnEnable () {
		// Fresh entry: reload the stored models and hand slot j of party i the model
		// party_model[i].partyUnit[j], so the grid's child count must not exceed that party's unit
		// array.
		if (InChangeUnit == null) {
			party_model = Singleton<DataBase>.Instance.GetModel<JointPartyModel[]> ();
			user_data = Singleton<DataBase>.Instance.GetModel<UserDataModel> ();
			for (int i = 0, max = Parties.Length; i < max; i++) {
				var go = Parties [i];
				var grid = go.GetComponentInChildren<UIGrid> ();
				if (grid == null) {
					continue;
				}
				var childCount = grid.transform.childCount;
				for (int j = 0; j < childCount; j++) {
					var selectBase = grid.transform.GetChild (j).GetComponentInChildren<PartySelectBaseController> ();
					selectBase.ShowPartner = PartyRuntimeModel.Get ().ShowPartner;
					selectBase.isEditPage = true;
					selectBase.model = party_model [i].partyUnit [j];
					selectBase.Init ();
				}
			}
		}

		// The changed unit is applied before the leader check and CheckIndex so both see the new
		// slot contents.
		UpdateChangedUnit ();
		CheckLeaderAndPartner ();
		// Shifting 1 by the layer number builds a one-bit mask, so this camera then reacts only to
		// that layer.
		Front2DCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
		CheckIndex ();

		switch (PageSettings) {
		case MAP_SETTINGS:
			MapButton.SetActive (true);
			break;
		case DEFAULT_SETTINGS:
		default:
			MapButton.SetActive (false);
			break;
		}
		//初期設定に戻す
		PageSettings = DEFAULT_SETTINGS;
		SetAtlasTexture (false);
		SetLabelText (false);
	}
	
	void Start () {
	
	}

	public void OnMapButtonClicked () {
		var battleModel = BattleSelectedModel.Get ();
		var pageName = "area_page";
		Singleton<PageSwitchManager>.Instance.SwitchPage (pageName, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask (battleModel.fieldId, battleModel.worldId, false));
	}

	/// <summary>
	/// The mask is left at LAYER_NONE while the save request runs; OnDecisionOkButtonClicked
	/// restores LAYER_DEFAULT once the result popup is closed.
	/// </summary>
	public void OnDecisionButtonClicked() {
		MainCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		inLeaderChange = false;
		MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		EnableButtonAfterLeaderChange();
		SaveParty ();
	}

	/// <summary>
	/// The leader scan has to come first because DisableButtonInLeaderChange uses
	/// currentLeaderIndex to hide the current leader's icon.
	/// </summary>
	public void OnLeaderChangeButtonClicked() {
		inLeaderChange = true;
		GetCurrentLeaderAndFriend();
		DisableButtonInLeaderChange();
	}

	/// <summary>
	/// Main camera input stays blocked while the skill popup is open; the popup's return button
	/// restores it.
	/// </summary>
	public void OnSkillButtonClicked() {
		SkillPopup.SetActive (true);
		MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
	}

	public void OnSkillPopupReturnButtonClicked() {
		SkillPopup.SetActive (false);
		MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}

	/// <summary>
	/// The argument is written straight to each slot background's BoxCollider.enabled across all
	/// parties, so the default true turns the colliders on.
	/// </summary>
	public void DisableAllUnit(bool disable = true) {
		foreach (GameObject go in Parties) {
			for (int i = 0; i < 4; i++) {
				go.transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG").gameObject.GetComponent<BoxCollider>().enabled = disable;
			}
		}
	}

	/// <summary>
	/// Refreshes the leader skill text, the cost label and the enabled state of the leader, clear
	/// and decision buttons; called after anything changes slot contents.
	/// </summary>
	public void CheckIndex(){
		UpdateSkillStatus ();
		UpdateCost();
		CheckUnitNum ();
	}

	/// <summary>
	/// Receives a Unit_n slot registered by DisableButtonInLeaderChange. It promotes that slot,
	/// demotes currentLeader, moves the candidates on TempPanel back into Grid, restores their
	/// inner colliders and colours, and undoes the change-button toggle.
	/// </summary>
	public void OnLeaderSelect(GameObject sender) {
		inLeaderChange = false;
		EnableButtonAfterLeaderChange();

		GameObject go = sender.transform.FindChild ("Unit_Sprite_BG").gameObject;

		go.GetComponent<UISprite>().spriteName = "bg_leader";
		PartySelectBaseController partyController = go.GetComponent<PartySelectBaseController>();
		partyController.model.isLeaderUnit = 1;
		partyController.Init();

		currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<UISprite>().spriteName = "bg_unit";
		currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController> ().model.isLeaderUnit = 0;
		currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().Init();

		// The slot number is the text after the leader name's length minus one: with currentLeader
		// "Unit_1" (length 6) and sender "Unit_3", Substring(5) is "3", giving index 2.
		currentLeaderIndex = int.Parse(sender.name.Substring(currentLeader.name.Length - 1)) - 1;

		// Slots are collected first and reparented in a second loop, since changing a parent while
		// walking TempPanel by index would shift the remaining child indices.
		Transform[] grids = new Transform[TempPanel.transform.childCount];
		for (int i = 0, max = TempPanel.transform.childCount; i < max; i++) {
			var tr = TempPanel.transform.GetChild(i);
			if (tr.name.StartsWith ("Unit_")) {
				grids[i] = tr;
				UnregistUIButton(tr.gameObject);
				if(tr.gameObject.GetComponent<BoxCollider>() != null){
					tr.gameObject.GetComponent<BoxCollider>().enabled = false;
				}
				tr.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<BoxCollider>().enabled = true;
			}
		}

		foreach (Transform tr in grids) {
			tr.parent = Grid.transform;
		}

		TempPanel.SetActive (false);

		// Lookup is by name, Unit_1 upward, rather than by child position, so the order the slots
		// were reparented in does not matter.
		for (int i = 0; i < Grid.transform.childCount; i++) {
			var tr = Grid.transform.FindChild ("Unit_" + (i + 1));
			if (tr != null) {
				UnregistUIButton(tr.gameObject);
				if(tr.gameObject.GetComponent<BoxCollider>() != null){
					tr.gameObject.GetComponent<BoxCollider>().enabled = false;
				}
				// The inner background collider comes back on and the outer slot collider goes
				// off, reversing what leader-change mode set up.
				tr.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<BoxCollider>().enabled = true;
				var unitSprite = tr.FindChild ("Unit_Sprite_BG/Unit");
				if (unitSprite.childCount > 0) {
					var spriteRenderer = unitSprite.GetChild (0).GetComponentInChildren<SpriteRenderer> ();
					if (spriteRenderer != null) {
						spriteRenderer.color = Color.white;
					}
				}
			}
		}
		// Flips each change-unit button back, pairing with the flip in
		// DisableButtonInLeaderChange; the two must always run as a pair.
		foreach (GameObject button in ChangeUnitButtons) {
			button.SetActive (!button.activeSelf);
		}
		UpdateSkillStatus(Grid.transform);
		// Turning the panel off and on runs OnDisable and OnEnable on the components beneath it.
		Panel.SetActive (false);
		Panel.SetActive (true);
	}

	/// <summary>
	/// Blocks input on both cameras, remembers the slot background two levels above the button, and
	/// stores a PartyEditRuntimeModel holding the current party, that slot's model, the last-unit
	/// and leader flags and edit mode 3 before switching to card selection. The return is handled
	/// through InChangeUnit in OnEnable.
	/// </summary>
	public void OnChangeUnitButtonClicked(GameObject sender) {
		if (MainCamera != null) {
			MainCamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;
		}

		if(Front2DCamera != null){
			Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}

		InChangeUnit = sender.transform.parent.parent.gameObject;

		var model = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
		// SelectorPanel.Index is used here without the clamp to 0 found in the other handlers.
		model.CurrentJointPartyModel = party_model[Panel.GetComponent<SelectorPanel>().Index];
		model.CurrentUnitModel = InChangeUnit.GetComponent<PartySelectBaseController>().model;
		model.IsLastUnit = IsLastUnit();
		model.IsLeader = InChangeUnit.GetComponent<PartySelectBaseController>().model.isLeaderUnit == 1 ? true : false;
		model.editMode = 3;
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(model);

		Singleton<PageSwitchManager>.Instance.SwitchPage("party_card_selection_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Normal, new PartyCardSelectionPagePretask());
	}

	public void DisableButtonInDrag() {
		DecisionButton.GetComponent<UIButton>().isEnabled = false;
		DecisionButton.GetComponent<UIButton>().UpdateColor(false, true);
		SkillButton.GetComponent<UIButton>().isEnabled = false;
		SkillButton.GetComponent<UIButton>().UpdateColor(false, true);
		ClearButton.GetComponent<UIButton>().isEnabled = false;
		ClearButton.GetComponent<UIButton>().UpdateColor(false, true);
		foreach (GameObject go in LeaderChangeButton) {
			go.GetComponent<UIButton>().isEnabled = false;
			go.GetComponent<UIButton>().UpdateColor(false, true);
		}
	}

	/// <summary>
	/// After the drag, CheckIndex re-applies the unit-count rules, so leader change, clear or
	/// decision may be disabled again straight away.
	/// </summary>
	public void EnableButtonAfterDrag() {
		DecisionButton.GetComponent<UIButton>().isEnabled = true;
		DecisionButton.GetComponent<UIButton>().UpdateColor(true, true);
		SkillButton.GetComponent<UIButton>().isEnabled = true;
		SkillButton.GetComponent<UIButton>().UpdateColor(true, true);
		ClearButton.GetComponent<UIButton>().isEnabled = true;
		ClearButton.GetComponent<UIButton>().UpdateColor(true, true);
		foreach (GameObject go in LeaderChangeButton) {
			go.GetComponent<UIButton>().isEnabled = true;
			go.GetComponent<UIButton>().UpdateColor(true, true);
		}
		CheckIndex ();
	}

	/// <summary>
	/// Enters leader-change mode. All action buttons are disabled. In the shown party, each slot
	/// holding a non-partner unit that is not leader gets an up icon, an OnLeaderSelect click
	/// handler on its outer slot and a collider, and is reparented under TempPanel. Every other
	/// slot's unit sprite is greyed.
	/// </summary>
	private void DisableButtonInLeaderChange() {
		foreach (GameObject go in LeaderChangeButton) {
			go.GetComponent<UIButton>().isEnabled = false;
			go.GetComponent<UIButton>().UpdateColor(false, true);
		}
		SkillButton.GetComponent<UIButton>().isEnabled = false;
		SkillButton.GetComponent<UIButton>().UpdateColor(false, true);
		ClearButton.GetComponent<UIButton>().isEnabled = false;
		ClearButton.GetComponent<UIButton>().UpdateColor(false, true);

		if(DecisionButton != null)
		{
			DecisionButton.GetComponent<UIButton>().isEnabled = false;
			DecisionButton.GetComponent<UIButton>().UpdateColor(false, true);
		}
		//Disable leader unit
		int index = Panel.GetComponent<SelectorPanel>().Index;

		for(int i = 0 ; i < 4 ; i++){
			var editBg = Parties[index].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
			var model = editBg.gameObject.GetComponent<PartySelectBaseController>().model;
			if(model.unitMstId > 0 && model.isPartnerUnit == 0 && model.isLeaderUnit == 0){
                UpIcons[i].SetActive(true);
				RegistUIButton(editBg.parent.gameObject, "OnLeaderSelect");
				BoxCollider col = editBg.parent.gameObject.GetComponent<BoxCollider>();
				if(col == null)
				{
					col = editBg.parent.gameObject.AddComponent<BoxCollider>();
					// A collider is added only when missing, sized 166 by 352 and centred 75 units
					// up; later entries reuse it.
					col.size = new Vector3(166f, 352f, 1f);
					col.center = new Vector3(0f, 75f, 0f);
				}
				col.enabled = true;
                editBg.parent.parent = TempPanel.transform;
            }else{
				var unitSprite = editBg.FindChild ("Unit");
				if (unitSprite.childCount > 0) {
					var spriteRenderer = unitSprite.GetChild (0).GetComponentInChildren<SpriteRenderer> ();
					if (spriteRenderer != null) {
						spriteRenderer.color = Color.gray;
					}
				}
			}
			// All four inner background colliders are turned off, so clicks land only on the outer
			// slot colliders of the candidates.
			editBg.gameObject.GetComponent<BoxCollider>().enabled = false;
		}

		TempPanel.SetActive (true);

        // The current leader never received an up icon in the loop; hiding its entry also relies
        // on currentLeaderIndex being 0 to 3.
        UpIcons[currentLeaderIndex].SetActive(false);

        foreach (GameObject go in ChangeUnitButtons) {
            go.SetActive(!go.activeSelf);
		}
	}

	/// <summary>
	/// Re-enables everything DisableButtonInLeaderChange turned off and hides every up icon;
	/// CheckIndex may later disable some buttons again by unit count.
	/// </summary>
	private void EnableButtonAfterLeaderChange() {
		foreach (GameObject go in LeaderChangeButton) {
			go.GetComponent<UIButton>().isEnabled = true;
			go.GetComponent<UIButton>().UpdateColor(true, true);
		}
		SkillButton.GetComponent<UIButton>().isEnabled = true;
		SkillButton.GetComponent<UIButton>().UpdateColor(true, true);
		ClearButton.GetComponent<UIButton>().isEnabled = true;
		ClearButton.GetComponent<UIButton>().UpdateColor(true, true);

		if(DecisionButton != null)
		{
			DecisionButton.GetComponent<UIButton>().isEnabled = true;
			DecisionButton.GetComponent<UIButton>().UpdateColor(true, true);
		}

        foreach(GameObject go in UpIcons) {
		    go.SetActive(false);
        }
	}

	/// <summary>
	/// Walks Grid's children by name from Unit_1 up to the child count. The last slot with a
	/// bg_leader background wins, and if none has one, the earlier values stay.
	/// </summary>
	private void GetCurrentLeaderAndFriend() {

		for(int i = 0 ; i < Grid.transform.childCount ; i++){

			Transform child = Grid.transform.FindChild ("Unit_" + (i + 1));
			string spName = child.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<UISprite>().spriteName;
			if("bg_leader".Equals(spName)){
				currentLeaderIndex = i;
				currentLeader = child.gameObject;
			}
		}
    }

	/// <summary>
	/// Clamps a negative index to 0 and clears both labels first, so a party with no leader shows
	/// blank text. If several slots are flagged as leader, the last one's skill is shown; the "nl"
	/// marker in the statement is turned into line breaks.
	/// </summary>
	public void UpdateSkillStatus(Transform currentParty = null) {
		int index = Panel.GetComponent<SelectorPanel>().Index;
		if(index < 0){
			index = 0;
		}
		int currentLevel = 0 ;
		PartyUnitModel friendModel = null;
		LeaderSkillName.text = string.Empty;
		LeaderSkillStatement.text = string.Empty;
		foreach(PartyUnitModel partyUnit in party_model[index].partyUnit){
			//update leader skill
			if(partyUnit.isLeaderUnit == 1){
				LeaderSkillName.text = partyUnit.leaderSkillName;
				if(partyUnit.leaderSkillStatement != null)
					LeaderSkillStatement.text = UILabelUtility.ReplaceNewLine(partyUnit.leaderSkillStatement, "nl");
				currentLevel = partyUnit.unitLevel;
			}
		}

		if(currentParty != null && currentLevel > 0 && friendModel != null){
			//check friend unit if exist ,update status
			foreach(Transform child in currentParty){
				var partyUnit = child.GetChild(0).GetComponent<PartySelectBaseController>().model;
				if(partyUnit != null && partyUnit.isPartnerUnit == 1){
					var controller = child.GetChild(0).FindChild("Sprite_Status_Bg").GetComponent<UnitStatusBaseController>();
					if(partyUnit.originUnitLevel > currentLevel){
						controller.CorrectUnitStatus(currentLevel);
						controller.UpdateCorrectStatus();
					}else{
						controller.UpdateOriginStatus();
					}
				}
			}
		}
	}

	/// <summary>
	/// Sums deckCost over the four slots of Parties[0], skipping partner units, and shows it
	/// against the user's limit: costs 10, 12 and 0 plus a partner costing 30, with a limit of 50,
	/// display "22/50".
	/// </summary>
	public void UpdateCost() {
		int cost = 0;
		for (int i = 0 ; i < 4 ; i++) {
			Transform party = Parties [0].transform.GetChild (0);
			Transform editPos = party.FindChild ("Unit_" + (i + 1));
			Transform bg = editPos.FindChild ("Unit_Sprite_BG");
			Transform editBg = Parties [0].transform.GetChild (0).FindChild ("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
			PartyUnitModel model = editBg.gameObject.GetComponent<PartySelectBaseController> ().model;
			if (model.isPartnerUnit != 1) {
				cost += model.deckCost;
			}
		}
		CostLabel.text = string.Format("{0}/{1}", cost, user_data.deckCost);
	}

	/// <summary>
	/// The message depends on whether only one party holds units; in either case
	/// Environment.NewLine fills the {0} placeholder.
	/// </summary>
	public void OnClearButtonClicked() {
		var isOnlyOneParty = IsOnlyOneParty ();
		if (isOnlyOneParty) {
			ClearLabel.text = string.Format(Daldatra.Localization.getText("msg_clear_party"), Environment.NewLine);
		} else {
			ClearLabel.text = string.Format(Daldatra.Localization.getText("msg_clear_selected_party"), Environment.NewLine);
		}
		ClearPopupWindow.SetActive (true);
		MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
	}

	public void OnDecisionOkButtonClicked() {
		DecisionPopupWindow.SetActive (false);
		MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}

	/// <summary>
	/// Replaces each non-partner slot in the shown party with a fresh empty PartyUnitModel that
	/// keeps the detail id, order and flags. When only one party holds units, its leader slot is
	/// kept, so that party is not emptied. Partner slots are never cleared.
	/// </summary>
	public void OnClearYesButtonClicked() {
		int index = Panel.GetComponent<SelectorPanel>().Index;
		//set default value
		if(index < 0){
			index = 0;
		}
		bool isOnlyOneParty = IsOnlyOneParty ();
		for (int i = 0 ; i < 4 ; i++) {
			var editBg = Parties[index].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
			var partyController = editBg.gameObject.GetComponent<PartySelectBaseController>();
			var model = partyController.model;
			if (!isOnlyOneParty || model.isLeaderUnit != 1) {
				if (model.isPartnerUnit != 1) {
					var empty = ScriptableObject.CreateInstance<PartyUnitModel>();
					empty.partyDetailDataId = model.partyDetailDataId;
					empty.unitOrder = model.unitOrder;
					empty.isPartnerUnit = model.isPartnerUnit;
					empty.isLeaderUnit = model.isLeaderUnit;
					partyController.model = empty;
					partyController.Init();
					// The slot controller and party_model receive the same new object, so the two
					// stay in step.
					party_model[index].partyUnit[i] = empty;
				}
			}
		}
		UpdateCost ();
		CheckUnitNum ();
		ClearPopupWindow.SetActive (false);
		MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}

	public void OnClearNoButtonClicked() {
		ClearPopupWindow.SetActive (false);
		MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}

	/// <summary>
	/// Counts parties with at least one non-partner slot whose unitDataId is non-zero; the break
	/// stops a party being counted twice. A count of 0 or 1 returns true.
	/// </summary>
	private bool IsOnlyOneParty () {
		var partyNum = 0;
		foreach (var party in Parties) {
			for (int i = 0; i < 4; i++) {
				var editBg = party.transform.GetChild (0).FindChild ("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
				var controller = editBg.gameObject.GetComponent<PartySelectBaseController> ();
				if (controller.model.unitDataId != 0 && controller.model.isPartnerUnit != 1) {
					partyNum++;
					break;
				}
			}
		}
		Debug.Log ("PartyNum:" + partyNum);
		if (partyNum >= 2) {
			return false;
		} else {
			return true;
		}
	}

	/// <summary>
	/// Runs when returning from card selection. If the current party had no filled non-partner slot
	/// and a unit was chosen, the slot is made leader and the old leader demoted. The chosen unit's
	/// data are then copied in. If an empty unit replaced the leader, another leader is promoted.
	/// </summary>
	private void UpdateChangedUnit() {
		if (InChangeUnit != null) {
			var isLeader = false;
			// The leader state is read before anything below changes the slot's sprite.
			if (InChangeUnit.GetComponent<UISprite> ().spriteName.Equals ("bg_leader")) {
				isLeader = true;
			}
			PartyEditRuntimeModel DepartyEditRuntimeModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
			var doSetLeader = false;
			if (DepartyEditRuntimeModel != null && DepartyEditRuntimeModel.UnitModel != null && DepartyEditRuntimeModel.UnitModel.unitMstId > 0 && IsPartyEmpty()) {
				doSetLeader = true;
				GetCurrentLeaderAndFriend();
				InChangeUnit.GetComponent<UISprite>().spriteName = "bg_leader";
				InChangeUnit.GetComponent<PartySelectBaseController>().model.isLeaderUnit = 1;
				currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<UISprite>().spriteName = "bg_unit";
				currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController> ().model.isLeaderUnit = 0;
				currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().Init();
			}
			if (DepartyEditRuntimeModel != null && DepartyEditRuntimeModel.UnitModel != null) {
				var controller = InChangeUnit.GetComponent<PartySelectBaseController> ();
				controller.model.unitMstId = DepartyEditRuntimeModel.UnitModel.unitMstId;
				controller.model.unitDataId = DepartyEditRuntimeModel.UnitModel.unitDataId;

				// Stats with materia effects are used when that data exists with hp above 0;
				// otherwise the unit's base hp, attack and defense are copied.
				if (DepartyEditRuntimeModel.UnitModel.materiaEffectedUnitData != null && DepartyEditRuntimeModel.UnitModel.materiaEffectedUnitData.hp > 0) {
					controller.model.hp = DepartyEditRuntimeModel.UnitModel.materiaEffectedUnitData.hp;
					controller.model.attack = DepartyEditRuntimeModel.UnitModel.materiaEffectedUnitData.attack;
					controller.model.defense = DepartyEditRuntimeModel.UnitModel.materiaEffectedUnitData.defense;
				} else {
					controller.model.hp = DepartyEditRuntimeModel.UnitModel.hp;
					controller.model.attack = DepartyEditRuntimeModel.UnitModel.attack;
					controller.model.defense = DepartyEditRuntimeModel.UnitModel.defense;
				}
				
				controller.model.unitLevel = DepartyEditRuntimeModel.UnitModel.unitLevel;
				
				//update mst data
				controller.model.unitUniqueId = DepartyEditRuntimeModel.UnitModel.unitMst.unitUniqueId;
				controller.model.name = DepartyEditRuntimeModel.UnitModel.name;
				controller.model.shortName = DepartyEditRuntimeModel.UnitModel.unitMst.shortName;
				controller.model.assetName = DepartyEditRuntimeModel.UnitModel.unitMst.assetName;
				controller.model.img = DepartyEditRuntimeModel.UnitModel.unitMst.img;
				controller.model.attribute = DepartyEditRuntimeModel.UnitModel.unitMst.attribute;
				controller.model.rarity = DepartyEditRuntimeModel.UnitModel.unitMst.rarity;
				controller.model.deckCost = DepartyEditRuntimeModel.UnitModel.unitMst.deckCost;
			
				controller.model.battleType = DepartyEditRuntimeModel.UnitModel.unitMst.battleType;
				controller.model.jobType = DepartyEditRuntimeModel.UnitModel.unitMst.jobType;
				controller.model.jobName = DepartyEditRuntimeModel.UnitModel.unitMst.jobName;
				controller.model.moveType = DepartyEditRuntimeModel.UnitModel.unitMst.moveType;
				controller.model.leaderSkillName = DepartyEditRuntimeModel.UnitModel.unitMst.leaderSkill.name;
				controller.model.leaderSkillStatement = DepartyEditRuntimeModel.UnitModel.unitMst.leaderSkill.statement;
				if(doSetLeader){
					controller.model.isLeaderUnit = 1;
				}else{
					controller.model.isLeaderUnit = DepartyEditRuntimeModel.IsLeader ? 1 : 0;
				}

				controller.Init ();
			}

			// An unitMstId of 0 means the slot was emptied; if it had been the leader,
			// MakeAnotherLeader promotes the first remaining unit.
			if (DepartyEditRuntimeModel != null && DepartyEditRuntimeModel.UnitModel != null && DepartyEditRuntimeModel.UnitModel.unitMstId == 0 && isLeader) {
				MakeAnotherLeader();
			}
		}
		// Cleared in every case, so the next OnEnable reloads from the database.
		InChangeUnit = null;
		CheckIndex ();
	}

	/// <summary>
	/// Builds one PartyModel per entry in Parties, copying the party id from party_model and taking
	/// the four slot controllers' models, then posts them; OnReceivePartiesInfo handles the reply.
	/// </summary>
	private void SaveParty() {
		CheckIndex ();
		var models = new PartyModel[1];
		int i = 0;
		int j = 0;
		foreach (var go in Parties) {
			models[i] = ScriptableObject.CreateInstance<PartyModel>();
			models[i].partyDataId = party_model[i].partyDataId;
			models[i].partyName = "Party" + i;
			models[i].partyUnit = new PartyUnitModel[4];
			for (; j < 4; j++) {
				models [i].partyUnit [j] = ScriptableObject.CreateInstance<PartyUnitModel> ();
				var editBg = go.transform.GetChild (0).FindChild ("Unit_" + (j + 1)).FindChild ("Unit_Sprite_BG");
				models [i].partyUnit [j] = editBg.gameObject.GetComponent<PartySelectBaseController> ().model;
				// This writes unitOrder on the slot's own model, since the array holds that same
				// reference.
				models [i].partyUnit [j].unitOrder = j;
			}
			i++;
			j = 0;
		}

		//// Server connection
		SavePartiesReq req = new SavePartiesReq(models);
		MsgPackDataAPI connection = MsgPackDataAPI.CreatePostConnection<SavePartiesReq, JointPartyRes>("/party/saveJointParties", req, OnReceivePartiesInfo);
		Singleton<APIManager>.Instance.StartConnection (connection);
    }

	/// <summary>
	/// On success, the reply replaces the stored models, and history is popped until
	/// party_select_page, home_page or an empty history. The first of these returns to the party
	/// select page; otherwise a done popup is shown. OnEnable then reloads the slots from the new
	/// models. On failure, the server message is shown in the same popup.
	/// </summary>
	private void OnReceivePartiesInfo(JointPartyRes res){
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<JointPartyModel[]>(res.partyList);

			//page history 削除
			var page = PageRoot.PopHistory (false);
			while(page != null && !page.Equals ("party_select_page") && !page.Equals ("home_page")){
				page = PageRoot.PopHistory (false);
			}

			if(page != null && page.Equals ("party_select_page")){
				Singleton<PageSwitchManager>.Instance.SwitchPage("party_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartySelectPagePretask(PartyRuntimeModel.Get ().Uid, PartyRuntimeModel.Get ().UnitDataId));
			}else{
				Debug.Log("Return");
				int i = Panel.GetComponent<SelectorPanel>().Index;
		
				if (i < 0) {
					i = 0;
				}

				DecisionLabel.text = Daldatra.Localization.getText("msg_edit_done");
				DecisionPopupWindow.SetActive (true);
			}
			PageRoot.PopHistory (false);
			OnEnable();
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			DecisionLabel.text = res.header.errorMessage;
			DecisionPopupWindow.SetActive (true);
		}
	}

	/// <summary>
	/// Pops history until party_select_page, unit_top_page or an empty history; anything but
	/// party_select_page, including an empty history, leads to unit_top_page.
	/// </summary>
	public void OnReturnButtonClicked() {
		var page = PageRoot.PopHistory (false);
		while(page != null && !page.Equals ("party_select_page") && !page.Equals ("unit_top_page")){
			page = PageRoot.PopHistory (false);
		}

		if(page != null && page.Equals ("party_select_page")){
			Singleton<PageSwitchManager>.Instance.SwitchPage("party_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartySelectPagePretask(PartyRuntimeModel.Get ().Uid, PartyRuntimeModel.Get ().UnitDataId));
		}else{
			Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new UnitTopPretask());
		}

		PageRoot.PopHistory (true);
	}

	/// <summary>
	/// Gives every party with no leader flag a leader, so each party has one after OnEnable.
	/// </summary>
	private void CheckLeaderAndPartner () {
		foreach (GameObject party in Parties) {
			//Check there is leader in party
			if (IsNoLeader(party)) {
				CreateLeader(party);
			}
		}
	}

	/// <summary>
	/// The first non-partner slot becomes leader even when it holds no unit.
	/// </summary>
	private void CreateLeader(GameObject Party) {
		for (int i = 0; i < 4; i++) {
			PartySelectBaseController controller = Party.transform.GetChild (0).FindChild ("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>();
			if (controller.model.isPartnerUnit != 1) {
				controller.model.isLeaderUnit = 1;
				controller.Init ();
				break;
			}
		}
	}

	private bool IsNoLeader(GameObject Party) {
		for (int i = 0; i < 4; i++) {
			PartyUnitModel model = Party.transform.GetChild (0).FindChild ("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.isLeaderUnit == 1) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// True when none of the shown party's four slots holds a non-partner unit with unitMstId above
	/// 0.
	/// </summary>
	private bool IsPartyEmpty() {
		int index = Panel.GetComponent<SelectorPanel>().Index;
		if(index < 0){
			index = 0;
		}
		for (int i = 0 ; i < 4 ; i++) {
			var editBg = Parties[index].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
			PartyUnitModel model = editBg.gameObject.GetComponent<PartySelectBaseController> ().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Promotes the first filled non-partner slot in the shown party, setting its flag and its
	/// bg_leader sprite; nothing changes if no slot qualifies.
	/// </summary>
	private void MakeAnotherLeader() {
		var index = Panel.GetComponent<SelectorPanel>().Index;
		//set default value
		if(index < 0){
			index = 0;
		}
		GetCurrentLeaderAndFriend ();
		for (int i = 0 ; i < 4 ; i++) {
			var editBg = Parties[index].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
			PartyUnitModel model = editBg.gameObject.GetComponent<PartySelectBaseController> ().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0) {
				model.isLeaderUnit = 1;
				editBg.gameObject.GetComponent<UISprite>().spriteName = "bg_leader";
				editBg.gameObject.GetComponent<PartySelectBaseController> ().Init();
				break;
			}
		}
	}

	/// <summary>
	/// Counts filled non-partner slots in the shown party. One or none disables leader change
	/// because no other unit can take over; none also disables clear and decision. With two units,
	/// all three stay enabled.
	/// </summary>
	private void CheckUnitNum () {
		int index = Panel.GetComponent<SelectorPanel>().Index;
		//set default value
		if(index < 0){
			index = 0;
		}
		var num = 0;
		for (int i = 0 ; i < 4 ; i++) {
			var editBg = Parties[index].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
			PartyUnitModel model = editBg.gameObject.GetComponent<PartySelectBaseController> ().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0) {
				num++;
			}
		}

		//////change leader button
		if(num <= 1){
			foreach (GameObject go in LeaderChangeButton) {
				go.GetComponent<UIButton>().isEnabled = false;
				go.GetComponent<UIButton>().UpdateColor(false, true);
			}
		} else {
			foreach (GameObject go in LeaderChangeButton) {
				go.GetComponent<UIButton>().isEnabled = true;
				go.GetComponent<UIButton>().UpdateColor(true, true);
			}
		}

		if (num == 0) {
			ClearButton.GetComponent<UIButton> ().isEnabled = false;
			ClearButton.GetComponent<UIButton> ().UpdateColor (false, true);
			DecisionButton.GetComponent<UIButton> ().isEnabled = false;
			DecisionButton.GetComponent<UIButton> ().UpdateColor (false, true);
		} else {
			ClearButton.GetComponent<UIButton> ().isEnabled = true;
			ClearButton.GetComponent<UIButton> ().UpdateColor (true, true);
			DecisionButton.GetComponent<UIButton> ().isEnabled = true;
			DecisionButton.GetComponent<UIButton> ().UpdateColor (true, true);
		}
	}

	/// <summary>
	/// Counts filled non-partner slots across all parties and returns false as soon as a second is
	/// found, so it is true only for zero or one; OnChangeUnitButtonClicked passes the result on as
	/// IsLastUnit.
	/// </summary>
	private bool IsLastUnit() {
		var num = 0;
		foreach (GameObject party in Parties) {
			for (int i = 0 ; i < 4 ; i++) {
				var editBg = party.transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
				PartySelectBaseController controller = editBg.gameObject.GetComponent<PartySelectBaseController> ();
				if (controller.model.unitMstId > 0 && controller.model.isPartnerUnit == 0) {
					num++;
					if(num > 1) {
						return false;
					}
				}
			}
		}
		if(num > 1) {
			return false;
		}
		return true;
	}
}
