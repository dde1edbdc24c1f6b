/*
 * Builds a scrolling list of partner entries from the PartnerDataModel array in the DataBase and
 * hands the chosen partner to the party select page. On enable it creates the list, turns off
 * input and cameras on the map, quest selection and popup layers beneath it, and runs the first or
 * second quest tutorial step. UIWrapContent recycles a few copies of the FriendSelectBase template
 * and calls onInitializeScrollItem to bind each copy to a partner, so partnerData must be loaded
 * before any callback runs. The switch buttons toggle status or skill views and cycle the name
 * display type, which is saved in PlayerPrefs and applied again when items are bound. The return
 * button undoes the camera and input changes and goes back to a page taken from history.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendSelectPageController : UIControllerBase
{
	public GameObject Page;
	public GameObject FriendSelectBase;
	public GameObject UIGrid;
	public GameObject ReturnButton;

	public GameObject AnimationObj;

	public UICamera Cam;
	public UIGradientLabel ReturnButtonLabel;

	public GameObject StatusSwitchBtn;
	public GameObject SkillSwitchBtn;
	public GameObject NameSwitchBtn;
	
	public GameObject Countion1;
	public GameObject Countion2;

	/// <summary>
	/// Set by CreatePartners and indexed by realIndex in onInitializeScrollItem, so it must be
	/// filled before wrapContent calls back.
	/// </summary>
	private PartnerDataModel[] partnerData;

	private int loopcount;
	/// <summary>
	/// The order sets the cycle in OnNameSwitchBtnClicked and gives the meaning of the saved
	/// preference index: 0 is Name, 1 is TeamName, 2 is JobName. Reordering it changes what a
	/// stored preference shows.
	/// </summary>
	public static List<UnitBaseController.ShowPropertyType> showTypes = new List<UnitBaseController.ShowPropertyType>(){
		UnitBaseController.ShowPropertyType.Name,
		UnitBaseController.ShowPropertyType.TeamName,
		UnitBaseController.ShowPropertyType.JobName,
	};
	
	/// <summary>
	/// Looked up lazily in OnEnable and OnReturnButtonClicked, then cached for OnDisable.
	/// </summary>
	private QuestSelectionPageController questSelectionPageController = null;

	private void Awake()
	{
		if(ReturnButton != null)
		{
			RegistUIButton(ReturnButton, "OnReturnButtonClicked");
			ReturnButton.GetComponentInChildren<UISprite>().color = Color.white;
			ReturnButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
		}
		
		RegistUIButton(StatusSwitchBtn, "OnStatusSwitchBtnClicked");
		RegistUIButton(SkillSwitchBtn, "OnSkillSwitchBtnClicked");
		RegistUIButton(NameSwitchBtn, "OnNameSwitchBtnClicked", UIButtonMessage.Trigger.OnClick, 0);
		
		// The starting state matches OnStatusSwitchBtnClicked: status shown, skill switch offered,
		// first caution visible.
		StatusSwitchBtn.SetActive(false);
		Countion2.SetActive(false);
	}

	// Use this for initialization
	public void Start () 
	{
	}
	
	private void OnEnable()
	{
		loopcount = 0;
		
		// The escape key goes back only when the tutorial allows going home.
		if(TutorialManager.CanOpenHome())
		{
			RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, () => OnReturnButtonClicked());
		}
		
		var selected = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		if(selected != null)
		{
			// For Daily or Competition battles that recorded an error header, the page switches to
			// the event quest top page, but the rest of OnEnable still runs afterwards.
			if(selected.battleType == BattleType.Daily || selected.battleType == BattleType.Competition)
			{
				var onError = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
				if(onError != null && onError.header != null)
				{
					Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_top_page",
					                                                 PageSwitchManager.Effect.Fade,
					                                                 PageSwitchManager.LoadType.Normal,
					                                                 new EventQuestTopPagePretask(),
					                                                 null);
				}
			}
		}
		
		CreatePartners();

		// Hides the map's encounter popup and cameras so only this page draws and takes input;
		// OnReturnButtonClicked turns them back on.
		var map = GameObject.FindObjectOfType(typeof(AreaPageController)) as AreaPageController;
		if(map != null)
		{
			map.HideEncounterBattlePopup();
			map.SetMainCameraEnable(false);
			map.SetFooterCameraEnable(false);
		}
		
		if(questSelectionPageController == null)
		{
			questSelectionPageController = GameObject.FindObjectOfType(typeof(QuestSelectionPageController)) as QuestSelectionPageController;
		}
		
		
		if(questSelectionPageController != null)
		{
			questSelectionPageController.SetMainCameraEnable(false);
			questSelectionPageController.SetBlindnessFront2DCamera();
		}

	// The popup camera stops taking events while this page is open, and OnReturnButtonClicked sets
	// it back to LAYER_2DPOPUP.
	MassPopupController massPopupController = GameObject.FindObjectOfType(typeof(MassPopupController)) as MassPopupController;
	if(massPopupController != null)
	{		
		massPopupController.gameObject.transform.FindChild("Popup Camera").GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
	}
		
		// On the first quest, input is blocked here after CreatePartners enabled it. One second
		// later the tutorial status is sent through a connection, and the conversation page is
		// loaded on top.
		if (TutorialManager.IsFirstQuest ()) {
						DisableCamera ();
						Singleton<CoroutineUtility>.Instance.WaitAndExecute (1.0f, () => {
								TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.FirstQuestFriendSelectStart, (api) => {
										Singleton<BasicConnectionUtility>.Instance.StartConnection (api, () => {
												Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page",
											                                                 PageSwitchManager.Effect.None,
											                                                 PageSwitchManager.LoadType.Additional,
											                                                 new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstQuestStart, false),
											                                                 null);
										                
										}, PageSwitchManager.Effect.None);
								});
						});
						} else if (TutorialManager.IsSecondQuest ()) {
			// On the second quest, the tutorial id is set after a one second delay.
			Singleton<CoroutineUtility>.Instance.WaitAndExecute (1.0f, () => {
				TutorialManager.ppt_id = 236;
			} );
		}
		
		SetAtlasTexture(false);
		SetLabelText(false);
	}

	/// <summary>
	/// Only the quest selection front camera is restored here; the map cameras and popup input are
	/// restored only by OnReturnButtonClicked.
	/// </summary>
	private void OnDisable()
	{
		if(questSelectionPageController != null)
		{
			questSelectionPageController.SetBackFront2DCamera();
		}

	}
	

	private void CreatePartners()
	{
		UIGrid grid = this.UIGrid.GetComponent<UIGrid>();
		grid.Reposition();

		UIDraggablePanel dp = this.UIGrid.transform.parent.gameObject.GetComponent<UIDraggablePanel>();
		dp.ResetPosition();
		
		// 後々同じものを参照している時には、挙動がおかしかったので初期化時に消し直している
		foreach(Transform tr in this.UIGrid.transform)
		{
			// The template is kept because it is the source that AddChild copies.
			if(tr.gameObject != FriendSelectBase)
			{
				Destroy(tr.gameObject);
			}
		}

		partnerData = Singleton<DataBase>.Instance.GetModel<PartnerDataModel[]>();
		
		UIWrapContent wrapContent = this.UIGrid.GetComponent<UIWrapContent>();
		wrapContent.Restart();
		// maxCount is the full number of partners, and onInitializeItem rebinds recycled children
		// as the list scrolls.
		wrapContent.maxCount = partnerData.Length;
		wrapContent.onInitializeItem = onInitializeScrollItem;

		// Only up to maxVisibleCount copies are made. With 30 partners and maxVisibleCount 8,
		// children are made for indices 0 to 7, and the rest are shown by rebinding. wrapIndex is
		// passed as -1 because wrapContent is not the caller.
		for(int index = 0; index < partnerData.Length; index++)
		{
			if(index>= wrapContent.maxVisibleCount)
			{
				break;
			}

			GameObject partnerObject  = NGUITools.AddChild(this.UIGrid, this.FriendSelectBase);
			if(partnerObject != null)
			{
				onInitializeScrollItem(partnerObject, -1, index);
			}
		}

		grid.Reposition();
		wrapContent.Restart();
		
		// Opens input to the LAYER_2DPOPUP layer after the list is built.
		EnableCamera();
		AnimationObj.animation.enabled = true;
		// After one frame, the grid is laid out again and wrapping restarts, once the new children
		// are in place.
		Singleton<CoroutineUtility>.Instance.WaitOneFrame(()=>{
			grid.repositionNow = true;
			wrapContent.Restart();
		});
	}

	private void onInitializeScrollItem(GameObject partnerObject, int wrapIndex, int realIndex)
	{
		if(partnerObject == null) { return; }
		
		// An index outside partnerData logs a warning and leaves the item as it was.
		if(realIndex < 0 || partnerData.Length <= realIndex)
		{
			Debug.LogWarning("real index is out of range. " + realIndex);
			return;
		}

		
		PartnerDataModel partner = partnerData[realIndex];


		FriendSelectBaseController controller = partnerObject.GetComponent<FriendSelectBaseController>();
		controller.model = partner;
		controller.Init();

		RegistUIButton(partnerObject, "OnFriendSelectButtonClicked");

		partnerObject.SetActive(true);

		// -1 means no saved choice, and the unit keeps its default type. A saved value must be a
		// valid showTypes index (0 to 2).
		int preference = PlayerPrefs.GetInt("friend_select_page_preference", -1);
		if(preference != -1)
		{
			UnitBaseController u_controller = partnerObject.GetComponentInChildren<UnitBaseController>();
			if(u_controller != null)
			{
				u_controller.showType = showTypes[preference];
				u_controller.Init();
			}
		}
	}
	
	public void OnReturnButtonClicked()
	{
		if(Cam != null)
		{
			Cam.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		var map = GameObject.FindObjectOfType(typeof(AreaPageController)) as AreaPageController;
		if(map != null)
		{
			map.SetMainCameraEnable(true);
			map.SetFooterCameraEnable(true);
		}
		
		if(questSelectionPageController == null)
		{
			questSelectionPageController = GameObject.FindObjectOfType(typeof(QuestSelectionPageController)) as QuestSelectionPageController;
		}
		
		
		if(questSelectionPageController != null)
		{
			questSelectionPageController.SetBackFront2DCamera();
			questSelectionPageController.SetBackNGUICamera();
		}
		
	    QuestSelectionPageController questSelection = GameObject.FindObjectOfType(typeof(QuestSelectionPageController)) as QuestSelectionPageController;
		if(questSelection != null)
		{
			questSelection.SetBackFront2DCamera();
		}
		
		
		MassPopupController massPopupController = GameObject.FindObjectOfType(typeof(MassPopupController)) as MassPopupController;
		if(massPopupController != null)
		{		
			 massPopupController.gameObject.transform.FindChild("Popup Camera").GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}

		// The back page falls back to quest_selection_page when history is empty or points to
		// party edit, party select or the tutorial overlay.
		string backPage = PageRoot.PopHistory(false);
		if(backPage == null || backPage == "party_edit_page" || backPage == "party_select_page" || backPage == "tutorial_overlay_page")
		{
			backPage = "quest_selection_page";
		}
		
		// While an area page is loaded, it wins over history. If several PageRoot objects start
		// with area_page, the last one found is used.
		if(GameObject.FindObjectOfType(typeof(AreaPageController)) != null)
		{
			foreach(PageRoot page in GameObject.FindObjectsOfType(typeof(PageRoot)))
			{
				if(page.gameObject.name.StartsWith("area_page"))
				{
					backPage = page.name;
				}
			}
		}		
		
		Singleton<PageLoader>.Instance.SetPageActive("friend_select_page", false);

		// The daily quest detail page needs its own pretask. Every other page is loaded clean, and
		// the quest selection page gets its escape handler back.
		if(backPage == "events/daily_quest_detail_page")
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage(backPage,
			                                                 PageSwitchManager.Effect.None,
			                                                 PageSwitchManager.LoadType.Clean,
			                                                 new DailyQuestDatailPagePretask(),
			                                                 null);
		}
		else
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage(backPage, PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Clean);
			
			if(questSelectionPageController != null)
			{
				if (backPage != "tutorial_overlay_page")
				{
					RegistNativeButton(questSelectionPageController.gameObject, NativeButtonUtility.buttonType.Escape, questSelectionPageController.OnMapButtonClicked);
				}
			}
		}
		
		// History is popped for real only after the switch has been issued.
		PageRoot.PopHistory(true);
	}

	public void OnFriendSelectButtonClicked(GameObject sender)
	{
		// Input is blocked at once so a second tap can't start another switch.
		DisableCamera();
		bool isQuestMap = false;
		foreach(PageRoot page in GameObject.FindObjectsOfType(typeof(PageRoot)))
		{
			// When a quest selection or area page is loaded, the party select page is loaded on
			// top of it. Otherwise it replaces everything.
			if(page.gameObject.name.Equals("quest_selection_page") || page.gameObject.name.StartsWith("area_page"))
			{
				isQuestMap = true;
			}
		}

		
		FriendSelectBaseController controller = sender.GetComponent<FriendSelectBaseController>();
		if(controller == null)
		{
			// If the tapped object is a child widget, the controller is looked for two levels up.
			controller = sender.transform.parent.parent.gameObject.GetComponent<FriendSelectBaseController>();
		}
		// The partner's user uid and leader unit id are passed to the party select pretask.
		int spid = controller.model.userData.uid;
		int spgid = controller.model.leaderUnit.unitDataId;

		// Stored so the party flow knows whether the partner is a friend.
		PartyRuntimeModel.Get().isFriend = controller.model.isFriend;
		
		if(isQuestMap)
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("party_select_page",
			                                                 PageSwitchManager.Effect.Loading,
			                                                 PageSwitchManager.LoadType.Additional,
			                                                 new PartySelectPagePretask(spid, spgid),
			                                                 null);
		}
		else
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("party_select_page",
			                                                 PageSwitchManager.Effect.Loading,
			                                                 PageSwitchManager.LoadType.Clean,
			                                                 new PartySelectPagePretask(spid, spgid),
			                                                 null);
		}
	}
	
	public void OnSortButtonClicked()
	{
	    Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sort_page",
	                                                     PageSwitchManager.Effect.None,
	                                                     PageSwitchManager.LoadType.Additional,
	                                                     null,
	                                                     null);
	}

	public void DisableCamera()
	{
		Cam.eventReceiverMask = 1 << Config.LAYER_NONE;
	}

	public void EnableCamera()
	{
		Cam.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
	}
	
	private void OnStatusSwitchBtnClicked()
	{
		StatusSwitchBtn.SetActive(false);
		SkillSwitchBtn.SetActive(true);
		
		Countion1.SetActive(true);
		Countion2.SetActive(false);
		
		// Every grid child, including the kept template, must carry a FriendSelectBaseController
		// with both containers.
		foreach(Transform tr in this.UIGrid.transform)
		{
			FriendSelectBaseController controller = tr.GetComponent<FriendSelectBaseController>();
			controller.SkillContainer.SetActive(false);
			controller.StatusContainer.SetActive(true);
		}
	}
	
	private void OnSkillSwitchBtnClicked()
	{
		StatusSwitchBtn.SetActive(true);
		SkillSwitchBtn.SetActive(false);

		Countion1.SetActive(false);
		Countion2.SetActive(true);
		foreach(Transform tr in this.UIGrid.transform)
		{
			FriendSelectBaseController controller = tr.GetComponent<FriendSelectBaseController>();
			controller.SkillContainer.SetActive(true);
			controller.StatusContainer.SetActive(false);
		}
	}

	private void OnNameSwitchBtnClicked()
	{
		int tmp = -1;
		foreach(Transform tr in this.UIGrid.transform)
		{
			Transform unit = tr.FindChild("Unit");
			if(unit != null)
			{
				UnitBaseController con = unit.GetComponentInChildren<UnitBaseController>();
				if(con != null)
				{
					// Moves each unit to the next type and wraps around. For example, JobName (2)
					// goes to 3, which wraps to 0 (Name). A type not in the list gives -1 + 1 = 0,
					// which is Name.
					int index =
						NGUIMath.RepeatIndex(showTypes.FindIndex(type => type == con.showType) + 1, showTypes.Count);
					con.showType = showTypes[index];
					con.Init();

					// The first unit's new index is saved as the preference. If no unit is found
					// it stays -1, which onInitializeScrollItem treats as no preference.
					if(tmp == -1)
					{
						tmp = index;
					}
				}
			}
		}

		PlayerPrefs.SetInt("friend_select_page_preference", tmp);
	}

	/// <summary>
	/// Moves input to LAYER_2DGUI, turns off the sender's button message and gives the sender to
	/// the skill window object found by name.
	/// </summary>
	private void OnLongPressWithSender(GameObject sender)
{
	Cam.eventReceiverMask = 1 << Config.LAYER_2DGUI;
	
	sender.GetComponent<UICustomButtonMessage>().enabled = false;
	GameObject.Find("UnitSkillWindowBaseController").GetComponent<UnitSkillWindowBaseController>().OnClickSender = sender;
	}
}
