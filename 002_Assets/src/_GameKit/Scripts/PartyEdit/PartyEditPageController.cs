/*
 * Runs a party-editing screen of five parties with five unit slots each, shown one party at a time
 * through a SelectorPanel whose Index most methods read. On enable it clones the stored PartyModel
 * array into party_model and binds each slot's PartySelectBaseController to a stored unit. It then
 * applies any unit picked on the unit list page (tracked through the static InChangeUnit), gives
 * each party a leader and a partner if they lack one, and refreshes buttons, cost and skill text.
 * Edits set the static needSaveParty flag; SaveParty and WaitSaveParty compare slot models with
 * the stored parties and post the changed ones to /party/saveParties. Input is blocked by setting
 * camera event masks to LAYER_NONE, and the EnableCamera coroutine restores them after a delay, so
 * that blocked mask also works as a busy check in several handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PartyEditPageController : UIControllerBase
{
	/// <summary>
	/// Values for the static PageSettings. Only the value 2 changes behaviour here:
	/// InitPartySkillGroup then enables both skill toggles and shows the friend skill.
	/// OnReturnButtonClicked resets PageSettings to 0.
	/// </summary>
	public const int DEFAULT_SETTINGS = 0;

	public const int MAP_SETTINGS = 1;

	public const int PARTY_SELECT_SETTINGS = 2;

	public UICamera MainCamera;

	public UICamera Front2DCamera;

	public GameObject DecisionButton;

	/// <summary>
	/// Replaced at runtime by a search for the LeaderChangeButton tag in Awake, RegisterUIButtons
	/// and CreateLeader, so it holds every active tagged button across all parties, not only the
	/// shown party.
	/// </summary>
	public GameObject[] LeaderChangeButton;

	public GameObject ReturnButton;

	public GameObject JointPartyButton;

	public GameObject ClearButton;

	public UILabel CurrentPartyLabel;

	public UIGradientLabel ReturnButtonLabel;

	public UIGradientLabel ClearButtonLabel;

	public UIGradientLabel SkillButtonLabel;

	/// <summary>
	/// Each entry's first child holds children named Unit_1 to Unit_5, each with a Unit_Sprite_BG
	/// child that carries a PartySelectBaseController. Entries are matched by position with
	/// party_model and with the five-element arrays built in SaveParty.
	/// </summary>
	public GameObject[] Parties;

	/// <summary>
	/// Button names must match the partyDic keys (Button_Party_1 to Button_Party_5), and CheckIndex
	/// indexes this array with the panel index, so its order must follow the party order.
	/// </summary>
	public GameObject[] PartyButton;

	public GameObject StatusButton;

	/// <summary>
	/// Indexed by slot position 0 to 4 within the shown party; shown only while a leader is being
	/// chosen.
	/// </summary>
	public GameObject[] UpIcons;

	public GameObject SkillButton;

	public GameObject SkillPopup;

	public GameObject SkillPopupReturnButton;

	public UILabel LeaderSkillName;

	public UILabel LeaderSkillStatement;

	public UILabel FriendSkillName;

	public UILabel FriendSkillStatement;

	public GameObject LeftButton;

	public GameObject RightButton;

	/// <summary>
	/// Replaced by a search for the PartyEditUnit tag in RegisterUIButtons. Unity returns only
	/// active objects from that search, so hidden change buttons are not registered.
	/// </summary>
	public GameObject[] ChangeUnitButtons;

	public GameObject DecisionPopupWindow;

	public GameObject DecisionOkButton;

	public UILabel DecisionLabel;

	public GameObject ClearPopupWindow;

	public GameObject ClearYesButton;

	public GameObject ClearNoButton;

	public UILabel ClearLabel;

	public UIGradientLabel PartyClearLabel;

	public GameObject[] TutorialButton;

	public GameObject TutorialButtonLeader;

	public UILabel CostLabel;

	public UICamera NGUICamera;

	public GameObject Panel;

	/// <summary>
	/// While a new leader is being chosen, the eligible slot objects and a cloned return button are
	/// moved under this panel so that only they take taps; OnLeaderSelect moves the slots back and
	/// destroys everything else.
	/// </summary>
	public GameObject TempPanel;

	/// <summary>
	/// Slot background of the unit being replaced. It is set before the unit list opens and kept in
	/// a static so it is still set when this page is enabled again. While it is non-null, OnEnable
	/// keeps the existing party_model. UpdateChangedUnit consumes it and always sets it back to
	/// null.
	/// </summary>
	public static GameObject InChangeUnit = null;

	/// <summary>
	/// Maps party button names to zero-based party indices. It is filled only outside the
	/// first-party tutorial; TryGetValue on a missing name leaves 0, so an unknown button acts as
	/// party 1.
	/// </summary>
	private Dictionary<string, int> partyDic = new Dictionary<string, int>();

	/// <summary>
	/// Slot position 0 to 4 of the leader in the shown party, found from the bg_leader sprite. It
	/// stays -1 until GetCurrentLeaderAndFriend first finds one, and OnLeaderChangeButtonClicked
	/// refuses to start leader selection while it is -1.
	/// </summary>
	private int currentLeaderIndex = -1;

	private int currentFriendIndex = -1;

	/// <summary>
	/// True between OnLeaderChangeButtonClicked and the next OnLeaderSelect or
	/// OnDecisionButtonClicked. EnableCamera reads it to keep the footer menu blocked during that
	/// time.
	/// </summary>
	private bool inLeaderChange;

	private GameObject currentLeader;

	private GameObject currentFriend;

	/// <summary>
	/// Working copies of the stored parties, indexed 0 to 4 like Parties. Skill text and the unit
	/// swap read from it, and its leaderChanged flag makes SaveParty and WaitSaveParty send a party
	/// even when no unit id changed.
	/// </summary>
	public PartyModel[] party_model;

	private UserDataModel user_data;

	/// <summary>
	/// Slot that holds the partner in the party of the unit being replaced. UpdateChangedUnit uses
	/// it to rescale the partner's status when the new unit is the leader.
	/// </summary>
	private Transform InChangePartyPartner;

	/// <summary>
	/// Set to false only in OnReturnButtonClicked, so that OnUnitTopButtonClicked saves without
	/// switching page. Nothing in this class sets it back to true.
	/// </summary>
	private bool mustSwitchPage = true;

	/// <summary>
	/// Set by leader changes, drags and clears, and cleared only after the server accepts a save.
	/// While it is true, SaveParty sends a request even when no slot differs.
	/// </summary>
	public static bool needSaveParty;

	public static int PageSettings;

	public enum eTransitSource { ePartyEdit = 2, ePartyDetail = 3 }

	public enum PartyType { Attacck, Defense }

	public enum isLeaderChanged { CHANGED = 1 }

	public PartySkillGroup SkillGroup;

	public GameObject SelectionShortPage;

	/// <summary>
	/// Initial panel index; Awake sets it to 0 before moving the panel there.
	/// </summary>
	public int DefaultIndex
	{
		get;
		set;
	}

	/// <summary>
	/// In the first-party tutorial this only turns off every slot collider, unregisters the
	/// decision, leader-change and skill buttons and greys the last two, then returns. partyDic is
	/// left empty and the panel is not positioned in that case.
	/// </summary>
	private void Awake()
	{
		if (TutorialManager.IsFirstPartySelect())
		{
			// The argument is written straight into each collider's enabled flag, so false turns
			// the slot colliders off.
			DisableAllUnit(false);
			if (this.DecisionButton != null)
			{
				base.UnregistUIButton(this.DecisionButton);
			}
			this.LeaderChangeButton = GameObject.FindGameObjectsWithTag("LeaderChangeButton");
			if (this.LeaderChangeButton != null)
			{
				GameObject[] leaderChangeButton = this.LeaderChangeButton;
				for (int i = 0; i < leaderChangeButton.Length; i++)
				{
					GameObject gameObject = leaderChangeButton[i];
					base.UnregistUIButton(gameObject);
					gameObject.GetComponent<BoxCollider>().enabled = false;
					gameObject.GetComponentInChildren<UISprite>().color = Color.gray;
				}
			}
			if (this.SkillButton != null)
			{
				base.UnregistUIButton(this.SkillButton);
				this.SkillButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			return;
		}
		// Keys are the party button object names; the values are the SelectorPanel indices they
		// select.
		this.partyDic.Add("Button_Party_1", 0);
		this.partyDic.Add("Button_Party_2", 1);
		this.partyDic.Add("Button_Party_3", 2);
		this.partyDic.Add("Button_Party_4", 3);
		this.partyDic.Add("Button_Party_5", 4);
		this.DefaultIndex = 0;
		this.Panel.GetComponent<SelectorPanel>().GoIndex(this.DefaultIndex, true);
		this.CurrentPartyLabel.text = Daldatra.Localization.getText("text_party1");
		Singleton<DataBase>.Instance.DeleteModel<PageHistoryRuntimeModel>();
	}

	/// <summary>
	/// Handlers are bound by method name through UIButtonMessage, so renaming one of the handler
	/// methods below also needs the matching string changed here.
	/// </summary>
	private void RegisterUIButtons()
	{
		this.LeaderChangeButton = GameObject.FindGameObjectsWithTag("LeaderChangeButton");
		if (this.LeaderChangeButton != null)
		{
			GameObject[] leaderChangeButton = this.LeaderChangeButton;
			for (int i = 0; i < leaderChangeButton.Length; i++)
			{
				GameObject gameObject = leaderChangeButton[i];
				// The sprite is reset to white here because the tutorial branch in Awake greys
				// these buttons.
				base.RegistUIButton(gameObject, "OnLeaderChangeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
				gameObject.GetComponentInChildren<UISprite>().color = Color.white;
			}
		}
		if (this.DecisionButton != null)
		{
			base.RegistUIButton(this.DecisionButton, "OnDecisionButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (this.ReturnButton != null)
		{
			base.RegistUIButton(this.ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			this.ReturnButton.GetComponent<UIButton>().isEnabled = true;
		}
		if (this.ClearButton != null)
		{
			base.RegistUIButton(this.ClearButton, "OnClearButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			this.ClearButton.GetComponent<UIButton>().isEnabled = true;
		}
		if (this.SkillButton != null)
		{
			base.RegistUIButton(this.SkillButton, "OnSkillButtonClicked", UIButtonMessage.Trigger.OnClick, 0f, null);
			this.SkillButton.GetComponent<UIButton>().isEnabled = true;
		}
		if (this.SkillPopupReturnButton != null)
		{
			base.RegistUIButton(this.SkillPopupReturnButton, "OnSkillPopupReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
		if (this.PartyButton != null)
		{
			GameObject[] partyButton = this.PartyButton;
			for (int i = 0; i < partyButton.Length; i++)
			{
				GameObject gameObject2 = partyButton[i];
				base.RegistUIButton(gameObject2, "OnPartyButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			}
		}
		if (this.LeftButton != null)
		{
			base.RegistUIButton(this.LeftButton, "OnLeftButtonClicked", UIButtonMessage.Trigger.OnClick, 0f, null);
		}
		if (this.RightButton != null)
		{
			base.RegistUIButton(this.RightButton, "OnRightButtonClicked", UIButtonMessage.Trigger.OnClick, 0f, null);
		}
		if (this.ClearNoButton != null)
		{
			base.RegistUIButton(this.ClearNoButton, "OnClearNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "cancel01");
		}
		if (this.ClearYesButton != null)
		{
			base.RegistUIButton(this.ClearYesButton, "OnClearYesButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (this.DecisionOkButton != null)
		{
			base.RegistUIButton(this.DecisionOkButton, "OnDecisionOkButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
		// ChangeUnitButtons is filled only here, so in the tutorial path, which skips this method,
		// it keeps its inspector value.
		this.ChangeUnitButtons = GameObject.FindGameObjectsWithTag("PartyEditUnit");
		GameObject[] changeUnitButtons = this.ChangeUnitButtons;
		for (int i = 0; i < changeUnitButtons.Length; i++)
		{
			GameObject changeUnit = changeUnitButtons[i];
			base.RegistUIButton(changeUnit, "OnChangeUnitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (this.JointPartyButton != null)
		{
			base.RegistUIButton(this.JointPartyButton, "OnJointPartyButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
	}

	/// <summary>
	/// Called on every activation and again from refresh. The order matters: buttons are registered
	/// first, a pending unit swap is applied, and leader and partner flags are repaired before
	/// CheckIndex refreshes cost, skills and button states from the slot models.
	/// </summary>
	private void OnEnable()
	{
		if (this.MainCamera != null)
		{
			this.MainCamera.gameObject.SetActive(true);
		}
		// With no page history the return handler would do nothing, so its button is hidden.
		if (string.IsNullOrEmpty(PageRoot.PeekHistory()))
		{
			this.ReturnButton.SetActive(false);
		}
		base.SetAtlasTexture(false);
		base.SetLabelText(false);
		base.RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, new Action(this.OnReturnButtonClicked));
		if (TutorialManager.IsFirstPartySelect())
		{
			GameObject[] partyButton = this.PartyButton;
			for (int i = 0; i < partyButton.Length; i++)
			{
				GameObject gameObject = partyButton[i];
				gameObject.GetComponent<UIToggle>().enabled = false;
				base.UnregistUIButton(gameObject);
			}
			// Waits two frames, then enables the change button of exactly one slot, or only the
			// decision buttons, according to the current TutorialManager.ppt_id, greys the rest
			// and opens the tutorial overlay page additively. For ppt_id 215 the id is moved to
			// 9217 before the overlay opens.
			Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(2, delegate
			{
				if (TutorialManager.ppt_id == 215)
				{
					this.RegistUIButton(this.TutorialButton[1], "OnChangeUnitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
					this.UnregistUIButton(this.TutorialButton[0]);
					this.TutorialButton[0].GetComponent<UISprite>().color = Color.gray;
					this.UnregistUIButton(this.TutorialButton[2]);
					this.TutorialButton[2].GetComponent<UISprite>().color = Color.gray;
					this.UnregistUIButton(this.TutorialButtonLeader);
					this.TutorialButtonLeader.GetComponent<UISprite>().color = Color.gray;
					TutorialManager.ppt_id = 9217;
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask(), null);
				}
				else if (TutorialManager.ppt_id == 9217)
				{
					this.RegistUIButton(this.TutorialButton[1], "OnChangeUnitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
					this.TutorialButton[1].GetComponent<UISprite>().color = Color.white;
					this.UnregistUIButton(this.TutorialButton[0]);
					this.TutorialButton[0].GetComponent<UISprite>().color = Color.gray;
					this.UnregistUIButton(this.TutorialButton[2]);
					this.TutorialButton[2].GetComponent<UISprite>().color = Color.gray;
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask(), null);
				}
				else if (TutorialManager.ppt_id == 9219)
				{
					this.RegistUIButton(this.TutorialButton[2], "OnChangeUnitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
					this.TutorialButton[2].GetComponent<UISprite>().color = Color.white;
					this.UnregistUIButton(this.TutorialButton[0]);
					this.TutorialButton[0].GetComponent<UISprite>().color = Color.gray;
					this.UnregistUIButton(this.TutorialButton[1]);
					this.TutorialButton[1].GetComponent<UISprite>().color = Color.gray;
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask(), null);
				}
				else if (TutorialManager.ppt_id == 9221)
				{
					this.UnregistUIButton(this.TutorialButton[0]);
					this.TutorialButton[0].GetComponent<UISprite>().color = Color.gray;
					this.UnregistUIButton(this.TutorialButton[1]);
					this.TutorialButton[1].GetComponent<UISprite>().color = Color.gray;
					this.UnregistUIButton(this.TutorialButton[2]);
					this.TutorialButton[2].GetComponent<UISprite>().color = Color.gray;
					if (this.DecisionButton != null)
					{
						this.RegistUIButton(this.DecisionButton, "OnDecisionButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
					}
					if (this.DecisionOkButton != null)
					{
						this.RegistUIButton(this.DecisionOkButton, "OnDecisionOkButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
					}
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask(), null);
				}
			});
		}
		else
		{
			this.RegisterUIButtons();
		}
		this.user_data = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		// Rebuilds the working models only when no unit swap is pending. When returning from the
		// unit list, the earlier party_model and slot bindings are kept so the swap can be applied
		// to them.
		if (PartyEditPageController.InChangeUnit == null)
		{
			this.party_model = new PartyModel[5];
			int i = 0;
			// Each stored party is cloned into party_model by position; a stored array longer than
			// five would throw on the fixed five-element array.
			PartyModel[] model = Singleton<DataBase>.Instance.GetModel<PartyModel[]>();
			foreach (PartyModel partyModel in model)
			{
				PartyModel partyModel2 = ScriptableObject.CreateInstance<PartyModel>();
				partyModel2 = partyModel.Clone();
				this.party_model[i] = partyModel2;
				i++;
			}
			int j = 0;
			int k = 0;
			GameObject[] parties = this.Parties;
			foreach (GameObject gameObject2 in parties)
			{
				while (k < 5)
				{
					// Slot controllers are bound to the units of the DataBase array itself, read
					// again for each slot, rather than to party_model. The isEditPage and
					// ShowPartner flags are set before the model.
					Transform transform = gameObject2.transform.GetChild(0).FindChild("Unit_" + (k + 1)).FindChild("Unit_Sprite_BG");
					transform.gameObject.GetComponent<PartySelectBaseController>().ShowPartner = PartyRuntimeModel.Get().ShowPartner;
					transform.gameObject.GetComponent<PartySelectBaseController>().isEditPage = true;
					transform.gameObject.GetComponent<PartySelectBaseController>().model = Singleton<DataBase>.Instance.GetModel<PartyModel[]>()[j].partyUnit[k];
					transform.gameObject.GetComponent<PartySelectBaseController>()._init = false;
					k++;
				}
				j++;
				k = 0;
			}
		}
		this.UpdateChangedUnit();
		this.CheckLeaderAndPartner();
		this.CheckIndex();
		this.JointPartyButton.SetActive(false);
		this.SkillGroup.CachedPageSettings = PartyEditPageController.PageSettings;
		base.RegistUIButton(this.SkillGroup.CloseButton, "OnSkillGroupCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		this.InitPartySkillGroup();
		if (TutorialManager.IsFirstPartySelect())
		{
			this.SkillGroup.FriendSkill.gameObject.SetActive(false);
		}
		// The leader lookup runs 0.1 seconds later and, through initCurrentLeaderAndFriend, keeps
		// retrying every 0.1 seconds until a slot with the bg_leader sprite is found in the shown
		// party.
		Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.1f, delegate
		{
			this.initCurrentLeaderAndFriend();
		});
		// The tutorial greys and disables clear, skill and both arrow buttons so that only the
		// tutorial's chosen slot can be used.
		if (TutorialManager.IsFirstPartySelect())
		{
			if (this.ClearButton != null)
			{
				this.ClearButton.GetComponent<BoxCollider>().enabled = false;
				this.ClearButton.GetComponent<UIButton>().enabled = false;
				this.ClearButton.GetComponentInChildren<UISprite>().color = Color.gray;
				this.ClearButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
			}
			if (this.SkillButton != null)
			{
				this.SkillButton.GetComponent<BoxCollider>().enabled = false;
				this.SkillButton.GetComponent<UIButton>().enabled = false;
				this.SkillButton.GetComponentInChildren<UISprite>().color = Color.gray;
				this.SkillButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
			}
			if (this.LeftButton != null)
			{
				this.LeftButton.GetComponent<BoxCollider>().enabled = false;
				this.LeftButton.GetComponentInChildren<UISprite>().color = Color.gray;
				this.LeftButton.GetComponent<UIButton>().enabled = false;
			}
			if (this.RightButton != null)
			{
				this.RightButton.GetComponent<BoxCollider>().enabled = false;
				this.RightButton.GetComponentInChildren<UISprite>().color = Color.gray;
				this.RightButton.GetComponent<UIButton>().enabled = false;
			}
		}
		this.SetSkillPreferences();
	}

	/// <summary>
	/// Polls until currentLeaderIndex is no longer -1. If the shown party never gets a bg_leader
	/// slot, it keeps rescheduling itself.
	/// </summary>
	private void initCurrentLeaderAndFriend()
	{
		this.GetCurrentLeaderAndFriend();
		if (this.currentLeaderIndex == -1)
		{
			Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.1f, delegate
			{
				this.initCurrentLeaderAndFriend();
			});
		}
	}

	/// <summary>
	/// Jumps to the party remembered when leaving for the party select page. Index 0 needs no jump
	/// because Awake already shows the first party. The call waits one frame and then acts as if
	/// that party's button had been tapped.
	/// </summary>
	private void Start()
	{
		int lastindex = this.GetLastSelectedParty();
		if (lastindex > 0 && Singleton<CoroutineUtility>.Instance != null)
		{
			Singleton<CoroutineUtility>.Instance.WaitOneFrame(delegate
			{
				this.OnPartyButtonClicked(this.PartyButton[lastindex]);
			});
		}
	}

	/// <summary>
	/// When the first-party tutorial starts with unsaved edits, leaving the page saves them through
	/// the decision handler.
	/// </summary>
	private void OnDisable()
	{
		if (TutorialManager.IsFirstPartySelectStart() && PartyEditPageController.needSaveParty)
		{
			this.OnDecisionButtonClicked();
		}
	}

	/// <summary>
	/// The preference stores index plus one, so a missing key gives -1 and a stored 3 gives party
	/// index 2.
	/// </summary>
	public int GetLastSelectedParty()
	{
		return PlayerPrefs.GetInt("LastSelectedParty", 0) - 1;
	}

	/// <summary>
	/// True when the party at the given index has a leader slot holding a real unit (unitMstId
	/// above 0). Indices outside 0 to 4 return false.
	/// </summary>
	public bool CheckPartyNotCleard(int index)
	{
		if (index < 0 || index > 4)
		{
			return false;
		}
		PartyUnitModel[] partyUnit = this.party_model[index].partyUnit;
		foreach (PartyUnitModel partyUnitModel in partyUnit)
		{
			if (partyUnitModel.isLeaderUnit == 1 && partyUnitModel.unitMstId > 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Blocks NGUI input for the given number of seconds, then restores the default layer and the
	/// footer menu layer.
	/// </summary>
	private IEnumerator DisableNguiCameraTemporary(float time)
	{
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		yield return new WaitForSeconds(time);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Blocks both cameras so no further taps land during the switch to the area page for the field
	/// and world stored in BattleSelectedModel.
	/// </summary>
	public void OnMapButtonClicked()
	{
		if (this.MainCamera != null)
		{
			this.MainCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		if (this.Front2DCamera != null)
		{
			this.Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		string pageName = "area_page";
		Singleton<PageSwitchManager>.Instance.SwitchPage(pageName, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(battleSelectedModel.fieldId, battleSelectedModel.worldId, false), null);
	}

	/// <summary>
	/// Pending edits are saved first so they are not lost when the page is cleared. editMode 0 is
	/// stored for the unit top page. When mustSwitchPage is false, the method only saves and
	/// prepares the model.
	/// </summary>
	public void OnUnitTopButtonClicked()
	{
		Debug.Log("needSaveParty:" + PartyEditPageController.needSaveParty);
		if (this.MainCamera != null)
		{
			this.MainCamera.gameObject.SetActive(false);
		}
		if (PartyEditPageController.needSaveParty)
		{
			this.OnDecisionButtonClicked();
		}
		PartyEditRuntimeModel partyEditRuntimeModel = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
		partyEditRuntimeModel.editMode = 0;
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(partyEditRuntimeModel);
		UnitTopPretask unitTopPretask = new UnitTopPretask();
		unitTopPretask.SetUnloadAssetBundleAll(false);
		unitTopPretask.SetUnloadTextureAll(false, false);
		if (this.mustSwitchPage)
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, unitTopPretask, null);
			PageRoot.ClearHistory(true);
		}
	}

	/// <summary>
	/// Ends leader selection and restores buttons before saving. SaveParty then sends nothing if no
	/// slot changed and needSaveParty is false.
	/// </summary>
	public void OnDecisionButtonClicked()
	{
		this.inLeaderChange = false;
		this.EnableButtonAfterLeaderChange();
		this.SaveParty(null);
	}

	/// <summary>
	/// A blocked main camera means another action is in progress, so the tap is ignored. Input is
	/// then blocked for one second. Leader selection starts only when a leader slot is known and
	/// selection is not already active; otherwise only the delayed re-enable is scheduled.
	/// </summary>
	public void OnLeaderChangeButtonClicked()
	{
		if (this.MainCamera != null && this.MainCamera.GetComponent<UICamera>().eventReceiverMask == 1 << Config.LAYER_NONE)
		{
			return;
		}
		this.MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		this.Front2DCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, true);
		if (this.currentLeaderIndex == -1 || this.inLeaderChange)
		{
			base.StartCoroutine(this.EnableCamera(1f));
			return;
		}
		this.inLeaderChange = true;
		this.GetCurrentLeaderAndFriend();
		this.DisableButtonInLeaderChange();
		base.StartCoroutine(this.EnableCamera(1f));
	}

	/// <summary>
	/// Applies the saved name display mode to every UnitStatusBaseController in the scene; -1 means
	/// no mode was ever saved.
	/// </summary>
	public void SetSkillPreferences()
	{
		int @int = PlayerPrefs.GetInt("party_edit_page_preference", -1);
		if (@int == -1)
		{
			return;
		}
		UnitStatusBaseController[] array = UnityEngine.Object.FindObjectsOfType<UnitStatusBaseController>();
		foreach (UnitStatusBaseController unitStatusBaseController in array)
		{
			unitStatusBaseController.showType = (UnitStatusBaseController.ShowNameType)@int;
			unitStatusBaseController.SetNameType(unitStatusBaseController.showType);
		}
	}

	/// <summary>
	/// Any controller in UseSkill mode is advanced one step before RefreshNameType runs. The saved
	/// preference is the mode of whichever controller comes first in the FindObjectsOfType result.
	/// </summary>
	public void OnSkillButtonClicked()
	{
		int num = -1;
		UnitStatusBaseController[] array = UnityEngine.Object.FindObjectsOfType<UnitStatusBaseController>();
		foreach (UnitStatusBaseController unitStatusBaseController in array)
		{
			if (unitStatusBaseController.showType == UnitStatusBaseController.ShowNameType.UseSkill)
			{
				unitStatusBaseController.showType++;
			}
			unitStatusBaseController.RefreshNameType();
			if (num == -1)
			{
				num = (int)unitStatusBaseController.showType;
			}
		}
		PlayerPrefs.SetInt("party_edit_page_preference", num);
	}

	/// <summary>
	/// Input comes back after 0.8 seconds, and Escape is pointed back at the page's return handler.
	/// </summary>
	public void OnSkillPopupReturnButtonClicked()
	{
		this.SkillPopup.SetActive(false);
		base.StartCoroutine(this.EnableCamera(0.8f));
		base.RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, new Action(this.OnReturnButtonClicked));
	}

	/// <summary>
	/// After the delay the main and front cameras get their normal layers back. The footer menu is
	/// restored only when no leader selection is active, so it stays blocked while a leader is
	/// chosen.
	/// </summary>
	private IEnumerator EnableCamera(float time = 0.8f)
	{
		yield return new WaitForSeconds(time);
		if (this.MainCamera != null)
		{
			this.MainCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		if (!this.inLeaderChange)
		{
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		}
		if (this.Front2DCamera != null)
		{
			this.Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_FRONT2D;
		}
	}

	/// <summary>
	/// The argument is written straight into each slot collider's enabled flag across all parties,
	/// so the default true turns them on.
	/// </summary>
	public void DisableAllUnit(bool disable = true)
	{
		GameObject[] parties = this.Parties;
		foreach (GameObject gameObject in parties)
		{
			for (int j = 0; j < 5; j++)
			{
				Transform transform = gameObject.transform.GetChild(0).FindChild("Unit_" + (j + 1)).FindChild("Unit_Sprite_BG");
				transform.gameObject.GetComponent<BoxCollider>().enabled = disable;
			}
		}
	}

	/// <summary>
	/// Tapping the party already shown does nothing. Otherwise input is blocked, the tapped button
	/// is disabled, the panel moves to its index and the label shows index plus one. Example:
	/// Button_Party_3 maps to index 2 and the label is formatted with 3. Input returns after 0.8
	/// seconds.
	/// </summary>
	public void OnPartyButtonClicked(GameObject sender)
	{
		int value = 0;
		this.partyDic.TryGetValue(sender.name, out value);
		int index = this.Panel.GetComponent<SelectorPanel>().Index;
		if (value == index)
		{
			return;
		}
		if (this.MainCamera != null)
		{
			this.MainCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		if (this.Front2DCamera != null)
		{
			this.Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		Debug.Log("selectedIndex " + value + "    currentIndex " + index);
		GameObject[] partyButton = this.PartyButton;
		foreach (GameObject gameObject in partyButton)
		{
			gameObject.GetComponent<UIButton>().isEnabled = true;
		}
		sender.GetComponent<UIButton>().isEnabled = false;
		int partyIndex = 0;
		this.partyDic.TryGetValue(sender.name, out partyIndex);
		this.Panel.GetComponent<SelectorPanel>().GoIndex(partyIndex, false);
		this.CheckIndex();
		this.CurrentPartyLabel.text = string.Format(Daldatra.Localization.getText("text_party_count"), partyIndex + 1);
		base.StartCoroutine(this.EnableCamera(0.8f));
	}

	/// <summary>
	/// Slot colliders stay off until the panel's move callback runs, so a slot cannot be tapped
	/// mid-slide.
	/// </summary>
	public void OnLeftButtonClicked()
	{
		this.setEnebledUnitGridCollider(false);
		this.Panel.GetComponent<SelectorPanel>().GoLeft(delegate
		{
			this.setEnebledUnitGridCollider(true);
		});
		this.CheckIndex();
	}

	public void OnRightButtonClicked()
	{
		this.setEnebledUnitGridCollider(false);
		this.Panel.GetComponent<SelectorPanel>().GoRight(delegate
		{
			this.setEnebledUnitGridCollider(true);
		});
		this.CheckIndex();
	}

	/// <summary>
	/// Toggles the collider on the first child of every slot in every party, not just the shown
	/// one.
	/// </summary>
	private void setEnebledUnitGridCollider(bool enabled)
	{
		GameObject[] parties = this.Parties;
		foreach (GameObject gameObject in parties)
		{
			for (int j = 1; j <= 5; j++)
			{
				Transform child = gameObject.transform.GetChild(0).FindChild("Unit_" + j).GetChild(0);
				child.GetComponent<BoxCollider>().enabled = enabled;
			}
		}
	}

	/// <summary>
	/// A negative index is treated as 0. At index 0 the right button is disabled and at index 4 the
	/// left one. Example: index 2 enables both, sets toggle 2 and labels the party 3. Skills, cost
	/// and leader or clear availability are then refreshed for that party.
	/// </summary>
	public void CheckIndex()
	{
		int num = this.Panel.GetComponent<SelectorPanel>().Index;
		if (num < 0)
		{
			num = 0;
		}
		if (num == 0)
		{
			this.LeftButton.GetComponent<UIButton>().isEnabled = true;
			this.RightButton.GetComponent<UIButton>().isEnabled = false;
			this.RightButton.GetComponent<UIButton>().UpdateColor(false, true);
		}
		else if (num == 4)
		{
			this.LeftButton.GetComponent<UIButton>().isEnabled = false;
			this.RightButton.GetComponent<UIButton>().isEnabled = true;
			this.LeftButton.GetComponent<UIButton>().UpdateColor(false, true);
		}
		else
		{
			this.LeftButton.GetComponent<UIButton>().isEnabled = true;
			this.RightButton.GetComponent<UIButton>().isEnabled = true;
		}
		GameObject[] partyButton = this.PartyButton;
		foreach (GameObject gameObject in partyButton)
		{
			gameObject.GetComponent<UIButton>().isEnabled = true;
		}
		this.PartyButton[num].GetComponent<UIToggle>().value = true;
		this.UpdateSkillStatus(null);
		this.UpdateCost();
		this.CheckUnitNum();
		this.CurrentPartyLabel.text = string.Format(Daldatra.Localization.getText("text_party_count"), num + 1);
		// The tutorial keeps both arrows disabled whatever the index.
		if (TutorialManager.IsFirstPartySelect())
		{
			this.RightButton.GetComponent<UIButton>().isEnabled = false;
			this.LeftButton.GetComponent<UIButton>().isEnabled = false;
		}
	}

	/// <summary>
	/// Ends leader selection. sender is the tapped slot (a Unit_n object) or null when the cloned
	/// return button cancels. Both paths set needSaveParty and leaderChanged for the shown party,
	/// move slots back from TempPanel, destroy the cloned return button and restore the change
	/// buttons, so a cancel still makes the next save send this party.
	/// </summary>
	public void OnLeaderSelect(GameObject sender)
	{
		if (this.MainCamera != null && this.MainCamera.GetComponent<UICamera>().eventReceiverMask == 1 << Config.LAYER_NONE)
		{
			return;
		}
		if (this.MainCamera != null)
		{
			this.MainCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		if (this.Front2DCamera != null)
		{
			this.Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, true);
		PartyEditPageController.needSaveParty = true;
		this.inLeaderChange = false;
		this.EnableButtonAfterLeaderChange();
		if (sender != null)
		{
			// The new leader gets the bg_leader sprite and isLeaderUnit 1, and the old leader gets
			// bg_unit and 0; the sprite name is what GetCurrentLeaderAndFriend reads later.
			GameObject gameObject = sender.transform.FindChild("Unit_Sprite_BG").gameObject;
			gameObject.GetComponent<UISprite>().spriteName = "bg_leader";
			PartySelectBaseController component = gameObject.GetComponent<PartySelectBaseController>();
			component.model.isLeaderUnit = 1;
			component.Init();
			component.EnableLeaderButton();
			this.currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<UISprite>().spriteName = "bg_unit";
			this.currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().model.isLeaderUnit = 0;
			this.currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().Init();
			// Both indices come from the last character of object names: a party named Party_3
			// gives 2 and a slot named Unit_4 gives 3. This works only for single-digit names.
			int index = int.Parse(this.currentLeader.transform.parent.parent.name.Substring(this.currentLeader.transform.parent.parent.name.Length - 1)) - 1;
			int index2 = int.Parse(sender.transform.name.Substring(sender.transform.name.Length - 1)) - 1;
			this.party_model[index].partyUnit[index2].isLeaderUnit = 1;
			this.party_model[index].partyUnit[this.currentLeaderIndex].isLeaderUnit = 0;
			PartySelectBaseController component2 = this.currentFriend.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>();
			UnitStatusBaseController component3 = component2.transform.FindChild("Sprite_Status_Bg").gameObject.GetComponent<UnitStatusBaseController>();
			// The partner's status is capped at the new leader's level. Example: a partner whose
			// original level is 50 under a level 30 leader is shown at level 30, while a level 20
			// partner keeps its own status.
			if (component2.model.originUnitLevel > component.model.unitLevel)
			{
				component3.CorrectUnitStatus(component.model.unitLevel);
				component3.UpdateCorrectStatus();
			}
			else
			{
				component3.UpdateOriginStatus();
			}
		}
		int index3 = this.Panel.GetComponent<SelectorPanel>().Index;
		this.party_model[index3].leaderChanged = 1;
		if (index3 < 0)
		{
			index3 = 0;
		}
		// Slot container of the shown party; slots are found in it by name, so their sibling order
		// after the move back does not matter.
		Transform transform = this.Panel.transform.GetChild(0).FindChild("Party_" + (index3 + 1)).GetChild(0);
		List<Transform> list = new List<Transform>();
		int i = 0;
		// Unit_ children are collected and their leader-select registration and parent collider
		// turned off. Any other child, which is the cloned return button, is destroyed.
		int childCount = this.TempPanel.transform.childCount;
		while (i < childCount)
		{
			Transform transform2 = this.TempPanel.transform.GetChild(i);
			if (transform2.name.StartsWith("Unit_"))
			{
				list.Add(transform2);
				this.UnregistUIButton(transform2.gameObject);
				if (transform2.gameObject.GetComponent<BoxCollider>() != null)
				{
					transform2.gameObject.GetComponent<BoxCollider>().enabled = false;
				}
				transform2.FindChild("Unit_Sprite_BG").gameObject.GetComponent<BoxCollider>().enabled = true;
			}
			else
			{
				UnityEngine.Object.Destroy(transform2.gameObject);
			}
			i++;
		}
		foreach (Transform item in list)
		{
			item.parent = transform;
		}
		this.TempPanel.SetActive(false);
		// Undoes DisableButtonInLeaderChange for every slot: the parent collider is off, the
		// background collider is back on, and the grey tint on the unit sprite returns to white.
		for (int j = 0; j < transform.childCount; j++)
		{
			Transform transform3 = transform.FindChild("Unit_" + (j + 1));
			if (transform3 != null)
			{
				this.UnregistUIButton(transform3.gameObject);
				if (transform3.gameObject.GetComponent<BoxCollider>() != null)
				{
					transform3.gameObject.GetComponent<BoxCollider>().enabled = false;
				}
				transform3.FindChild("Unit_Sprite_BG").gameObject.GetComponent<BoxCollider>().enabled = true;
				Transform transform4 = transform3.FindChild("Unit_Sprite_BG/Unit");
				if (transform4.childCount > 0)
				{
					SpriteRenderer componentInChildren = transform4.GetChild(0).GetComponentInChildren<SpriteRenderer>();
					if (componentInChildren != null)
					{
						componentInChildren.color = Color.white;
					}
				}
			}
		}
		// A change button is hidden when its parent or grandparent is the Unit_Sprite_BG of the
		// friend slot (bg_friend sprite); every other change button is shown again.
		GameObject[] changeUnitButtons = this.ChangeUnitButtons;
		foreach (GameObject gameObject2 in changeUnitButtons)
		{
			GameObject gameObject3 = gameObject2.transform.parent.gameObject;
			if (gameObject3 != null && gameObject3.name != "Unit_Sprite_BG")
			{
				gameObject3 = gameObject3.transform.parent.gameObject;
				if (gameObject3 != null && gameObject3.name == "Unit_Sprite_BG" && gameObject3.GetComponent<UISprite>().spriteName == "bg_friend")
				{
					gameObject2.SetActive(false);
					continue;
				}
			}
			else if (gameObject3 != null && gameObject3.name == "Unit_Sprite_BG" && gameObject3.GetComponent<UISprite>().spriteName == "bg_friend")
			{
				gameObject2.SetActive(false);
				continue;
			}
			gameObject2.SetActive(true);
		}
		this.UpdateSkillStatus(null);
		// Deactivating and reactivating the panel reruns the Unity disable and enable callbacks of
		// its children.
		this.Panel.SetActive(false);
		this.Panel.SetActive(true);
		base.StartCoroutine(this.EnableCamera(0.8f));
	}

	/// <summary>
	/// Opens the unit list to replace the tapped slot's unit. The tap is ignored while input is
	/// blocked. All change buttons are unregistered until CloseSelectionShortPage registers them
	/// again. The context (current party copy, unit, slot index, last-unit and leader flags,
	/// editMode 2) is stored as PartyEditRuntimeModel for the list and for UpdateChangedUnit.
	/// </summary>
	public void OnChangeUnitButtonClicked(GameObject sender)
	{
		if (this.MainCamera.eventReceiverMask == 1 << Config.LAYER_NONE)
		{
			return;
		}
		if (this.MainCamera != null)
		{
			this.MainCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		if (this.Front2DCamera != null)
		{
			this.Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		GameObject[] array = this.ChangeUnitButtons;
		foreach (GameObject changeUnit in array)
		{
			base.UnregistUIButton(changeUnit);
		}
		// The button's grandparent is the slot's Unit_Sprite_BG, and its fourth ancestor is the
		// party's slot container that is searched for the partner.
		PartyEditPageController.InChangeUnit = sender.transform.parent.parent.gameObject;
		foreach (Transform item in sender.transform.parent.parent.parent.parent)
		{
			PartySelectBaseController component = item.GetChild(0).GetComponent<PartySelectBaseController>();
			if (component.model.isPartnerUnit == 1)
			{
				this.InChangePartyPartner = item;
				break;
			}
		}
		PartyEditRuntimeModel partyEditRuntimeModel = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
		partyEditRuntimeModel.CurrentPartyModel = this.party_model[this.Panel.GetComponent<SelectorPanel>().Index];
		partyEditRuntimeModel.CurrentUnitModel = PartyEditPageController.InChangeUnit.GetComponent<PartySelectBaseController>().model;
		// Character 5 of the slot name is its number, so Unit_3 gives index 2.
		partyEditRuntimeModel.SelectUnitIndex = int.Parse(sender.transform.parent.parent.parent.name.Substring(5, 1)) - 1;
		partyEditRuntimeModel.IsLastUnit = this.IsLastUnit();
		partyEditRuntimeModel.IsLeader = ((PartyEditPageController.InChangeUnit.GetComponent<PartySelectBaseController>().model.isLeaderUnit != 1) ? false : true);
		partyEditRuntimeModel.editMode = 2;
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(partyEditRuntimeModel);
		// Each of the three tutorial ppt_id values recognised here moves to the value after it, so
		// the tutorial knows a slot was tapped.
		if (TutorialManager.IsFirstPartySelect())
		{
			if (TutorialManager.ppt_id == 9215)
			{
				TutorialManager.ppt_id = 9216;
			}
			else if (TutorialManager.ppt_id == 9217)
			{
				TutorialManager.ppt_id = 9218;
			}
			else if (TutorialManager.ppt_id == 9219)
			{
				TutorialManager.ppt_id = 9220;
			}
		}
		// Pending edits are saved before leaving so the unit list works from saved data.
		if (PartyEditPageController.needSaveParty)
		{
			this.OnDecisionButtonClicked();
		}
		// The list opens only when a UnitListModel is already stored.
		if (Singleton<DataBase>.Instance.GetModel<UnitListModel>() != null)
		{
			this.OpenSelectionShortPage();
		}
		if (TutorialManager.IsFirstPartySelect() && TutorialManager.ppt_id == 9218)
		{
			TutorialOverlayPageController tutorialOverlayPageController = UnityEngine.Object.FindObjectOfType<TutorialOverlayPageController>();
			tutorialOverlayPageController.Reset();
		}
	}

	/// <summary>
	/// Called when a slot drag starts. It disables every page button and marks the party for saving
	/// as soon as the drag begins, whether or not the order ends up changed.
	/// </summary>
	public void DisableButtonInDrag()
	{
		this.DecisionButton.GetComponent<UIButton>().isEnabled = false;
		this.DecisionButton.GetComponent<UIButton>().UpdateColor(false, true);
		this.ReturnButton.GetComponent<UIButton>().isEnabled = false;
		this.ReturnButton.GetComponent<UIButton>().UpdateColor(false, true);
		this.SkillButton.GetComponent<UIButton>().isEnabled = false;
		this.SkillButton.GetComponent<UIButton>().UpdateColor(false, true);
		this.JointPartyButton.GetComponent<UIButton>().isEnabled = false;
		this.JointPartyButton.GetComponent<UIButton>().UpdateColor(false, true);
		this.ClearButton.GetComponent<UIButton>().isEnabled = false;
		this.ClearButton.GetComponent<UIButton>().UpdateColor(false, true);
		GameObject[] leaderChangeButton = this.LeaderChangeButton;
		foreach (GameObject gameObject in leaderChangeButton)
		{
			gameObject.GetComponent<BoxCollider>().enabled = false;
			gameObject.GetComponent<UIButton>().isEnabled = false;
			gameObject.GetComponent<UIButton>().UpdateColor(false, true);
		}
		GameObject[] partyButton = this.PartyButton;
		foreach (GameObject gameObject2 in partyButton)
		{
			gameObject2.GetComponent<BoxCollider>().enabled = false;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		PartyEditPageController.needSaveParty = true;
	}

	/// <summary>
	/// Reverses DisableButtonInDrag, then CheckIndex reapplies the arrow limits and the rule on
	/// leader and clear buttons for the shown party.
	/// </summary>
	public void EnableButtonAfterDrag()
	{
		this.DecisionButton.GetComponent<UIButton>().isEnabled = true;
		this.DecisionButton.GetComponent<UIButton>().UpdateColor(true, true);
		this.ReturnButton.GetComponent<UIButton>().isEnabled = true;
		this.ReturnButton.GetComponent<UIButton>().UpdateColor(true, true);
		this.SkillButton.GetComponent<UIButton>().isEnabled = true;
		this.SkillButton.GetComponent<UIButton>().UpdateColor(true, true);
		this.JointPartyButton.GetComponent<UIButton>().isEnabled = true;
		this.JointPartyButton.GetComponent<UIButton>().UpdateColor(true, true);
		this.ClearButton.GetComponent<UIButton>().isEnabled = true;
		this.ClearButton.GetComponent<UIButton>().UpdateColor(true, true);
		GameObject[] leaderChangeButton = this.LeaderChangeButton;
		foreach (GameObject gameObject in leaderChangeButton)
		{
			gameObject.GetComponent<BoxCollider>().enabled = true;
			gameObject.GetComponent<UIButton>().isEnabled = true;
			gameObject.GetComponent<UIButton>().UpdateColor(true, true);
		}
		GameObject[] partyButton = this.PartyButton;
		foreach (GameObject gameObject2 in partyButton)
		{
			gameObject2.GetComponent<BoxCollider>().enabled = true;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		this.CheckIndex();
	}

	/// <summary>
	/// Sets up leader selection for the shown party. Slots that hold a unit and are neither leader
	/// nor partner get an up icon, an OnLeaderSelect binding on their parent, a collider on that
	/// parent if it has none, and are moved under TempPanel. Every other slot's unit is tinted
	/// grey. A clone of the return button in TempPanel acts as cancel for taps and Escape.
	/// </summary>
	private void DisableButtonInLeaderChange()
	{
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, true);
		GameObject[] leaderChangeButton = this.LeaderChangeButton;
		foreach (GameObject gameObject in leaderChangeButton)
		{
			gameObject.GetComponent<BoxCollider>().enabled = false;
			gameObject.GetComponent<UIButton>().isEnabled = false;
			gameObject.GetComponent<UIButton>().UpdateColor(false, true);
		}
		this.SkillButton.GetComponent<UIButton>().isEnabled = false;
		this.SkillButton.GetComponent<UIButton>().UpdateColor(false, true);
		this.JointPartyButton.GetComponent<UIButton>().isEnabled = false;
		this.JointPartyButton.GetComponent<UIButton>().UpdateColor(false, true);
		this.ClearButton.GetComponent<UIButton>().isEnabled = false;
		this.ClearButton.GetComponent<UIButton>().UpdateColor(false, true);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		GameObject gameObject2 = UnityEngine.Object.Instantiate(this.ReturnButton, this.ReturnButton.transform.position, this.ReturnButton.transform.rotation) as GameObject;
		gameObject2.transform.parent = this.TempPanel.transform;
		gameObject2.transform.localScale = new Vector3(1f, 1f, 1f);
		base.RegistUIButton(gameObject2, "OnReturnButtonInLeaderChangeClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		base.RegistNativeButton(gameObject2, NativeButtonUtility.buttonType.Escape, new Action(this.OnReturnButtonInLeaderChangeClicked));
		this.ReturnButton.GetComponent<UIButton>().isEnabled = false;
		this.ReturnButton.GetComponent<UIButton>().UpdateColor(false, true);
		if (this.DecisionButton != null)
		{
			this.DecisionButton.GetComponent<UIButton>().isEnabled = false;
			this.DecisionButton.GetComponent<UIButton>().UpdateColor(false, true);
		}
		int index = this.Panel.GetComponent<SelectorPanel>().Index;
		for (int j = 0; j < 5; j++)
		{
			Transform transform = this.Parties[index].transform.GetChild(0).FindChild("Unit_" + (j + 1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = transform.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0 && model.isLeaderUnit == 0)
			{
				this.UpIcons[j].SetActive(true);
				base.RegistUIButton(transform.parent.gameObject, "OnLeaderSelect", UIButtonMessage.Trigger.OnClick, 0.5f, null);
				BoxCollider boxCollider = transform.parent.gameObject.GetComponent<BoxCollider>();
				if (boxCollider == null)
				{
					boxCollider = transform.parent.gameObject.AddComponent<BoxCollider>();
					boxCollider.size = new Vector3(166f, 315f, 1f);
					boxCollider.center = new Vector3(0f, 55f, 0f);
				}
				boxCollider.enabled = true;
				transform.parent.parent = this.TempPanel.transform;
			}
			else
			{
				Transform transform2 = transform.FindChild("Unit");
				if (transform2.childCount > 0)
				{
					SpriteRenderer componentInChildren = transform2.GetChild(0).GetComponentInChildren<SpriteRenderer>();
					if (componentInChildren != null)
					{
						componentInChildren.color = Color.gray;
					}
				}
			}
			transform.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
		this.TempPanel.SetActive(true);
		// Both currentLeaderIndex and currentFriendIndex must be valid slot positions here; -1
		// would be out of range for UpIcons.
		this.UpIcons[this.currentLeaderIndex].SetActive(false);
		this.UpIcons[this.currentFriendIndex].SetActive(false);
		this.LeftButton.GetComponent<UIButton>().isEnabled = false;
		this.RightButton.GetComponent<UIButton>().isEnabled = false;
		GameObject[] partyButton = this.PartyButton;
		foreach (GameObject gameObject3 in partyButton)
		{
			gameObject3.GetComponent<BoxCollider>().enabled = false;
		}
		GameObject[] changeUnitButtons = this.ChangeUnitButtons;
		foreach (GameObject obj in changeUnitButtons)
		{
			obj.SetActive(false);
		}
	}

	/// <summary>
	/// Cancelling goes through OnLeaderSelect with no sender, which restores the layout without
	/// moving the leader flag.
	/// </summary>
	private void OnReturnButtonInLeaderChangeClicked()
	{
		this.OnLeaderSelect(null);
	}

	/// <summary>
	/// Undoes DisableButtonInLeaderChange and DisableButtonInDrag. Both arrows are enabled whatever
	/// the index, Escape is pointed back at the return handler and all up icons are hidden.
	/// </summary>
	private void EnableButtonAfterLeaderChange()
	{
		GameObject[] leaderChangeButton = this.LeaderChangeButton;
		foreach (GameObject gameObject in leaderChangeButton)
		{
			gameObject.GetComponent<BoxCollider>().enabled = true;
			gameObject.GetComponent<UIButton>().isEnabled = true;
			gameObject.GetComponent<UIButton>().UpdateColor(true, true);
		}
		this.SkillButton.GetComponent<UIButton>().isEnabled = true;
		this.SkillButton.GetComponent<UIButton>().UpdateColor(true, true);
		this.JointPartyButton.GetComponent<UIButton>().isEnabled = true;
		this.JointPartyButton.GetComponent<UIButton>().UpdateColor(true, true);
		this.ClearButton.GetComponent<UIButton>().isEnabled = true;
		this.ClearButton.GetComponent<UIButton>().UpdateColor(true, true);
		this.ReturnButton.GetComponent<UIButton>().isEnabled = true;
		this.ReturnButton.GetComponent<UIButton>().UpdateColor(true, true);
		if (this.DecisionButton != null)
		{
			this.DecisionButton.GetComponent<UIButton>().isEnabled = true;
			this.DecisionButton.GetComponent<UIButton>().UpdateColor(true, true);
		}
		this.LeftButton.GetComponent<UIButton>().isEnabled = true;
		this.RightButton.GetComponent<UIButton>().isEnabled = true;
		GameObject[] partyButton = this.PartyButton;
		foreach (GameObject gameObject2 in partyButton)
		{
			gameObject2.GetComponent<BoxCollider>().enabled = true;
		}
		GameObject[] upIcons = this.UpIcons;
		foreach (GameObject obj in upIcons)
		{
			obj.SetActive(false);
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		base.RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, new Action(this.OnReturnButtonClicked));
	}

	/// <summary>
	/// Finds the leader and friend slots of the shown party from their background sprite names, not
	/// from model flags. If none is found, the fields keep their earlier values.
	/// </summary>
	private void GetCurrentLeaderAndFriend()
	{
		int index = this.Panel.GetComponent<SelectorPanel>().Index;
		Transform transform = this.Panel.transform.GetChild(0).FindChild("Party_" + (index + 1)).GetChild(0);
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform transform2 = transform.FindChild("Unit_" + (i + 1));
			string spriteName = transform2.FindChild("Unit_Sprite_BG").gameObject.GetComponent<UISprite>().spriteName;
			if ("bg_leader".Equals(spriteName))
			{
				this.currentLeaderIndex = i;
				this.currentLeader = transform2.gameObject;
			}
			else if ("bg_friend".Equals(spriteName))
			{
				this.currentFriendIndex = i;
				this.currentFriend = transform2.gameObject;
			}
		}
	}

	/// <summary>
	/// Clears the leader and friend skill labels and fills them from party_model for the shown
	/// party. The friend skill is shown only when ShowPartner is set; a non-friend partner shows a
	/// message instead. SkillGroup gets the same text without line breaks. When currentParty is
	/// given, the partner's status is also capped at the leader's level; every call in this class
	/// passes null.
	/// </summary>
	public void UpdateSkillStatus(Transform currentParty = null)
	{
		int index = this.Panel.GetComponent<SelectorPanel>().Index;
		if (index < 0)
		{
			index = 0;
		}
		int num = 0;
		PartyUnitModel partyUnitModel = null;
		this.LeaderSkillName.text = string.Empty;
		this.LeaderSkillStatement.text = string.Empty;
		this.SkillGroup.LeaderSkillTitleString = string.Empty;
		this.SkillGroup.LeaderSkillStatementString = string.Empty;
		this.FriendSkillName.text = string.Empty;
		this.FriendSkillStatement.text = string.Empty;
		this.SkillGroup.FriendSkillTitleString = string.Empty;
		this.SkillGroup.FriendSkillStatementString = string.Empty;
		PartyUnitModel[] partyUnit = this.party_model[index].partyUnit;
		foreach (PartyUnitModel partyUnitModel2 in partyUnit)
		{
			if (partyUnitModel2.isLeaderUnit == 1)
			{
				this.LeaderSkillName.text = partyUnitModel2.leaderSkillName;
				this.SkillGroup.LeaderSkillTitleString = this.LeaderSkillName.text;
				// A null statement leaves the cleared empty text in place.
				if (partyUnitModel2.leaderSkillStatement != null)
				{
					this.LeaderSkillStatement.text = UILabelUtility.ReplaceNewLine(partyUnitModel2.leaderSkillStatement, "nl");
					this.SkillGroup.LeaderSkillStatementString = this.LeaderSkillStatement.text.Replace(Environment.NewLine, string.Empty);
				}
				num = partyUnitModel2.unitLevel;
			}
			if (partyUnitModel2.isPartnerUnit == 1 && PartyRuntimeModel.Get().ShowPartner)
			{
				if (PartyRuntimeModel.Get().isFriend)
				{
					this.FriendSkillName.text = partyUnitModel2.leaderSkillName;
					this.SkillGroup.FriendSkillTitleString = this.FriendSkillName.text;
					if (partyUnitModel2.leaderSkillStatement != null)
					{
						this.FriendSkillStatement.text = UILabelUtility.ReplaceNewLine(partyUnitModel2.leaderSkillStatement, "nl");
						this.SkillGroup.FriendSkillStatementString = this.FriendSkillStatement.text.Replace(Environment.NewLine, string.Empty);
					}
				}
				else
				{
					this.FriendSkillName.text = Daldatra.Localization.getText("msg_nonfriend_no_skill");
					this.SkillGroup.FriendSkillTitleString = this.FriendSkillName.text;
				}
				partyUnitModel = partyUnitModel2;
			}
		}
		if (currentParty != null && num > 0 && partyUnitModel != null)
		{
			foreach (Transform item in currentParty)
			{
				PartyUnitModel model = item.transform.GetChild(0).GetComponent<PartySelectBaseController>().model;
				if (model != null && model.isPartnerUnit == 1)
				{
					UnitStatusBaseController component = item.transform.GetChild(0).FindChild("Sprite_Status_Bg").GetComponent<UnitStatusBaseController>();
					if (model.originUnitLevel > num)
					{
						component.CorrectUnitStatus(num);
						component.UpdateCorrectStatus();
					}
					else
					{
						component.UpdateOriginStatus();
					}
				}
			}
		}
	}

	/// <summary>
	/// Sums the deckCost of every non-partner slot in the shown party against the user's limit.
	/// Example: costs 12, 8 and 10 with a limit of 45 show 30/45.
	/// </summary>
	public void UpdateCost()
	{
		int num = 0;
		int num2 = this.Panel.GetComponent<SelectorPanel>().Index;
		if (num2 < 0)
		{
			num2 = 0;
		}
		for (int i = 0; i < 5; i++)
		{
			Transform transform = this.Parties[num2].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = transform.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.isPartnerUnit != 1)
			{
				num += model.deckCost;
			}
		}
		this.CostLabel.text = string.Format("{0}/{1}", num, this.user_data.deckCost);
	}

	/// <summary>
	/// Checks the pending swap against the cost limit. Slots that are the partner, or that share
	/// the replaced unit's unitMstId, are left out, and the picked unit's master cost is added.
	/// Example: other slots total 30, the new unit costs 15, limit 42: 45 is over the limit. When
	/// over, the stored PartyEditRuntimeModel is set to null before UpdateChangedUnit reads it. The
	/// popup opens after 0.3 seconds and input is blocked one second later.
	/// </summary>
	private void CheckCost()
	{
		int num = 0;
		int num2 = this.Panel.GetComponent<SelectorPanel>().Index;
		if (num2 < 0)
		{
			num2 = 0;
		}
		for (int i = 0; i < 5; i++)
		{
			Transform transform = this.Parties[num2].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = transform.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.isPartnerUnit != 1 && PartyEditPageController.InChangeUnit != null && PartyEditPageController.InChangeUnit.GetComponent<PartySelectBaseController>().model.unitMstId != model.unitMstId)
			{
				num += model.deckCost;
			}
		}
		PartyEditRuntimeModel model2 = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
		if (model2 != null && model2.UnitModel != null && model2.UnitModel.unitMstId > 0)
		{
			num += model2.UnitModel.unitMst.deckCost;
		}
		if (num > this.user_data.deckCost)
		{
			Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(null);
			Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.3f, delegate
			{
				Singleton<CoroutineUtility>.Instance.WaitAndExecute(1f, delegate
				{
					this.MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
					this.Front2DCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
				});
				this.DecisionPopupWindow.SetActive(true);
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
				this.DecisionLabel.text = Daldatra.Localization.getText("text_13_646");
			});
		}
	}

	/// <summary>
	/// Opens the joint party edit page, passing 1 to its pretask.
	/// </summary>
	public void OnJointPartyButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("joint_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new JointPartyEditPagePretask(1), null);
	}

	/// <summary>
	/// Input stays blocked until the popup's Yes or No handler restores it. The message differs
	/// when at most one party has members, because the leader is then kept. Escape is pointed at
	/// No.
	/// </summary>
	public void OnClearButtonClicked()
	{
		this.MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		this.Front2DCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		bool flag = this.IsOnlyOneParty();
		if (flag)
		{
			this.ClearLabel.text = string.Format(Daldatra.Localization.getText("msg_remove_party_members"), Environment.NewLine, Environment.NewLine);
		}
		else
		{
			this.ClearLabel.text = string.Format(Daldatra.Localization.getText("msg_clear_selected_party"), Environment.NewLine);
		}
		this.ClearPopupWindow.SetActive(true);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		base.RegistNativeButton(this.ClearPopupWindow, NativeButtonUtility.buttonType.Escape, new Action(this.OnClearNoButtonClicked));
	}

	/// <summary>
	/// In the tutorial, closing this popup finishes the group tutorial: the status is set to
	/// FirstQuestStart and, once the server replies, the area page for field 1 and world 1 is
	/// loaded. Otherwise input is simply restored.
	/// </summary>
	public void OnDecisionOkButtonClicked()
	{
		this.DecisionPopupWindow.SetActive(false);
		if (TutorialManager.IsFirstPartySelect())
		{
			FlurryManager.Instance.LogEvent("Completed Group tutorial");
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstQuestStart, delegate(APIRequestBase api)
			{
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate
				{
					Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1, false), null);
				}, PageSwitchManager.Effect.None);
			});
		}
		else
		{
			this.MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			this.Front2DCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		}
	}

	/// <summary>
	/// Empties the shown party. Each slot except the partner, and except the leader when at most
	/// one party has members, gets a fresh model that keeps only its detail id, order and the two
	/// flags. That unit's includeParty is set to false. Example: with three filled parties the
	/// leader slot is emptied too but keeps isLeaderUnit 1. Every slot's leader-change button is
	/// then disabled.
	/// </summary>
	public void OnClearYesButtonClicked()
	{
		int num = this.Panel.GetComponent<SelectorPanel>().Index;
		int i = 0;
		if (num < 0)
		{
			num = 0;
		}
		bool flag = this.IsOnlyOneParty();
		for (; i < 5; i++)
		{
			Transform transform = this.Parties[num].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG");
			PartySelectBaseController component = transform.gameObject.GetComponent<PartySelectBaseController>();
			PartyUnitModel model = component.model;
			if ((!flag || model.isLeaderUnit != 1) && model.isPartnerUnit != 1)
			{
				PartyUnitModel partyUnitModel = ScriptableObject.CreateInstance<PartyUnitModel>();
				partyUnitModel.partyDetailDataId = model.partyDetailDataId;
				partyUnitModel.unitOrder = model.unitOrder;
				partyUnitModel.isPartnerUnit = model.isPartnerUnit;
				partyUnitModel.isLeaderUnit = model.isLeaderUnit;
				component.model = partyUnitModel;
				component.Init();
				this.party_model[num].partyUnit[i] = partyUnitModel;
				UnitSimpleModel unitSimpleModel = UnitSimpleModel.GetByUnitDataId(model.unitDataId);
				if (unitSimpleModel != null)
				{
					unitSimpleModel.includeParty = false;
				}
			}
			else if (flag && model.isLeaderUnit == 1)
			{
				this.party_model[num].partyUnit[i] = model;
			}
			GameObject gameObject = transform.FindChild("Button_Leader_Change").gameObject;
			if (gameObject != null)
			{
				gameObject.GetComponent<UIButton>().isEnabled = false;
				gameObject.GetComponent<UIButton>().UpdateColor(false, true);
			}
		}
		this.UpdateCost();
		this.CheckUnitNum();
		this.UpdateSkillStatus(null);
		this.ClearPopupWindow.SetActive(false);
		PartyEditPageController.needSaveParty = true;
		base.StartCoroutine(this.EnableCamera(0.8f));
	}

	public void OnClearNoButtonClicked()
	{
		this.ClearPopupWindow.SetActive(false);
		base.RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, new Action(this.OnReturnButtonClicked));
		base.StartCoroutine(this.EnableCamera(0.8f));
	}

	/// <summary>
	/// Counts parties with at least one non-partner slot whose unitDataId is non-zero. Fewer than
	/// two, including zero, returns true.
	/// </summary>
	private bool IsOnlyOneParty()
	{
		int num = 0;
		GameObject[] parties = this.Parties;
		foreach (GameObject gameObject in parties)
		{
			for (int j = 0; j < 5; j++)
			{
				Transform transform = gameObject.transform.GetChild(0).FindChild("Unit_" + (j + 1)).FindChild("Unit_Sprite_BG");
				PartySelectBaseController component = transform.gameObject.GetComponent<PartySelectBaseController>();
				if (component.model.unitDataId != 0 && component.model.isPartnerUnit != 1)
				{
					num++;
					break;
				}
			}
		}
		Debug.Log("PartyNum:" + num);
		if (num >= 2)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Applies the unit chosen on the unit list to InChangeUnit, after CheckCost has had a chance
	/// to cancel it. A slot that was the leader (bg_leader sprite) is remembered. If the shown
	/// party had no non-partner unit, the picked unit becomes the leader.
	/// </summary>
	private void UpdateChangedUnit()
	{
		if (PartyEditPageController.InChangeUnit != null)
		{
			this.CheckCost();
			bool flag = false;
			if (PartyEditPageController.InChangeUnit.GetComponent<UISprite>().spriteName.Equals("bg_leader"))
			{
				flag = true;
			}
			PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
			bool flag2 = false;
			if (model != null && model.UnitModel != null && model.UnitModel.unitMstId > 0 && this.IsPartyEmpty())
			{
				flag2 = true;
				this.GetCurrentLeaderAndFriend();
				PartyEditPageController.InChangeUnit.GetComponent<UISprite>().spriteName = "bg_leader";
				PartyEditPageController.InChangeUnit.GetComponent<PartySelectBaseController>().model.isLeaderUnit = 1;
				this.currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<UISprite>().spriteName = "bg_unit";
				this.currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().model.isLeaderUnit = 0;
				this.currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().Init();
			}
			if (model != null && model.UnitModel != null)
			{
				PartySelectBaseController component = PartyEditPageController.InChangeUnit.GetComponent<PartySelectBaseController>();
				PartyUnitModel model2 = component.model;
				// Picking a different unit copies it into the party copy through updateData.
				// Picking the unit already in the slot replaces the party entry with an empty
				// model that keeps only the detail id and order.
				if (model.CurrentPartyModel.partyUnit[model.SelectUnitIndex].unitDataId != model.UnitModel.unitDataId)
				{
					model.CurrentPartyModel.partyUnit[model.SelectUnitIndex].updateData(model, flag2);
				}
				else
				{
					PartyUnitModel partyUnitModel = ScriptableObject.CreateInstance<PartyUnitModel>();
					partyUnitModel.partyDetailDataId = model2.partyDetailDataId;
					partyUnitModel.unitOrder = model2.unitOrder;
					model.CurrentPartyModel.partyUnit[model.SelectUnitIndex] = partyUnitModel;
				}
				component.model = ScriptableObject.CreateInstance<PartyUnitModel>();
				component.model.unitMstId = model.UnitModel.unitMstId;
				component.model.unitDataId = model.UnitModel.unitDataId;
				// Stats affected by materia are used when they report hp above 0; otherwise the
				// unit's base stats are used.
				if (model.UnitModel.materiaEffectedUnitData != null && model.UnitModel.materiaEffectedUnitData.hp > 0)
				{
					component.model.hp = model.UnitModel.materiaEffectedUnitData.hp;
					component.model.attack = model.UnitModel.materiaEffectedUnitData.attack;
					component.model.defense = model.UnitModel.materiaEffectedUnitData.defense;
				}
				else
				{
					component.model.hp = model.UnitModel.hp;
					component.model.attack = model.UnitModel.attack;
					component.model.defense = model.UnitModel.defense;
				}
				component.model.unitLevel = model.UnitModel.unitLevel;
				component.model.unitUniqueId = model.UnitModel.unitMst.unitUniqueId;
				component.model.name = model.UnitModel.unitMst.name;
				component.model.shortName = model.UnitModel.unitMst.shortName;
				component.model.teamName = model.UnitModel.unitMst.teamName;
				component.model.jobName = model.UnitModel.unitMst.jobName;
				component.model.assetName = model.UnitModel.unitMst.assetName;
				component.model.img = model.UnitModel.unitMst.img;
				component.model.attribute = model.UnitModel.unitMst.attribute;
				component.model.rarity = model.UnitModel.unitMst.rarity;
				component.model.deckCost = model.UnitModel.unitMst.deckCost;
				component.model.battleType = model.UnitModel.unitMst.battleType;
				component.model.jobType = model.UnitModel.unitMst.jobType;
				component.model.moveType = model.UnitModel.unitMst.moveType;
				component.model.leaderSkillName = model.UnitModel.unitMst.leaderSkill.name;
				component.model.leaderSkillStatement = model.UnitModel.unitMst.leaderSkill.statement;
				component.model.limitBreakLevel = model.UnitModel.limitBreakLevel;
				if (flag2)
				{
					component.model.isLeaderUnit = 1;
				}
				else
				{
					component.model.isLeaderUnit = ((!model.IsLeader) ? 0 : 1);
				}
				component.model.partyDetailDataId = model2.partyDetailDataId;
				component.model.unitOrder = model2.unitOrder;
				component.Init();
				// A new leader caps the partner's status at its level, in the same way as
				// OnLeaderSelect.
				if (model.IsLeader)
				{
					UnitStatusBaseController component2 = this.InChangePartyPartner.transform.GetChild(0).FindChild("Sprite_Status_Bg").GetComponent<UnitStatusBaseController>();
					if (component2 != null && component2.model.isPartnerUnit == 1)
					{
						if (component2.model.originUnitLevel > model.UnitModel.unitLevel)
						{
							component2.CorrectUnitStatus(model.UnitModel.unitLevel);
							component2.UpdateCorrectStatus();
						}
						else
						{
							component2.UpdateOriginStatus();
						}
					}
				}
			}
			// A unitMstId of 0 on a slot that was the leader removes it, so another unit is made
			// leader.
			if (model != null && model.UnitModel != null && model.UnitModel.unitMstId == 0 && flag)
			{
				this.MakeAnotherLeader();
			}
		}
		// Cleared on every path so the next OnEnable rebuilds the models from storage.
		PartyEditPageController.InChangeUnit = null;
		this.CheckIndex();
	}

	/// <summary>
	/// Builds five PartyModels from the slot controllers' models, with unitOrder set to slot
	/// position. A party is marked changed and saveBattle when any slot's unitDataId differs from
	/// the stored party or its leaderChanged flag is 1. Unchanged parties are sent with an empty
	/// five-element unit array. Nothing is sent when no party changed and needSaveParty is false.
	/// Without a callback, OnReceivePartiesInfo stores the result.
	/// </summary>
	public void SaveParty(Action<PartyRes> onFinish = null)
	{
		this.CheckIndex();
		PartyModel[] array = new PartyModel[5];
		int i = 0;
		int num = 0;
		int num2 = 0;
		GameObject[] parties = this.Parties;
		foreach (GameObject gameObject in parties)
		{
			array[i] = ScriptableObject.CreateInstance<PartyModel>();
			array[i].partyDataId = this.party_model[i].partyDataId;
			array[i].partyName = "Party" + i;
			array[i].partyUnit = new PartyUnitModel[5];
			while (num < 5)
			{
				array[i].partyUnit[num] = ScriptableObject.CreateInstance<PartyUnitModel>();
				Transform transform = gameObject.transform.GetChild(0).FindChild("Unit_" + (num + 1)).FindChild("Unit_Sprite_BG");
				array[i].partyUnit[num] = transform.gameObject.GetComponent<PartySelectBaseController>().model;
				array[i].partyUnit[num].unitOrder = num;
				if (Singleton<DataBase>.Instance.GetModel<PartyModel[]>()[i].partyUnit[num].unitDataId != array[i].partyUnit[num].unitDataId || this.party_model[i].leaderChanged == 1)
				{
					num2++;
					array[i].partyChanged = 1;
					array[i].saveBattle = 1;
					// Marks the stored unit list with needGetApi whenever a party changes.
					Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi = true;
				}
				num++;
			}
			if (array[i].partyChanged != 1)
			{
				array[i].partyUnit = new PartyUnitModel[5];
			}
			i++;
			num = 0;
		}
		if (num2 <= 0 && !PartyEditPageController.needSaveParty)
		{
			return;
		}
		if (onFinish == null)
		{
			onFinish = new Action<PartyRes>(this.OnReceivePartiesInfo);
		}
		SavePartiesReq param = new SavePartiesReq(array);
		MsgPackDataAPI api = MsgPackDataAPI.CreatePostConnection<SavePartiesReq, PartyRes>("/party/saveParties", param, onFinish);
		Singleton<APIManager>.Instance.StartConnection(api);
	}

	/// <summary>
	/// Same comparison as SaveParty, but it ignores needSaveParty and continues to the party select
	/// page. If something changed, it goes there only after the server replies through
	/// GoToPartySelect. Otherwise it switches right away. Any loaded party_select_page is destroyed
	/// first so the additive load builds it anew.
	/// </summary>
	private void WaitSaveParty()
	{
		this.CheckIndex();
		PartyModel[] array = new PartyModel[5];
		int i = 0;
		int num = 0;
		int num2 = 0;
		GameObject[] parties = this.Parties;
		foreach (GameObject gameObject in parties)
		{
			array[i] = ScriptableObject.CreateInstance<PartyModel>();
			array[i].partyDataId = this.party_model[i].partyDataId;
			array[i].partyName = "Party" + i;
			array[i].partyUnit = new PartyUnitModel[5];
			while (num < 5)
			{
				array[i].partyUnit[num] = ScriptableObject.CreateInstance<PartyUnitModel>();
				Transform transform = gameObject.transform.GetChild(0).FindChild("Unit_" + (num + 1)).FindChild("Unit_Sprite_BG");
				array[i].partyUnit[num] = transform.gameObject.GetComponent<PartySelectBaseController>().model;
				array[i].partyUnit[num].unitOrder = num;
				if (Singleton<DataBase>.Instance.GetModel<PartyModel[]>()[i].partyUnit[num].unitDataId != array[i].partyUnit[num].unitDataId || this.party_model[i].leaderChanged == 1)
				{
					num2++;
					array[i].partyChanged = 1;
					array[i].saveBattle = 1;
				}
				num++;
			}
			if (array[i].partyChanged != 1)
			{
				array[i].partyUnit = new PartyUnitModel[5];
			}
			i++;
			num = 0;
		}
		if (num2 > 0)
		{
			SavePartiesReq param = new SavePartiesReq(array);
			MsgPackDataAPI api = MsgPackDataAPI.CreatePostConnection<SavePartiesReq, PartyRes>("/party/saveParties", param, new Action<PartyRes>(this.GoToPartySelect));
			Singleton<APIManager>.Instance.StartConnection(api);
			return;
		}
		PageRoot page = Singleton<PageLoader>.Instance.GetPage("party_select_page");
		if (page != null)
		{
			Singleton<PageLoader>.Instance.DestroyPage("party_select_page");
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("party_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Additional, new PartySelectPagePretask(PartyRuntimeModel.Get().Uid, PartyRuntimeModel.Get().UnitDataId), null);
	}

	/// <summary>
	/// On success the returned parties replace the stored ones, the save flag is cleared and the
	/// party select page is reloaded. On failure only a warning is logged and input is restored, so
	/// the user stays on this page.
	/// </summary>
	private void GoToPartySelect(PartyRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<PartyModel[]>(res.partyList);
			PartyEditPageController.needSaveParty = false;
			PageRoot page = Singleton<PageLoader>.Instance.GetPage("party_select_page");
			if (page != null)
			{
				Singleton<PageLoader>.Instance.DestroyPage("party_select_page");
			}
			Singleton<PageSwitchManager>.Instance.SwitchPage("party_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Additional, new PartySelectPagePretask(PartyRuntimeModel.Get().Uid, PartyRuntimeModel.Get().UnitDataId), null);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			if (this.MainCamera != null)
			{
				this.MainCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			if (this.Front2DCamera != null)
			{
				this.Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_FRONT2D;
			}
		}
	}

	/// <summary>
	/// Stores the returned parties and clears needSaveParty only on success; on failure the flag
	/// stays set so a later save tries again.
	/// </summary>
	private void OnReceivePartiesInfo(PartyRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<PartyModel[]>(res.partyList);
			PartyEditPageController.needSaveParty = false;
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// Pops page history to decide where to go back. The tutorial overlay counts as
	/// party_select_page, and edit, detail and similar sub-pages are skipped. Example: popping
	/// unit_detail_page, then party_edit_page, then quest_selection_page returns to quest
	/// selection. Leaving for any page other than party select or enhancement base selection with
	/// unsaved edits saves through OnUnitTopButtonClicked without switching. An empty history
	/// restores input and stays.
	/// </summary>
	public void OnReturnButtonClicked()
	{
		if (string.IsNullOrEmpty(PageRoot.PeekHistory()))
		{
			return;
		}
		Debug.Log("needSaveParty:" + PartyEditPageController.needSaveParty);
		this.SkillGroup.CachedPageSettings = 0;
		PartyEditPageController.PageSettings = 0;
		string text = PageRoot.PopHistory(false);
		if (text == "tutorial_overlay_page")
		{
			text = "party_select_page";
		}
		while (text != null && (text.Equals("party_card_selection_page") || text.Equals("party_edit_page") || text.Equals("login_bonus_list_page") || text.Equals("unit_sort_page") || text.Equals("unit_detail_page") || text.Equals("unit_sale_page")))
		{
			text = PageRoot.PopHistory(false);
		}
		if (text != null && text.Equals("unit_top_page"))
		{
			this.OnUnitTopButtonClicked();
			return;
		}
		if (text != null && !text.Equals("party_select_page") && !text.Equals("enhancement_base_card_selection_page") && PartyEditPageController.needSaveParty)
		{
			this.mustSwitchPage = false;
			this.OnUnitTopButtonClicked();
		}
		if (this.MainCamera != null)
		{
			this.MainCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		if (this.Front2DCamera != null)
		{
			this.Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		if (text == null)
		{
			if (this.MainCamera != null)
			{
				this.MainCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			if (this.Front2DCamera != null)
			{
				this.Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_FRONT2D;
			}
			return;
		}
		else if (text.Equals("party_select_page"))
		{
			// The shown index, clamped to 0..4, is stored plus one so that Start can reopen this
			// party next time.
			int a = Mathf.Clamp(this.Panel.GetComponent<SelectorPanel>().Index, 0, 4);
			PlayerPrefs.SetInt("LastSelectedParty", a + 1);
			PlayerPrefs.Save();
			this.WaitSaveParty();
		}
		else
		{
			// Each recognised page gets its pretask. Quest selection without a battle model falls
			// back to the home page. Any other page switches with a null task.
			ConnectionTask task = null;
			BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
			switch (text)
			{
			case "evolution_base_card_selection_page":
				task = new EvolutionPagePretask();
				break;
			case "enhancement_base_card_selection_page":
				task = new EnhancementPagePretask();
				break;
			case "evolution_material_page":
				task = new EvolutionMaterialPagePretask();
				break;
			case "quest_selection_page":
				if (battleSelectedModel != null)
				{
					task = new QuestSelectionPagePretask(battleSelectedModel.areaId, false, 0);
				}
				else
				{
					text = "home_page";
					task = new HomePagePretask(true);
				}
				break;
			case "area_page":
				task = new AreaPagePretask(battleSelectedModel.fieldId, battleSelectedModel.worldId, false);
				break;
			case "enhancement_page":
				task = new EnhancementPagePretask();
				task.SetUnloadAssetBundleAll(false);
				break;
			}
			Singleton<PageSwitchManager>.Instance.SwitchPage(text, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, task, null);
		}
		PageRoot.PopHistory(true);
	}

	/// <summary>
	/// Gives every party a leader and a partner when it has none. The leader is set first, so the
	/// partner search skips it. Example: with no flags set, slot 0 becomes leader and slot 1
	/// partner.
	/// </summary>
	private void CheckLeaderAndPartner()
	{
		GameObject[] parties = this.Parties;
		foreach (GameObject gameObject in parties)
		{
			if (this.IsNoLeader(gameObject))
			{
				this.CreateLeader(gameObject);
			}
			if (this.IsNoPartner(gameObject))
			{
				this.CreatePartner(gameObject);
			}
		}
	}

	private void CreateLeader(GameObject Party)
	{
		for (int i = 0; i < 5; i++)
		{
			PartySelectBaseController component = Party.transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG")
				.gameObject.GetComponent<PartySelectBaseController>();
			if (component.model.isPartnerUnit != 1)
			{
				component.model.isLeaderUnit = 1;
				component.Init();
				break;
			}
		}
		// The tagged leader-change buttons are searched again after Init.
		this.LeaderChangeButton = GameObject.FindGameObjectsWithTag("LeaderChangeButton");
	}

	private void CreatePartner(GameObject Party)
	{
		for (int i = 0; i < 5; i++)
		{
			PartySelectBaseController component = Party.transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG")
				.gameObject.GetComponent<PartySelectBaseController>();
			if (component.model.isLeaderUnit != 1)
			{
				component.model.isPartnerUnit = 1;
				component.Init();
				break;
			}
		}
	}

	private bool IsNoLeader(GameObject Party)
	{
		for (int i = 0; i < 5; i++)
		{
			if (Party.transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG")
				.gameObject.GetComponent<PartySelectBaseController>().model.isLeaderUnit == 1)
			{
				return false;
			}
		}
		return true;
	}

	private bool IsNoPartner(GameObject Party)
	{
		for (int i = 0; i < 5; i++)
		{
			if (Party.transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG")
				.gameObject.GetComponent<PartySelectBaseController>().model.isPartnerUnit == 1)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True when no slot of the shown party holds a non-partner unit with unitMstId above 0.
	/// </summary>
	private bool IsPartyEmpty()
	{
		int index = this.Panel.GetComponent<SelectorPanel>().Index;
		int i = 0;
		if (index < 0)
		{
			index = 0;
		}
		for (; i < 5; i++)
		{
			Transform transform = this.Parties[index].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = transform.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Makes the first non-partner slot with a unit the leader of the shown party. Its
	/// leader-change button is disabled when the party has fewer than two such units, since there
	/// is no one else to swap with.
	/// </summary>
	private void MakeAnotherLeader()
	{
		int index = this.Panel.GetComponent<SelectorPanel>().Index;
		int num = 0;
		if (index < 0)
		{
			index = 0;
		}
		int num2 = 0;
		for (; num < 5; num++)
		{
			Transform transform = this.Parties[index].transform.GetChild(0).FindChild("Unit_" + (num + 1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = transform.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0)
			{
				num2++;
			}
		}
		num = 0;
		this.GetCurrentLeaderAndFriend();
		for (; num < 5; num++)
		{
			Transform transform2 = this.Parties[index].transform.GetChild(0).FindChild("Unit_" + (num + 1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model2 = transform2.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model2.unitMstId > 0 && model2.isPartnerUnit == 0)
			{
				model2.isLeaderUnit = 1;
				transform2.gameObject.GetComponent<UISprite>().spriteName = "bg_leader";
				transform2.gameObject.GetComponent<PartySelectBaseController>().Init();
				if (num2 < 2)
				{
					transform2.gameObject.GetComponent<PartySelectBaseController>().DisableLeaderButton();
				}
				else
				{
					transform2.gameObject.GetComponent<PartySelectBaseController>().EnableLeaderButton();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Counts non-partner units in the shown party. One or none disables every leader-change button
	/// and none also disables Clear. The tutorial skips this so its own button states stay.
	/// </summary>
	private void CheckUnitNum()
	{
		if (TutorialManager.IsFirstPartySelect())
		{
			return;
		}
		int index = this.Panel.GetComponent<SelectorPanel>().Index;
		int num = 0;
		int i = 0;
		if (index < 0)
		{
			index = 0;
		}
		for (; i < 5; i++)
		{
			Transform transform = this.Parties[index].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = transform.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0)
			{
				num++;
			}
		}
		if (num <= 1)
		{
			GameObject[] leaderChangeButton = this.LeaderChangeButton;
			foreach (GameObject gameObject in leaderChangeButton)
			{
				gameObject.GetComponent<BoxCollider>().enabled = false;
				gameObject.GetComponent<UIButton>().isEnabled = false;
				gameObject.GetComponent<UIButton>().UpdateColor(false, true);
			}
		}
		else
		{
			GameObject[] leaderChangeButton = this.LeaderChangeButton;
			foreach (GameObject gameObject in leaderChangeButton)
			{
				gameObject.GetComponent<BoxCollider>().enabled = true;
				gameObject.GetComponent<UIButton>().isEnabled = true;
				gameObject.GetComponent<UIButton>().UpdateColor(true, true);
			}
		}
		if (num == 0)
		{
			this.ClearButton.GetComponent<UIButton>().isEnabled = false;
			this.ClearButton.GetComponent<UIButton>().UpdateColor(false, true);
			this.PartyClearLabel.GetComponent<UIGradientLabel>().color = Color.gray;
		}
		else
		{
			this.ClearButton.GetComponent<UIButton>().isEnabled = true;
			this.ClearButton.GetComponent<UIButton>().UpdateColor(true, true);
			this.PartyClearLabel.GetComponent<UIGradientLabel>().color = Color.white;
		}
	}

	/// <summary>
	/// True when all parties together hold at most one non-partner unit. It stops as soon as a
	/// second one is found. Example: one unit in party 1 and none elsewhere gives true.
	/// </summary>
	private bool IsLastUnit()
	{
		int num = 0;
		int num2 = 0;
		GameObject[] parties = this.Parties;
		foreach (GameObject gameObject in parties)
		{
			for (; num < 5; num++)
			{
				Transform transform = gameObject.transform.GetChild(0).FindChild("Unit_" + (num + 1)).FindChild("Unit_Sprite_BG");
				PartySelectBaseController component = transform.gameObject.GetComponent<PartySelectBaseController>();
				if (component.model.unitMstId > 0 && component.model.isPartnerUnit == 0)
				{
					num2++;
					if (num2 > 1)
					{
						return false;
					}
				}
			}
			num = 0;
		}
		if (num2 > 1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Starts on the leader tab. The toggle handlers keep LeaderState in step with whichever tab is
	/// on. EventDelegate.Set replaces earlier handlers, so repeated OnEnable calls do not stack
	/// them. Outside PageSettings 2 both tabs are locked and the friend tab is hidden.
	/// </summary>
	public void InitPartySkillGroup()
	{
		this.SkillGroup.LeaderSkill.value = true;
		this.SkillGroup.FriendSkill.value = false;
		this.SkillGroup.LeaderState = true;
		this.SkillGroup.CloseButton.SetActive(false);
		EventDelegate.Set(this.SkillGroup.LeaderSkill.onChange, delegate
		{
			this.SkillGroup.LeaderState = this.SkillGroup.LeaderSkill.value;
		});
		EventDelegate.Set(this.SkillGroup.FriendSkill.onChange, delegate
		{
			this.SkillGroup.LeaderState = !this.SkillGroup.FriendSkill.value;
		});
		int pageSettings = PartyEditPageController.PageSettings;
		if (pageSettings == 2)
		{
			this.SkillGroup.LeaderSkill.collider.enabled = true;
			this.SkillGroup.FriendSkill.collider.enabled = true;
			this.SkillGroup.FriendSkill.gameObject.SetActive(true);
		}
		else
		{
			this.SkillGroup.LeaderSkill.collider.enabled = false;
			this.SkillGroup.FriendSkill.collider.enabled = false;
			this.SkillGroup.FriendSkill.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reverses the lockout from OnChangeUnitButtonClicked: Escape, camera input and the change
	/// button handlers are restored.
	/// </summary>
	public void CloseSelectionShortPage()
	{
		this.SelectionShortPage.SetActive(false);
		base.RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, new Action(this.OnReturnButtonClicked));
		this.MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		this.Front2DCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
		GameObject[] array = this.ChangeUnitButtons;
		foreach (GameObject changeUnit in array)
		{
			base.RegistUIButton(changeUnit, "OnChangeUnitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
	}

	/// <summary>
	/// Loads the unit top page in Select mode with LoadType.Normal, keeping asset bundles and
	/// textures loaded.
	/// </summary>
	public void OpenSelectionShortPage()
	{
		UnitTopPretask unitTopPretask = new UnitTopPretask();
		unitTopPretask.SetUnloadAssetBundleAll(false);
		unitTopPretask.SetUnloadTextureAll(false, false);
		unitTopPretask.ListMode = UnitTopPretask.Mode.Select;
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, unitTopPretask, null);
	}

	/// <summary>
	/// Runs OnEnable again, which registers buttons again and, when no swap is pending, rebuilds
	/// the party models.
	/// </summary>
	public void refresh()
	{
		this.OnEnable();
	}
}
