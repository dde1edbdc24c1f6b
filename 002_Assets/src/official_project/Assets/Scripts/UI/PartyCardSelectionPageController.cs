/*
 * Shows a scrollable grid of the player's units so one can be picked for the party slot being
 * edited, and marks cards that cannot be placed. OnEnable reads the shared PartyEditRuntimeModel
 * (a party or joint party, the slot's current unit and the edit mode), builds one card per unit,
 * then runs the cost, job-type, duplicate and current-slot checks that disable cards. Picking a
 * card writes fresh PartyEditRuntimeModel and UnitSelectedModel instances into DataBase and
 * switches to the edit page chosen by _editMode. The NGUI camera's eventReceiverMask serves as an
 * input lock: it is set to no layer while a page change or sort is pending and to the popup layer
 * while a window is open, and Update enables sorting only when it is back on the default layer. A
 * long press fetches full unit data from the server to fill a detail window.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Buttons are registered through the base class by method name string, so renaming any On...
/// handler also requires changing the string passed to RegistUIButton.
/// </summary>
public class PartyCardSelectionPageController : UIControllerBase
{
	/// <summary>
	/// Prefab cloned once per owned unit under UIGrid; it is also handed to
	/// UISortUtility.SortUnits.
	/// </summary>
	public GameObject UnitBase;
	public UILabel CostLabel;

	public GameObject ReturnButton;
	public GameObject SwitchButton;
	public GameObject SortButton;
	public GameObject PartyEditButton;
	/// <summary>
	/// Parent of every unit card; its own parent is the scroll panel found in Start.
	/// </summary>
	public GameObject UIGrid;

	/// <summary>
	/// Opened by OnCurrentUnitClicked when the runtime model reports IsLastUnit, and closed by its
	/// OK button.
	/// </summary>
	public GameObject WarningWindow;
	public GameObject WarningWindowOKButton;

	/// <summary>
	/// Its eventReceiverMask works as the page's input lock, and Update reads it every frame to
	/// decide whether sorting is allowed.
	/// </summary>
	public UICamera NGUICamera;

	private GameObject ScrollPanel;

	public GameObject UnitDetailWindow;
	public UILabel UnitName;
	public UILabel UnitCost;
	public UILabel UnitMateria;
	public UILabel UnitSpecialSkill;
	public UILabel UnitSpecialSkillStatement;
	public UILabel UnitLeaderSkill;
	public UILabel UnitLeaderSkillStatement;
	public UILabel UnitSkill1;
	public UILabel UnitSkill1Statment;
	public UILabel UnitSkill2;
	public UILabel UnitSKill2Statment;
	public GameObject UnitDetailReturnButton;

	/// <summary>
	/// Values 2 and 3 each pick a distinct destination in every page switch below; any other value
	/// takes the default branch.
	/// </summary>
	private int _editMode;

	/// <summary>
	/// At most one party source is used: when current_party is set it wins and current_joint_party
	/// is ignored by every check.
	/// </summary>
	private PartyModel current_party;
	private JointPartyModel current_joint_party;
	/// <summary>
	/// The unit presently in the slot being edited; the checks treat a unitMstId of 0 as an empty
	/// slot.
	/// </summary>
	private PartyUnitModel current_unit;

	private UserDataModel user;
	private UnitListModel list;

	/// <summary>
	/// Remaining cost budget for the slot, written by UpdateCost and read by CheckCost, so
	/// UpdateCost must run first.
	/// </summary>
	private int useable_cost;

	private void Awake ()
	{
		// 初回のパーティ編集時は使わない.
		if (TutorialManager.IsFirstPartySelect ()) {
			if (SwitchButton != null) {
				UnregistUIButton (SwitchButton);
				SwitchButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			return;
		}

		if (ReturnButton != null) {
			RegistUIButton (ReturnButton, "OnReturnButtonClicked");
			// The hardware Escape key behaves exactly like the on-screen return button.
			System.Action onEscapeKey = OnReturnButtonClicked;
			RegistNativeButton (gameObject, NativeButtonUtility.buttonType.Escape, onEscapeKey);
			
		}
		if (PartyEditButton != null) {
			RegistUIButton (PartyEditButton, "OnPartyEditButtonClicked");
		}
		if (SwitchButton != null) {
			RegistUIButton (SwitchButton, "OnSwitchButtonClicked");
			SwitchButton.GetComponentInChildren<UISprite>().color = Color.white;
		}
		if (SortButton != null) {
			RegistUIButton (SortButton, "OnSortButtonClicked");
		}
		if (WarningWindowOKButton != null) {
			RegistUIButton (WarningWindowOKButton, "OnWarningWindowOKButtonClicked");
		}

		if (UnitDetailReturnButton != null) {
			RegistUIButton (UnitDetailReturnButton, "OnUnitDetailReturnButtonClicked");
		}
	}

	private void Start ()
	{
		// Cached here because OnSortButtonClicked animates this panel with SpringPanel.
		ScrollPanel = UIGrid.transform.parent.gameObject;
	}

	private void Update ()
	{
		// チュートリアル第1回目のパーティ編集ではソートを使わないようにする
		if (TutorialManager.IsFirstPartySelect () == false && NGUICamera != null && NGUICamera.GetComponent<UICamera> ().eventReceiverMask == (1 << Config.LAYER_DEFAULT)) {
			SortButton.GetComponent<BoxCollider> ().enabled = true;
		} else {
			SortButton.GetComponent<BoxCollider> ().enabled = false;
		}
	}

	/// <summary>
	/// Restores default input one second after it starts; started from the tutorial delay below,
	/// input is therefore released about two seconds after the page is enabled.
	/// </summary>
	private IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds(1f);
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera> ().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		}
	}

	private void OnEnable ()
	{
		if (TutorialManager.IsFirstPartySelect ()) {
			// チュートリアルの最初のパーティ編集
			Singleton<CoroutineUtility>.Instance.WaitAndExecute (
				1.0f,
				() =>
				{
					// The tutorial overlay is loaded additively on top of this page rather than
					// replacing it.
					PageSwitchManager.Instance.SwitchPage ("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
					StartCoroutine(EnableCamera());
				}
			);
		}

		// Models are reread on every enable, so returning to the page rebuilds the grid from the
		// current DataBase state.
		user = Singleton<DataBase>.Instance.GetModel<UserDataModel> ();
		list = Singleton<DataBase>.Instance.GetModel<UnitListModel> ();

		_editMode = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel> ().editMode;
		current_party = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel> ().CurrentPartyModel;
		current_joint_party = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel> ().CurrentJointPartyModel;
		current_unit = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel> ().CurrentUnitModel;

		// If any required model is missing, the method returns before touching the grid, leaving
		// the previous cards in place.
		if (user == null || list == null || ((current_party == null && current_joint_party == null) || current_unit == null)) {
			return;
		}

		foreach (Transform child in UIGrid.transform) {
			Destroy (child.gameObject);
		}

		// One card per entry in unitList, in list order, with the party indicator hidden.
		for (int i = 0, imax = list.unitList.Length; i < imax; i++) {
			GameObject unit = CreateScrollItem ();

			if (unit != null) {
				UnitBaseController ubc = unit.GetComponent<UnitBaseController> ();

				if (ubc != null) {
					ubc.UnitModel = list.unitList [i];
					ubc.showParty = false;
					ubc.Init ();
				}
			}
		}

		foreach (Transform child in UIGrid.transform) {
			// Every card starts with the same click handler; the checks below may unregister it or
			// redirect it.
			RegistUIButton (child.gameObject, "OnUnitButtonClicked");

			LongPressTrigger lpt = child.gameObject.GetComponent<LongPressTrigger> ();
			// Long-press details are wired to this controller except during the first tutorial
			// party selection.
			if (lpt != null && !TutorialManager.IsFirstPartySelect ()) {
				lpt.targets = new GameObject[1];
				lpt.targets [0] = gameObject;
			}
		}

		// Asks the NGUI grid to lay the new cards out again on its next update.
		UIGrid.GetComponent<UIGrid> ().repositionNow = true;

		// Order matters: UpdateCost sets useable_cost for CheckCost, and CheckCurrnenUnit runs
		// last so the slot's own card ends up with the removal label and OnCurrentUnitClicked even
		// if an earlier check disabled it.
		UpdateCost ();
		CheckJob ();
		CheckCost ();
		CheckCurrentParty ();
		CheckCurrnenUnit ();

		UnitDetailWindow.SetActive (false);

		SetAtlasTexture (false);
		SetLabelText (false);

		// 初回チュートリアルで最初のパーティ制作
		if (TutorialManager.IsFirstPartySelect ()) {
			// During the first tutorial the edit, sort and switch buttons are grayed and their
			// colliders turned off; Update also keeps the sort collider off for as long as this
			// tutorial step lasts.
			if (PartyEditButton != null) {
				PartyEditButton.GetComponent<BoxCollider> ().enabled = false;
				PartyEditButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			if (SortButton != null) {
				SortButton.GetComponent<BoxCollider> ().enabled = false;
				SortButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			if (SwitchButton != null) {
				SwitchButton.GetComponent<BoxCollider> ().enabled = false;
				SwitchButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
		}
	}


	public GameObject CreateScrollItem ()
	{
		// Clones the UnitBase prefab as a child of the grid object.
		return NGUITools.AddChild (UIGrid, UnitBase);
	}

	public void OnReturnButtonClicked ()
	{
		// Clears the shared runtime model before leaving; unlike the edit button, the default
		// branch switches with no pretask and the page history is popped afterwards.
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel> (null);

		switch (_editMode) {
		case 2:
			PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask (2), null);
			break;
		case 3:
			PageSwitchManager.Instance.SwitchPage ("joint_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new JointPartyEditPagePretask (2), null);
			break;
		default:
			PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal);
			break;
		}
		PageRoot.PopHistory(true);
	}

	public void OnPartyEditButtonClicked ()
	{
		// Same routing as the return button, except that the default branch passes pretask 1 and
		// the history is not popped.
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel> (null);

		switch (_editMode) {
		case 2:
			PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask (2), null);
			break;
		case 3:
			PageSwitchManager.Instance.SwitchPage ("joint_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new JointPartyEditPagePretask (2), null);
			break;
		default:
			PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask (1), null);
			break;
		}
	}

	public void OnUnitButtonClicked (GameObject sender)
	{
		// Taps are ignored while the detail window is open.
		if (UnitDetailWindow.activeSelf)
			return;

		if (NGUICamera != null)
			NGUICamera.GetComponent<UICamera> ().eventReceiverMask = (1 << Config.LAYER_NONE);

		PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel> ();
		bool isLeader = model.IsLeader;

		// A fresh model replaces the shared one, so only IsLeader and the chosen unit reach the
		// next page through it; the party and edit-mode fields are not copied.
		model = ScriptableObject.CreateInstance<PartyEditRuntimeModel> ();
		model.UnitModel = sender.GetComponent<UnitBaseController> ().UnitModel;
		model.IsLeader = isLeader;

		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel> (model);

		// Records both the tapped card object and its unit model for the next page.
		UnitSelectedModel usela = (UnitSelectedModel)ScriptableObject.CreateInstance ("UnitSelectedModel");
		usela.unit = sender;
		usela.unitModel = model.UnitModel;

		Singleton<DataBase>.Instance.SetModel<UnitSelectedModel> (usela);

		// チュートリアルでリーダーを選んだだけでパーティ編集に移行
		if (TutorialManager.IsFirstPartySelect ()) {
			// In the tutorial only an expected pair advances: at step 9216 only unit master 721
			// moves to 9217, while 9218 with 791 and 9220 with 781 both move to 9221; any other
			// tap stops here without switching pages.
			if (TutorialManager.ppt_id == 9216) {
				if (model.UnitModel.unitMstId == 721) {
					TutorialManager.ppt_id = 9217;
					PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask (3), null);
				}
			} else if (TutorialManager.ppt_id == 9218) {
				if (model.UnitModel.unitMstId == 791) {
					TutorialManager.ppt_id = 9221;
					PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask (3), null);
				}
			} else if (TutorialManager.ppt_id == 9220) {
				if (model.UnitModel.unitMstId == 781) {
					TutorialManager.ppt_id = 9221;
					PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask (3), null);
				}
			}
		} else {
			switch (_editMode) {
			case 2:
				PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask (2), null);
				break;
			case 3:
				PageSwitchManager.Instance.SwitchPage ("joint_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new JointPartyEditPagePretask (2), null);
				break;
			default:
				PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask (3), null);
				break;
			}
		}
	}

	public void OnSwitchButtonClicked (GameObject sender)
	{
		foreach (Transform child in UIGrid.transform) {
			UnitBaseController ubc = child.GetComponent<UnitBaseController> ();

			if (ubc != null) {
				// Cycles each card through five display types with wraparound, for example type 4
				// becomes RepeatIndex(5, 5) = 0, and Init redraws the card.
				ubc.showType = (UnitBaseController.ShowPropertyType)NGUIMath.RepeatIndex ((int)ubc.showType + 1, 5);
				ubc.Init ();
			}
		}
	}


	public void OnSortButtonClicked ()
	{
		// Input is locked and the sort collider disabled while the additive sort page is open.
		if(NGUICamera != null)
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);

		SortButton.GetComponent<BoxCollider>().enabled = false;

		// Springs the scroll panel to a fixed position with strength 50 before the sort page
		// appears.
		SpringPanel.Begin (ScrollPanel, new Vector3 (-480, 5, 0), 50);

		// Reuses an existing indicator model when one exists, otherwise creates it, and sets its
		// flag before the sort page loads.
		UnitSortIndicatorModel model = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel> ();
		if(model == null)
		{
			model = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;
		}
		model.unitSortIndicator = true;

		Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(model);
		PageSwitchManager.Instance.SwitchPage ("unit_sort_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
	}

	public void ExecuteSortMessage (object param)
	{
		// The coroutine is started by name, so the string must match ActualExecuteSortMessage;
		// param must be an int array with at least two entries.
		StartCoroutine ("ActualExecuteSortMessage", param);
	}
	
	private IEnumerator ActualExecuteSortMessage(object param)
	{
		NetUIController n = GameObject.FindObjectOfType<NetUIController>();
		// Waits a frame at a time until the loading-type network UI is active before sorting.
		while (n.IsNetUIActive(NetUIController.NetUIType.Loading_Type) == false) {
			yield return new WaitForSeconds(0);
		}
		
		int[] values = (int[])param;
		
		// Sorts the grid cards using the first two values from the sort page.
		UISortUtility.SortUnits(UIGrid, UnitBase, values[0], values[1]);
		
		UIDraggablePanel draggablePanel = UIGrid.transform.parent.GetComponent<UIDraggablePanel>();
		
		System.Action drag = draggablePanel.ResetPosition;
		// The scroll position is reset 0.1 seconds later rather than immediately.
		Singleton<CoroutineUtility>.Instance.WaitAndExecute (0.1f, drag);
	}

	/// <summary>
	/// Sums deckCost over the slots that are neither partner units nor empty, then removes the
	/// current unit's cost because that unit is being replaced. Example: slots costing 10, 12 and
	/// 8, editing the 12 with a limit of 40, gives totalCost 18, label "18/40" and useable_cost 22.
	/// </summary>
	public void UpdateCost ()
	{
		int totalCost = 0;

		if (current_party != null) {
			foreach (PartyUnitModel puMdl in current_party.partyUnit) {
				if (puMdl.isPartnerUnit == 1)
					continue;

				if (puMdl.unitMstId != 0) {
					totalCost += puMdl.deckCost;
				}
			}
		} else if (current_joint_party != null) {
			foreach (PartyUnitModel puMdl in current_joint_party.partyUnit) {
				if (puMdl.isPartnerUnit == 1)
					continue;

				if (puMdl.unitMstId != 0) {
					totalCost += puMdl.deckCost;
				}
			}
		}

		totalCost -= current_unit.deckCost;

		CostLabel.text = string.Format ("{0}/{1}", totalCost, user.deckCost);

		useable_cost = user.deckCost - totalCost;
	}

	public void CheckCost ()
	{
		foreach (Transform child in UIGrid.transform) {
			UnitBaseController ubc = child.gameObject.GetComponent<UnitBaseController> ();

			// Uses the card's master cost; with useable_cost 22 a card costing 23 is disabled and
			// one costing 22 stays selectable.
			if (ubc.UnitModel.unitMst.deckCost > useable_cost) {
				DisableUnit (child.gameObject, Daldatra.Localization.getText ("text_cost_over"));
			}
		}
	}

	public void CheckJob ()
	{
		// Index n holds the count for battleType n + 1, so types 1 to 4 map to indices 0 to 3.
		int[] jobCount = new int[4];

		if (current_party != null) {
			foreach (PartyUnitModel puMdl in current_party.partyUnit) {
				if (puMdl.isPartnerUnit == 1)
					continue;

				if (puMdl.unitMstId > 0) {
					jobCount [puMdl.battleType - 1]++;
				}
			}
		} else if (current_joint_party != null) {
			foreach (PartyUnitModel puMdl in current_joint_party.partyUnit) {
				if (puMdl.isPartnerUnit == 1)
					continue;

				if (puMdl.unitMstId > 0) {
					jobCount [puMdl.battleType - 1]++;
				}
			}
		}
								
		// The slot's own unit is removed from its type count because it is being replaced.
		if (current_unit.unitMstId != 0) {
			jobCount [current_unit.battleType - 1]--;
		}

		foreach (Transform child in UIGrid.transform) {
			UnitBaseController ubc = child.gameObject.GetComponent<UnitBaseController> ();

			// Example: two type-3 members with a type-3 current unit leave a count of 1, so type-3
			// cards stay available; if the current unit is type 1 instead, the count stays 2 and
			// every type-3 card is disabled.
			if (jobCount [ubc.UnitModel.unitMst.battleType - 1] >= 2) {
				DisableUnit (child.gameObject, string.Format (Daldatra.Localization.getText ("msg_same_fighter_limit2"), System.Environment.NewLine));
			}
		}
	}

	public void CheckCurrentParty ()
	{
		foreach (Transform child in UIGrid.transform) {
			UnitBaseController ubc = child.gameObject.GetComponent<UnitBaseController> ();
			if (current_party != null) {
				foreach (PartyUnitModel puMdl in current_party.partyUnit) {
					// The same owned unit (matching unitDataId) already in another slot is
					// disabled as joined; otherwise a different unit sharing unitUniqueId with a
					// member gets the same-unit message. The slot's current unit, and cards
					// sharing its unitUniqueId, are exempt, and when several slots match, the last
					// message wins.
					if ((puMdl.unitMstId != 0) && (puMdl.isPartnerUnit != 1) && (puMdl.unitDataId == ubc.UnitModel.unitDataId) && (ubc.UnitModel.unitDataId != current_unit.unitDataId)) {
						DisableUnit (child.gameObject, string.Format (Daldatra.Localization.getText ("text_current_joined_party"), System.Environment.NewLine));
					} else if ((puMdl.unitMstId != 0) && (puMdl.isPartnerUnit != 1) && (puMdl.unitUniqueId == ubc.UnitModel.unitMst.unitUniqueId)
							    && (ubc.UnitModel.unitDataId != current_unit.unitDataId) && (ubc.UnitModel.unitMst.unitUniqueId != current_unit.unitUniqueId)
								) {
						DisableUnit (child.gameObject, string.Format (Daldatra.Localization.getText ("msg_same_unit_limit"), System.Environment.NewLine));
					}
				}
			} else if (current_joint_party != null) {
				foreach (PartyUnitModel puMdl in current_joint_party.partyUnit) {
					if ((puMdl.unitMstId != 0) && (puMdl.isPartnerUnit != 1) && (puMdl.unitDataId == ubc.UnitModel.unitDataId) && (ubc.UnitModel.unitDataId != current_unit.unitDataId)) {
						DisableUnit (child.gameObject, string.Format (Daldatra.Localization.getText ("text_current_joined_party"), System.Environment.NewLine));
					} else if ((puMdl.unitMstId != 0) && (puMdl.isPartnerUnit != 1) && (puMdl.unitUniqueId == ubc.UnitModel.unitMst.unitUniqueId)
					    && (ubc.UnitModel.unitDataId != current_unit.unitDataId) && (ubc.UnitModel.unitMst.unitUniqueId != current_unit.unitUniqueId)
						) {
						DisableUnit (child.gameObject, string.Format (Daldatra.Localization.getText ("msg_same_unit_limit"), System.Environment.NewLine));
					}
				}
			}
		}
	}

	public void CheckCurrnenUnit ()
	{
		foreach (Transform child in UIGrid.transform) {
			UnitBaseController ubc = child.gameObject.GetComponent<UnitBaseController> ();

			// Only when the slot is occupied: that unit's card gets the removal label and a
			// handler that empties the slot.
			if ((current_unit.unitMstId != 0) && (ubc.UnitModel.unitDataId == current_unit.unitDataId)) {
				ubc.DisableLabel.text = string.Format (Daldatra.Localization.getText ("msg_remove_from_party"), System.Environment.NewLine, System.Environment.NewLine);
				ubc.DisableSprite.SetActive (true);
				RegistUIButton (child.gameObject, "OnCurrentUnitClicked");
			}
		}
	}

	public void DisableUnit (GameObject UnitBase, string message)
	{
		UnitBaseController ubc = UnitBase.GetComponent<UnitBaseController> ();
		// The click handler is removed but the collider stays enabled, so the card still receives
		// touch input such as dragging the list.
		UnregistUIButton (UnitBase);
		UnitBase.GetComponent<BoxCollider> ().enabled = true;
		ubc.DisableLabel.text = message;
		ubc.DisableSprite.SetActive (true);
	}

	public void OnCurrentUnitClicked (GameObject sender)
	{
		if (UnitDetailWindow.activeSelf)
			return;
		
		if (NGUICamera != null)
			NGUICamera.GetComponent<UICamera> ().eventReceiverMask = (1 << Config.LAYER_NONE);

		PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel> ();

		UnitSelectedModel usela = (UnitSelectedModel)ScriptableObject.CreateInstance ("UnitSelectedModel");
		usela.unit = sender;
		// The selection records the unit from the shared runtime model, not from the tapped card.
		usela.unitModel = model.UnitModel;
		
		Singleton<DataBase>.Instance.SetModel<UnitSelectedModel> (usela);
		
		if (model.IsLastUnit) {
			if (!UnitDetailWindow.activeSelf) {
				// The last unit cannot be removed: the warning opens and input is limited to the
				// popup layer.
				WarningWindow.SetActive (true);
				if (NGUICamera != null)
					NGUICamera.GetComponent<UICamera> ().eventReceiverMask = (1 << LayerMask.NameToLayer ("2dPOPUP"));
			}
		} else {
			// A blank model with empty unit, master and leader-skill objects is handed to the edit
			// page to represent the emptied slot.
			model = ScriptableObject.CreateInstance<PartyEditRuntimeModel> ();
			model.UnitModel = ScriptableObject.CreateInstance<UnitSimpleModel> ();
			model.UnitModel.unitMst = ScriptableObject.CreateInstance<UnitMstModel> ();
			model.UnitModel.unitMst.leaderSkill = ScriptableObject.CreateInstance<UnitLeaderSkillMst> ();
			
			Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel> (model);

			switch (_editMode) {
			case 2:
				PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask (2), null);
				break;
			case 3:
				PageSwitchManager.Instance.SwitchPage ("joint_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new JointPartyEditPagePretask (2), null);
				break;
			default:
				PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask (3), null);
				break;
			}
		}
	}

	public void OnWarningWindowOKButtonClicked ()
	{
		// Closes the warning and returns input to the default layer.
		WarningWindow.SetActive (false);
		
		if (NGUICamera != null)
			NGUICamera.GetComponent<UICamera> ().eventReceiverMask = (1 << LayerMask.NameToLayer ("Default"));
	}

	#region detail
	public void OnLongPressWithSender (GameObject sender)
	{
		UnitBaseController ubc = sender.GetComponent<UnitBaseController> ();

		if(ubc == null) return;

		// Requests the full unit record by its unitDataId; the reply arrives in
		// OnReceiveEntireUnitInfo.
		MsgPackDataAPI mpdApi = MsgPackDataAPI.CreateConnection<EntireUnitRes> ("/unit/get_entire_unit?unit_data_id=" + ubc.UnitModel.unitDataId, OnReceiveEntireUnitInfo);
		Singleton<BasicConnectionUtility>.Instance.StartConnection (mpdApi, null);
	}

	public void OnUnitDetailReturnButtonClicked ()
	{
		UnitDetailWindow.SetActive(false);
		
		NGUICamera.GetComponent<UICamera> ().eventReceiverMask = (1 << LayerMask.NameToLayer ("Default"));
		
		// Reverses what OnReceiveEntireUnitInfo disabled on every card: collider, button message
		// and drag contents.
		foreach(Transform child in UIGrid.transform){
			BoxCollider bxc = child.gameObject.GetComponent<BoxCollider> ();
			
			if(bxc != null) {
				bxc.enabled = true;
			}

			UICustomButtonMessage uicbm = child.gameObject.GetComponent<UICustomButtonMessage> ();

			if(uicbm != null) {
				uicbm.enabled = true;
			}

			UIDragPanelContents uidpc = child.gameObject.GetComponent<UIDragPanelContents>();

			if(uidpc != null) {
				uidpc.enabled = true;
			}
		}

		// ドラッグ操作が優先し、プレス操作が反応しなくなるのでプレス操作を有効にする.
		NGUICamera.stickyPress = true;
		// Escape is pointed back to the page's return action after the detail window's own
		// binding.
		System.Action onEscapeKey = OnReturnButtonClicked;
		RegistNativeButton (gameObject, NativeButtonUtility.buttonType.Escape, onEscapeKey);

	}

	private void OnReceiveEntireUnitInfo (EntireUnitRes res)
	{
		// On failure only a warning is logged, and the grid stays interactive with no window
		// shown.
		if(res.header.IsSuccess()){
			// While details are shown, every card stops receiving presses, clicks and drags.
			foreach(Transform child in UIGrid.transform){
				BoxCollider bxc = child.gameObject.GetComponent<BoxCollider> ();
				
				if(bxc != null) {
					bxc.enabled = false;
				}

				UICustomButtonMessage uicbm = child.gameObject.GetComponent<UICustomButtonMessage> ();

				if(uicbm != null) {
					uicbm.enabled = false;
				}

				UIDragPanelContents uidpc = child.gameObject.GetComponent<UIDragPanelContents>();

				if(uidpc != null) {
					uidpc.enabled = false;
				}
			}

			NGUICamera.stickyPress = false;
			
			UnitName.text = res.unit.unitMst.name;
			UnitCost.text = res.unit.unitMst.deckCost + "";
			UnitMateria.text = UILabelUtility.ReplaceNewLine(res.unit.materiaMst.name, string.Empty);
			UnitSpecialSkill.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.name, string.Empty);
			UnitSpecialSkillStatement.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.statement, "nl");
			UnitLeaderSkill.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.name, string.Empty);
			UnitLeaderSkillStatement.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.statement, "nl");

			// A protect flag of 1 maps to clearLevel 0, which shows the skill as not yet received;
			// any other flag value shows the skill.
			setUnitSkill (1, res.unit.protectUnitSkill1 == 1 ? 0 : 1, res.unit.unitMst.unitSkill1.name, res.unit.unitMst.unitSkill1.statement);
			setUnitSkill (2, res.unit.protectUnitSkill2 == 1 ? 0 : 1, res.unit.unitMst.unitSkill2.name, res.unit.unitMst.unitSkill2.statement);
			UnitDetailWindow.SetActive(true);
			
			// While the window is open, Escape closes the details instead of leaving the page, and
			// input is limited to the popup layer.
			System.Action onEscapeKeyUnitDetail = OnUnitDetailReturnButtonClicked;
			RegistNativeButton (UnitDetailWindow, NativeButtonUtility.buttonType.Escape, onEscapeKeyUnitDetail);
			
			NGUICamera.GetComponent<UICamera> ().eventReceiverMask = (1 << LayerMask.NameToLayer ("2dPOPUP"));
		}else{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// idx 1 or 2 selects the label pair and other values change nothing. An empty skill name shows
	/// the none text and "-" first; otherwise clearLevel 0 shows the not-received and story-cleared
	/// texts; any other level shows the name and the trimmed statement.
	/// </summary>
	private void setUnitSkill(int idx, int clearLevel, string skill, string skill_statement = "")
	{
		string none = Daldatra.Localization.getText("text_none");
		string empty = "-";
		string unreceived = Daldatra.Localization.getText("text_not_received");
		string uncleared = Daldatra.Localization.getText("text_unit_story_cleared");

		switch (idx) {
		case 1:
			if (skill == string.Empty)
			{
				UnitSkill1.text = none;
				UnitSkill1Statment.text = empty;
			}
			else if (clearLevel == 0)
			{
				UnitSkill1.text = unreceived;
				UnitSkill1Statment.text = uncleared;
			}
			else {
				UnitSkill1.text = skill;
				UnitSkill1Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(),"nl");
			}
			break;
		case 2:
			if (skill == string.Empty)
			{
				UnitSkill2.text = none;
				UnitSKill2Statment.text = empty;
			}
			else if (clearLevel == 0)
			{
				UnitSkill2.text = unreceived;
				UnitSKill2Statment.text = uncleared;
			}
			else
			{
				UnitSkill2.text = skill;
				UnitSKill2Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(),"nl");
			}
			break;
		}
	}
	#endregion detail
}
