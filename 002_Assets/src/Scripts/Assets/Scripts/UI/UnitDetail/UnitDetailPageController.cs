/*
 * Drives the unit detail screen. It fills labels, gauges, stars, materia slots and character
 * images for one selected unit, and routes the screen's buttons to other pages, popups and server
 * calls. On enable it picks a display mode, one of the *_SETTINGS values held in the static
 * PageSettings. The choice comes from the summon flag, the page-history top and whether the
 * selected-unit model carries a collection entry. Init then dispatches to one of three overloads:
 * a collection (book) entry, a freshly summoned unit master, or an owned unit. The NGUI camera's
 * eventReceiverMask is the shared input lock: navigation handlers set it to the empty layer and
 * most return early if it is already there, while popup close handlers restore the default layer.
 * State between pages travels through models in the DataBase singleton and static fields, such as
 * the page history, PageHistoryRuntimeModel and the summon view counters.
 */
using UnityEngine;

public class UnitDetailPageController : UIControllerBase
{

	/// <summary>
	/// Display modes stored in the static PageSettings. OnEnable picks one, and the rest of the
	/// class branches on it to decide which buttons show, where panels sit and which Init overload
	/// runs. SUMMON renders the unit master from a summon result, BOOK renders a collection entry,
	/// and the other modes render an owned unit.
	/// </summary>
	public const int DEFAULT_SETTINGS = 0;
	public const int BOOK_SETTINGS = 1;
	public const int SUMMON_SETTINGS = 2;
	public const int EVOLUTION_SETTINGS = 3;
	public const int PVP_SETTINGS = 4;
	public const int UNIT_TOP_SETTINGS = 5;

	/// <summary>
	/// Its UICamera's eventReceiverMask routes taps only to the layer named. The page sets it to 1
	/// &lt;&lt; LAYER_NONE to block input while a switch or popup is pending, LAYER_DEFAULT to let
	/// the page respond again, and LAYER_2DPOPUP so only popup-layer objects respond.
	/// </summary>
	public GameObject NGUICamera;
	/// <summary>
	/// Camera that renders the unit's character. OnSkillButtonClicked lowers its depth while the
	/// skill window is open, and OnPopupReturnButtonClicked raises it again on close.
	/// </summary>
	public GameObject UnitCamera;

	public GameObject ReturnButton;
	public GameObject SaleButton;
	public GameObject EnhanceButton;
	public GameObject AfterEvoButton;

	public GameObject SkillButton;
	public GameObject UltraSkillButton;
	public GameObject SkillWindow;
	public GameObject PopupReturnButton;

	public GameObject MaterialButton;
	public GameObject FullScreenButton;
	public GameObject EvolveButton;

	public GameObject BasicInfo;
	public GameObject SkillInfo;
	public GameObject MaterialInfo;
	public GameObject MaterialInfo1;
	public GameObject MaterialInfo2;
	public GameObject MaterialInfo3;
	public GameObject MaterialInfo4;
	public GameObject MaterialInfoBg;
	public GameObject MaterialInfoBg2;
	public GameObject MaterialInfoBg3;
	public GameObject MaterialInfoBg4;
	public GameObject MaterialEnhancementButton;
	public GameObject MaterialEnhancementButton2;
	public GameObject MaterialEnhancementButton3;
	public GameObject MaterialEnhancementButton4;
	public GameObject MaterialRemoveButton;
	public GameObject MaterialRemoveButton2;
	public GameObject MaterialRemoveButton3;
	public GameObject MaterialRemoveButton4;
	public GameObject MaterialEquipmentButton;
	public GameObject MaterialEquipmentButton2;
	public GameObject MaterialEquipmentButton3;
	public GameObject MaterialEquipmentButton4;
	public GameObject Profile;
	public GameObject Grid;

	public UILabel LabelName;
	public UILabel LabelLv;
	public UILabel LabelHp;
	public UILabel LabelCost;
	public UILabel LabelAtk;
	public UILabel LabelAtkName;
	public UILabel LabelDef;
	public UILabel LabelType;
	public UILabel LabelAttribute;

	public GameObject AreaUnitSkill1;
	public GameObject AreaUnitSkill2;
	public UILabel LabelSuperSkillName;
	public UILabel LabelSuperSkillLevel;
	public UILabel LabelSuperSkillRequireExp;
	public UILabel LabelEsotericSkillName;
	public UILabel LabelEsotericSkillLevel;
	public UILabel LabelEsotericSkillRequireExp;
	public UILabel LabelSuperSkillLevel2;
	public UILabel LabelEsotericSkillLevel2;

	public UILabel LabelLeaderSkillName;
	public UILabel LabelLeaderSkillExplain;
	public UILabel LabelUnitSkill1Name;
	public UILabel LabelUnitSkill1Explain;
	public UILabel LabelUnitSkill1Story;
	public UILabel LabelUnitSkill2Name;
	public UILabel LabelUnitSkill2Explain;
	public UILabel LabelUnitSkill2Story;

	public UIGradientLabel SaleLabel;
	public UIGradientLabel AfterEvoButtonLabel;
	public UIGradientLabel ReturnButtonLabel;

	public UILabel LabelMateria;
	public UILabel LabelMateriaEffect;

	public UILabel LabelFlavor;

	public UILabel LabelStory1;
	public UILabel LabelStory2;
	public UILabel MateriaName;
	public UILabel MateriaName2;
	public UILabel MateriaName3;
	public UILabel MateriaName4;
	public UILabel MateriaDetail;
	public UILabel MateriaDetail2;
	public UILabel MateriaDetail3;
	public UILabel MateriaDetail4;
	public UITexture MateriaImgTexture;
	public UITexture MateriaImgTexture2;
	public UITexture MateriaImgTexture3;
	public UITexture MateriaImgTexture4;
	public GameObject GrayOut;
	public GameObject GrayOut2;
	public GameObject GrayOut3;
	public GameObject GrayOut4;

	public UISprite SpriteType;
	public UISprite SpriteAttr;
	public UISprite SpriteEvolution;
	public UISprite SpriteStory1;
	public UISprite SpriteStory2;
	/// <summary>
	/// Star objects for rarity. setRareStar lights the first rarity of them and hides the rest.
	/// </summary>
	public GameObject[] RareStar;
	/// <summary>
	/// Limit-break markers. setLimitBreak lights the first level of them; the owned-unit path
	/// clamps that level to 0..4 before passing it in.
	/// </summary>
	public GameObject[] LimitBreak;
	/// <summary>
	/// Six resistance gauges in the order poison, paralysis, petrifaction, silence, darkness,
	/// curse. Each has children named "0" to "3", which setSkillCount toggles.
	/// </summary>
	public GameObject Skill1;
	public GameObject Skill2;
	public GameObject Skill3;
	public GameObject Skill4;
	public GameObject Skill5;
	public GameObject Skill6;

	public UIPanel PanelPopup;
	public UILabel PopupLabelSkill;
	public UILabel PopupLabelSkillLevel;
	public UILabel PopupLabelSkillStatement;
	public UILabel PopupLabelUltraSkill;
	public UILabel PopupLabelUltraSkillStatement;

	public GameObject PopupLimitbreak;
	public GameObject PopupLimitBreakUnitBase;
	public UILabel PopupLimitBreakLimitBreakLevel;
	public UILabel PopupLimitBreakMaxLevel;
	public UILabel PopupLimitBreakAttackName;
	public UILabel PopupLimitBreakAttack;
	public UILabel PopupLimitBreakDefence;
	public UILabel PopupLimitBreakHp;
	public UILabel PopupLimitBreakGp;
	public UILabel PopupLimitBreakGold;
	public UILabel PopupLimitBreakMedal;
	public GameObject PopupLimitBreakOkButton;

	public GameObject PopupSell;
	public GameObject PopupSellUnitBase;
	public UILabel PopupSellUnitName;
	public UILabel PopupSellGp;
	public UILabel PopupSellGold;
	public UILabel PopupSellMedal;
	public GameObject PopupSellOkButton;

	public GameObject AnimNewStory;
	public UILabel NewStoryTitle;
	public UILabel NewStoryText;
	public GameObject NewStoryCloseObj;

	public GameObject EvolvePanel;
	public GameObject LimitBreakPanel;

	public GameObject PopupMoveToMateria;
	public GameObject PopupMoveToMateriaOkButton;
	public GameObject PopupMoveToMateriaCancelButton;
	
	public GameObject EvolutionStatusPopup;
	public GameObject EvolutionStatusReturnButton;
	public UILabel LabelEvolutionStatusBeforeLv;
	public UILabel LabelEvolutionStatusBeforeStamina;
	public UILabel LabelEvolutionStatusBeforeCost;
	public UILabel LabelEvolutionStatusBeforeAttack;
	public UILabel LabelEvolutionStatusBeforeDefense;
	public UILabel LabelEvolutionStatusBeforeLeaderSkill;
	public UILabel LabelEvolutionStatusAfterLv;
	public UILabel LabelEvolutionStatusAfterStamina;
	public UILabel LabelEvolutionStatusAfterCost;
	public UILabel LabelEvolutionStatusAfterAttack;
	public UILabel LabelEvolutionStatusAfterDefense;
	public UILabel LabelEvolutionStatusAfterLeaderSkill;
	public UILabel LabelEvolutionStatusAttackHealTitle;
	public GameObject EvolutionStatusSkill1;
	public GameObject EvolutionStatusSkill2;
	public GameObject EvolutionStatusSkill3;
	public GameObject EvolutionStatusSkill4;
	public GameObject EvolutionStatusSkill5;
	public GameObject EvolutionStatusSkill6;

	public GameObject PopupCostOver;
	public UILabel CostOverLabel;
	public GameObject CostOverReturnButton;

	public GameObject SpriteDotBg;
	public UITexture TextureUnit;
	public Transform TransUnit;
	public GameObject ExpProgressBar;
	public UILabel NeedExpNum;

	public GameObject StoryButton1;
	public GameObject StoryButton2;

	/// <summary>
	/// Set by OnReceiveSerifList to record whether the fetched story conversation has any lines. It
	/// is static, so the value outlives this page.
	/// </summary>
	public static bool IsShowUnitStoryConversation = false;

	public GameObject PopupWarnCanNotLimitBreak;
	public GameObject PopupWarnCanNotLimitBreakBackButtion;

	/// <summary>
	/// Static, so it survives page switches. OnEnable leaves it unchanged when the history top is
	/// the image page or the conversation page, so coming back from those views keeps the mode that
	/// was active before them.
	/// </summary>
	public static int PageSettings;
	/// <summary>
	/// Static flag read in OnEnable. When true it forces SUMMON_SETTINGS and also stops the
	/// collection-model check from overriding the mode with BOOK.
	/// </summary>
	public static bool IsSendSummon = false;
	/// <summary>
	/// Static values handed to the PvP party pages when returning. pvpEnemyId and partyIndex go to
	/// the detail page pretask, and returnPage goes to both the edit and detail pretasks.
	/// </summary>
	public static int pvpEnemyId;
	public static int returnPage;
	/// <summary>
	/// In OnReturnButtonClicked, partyIndex 0 sends the PvP edit page to page 1 and any other value
	/// sends it to page 6.
	/// </summary>
	public static int partyIndex;

	/// <summary>
	/// Upper bound for the per-unit view counters in SummonResultModel. A popup or reveal animation
	/// is shown only while the counter is at or below this value, so with the default 1 only the
	/// first view shows it.
	/// </summary>
	public int EnablePopupCount = 1;

	public GameObject RichAnimRoot;
	public UILabel RichAnimLabelName;
	public GameObject[] RichAnimStarts;
	public GameObject[] RichAnimRarityBgs;
	public UISprite RichAnimSpriteIcon;
	public GameObject RichAnimStatus;
	public UILabel RichAnimLabelLv;
	public UILabel RichAnimLabelStamina;
	public UILabel RichAnimLabelCost;
	public UILabel RichAnimLabelAttackName;
	public UILabel RichAnimLabelAttack;
	public UILabel RIchAnimLabelDeffense;
	public GameObject RichAnimExplain;
	public UILabel RichAnimLabelExplain;
	public UITexture RichAnimCharImg;
	public GameObject RichAnimHeadlineNewStory;
	public GameObject RichAnimHeadlineNewStoryDe;
	public GameObject RichAnimHeadlineNewStoryFr;
	public GameObject RichAnimHeadlineNewUnit;
	public GameObject RichAnimHeadlineNewUnitDe;
	public GameObject RichAnimHeadlineNewUnitFr;

	public GameObject RichAnimBackgd;

	/// <summary>
	/// Set when the summoned unit came back as a limit break. OnRichAnimBackgdClickedForClosed uses
	/// it to decide whether to reopen the limit-break popup after the reveal animation. OnEnable
	/// resets it.
	/// </summary>
	bool SummonResultIsLimitBreak = false;

	/// <summary>
	/// Popup that the summon path opens and may reopen later. Init(UnitMstModel) assigns
	/// PopupLimitbreak here, and OnRichAnimBackgdClickedForClosed activates it again when the
	/// counters allow.
	/// </summary>
	GameObject PopupObject;

	public UIDraggablePanel PanelDetail;

	//materialRemove
	public SaleWindowGroup SaleWindow;
	/// <summary>
	/// Window group for materia removal. Its remove button is rebound to a per-slot handler each
	/// time a slot's remove button is clicked.
	/// </summary>
	public MateriaRemoveWindowGroup MateriaRemoveWindow;
	/// <summary>
	/// Materia picked for removal, copied from the clicked slot's MaterialBaseController. Its
	/// removal cost decides which window buttons appear, and its id goes into the removal request.
	/// </summary>
	MateriaData curMateriaData;

	/// <summary>
	/// 230 once any materia slot is visible, otherwise 0. Init(UnitSimpleModel) resets it before
	/// the slots are built, then shifts SkillInfo and Profile down by it.
	/// </summary>
	int getMateriaSlotHeigth;
	/// <summary>
	/// Index 1..4 of the materia slot currently highlighted, or 0 for none. The
	/// OnMateriaSelectClick_ handlers toggle it, and Init and the removal back button reset it.
	/// </summary>
	int selectMateria;

	/// <summary>
	/// Which side of a collection entry is shown: true for unitDetail, false for
	/// evolutionUnitDetail. OnEnable resets it to true, and OnAfterEvoButtonClicked flips it before
	/// re-rendering.
	/// </summary>
	bool beforeEvolution = true;
	bool isEnableEvo = true;

	/// <summary>
	/// Binds each present button to its handler by method name, so renaming a handler means
	/// changing the string here. During the first-evolution or first-normal-summon tutorial only
	/// the evolution status and cost-over return buttons are bound, and the rest of the page stays
	/// unbound. This must run before OnEnable's mode switch, because that switch unregisters the
	/// limit-break and evolve panels in most modes.
	/// </summary>
	void registerButtons()
	{
		if(TutorialManager.IsFirstEvolution() || TutorialManager.IsFirstNormalSummon())
		{
			if(EvolutionStatusReturnButton != null)
				RegistUIButton(EvolutionStatusReturnButton, "OnEvolutionStatusReturnButtonClicked");

			if(CostOverReturnButton != null)
				RegistUIButton(CostOverReturnButton, "OnCostOverReturnClicked");
		}
		else
		{
			if(ReturnButton != null)
				RegistUIButton(ReturnButton, "OnReturnButtonClicked");

			if(SaleButton != null)
				RegistUIButton(SaleButton, "OnSaleButtonClicked");

			if(EnhanceButton != null)
				RegistUIButton(EnhanceButton, "OnEnhanceButtonClicked");

			if(AfterEvoButton != null)
				RegistUIButton(AfterEvoButton, "OnAfterEvoButtonClicked");

			// This button and the limit-break warning back button are the two bindings given the
			// extra "close01" argument.
			if(PopupReturnButton != null)
				RegistUIButton(PopupReturnButton, "OnPopupReturnButtonClicked","close01");

			if(MaterialButton != null)
				RegistUIButton(MaterialButton, "OnMaterialButtonClicked");

			if(SkillButton != null)
				RegistUIButton(SkillButton, "OnSkillButtonClicked");

			// The ultra skill button opens the same skill window as the normal skill button.
			if(UltraSkillButton != null)
				RegistUIButton(UltraSkillButton, "OnSkillButtonClicked");

			if(EvolveButton != null)
				RegistUIButton(EvolveButton, "OnEvolveButtonClicked");

			if (PopupLimitBreakOkButton != null)
				RegistUIButton(PopupLimitBreakOkButton, "OnPopupLimitBreakOkButtonClicked");

			if (PopupSellOkButton != null)
				RegistUIButton(PopupSellOkButton, "OnPopupSellOkButtonClicked");

			if (NewStoryCloseObj != null)
				RegistUIButton(NewStoryCloseObj, "OnNewStoryCloseObjClicked");

			if(FullScreenButton != null)
				RegistUIButton(FullScreenButton, "OnFullScreenButtonClicked");

			// The evolve panel acts as a second evolve button. SUMMON mode turns its collider off,
			// and BOOK, PVP and the default mode unregister it again.
			if(EvolvePanel != null)
				RegistUIButton(EvolvePanel, "OnEvolveButtonClicked");

			if(LimitBreakPanel != null)
			{
				if(TutorialManager.CanOpenMaterial()) //first summon練習用に作ったパーティがレベル30以下なので、それを回避するため
					RegistUIButton(LimitBreakPanel, "OnLimitBreakPanelClicked");
			}

			if(PopupMoveToMateriaOkButton != null)
				RegistUIButton(PopupMoveToMateriaOkButton, "OnPopupMoveToMateriaOkButtonClicked");

			if(PopupMoveToMateriaCancelButton != null)
				RegistUIButton(PopupMoveToMateriaCancelButton, "OnPopupMoveToMateriaCancelButtonClicked");

			if(CostOverReturnButton != null)
				RegistUIButton(CostOverReturnButton, "OnCostOverReturnClicked");

			if(PopupWarnCanNotLimitBreakBackButtion != null)
				RegistUIButton(PopupWarnCanNotLimitBreakBackButtion, "OnPopupWarnCanNotLimitBreakBackButtionClicked", "close01");

			if(EvolutionStatusReturnButton != null)
				RegistUIButton(EvolutionStatusReturnButton, "OnEvolutionStatusReturnButtonClicked");
		}
	}
	
#region ### Life Cycle ###
	
	/// <summary>
	/// Runs each time the page object is enabled. It resets the summon limit-break flag, binds
	/// buttons, unlocks input, applies atlas and label text, picks PageSettings, lays out panels
	/// for that mode and finally calls Init. The mode must be settled before Init, because Init
	/// dispatches on it.
	/// </summary>
	void OnEnable(){
		SummonResultIsLimitBreak = false;
		registerButtons();
		// Unlock the page. Handlers later set the mask to LAYER_NONE to lock it while a switch or
		// popup is in progress.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		SetAtlasTexture(false);
		SetLabelText(false);
		// By default the hardware escape key runs the return handler. Popups rebind escape to
		// their own close handler while open, and their close handlers restore this binding.
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);

		// The history top is matched by substring and the first match wins. For example,
		// "menu_unitlist_page" selects BOOK through "menu". "pvp_pages/pvp_party_edit_page" falls
		// through to the party_edit_page test and gets DEFAULT.
		string returnToTopPage = PageRoot.PeekHistory ();
		if (IsSendSummon)
		{
			PageSettings = SUMMON_SETTINGS;
		}
		else if (returnToTopPage != null && returnToTopPage.Contains ("menu"))
		{
			PageSettings = BOOK_SETTINGS;
		}
		else if (returnToTopPage != null && returnToTopPage.Contains ("image_page"))
		{
		}
		else if (returnToTopPage != null && returnToTopPage.Contains ("conversation_page"))
		{
		}
		else if (returnToTopPage != null && returnToTopPage.Contains ("evolution_effect_page"))
		{
			PageSettings = EVOLUTION_SETTINGS;
		}
		else if (returnToTopPage != null && returnToTopPage.Contains ("pvp_pages/pvp_party_detail_page"))
		{
			PageSettings = PVP_SETTINGS;
		}
		else if (returnToTopPage != null && (
			returnToTopPage.Contains("unit_top_page") ||
			returnToTopPage.Contains("material_page") ||
			returnToTopPage.Contains("unit_detail_page")))
		{
			PageSettings = UNIT_TOP_SETTINGS;
		}
		else if (returnToTopPage != null && returnToTopPage.Contains ("party_edit_page"))
		{
			PageSettings = DEFAULT_SETTINGS;
		}
		else
		{
			PageSettings = DEFAULT_SETTINGS;
		}
		
		UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel> ();

		// A collection entry on the selected-unit model overrides the history-based choice with
		// BOOK, except while a summon is being shown.
		if (!IsSendSummon && unitSelectedModel != null && unitSelectedModel.collectionModel != null)
		{
			PageSettings = BOOK_SETTINGS;
		}

		// A collection entry starts on its pre-evolution side.
		beforeEvolution = true;

		switch (PageSettings)
		{
			// Summon layout: only the sale and return buttons show, and the limit-break panel is
			// unbound. The evolve panel's collider is turned off. Profile and skill info move to
			// -670 and -230, the same positions Init(UnitSimpleModel) uses when no materia slot
			// shows.
			case SUMMON_SETTINGS:
				MaterialInfoSetActive(false);
				Profile.transform.localPosition = new Vector3 (Profile.transform.localPosition.x,  -670, 0f);
				SkillInfo.transform.localPosition = new Vector3 (SkillInfo.transform.localPosition.x, -230, 0f);
				EnhanceButton.SetActive(false);
				SaleButton.SetActive(true);
				AfterEvoButton.SetActive(false);
				UnregistUIButton(LimitBreakPanel);
				ReturnButton.SetActive(true);
				EvolveButton.SetActive(false);
				EvolvePanel.collider.enabled = false;
				RegistNativeButton(gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
				break;
			
			// Book layout: the before/after evolution toggle shows instead of the sale button, and
			// both panels are unbound.
			case BOOK_SETTINGS:
				MaterialInfoSetActive(false);
				Profile.transform.localPosition = new Vector3 (Profile.transform.localPosition.x, -670, 0f);
				SkillInfo.transform.localPosition = new Vector3 (SkillInfo.transform.localPosition.x, -230, 0f);
				EnhanceButton.SetActive(false);
				SaleButton.SetActive(false);
				AfterEvoButton.SetActive(true);
				
			
				UnregistUIButton(LimitBreakPanel);
				ReturnButton.SetActive(true);
				EvolveButton.SetActive(false);
				UnregistUIButton(EvolvePanel);
				RegistNativeButton(gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
				break;

			// PvP layout: only the return button shows, both panels are unbound, and the profile
			// sits at -1265. The default mode below matches this.
			case PVP_SETTINGS:
				MaterialInfoSetActive(false);
				Profile.transform.localPosition = new Vector3 (Profile.transform.localPosition.x, -1265, 0f);
				EnhanceButton.SetActive(false);
				SaleButton.SetActive(false);
				AfterEvoButton.SetActive(false);

				UnregistUIButton(LimitBreakPanel);
				ReturnButton.SetActive(true);
				EvolveButton.SetActive(false);
				UnregistUIButton(EvolvePanel);
				RegistNativeButton(gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
				break;

		// Unit-top is the only mode that shows the enhance and evolve buttons. It also leaves the
		// limit-break and evolve panels bound as registerButtons set them.
		case UNIT_TOP_SETTINGS:
			MaterialInfoSetActive(false);
			Profile.transform.localPosition = new Vector3 (Profile.transform.localPosition.x, -1265, 0f);
			EnhanceButton.SetActive(true);
			SaleButton.SetActive(false);
			AfterEvoButton.SetActive(false);
			EvolveButton.SetActive(true);
			ReturnButton.SetActive(true);
			RegistNativeButton(gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
			break;

			default:
				MaterialInfoSetActive (false);
				Profile.transform.localPosition = new Vector3 (Profile.transform.localPosition.x, -1265, 0f);
				EnhanceButton.SetActive(false);
				SaleButton.SetActive(false);
				AfterEvoButton.SetActive(false);

				UnregistUIButton(LimitBreakPanel);
				ReturnButton.SetActive(true);
				EvolveButton.SetActive(false);
				UnregistUIButton(EvolvePanel);
				RegistNativeButton(gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
				break;
		}

		// Reset the scrolling grid to the top before Init refills it.
		Grid.transform.localPosition = new Vector3(Grid.transform.localPosition.x, 0.0f, 0.0f);

		Init();
	}

	/// <summary>
	/// Starts a tutorial step when the tutorial state calls for one. It is called at the end of the
	/// Init overloads (the summon overload may return before reaching it) and after several popups
	/// close. It does nothing while the evolution status popup is active, which is why
	/// OnEvolutionStatusReturnButtonClicked calls it again after closing that popup.
	/// </summary>
	public void StartTutorialWhenIsNeeded(bool afterUnitDetail = false)
	{
		if(EvolutionStatusPopup.activeSelf)
		{
			return;
		}

		// First-evolution branch, taken only while ppt_id is below 282. It locks input, closes any
		// cost-over popup and hides the materia area. After a 1.5 second wait it reports
		// FirstEvolutionEnd to the server, and once that request finishes it opens the tutorial
		// conversation additively.
		if((TutorialManager.IsFirstEvolution() || TutorialManager.IsFirstEvolutionEnd()) && TutorialManager.ppt_id < 282)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

			OnCostOverReturnClicked();

			MaterialInfo.SetActive(false);
			SkillInfo.transform.localPosition = new Vector3 (SkillInfo.transform.localPosition.x, -230, 0f);
			Profile.transform.localPosition = new Vector3 (Profile.transform.localPosition.x, -670, 0f);

			Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.5f, delegate {						//待ち時間
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEvolutionEnd, delegate(APIRequestBase api) {
					Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate {
						TutorialManager.showingPpt = -1;
						Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstEvolutionEnd, false));
					}, PageSwitchManager.Effect.None);
				});
			});
		}
		else if(afterUnitDetail)
		{
			// Branch the caller requests with afterUnitDetail. After a one second wait it sets the
			// tutorial order and ppt_id directly, then opens the conversation for
			// FirstNormalSummonEnd additively.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			MaterialInfo.SetActive(false);
			SkillInfo.transform.localPosition = new Vector3 (SkillInfo.transform.localPosition.x, -230, 0f);
			Profile.transform.localPosition = new Vector3 (Profile.transform.localPosition.x, -670, 0f);

			Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, delegate {						//待ち時間
				TutorialManager.order = 172;
				TutorialManager.ppt_id = 211;
				Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstNormalSummonEnd, false));
			});
		}
		else if(TutorialManager.IsFirstUnitDetail())
		{
			// First unit-detail tutorial: hides the skill popup panel and loads the basic tutorial
			// page additively over this one, with no wait.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			MaterialInfo.SetActive(false);
			SkillInfo.transform.localPosition = new Vector3 (SkillInfo.transform.localPosition.x, -230, 0f);
			Profile.transform.localPosition = new Vector3 (Profile.transform.localPosition.x, -670, 0f);
			PanelPopup.gameObject.SetActive(false);


			Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_unit_detail_basic_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask("first_unit"));
		}

		// Checked after the branches above, not as an alternative to them. While materia is
		// locked, the materia area stays hidden and the panels use their own offsets, overriding
		// any layout set earlier.
		if (!TutorialManager.CanOpenMaterial())
		{
			MaterialInfoSetActive(false);
			SkillInfo.transform.localPosition = new Vector3(SkillInfo.transform.localPosition.x, -455, 0f);
			Profile.transform.localPosition = new Vector3(Profile.transform.localPosition.x, -680, 0f);
		}
	}
	
#endregion
	/// <summary>
	/// Leaves the detail page. Image-page entries are removed from the top of the history first, so
	/// the target is the page that came before them. A locked mask means a switch is already under
	/// way, so repeated taps are ignored.
	/// </summary>
	public void OnReturnButtonClicked(){
		FixPageRootStack();
		if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1<<Config.LAYER_NONE)){
			return;
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

		// After a summon, the target comes from UnitDetailPageParamModel.returnTo. A missing model
		// is created and stored so later reads find it. Only the summon top and unit top values
		// lead to a page switch.
		if (PageSettings == SUMMON_SETTINGS) {
			UnitDetailPageParamModel paramModel = Singleton<DataBase>.Instance.GetModel<UnitDetailPageParamModel>();
			if (!paramModel) {
				paramModel = ScriptableObject.CreateInstance<UnitDetailPageParamModel>();
				Singleton<DataBase>.Instance.SetModel<UnitDetailPageParamModel>(paramModel);
			}

			switch (paramModel.returnTo) {
			case PageName.SummonTopPage:
				Singleton<PageSwitchManager>.Instance.SwitchPage("summon_top_page",
				                                                 PageSwitchManager.Effect.Loading,
				                                                 PageSwitchManager.LoadType.Clean,
				                                                 new SummonTopPagePretask());
				break;
			case PageName.UnitTopPage:
				Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page",
				                                                 PageSwitchManager.Effect.Loading,
				                                                 PageSwitchManager.LoadType.Clean,
				                                                 new UnitTopPretask());
				break;
			}
		}
		else
		{
			// Other modes: conversation entries are cleared from the history and the previous page
			// is popped. Any PageHistoryRuntimeModel left by a page this one opened is read and
			// then deleted, so it is used for this return only.
			PageSwitchUtility.ClearTheHistoryRecursively("conversation_page");

			string toPage = PageRoot.PopHistory(false);

			// 1つずれるケースあるので補正
			PageHistoryRuntimeModel phrModel = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>();
			string fromPage = string.Empty;
			if(phrModel != null)
			{
				fromPage = phrModel.fromPage;
				Singleton<DataBase>.Instance.DeleteModel<PageHistoryRuntimeModel>();
			}

			if(toPage == null)
			{
				// 異常時は「ユニット一覧」に戻す
				toPage = "unit_top_page";
			}

			// The tests run in order and the first match wins. toPage is tested before fromPage,
			// so a popped history entry takes precedence over the runtime model. Returning from
			// the image page goes to the unit list instead.
			if(toPage == "menu_unitlist_page"){
				// 属性図鑑
				Singleton<PageSwitchManager>.Instance.SwitchPage( "menu_unitlist_page",
				                                                 PageSwitchManager.Effect.Loading,
				                                                 PageSwitchManager.LoadType.Clean,
				                                                 new MenuUnitlistPagePretask());
			}else if(toPage == "image_page"){
				// 全身画像表示
				Singleton<PageSwitchManager>.Instance.SwitchPage( "unit_top_page",
				                                                 PageSwitchManager.Effect.Loading,
				                                                 PageSwitchManager.LoadType.Clean,
				                                                 new UnitTopPretask());
			}else if(toPage == "material_page"){
				// マテリア
				Singleton<PageSwitchManager>.Instance.SwitchPage( "material_page",
				                                                 PageSwitchManager.Effect.Loading,
				                                                 PageSwitchManager.LoadType.Clean,
				                                                 new MaterialPagePretask());
			}else if(toPage == "party_edit_page"){
				// パーティ編集
				string beforePage = PageRoot.PeekHistory();
				Debug.Log(beforePage);
				// If party edit was itself opened from party select, return with the partner view
				// shown and PartyEditPageController mode 2, using a normal load. Otherwise
				// clean-load party edit with a fade.
				if (beforePage == "party_select_page")
				{
					PartyRuntimeModel.Get().ShowPartner = true;
					PartyEditPageController.PageSettings = 2;
					Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask((int)PartyEditPageController.eTransitSource.ePartyEdit));
				}
				else
				{
					Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask((int)PartyEditPageController.eTransitSource.ePartyEdit));
				}
			}else if(fromPage == "party_edit_page"){
				// 図鑑メニュー or パーティ編集
				Singleton<PageSwitchManager>.Instance.SwitchPage( "party_edit_page",
					PageSwitchManager.Effect.Loading,
					PageSwitchManager.LoadType.Normal,
					new PartyEditPagePretask((int)PartyEditPageController.eTransitSource.ePartyDetail));
			}else if(toPage == "pvp_pages/pvp_party_edit_page" || fromPage == "pvp_pages/pvp_party_edit_page"){
				// partyIndex 0 opens the PvP edit page on page 1, and any other index opens it on
				// page 6. returnPage is passed through unchanged.
				int page;
				if (partyIndex == 0)
				{
					page = 1;
				}
				else
				{
					page = 6;
				}
				Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_party_edit_page",
			                                                 PageSwitchManager.Effect.Loading,
			                                                 PageSwitchManager.LoadType.Clean,
			                                                 new PvpPartyEditPagePretask(page, returnPage));
			}else if(toPage == "pvp_pages/pvp_party_detail_page" || fromPage == "pvp_pages/pvp_party_detail_page"){
				// The PvP detail pretask receives 0, the stored returnPage, partyIndex and
				// pvpEnemyId.
				Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_party_detail_page",
				                                                 PageSwitchManager.Effect.Loading,
				                                                 PageSwitchManager.LoadType.Clean,
				                                                 new PvpPartyDetailPagePretask(0, returnPage, partyIndex,pvpEnemyId));
			}else if(toPage == "evolution_effect_page" || toPage == "material_page" || toPage == "enhancement_page"){
				// 未解禁
				Singleton<PageSwitchManager>.Instance.SwitchPage( "unit_top_page",
				                                                 PageSwitchManager.Effect.Loading,
				                                                 PageSwitchManager.LoadType.Clean,
				                                                 new UnitTopPretask());
			}else{
				// "ユニット一覧"
				Singleton<PageSwitchManager>.Instance.SwitchPage( "unit_top_page",
				                                                 PageSwitchManager.Effect.Loading,
				                                                 PageSwitchManager.LoadType.Clean,
				                                                 new UnitTopPretask());
			}
		}
		// Runs after the switch request in both the summon and non-summon paths.
		PageRoot.PopHistory(true);
	}

	/// <summary>
	/// Opens evolution material selection. A fresh PageHistoryRuntimeModel naming this page as
	/// fromPage replaces any stored one before the switch.
	/// </summary>
	public void OnEvolveButtonClicked() {
		FixPageRootStack();
		if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1<<Config.LAYER_NONE)) {
			return;
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1<<Config.LAYER_NONE);

		// The model fetched here is replaced by the new instance on the next line.
		PageHistoryRuntimeModel phrModel = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>();
		phrModel = ScriptableObject.CreateInstance<PageHistoryRuntimeModel>();
		phrModel.fromPage = "unit_detail_page";
		Singleton<DataBase>.Instance.SetModel<PageHistoryRuntimeModel>(phrModel);

		Singleton<PageSwitchManager>.Instance.SwitchPage( "evolution_material_card_selection_page",
		                                                 PageSwitchManager.Effect.Loading,
		                                                 PageSwitchManager.LoadType.Normal,
		                                                 new EnvolutionMaterialCardSelectionPagePretask());
	}
	
	/// <summary>
	/// Opens the sale window without checking the lock. It locks the page, moves the footer to the
	/// default layer and rebinds escape to cancel. The window's sale and cancel colliders are
	/// re-enabled because a previous sale request disables them.
	/// </summary>
	public void OnSaleButtonClicked(){
		FixPageRootStack();
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

		SaleWindow.Window.SetActive(true);
		RegistNativeButton(SaleWindow.Window,NativeButtonUtility.buttonType.Escape,OnSaleWindowGroupCancelButtonClicked);

		SaleWindow.SaleButton.collider.enabled = true;
		SaleWindow.CancelButton.collider.enabled = true;
	}

	/// <summary>
	/// Records the current history top as fromPage. It then clean-loads the enhancement page with a
	/// pretask told not to unload all asset bundles.
	/// </summary>
	public void OnEnhanceButtonClicked() {
		FixPageRootStack();
		if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1<<Config.LAYER_NONE)) {
			return;
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1<<Config.LAYER_NONE);

		//assets/resources/prefab/ui/unit_top/unit_base.prefabupdate の OnUnitTopButtonClicked と重複したものなので、重複したコードを修正する場合はあわせて修正・テストを行ってください

		PageHistoryRuntimeModel phrModel = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>();
		phrModel = ScriptableObject.CreateInstance<PageHistoryRuntimeModel>();
		phrModel.fromPage = PageRoot.PeekHistory();
		Singleton<DataBase>.Instance.SetModel<PageHistoryRuntimeModel>(phrModel);
		
		EnhancementPagePretask task = new EnhancementPagePretask();
		task.SetUnloadAssetBundleAll(false);
		Singleton<PageSwitchManager>.Instance.SwitchPage("enhancement_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, task);
	}
	
	/// <summary>
	/// Ignores taps while locked; otherwise locks input and clean-loads the menu top page with a
	/// fade.
	/// </summary>
	public void OnMenuButtonClicked () {
		if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1<<Config.LAYER_NONE)){
			return;
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_top_page",
			PageSwitchManager.Effect.Fade,
			PageSwitchManager.LoadType.Clean,
			new MenuPagePretask());
	}
	
	/// <summary>
	/// Opens the skill window over the page. Setting the unit camera's depth to -1 makes it render
	/// before the UI, so the character does not cover the window. If there is no window, the lock
	/// is lifted again.
	/// </summary>
	public void OnSkillButtonClicked(){
		if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1<<Config.LAYER_NONE)){
			return;
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

		if (SkillWindow != null) {
			UnitCamera.camera.depth = -1.0f;

			SkillWindow.SetActive(true);
			RegistNativeButton(SkillWindow,NativeButtonUtility.buttonType.Escape,OnPopupReturnButtonClicked);
		} else {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		}

		// Runs in both outcomes, after the else branch set the footer to the footer layer, so the
		// footer always ends on the default layer.
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// Book-mode toggle. It flips beforeEvolution and re-renders from the same collection entry.
	/// The story buttons are rebuilt after Init because Init resets the profile height that the
	/// buttons extend.
	/// </summary>
	public void OnAfterEvoButtonClicked()
	{
		beforeEvolution = !beforeEvolution;
		UnitSelectedModel unitSelected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		CollectionDetailModel collection = unitSelected.collectionModel;
		
		Init(collection);
		initStoryButtonAround();
	}

	/// <summary>
	/// Closes the skill window: restores the unit camera depth, rebinds escape to the page's
	/// return, and unlocks the page and footer.
	/// </summary>
	public void OnPopupReturnButtonClicked(){
		if (SkillWindow != null) {
			UnitCamera.camera.depth = 1.0f;

			SkillWindow.SetActive(false);
			RegistNativeButton(gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
		}

		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		}
	}
	
	/// <summary>
	/// Per-slot entry points named "OnMaterialButtonClicked_" plus the slot number. In unit-top
	/// mode, setMateriaSlot binds empty slots to them.
	/// </summary>
	public void OnMaterialButtonClicked_1() { OnMaterialButtonClicked (1); }
	public void OnMaterialButtonClicked_2() { OnMaterialButtonClicked (2); }
	public void OnMaterialButtonClicked_3() { OnMaterialButtonClicked (3); }
	public void OnMaterialButtonClicked_4() { OnMaterialButtonClicked (4); }

	/// <summary>
	/// Stores the chosen slot on the selected-unit model before the lock check. It then passes the
	/// unit's data id to the materia page through a static field and clean-loads that page.
	/// </summary>
	public void OnMaterialButtonClicked(int slot_idx){
		//assets/resources/prefab/ui/menu_top/book_menu.prefabupdate の OnMaterialButtonClicked と重複したものなので、重複したコードを修正する場合はあわせて修正・テストを行ってください
		UnitSelectedModel UnitModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		UnitModel.curMateriaIdx = slot_idx;

		if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1<<Config.LAYER_NONE)){
			return;
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

		MaterialPagePretask.unit_data_id = UnitModel.unitModel.unitDataId;
		Singleton<PageSwitchManager>.Instance.SwitchPage("material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MaterialPagePretask());
	}

	/// <summary>
	/// Closes the limit-break popup shown after a summon. It restores the dot background, the
	/// escape binding and input, then lets a pending tutorial step start.
	/// </summary>
	public void OnPopupLimitBreakOkButtonClicked(){
		//assets/resources/prefab/ui/unit_top/unit_limitbreak.prefabの OnPopupButtonClicked と重複したものなので、重複したコードを修正する場合はあわせて修正・テストを行ってください

		SpriteDotBg.SetActive (true);
		PopupLimitbreak.SetActive (false);
		RegistNativeButton(gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);

		StartTutorialWhenIsNeeded(false);
	}

	/// <summary>
	/// Closes the sell popup, restores the dot background and unlocks the page and footer.
	/// </summary>
	public void OnPopupSellOkButtonClicked(){
		//assets/resources/prefab/ui/unit_top/unit_sell.prefabの OnPopupButtonClicked と重複したものなので、重複したコードを修正する場合はあわせて修正・テストを行ってください

		SpriteDotBg.SetActive (true);
		PopupSell.SetActive (false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Closes the new-story animation, restores the dot background and unlocks the page and footer.
	/// </summary>
	public void OnNewStoryCloseObjClicked(){
		//assets/resources/prefab/ui/unit_top/unit_new_story.prefabの OnNewStoryCloseObjClicked と重複したものなので、重複したコードを修正する場合はあわせて修正・テストを行ってください

		SpriteDotBg.SetActive (true);
		AnimNewStory.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Opens a limit-break popup while only the 2D popup layer takes input. An owned unit whose
	/// master has majorCharacter 1 gets the warning popup. Any other case, including no owned unit,
	/// gets the move-to-materia prompt, with escape bound to cancel.
	/// </summary>
	public void OnLimitBreakPanelClicked(){
		SpriteDotBg.SetActive (false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

		UnitSelectedModel unitModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();

		if (unitModel.unitModel != null && unitModel.unitModel.unitMst.majorCharacter == 1)
		{
			PopupWarnCanNotLimitBreak.SetActive(true);
		}
		else
		{
			PopupMoveToMateria.SetActive(true);
			RegistNativeButton(PopupMoveToMateria, NativeButtonUtility.buttonType.Escape, OnPopupMoveToMateriaCancelButtonClicked);
		}
	}

	/// <summary>
	/// Confirms the move to the materia page. It stores a MateriaPageParamModel with the LIMIT view
	/// type for that page to read, closes the prompt and clean-loads the page.
	/// </summary>
	public void OnPopupMoveToMateriaOkButtonClicked()
	{
		MateriaPageParamModel paramModel = ScriptableObject.CreateInstance<MateriaPageParamModel>();
		paramModel.viewTypeRuntime = (int)MaterialPageController.VIEW_TYPE.LIMIT;
		Singleton<DataBase>.Instance.SetModel<MateriaPageParamModel>(paramModel);
		
		SpriteDotBg.SetActive(true);
		PopupMoveToMateria.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		Singleton<PageSwitchManager>.Instance.SwitchPage("material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MaterialPagePretask());
	}

	/// <summary>
	/// Cancels the prompt and restores the dot background, input, footer layer and escape binding.
	/// </summary>
	public void OnPopupMoveToMateriaCancelButtonClicked()
	{
		SpriteDotBg.SetActive(true);
		PopupMoveToMateria.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}

	/// <summary>
	/// Closes the evolution status popup. Escape is rebound only outside the three tutorial states.
	/// Input is not unlocked during FirstEvolutionEnd, so the tutorial step started below keeps
	/// control.
	/// </summary>
	public void OnEvolutionStatusReturnButtonClicked()
	{
		SpriteDotBg.SetActive(true);
		EvolutionStatusPopup.SetActive(false);

		if(!TutorialManager.IsFirstEvolution() && !TutorialManager.IsFirstEvolutionEnd() && !TutorialManager.IsFirstNormalSummon())
		{
			RegistNativeButton(ReturnButton, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
		}

		if(!TutorialManager.IsFirstEvolutionEnd())
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

		// The popup is now inactive, so the tutorial check no longer returns early.
		StartTutorialWhenIsNeeded(false);
	}

	// materia
	public void OnMaterialEnhancementButtonClicked_1()
	{
		// Wraps slot 1's materia data as the selected materia for the enhancement page.
		// setMateriaSlot stored that data on the slot when its image loaded. The _2 to _4 handlers
		// do the same for their slots.
		MaterialSelectedModel materialSelectedModel = ScriptableObject.CreateInstance<MaterialSelectedModel>();

		materialSelectedModel.selectedMaterialData = MaterialInfo1.GetComponent<MaterialBaseController>().materiaData;

		Singleton<DataBase>.Instance.SetModel<MaterialSelectedModel>(materialSelectedModel);

		this.OnMateriaEnhancementPage();
	}
	
	public void OnMaterialEnhancementButtonClicked_2()
	{
		MaterialSelectedModel materialSelectedModel = ScriptableObject.CreateInstance<MaterialSelectedModel>();
		
		materialSelectedModel.selectedMaterialData = MaterialInfo2.GetComponent<MaterialBaseController>().materiaData;

		Singleton<DataBase>.Instance.SetModel<MaterialSelectedModel>(materialSelectedModel);
		
		this.OnMateriaEnhancementPage();
	}
	
	public void OnMaterialEnhancementButtonClicked_3()
	{
		MaterialSelectedModel materialSelectedModel = ScriptableObject.CreateInstance<MaterialSelectedModel>();
		
		materialSelectedModel.selectedMaterialData = MaterialInfo3.GetComponent<MaterialBaseController>().materiaData;

		Singleton<DataBase>.Instance.SetModel<MaterialSelectedModel>(materialSelectedModel);
		
		this.OnMateriaEnhancementPage();
	}
	
	public void OnMaterialEnhancementButtonClicked_4()
	{
		MaterialSelectedModel materialSelectedModel = ScriptableObject.CreateInstance<MaterialSelectedModel>();
		
		materialSelectedModel.selectedMaterialData = MaterialInfo4.GetComponent<MaterialBaseController>().materiaData;

		Singleton<DataBase>.Instance.SetModel<MaterialSelectedModel>(materialSelectedModel);
		
		this.OnMateriaEnhancementPage();
	}
	
	/// <summary>
	/// Shared tail of the four enhancement handlers. It ignores taps while locked, records this
	/// page as fromPage, and clean-loads the materia enhancement page without unloading all asset
	/// bundles.
	/// </summary>
	public void OnMateriaEnhancementPage()
	{
		FixPageRootStack();
		if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1<<Config.LAYER_NONE)){
			return;
		}
		
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

		//assets/resources/prefab/ui/unit_top/unit_base.prefabupdate の OnUnitTopButtonClicked と重複したものなので、重複したコードを修正する場合はあわせて修正・テストを行ってください

		PageHistoryRuntimeModel phrModel = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>();
		phrModel = ScriptableObject.CreateInstance<PageHistoryRuntimeModel>();
		phrModel.fromPage = "unit_detail_page";
		Singleton<DataBase>.Instance.SetModel<PageHistoryRuntimeModel>(phrModel);
		
		MateriaEnhancementPagePretask task = new MateriaEnhancementPagePretask();
		task.SetUnloadAssetBundleAll(false);
		Singleton<PageSwitchManager>.Instance.SwitchPage("materia_enhancement_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, task);
	}

	//materialRemove
	public void OnMaterialRemoveButtonClicked_1(GameObject sender){
		// Slot wrappers bound by ActivateMateriaButtons. The sender argument is ignored, and the
		// slot object is passed on instead.
		OnMaterialRemoveButtonClicked(MaterialInfo1, 1);
	}
	public void OnMaterialRemoveButtonClicked_2(GameObject sender){
		OnMaterialRemoveButtonClicked(MaterialInfo2, 2);
	}
	public void OnMaterialRemoveButtonClicked_3(GameObject sender){
		OnMaterialRemoveButtonClicked(MaterialInfo3, 3);
	}
	public void OnMaterialRemoveButtonClicked_4(GameObject sender){
		OnMaterialRemoveButtonClicked(MaterialInfo4, 4);
	}
	/// <summary>
	/// Prepares the removal window for one slot. The window's remove button is rebound to this
	/// slot's handler, so the later request carries slot_idx. The window then shows remove and
	/// cancel, or only return when the user's virtual money is below the materia's removal cost.
	/// </summary>
	public void OnMaterialRemoveButtonClicked(GameObject sender, int slot_idx){
		curMateriaData = sender.transform.gameObject.GetComponent<MaterialBaseController>().materiaData;
		if (MateriaRemoveWindow.RemoveButton != null) {
			RegistUIButton(MateriaRemoveWindow.RemoveButton, "OnMateriaRemoveWindowGroupRemoveButtonClicked_"+slot_idx);
		}
		if (MateriaRemoveWindow.CancelButton != null) {
			RegistUIButton(MateriaRemoveWindow.CancelButton, "OnMateriaRemoveWindowGroupCancelButtonClicked");
		}
		if (MateriaRemoveWindow.ReturnButton != null) {
			RegistUIButton(MateriaRemoveWindow.ReturnButton, "OnMateriaRemoveWindowGroupCancelButtonClicked");
		}
		if (MateriaRemoveWindow.BackButton != null) {
			RegistUIButton(MateriaRemoveWindow.BackButton, "OnMateriaRemoveWindowGroupBackButtonClicked");
		}
		// Lock the page and put the footer on the default layer while the window is open; escape
		// maps to cancel.
		FixPageRootStack();
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
		
		MateriaRemoveWindow.Window.SetActive(true);
		RegistNativeButton(MateriaRemoveWindow.Window,NativeButtonUtility.buttonType.Escape,OnMateriaRemoveWindowGroupCancelButtonClicked);
		
		UserDataModel userModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		// For example, money 500 against a cost of 300 offers removal, with the cost formatted
		// into the label. Money 200 shows only the return button and a different message.
		if (userModel.virtualMoney >= curMateriaData.removeGoldCost){
			MateriaRemoveWindow.RemoveButton.SetActive(true);
			MateriaRemoveWindow.CancelButton.SetActive(true);
			MateriaRemoveWindow.ReturnButton.SetActive(false);
			
			MateriaRemoveWindow.LabelGold.text = string.Format(Daldatra.Localization.getText("text_15_1826"), curMateriaData.removeGoldCost);			
		}else{
			MateriaRemoveWindow.RemoveButton.SetActive(false);
			MateriaRemoveWindow.CancelButton.SetActive(false);
			MateriaRemoveWindow.ReturnButton.SetActive(true);
			
			MateriaRemoveWindow.LabelGold.text = Daldatra.Localization.getText("text_15_1827");		
		}
		// The cancel collider is enabled again in both layouts.
		MateriaRemoveWindow.CancelButton.collider.enabled = true;
	}

	/// <summary>
	/// Fills the page from the selected-unit model according to PageSettings, then applies tutorial
	/// restrictions, the story buttons and a scroll reset. With no selected unit, only those later
	/// steps run.
	/// </summary>
	public void Init() {
		UnitSelectedModel unit = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel> ();

		// Battle type from whichever source the mode uses. It picks the attack or refill title for
		// the evolution status popup.
		int battleType = 0;
		if (unit != null) {
			// The sale button is re-enabled first. The book branch and setSellInfo may then gray
			// it out again.
			activateSaleButton ();
			if (PageSettings == BOOK_SETTINGS) {
				CollectionDetailModel collection = unit.collectionModel;
				battleType = collection.unitDetail.battleType;
				
				// A collection entry with an evolution enables the before/after toggle. Without
				// one, the toggle stays visible but is unbound, its collider is off, and it is
				// grayed.
				if (collection.isEvolution > 0) {
					AfterEvoButton.SetActive (true);
					// Registers only when the button has no UICustomButtonMessage component yet.
					if (!AfterEvoButton.GetComponent<UICustomButtonMessage> ()) {
						RegistUIButton (AfterEvoButton, "OnAfterEvoButtonClicked");
					}
					AfterEvoButton.collider.enabled = true;
					AfterEvoButton.GetComponentInChildren<UISprite> ().color = Color.white;
					AfterEvoButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;
					isEnableEvo = true;
				} else {
					AfterEvoButton.SetActive (true);
					UnregistUIButton (AfterEvoButton);
					AfterEvoButton.collider.enabled = false;
					AfterEvoButton.GetComponentInChildren<UISprite> ().color = Color.gray;
					AfterEvoButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;
					isEnableEvo = false;
				}

				// Init(collection) also sets isEnableEvo and the toggle label, overriding the
				// values set just above.
				Init (collection);
				deactivateSaleButton ();
				
			} else if (PageSettings == SUMMON_SETTINGS) {
				// Summon: fill from the summoned unit master, then set up the sale window from its
				// sell or limit-break price.
				Init (unit.unitMstModel);
				battleType = unit.unitMstModel.battleType;
				setSellInfo(unit.unitMstModel);

			} else {
				// Owned unit: fill from the unit model, then set up the sale window from its sell
				// info.
				Init (unit.unitModel);
				battleType = unit.unitModel.unitMst.battleType;
				setSellInfo(unit.unitModel);
			}


			// 騎士は専用アビリティレベルになるので、回復/攻撃で表示かえる
			if (LabelEvolutionStatusAttackHealTitle != null) {
				// Battle type 4 is the type setType labels as healer, so it gets the refill title.
				if (battleType == 4) {
					LabelEvolutionStatusAttackHealTitle.GetComponent<UILabel> ().text = Daldatra.Localization.getText("text_refill_level");
				} else {
					LabelEvolutionStatusAttackHealTitle.GetComponent<UILabel> ().text = Daldatra.Localization.getText("text_attack_level");
				}
			}
		}

		// チュートリアルバトル終わるまで遷移しない
		if(TutorialManager.IsFirstEvolution() || TutorialManager.IsFirstEvolutionEnd() || TutorialManager.IsFirstNormalSummon())
		{
			// During the first-evolution, first-evolution-end and first-normal-summon tutorials,
			// the evolve and enhance buttons are grayed with their colliders off. The evolve
			// panel's collider is also turned off.
			if(EvolveButton != null && EvolveButton.activeSelf)
			{
				EvolveButton.GetComponent<BoxCollider>().enabled = false;
				EvolveButton.GetComponentInChildren<UISprite> ().color = Color.gray;
				EvolveButton.GetComponentInChildren<UIGradientLabel> ().color = Color.gray;
			}

			if(EnhanceButton != null && EnhanceButton.activeSelf)
			{
				EnhanceButton.GetComponent<BoxCollider>().enabled = false;
				EnhanceButton.GetComponentInChildren<UISprite> ().color = Color.gray;
				EnhanceButton.GetComponentInChildren<UIGradientLabel> ().color = Color.gray;
			}

			if(EvolvePanel != null && EvolvePanel.collider.enabled)
			{
				EvolvePanel.collider.enabled = false;
			}
		}

		// The removal window's remove button is reactivated on every Init, because the layout for
		// insufficient money hides it.
		MateriaRemoveWindow.RemoveButton.SetActive(true);

		// Story buttons are built after the overloads, because they add to the profile height the
		// overloads set.
		initStoryButtonAround();

		// Scroll the detail panel back to its start after its content changed size.
		PanelDetail.ResetPosition();
	}

	/// <summary>
	/// Shows up to two story buttons for the stories in UnitStoryMstModel[]. Each button's name is
	/// set to its quest id, which OnStoryButtonClicked reads back from the sender. The profile
	/// background grows to fit the buttons below the flavor text. Nothing changes when no story
	/// array is stored.
	/// </summary>
	void initStoryButtonAround()
	{
		UnitStoryMstModel[] questInfo = Singleton<DataBase>.Instance.GetModel<UnitStoryMstModel[]>();

		if (questInfo != null)
		{
			StoryButton1.SetActive(false);
			StoryButton2.SetActive(false);

			UISprite upperObj = GameObject.Find("Sprite_3_Skill_Info").GetComponent<UISprite>();
			// Profile background found by its scene object name. The height the Init overloads set
			// is extended here.
			UISprite profileObj = GameObject.Find("Sprite_4_Profile").GetComponent<UISprite>();

			// A story button appears only when that story's userQuestState equals 3.
			if (questInfo.Length > 0 && questInfo[0].userQuestState == 3)
			{
				StoryButton1.SetActive(true);
				StoryButton1.GetComponentInChildren<UILabel>().text = questInfo[0].title;
				StoryButton1.name = questInfo[0].questId.ToString();
				RegistUIButton(StoryButton1, "OnStoryButtonClicked");
				// Example: with a flavor label 300 high, button 1 goes to y -370 and adds 110 to
				// the profile height. A shown button 2 goes to -450 and adds 180 more, 290 in
				// total.
				profileObj.height += 110;
				StoryButton1.transform.localPosition = new Vector3(0, -1 * (LabelFlavor.height+70));
			}

			if(questInfo.Length > 1 && questInfo[1].userQuestState == 3)
			{
				StoryButton2.SetActive(true);
				StoryButton2.GetComponentInChildren<UILabel>().text = questInfo[1].title;
				StoryButton2.name = questInfo[1].questId.ToString();
				RegistUIButton(StoryButton2, "OnStoryButtonClicked");
				profileObj.height += 180;
				StoryButton2.transform.localPosition = new Vector3(0, -1 * (LabelFlavor.height+150));
			}
		}
	}

	/// <summary>
	/// Renders a collection (book) entry from either its base or evolved detail, chosen by
	/// beforeEvolution. Both sides show level 1 of the default max, hide skill levels and
	/// experience, and show no limit break. Both also replace the character sprite under TransUnit.
	/// </summary>
	void Init(CollectionDetailModel collection) {
		if (beforeEvolution)
		{
			LabelName.text = collection.unitDetail.name;
			// Book entries are shown at level 1 out of the default max level, e.g. 1/40.
			LabelLv.text = string.Format("{0}/{1}", 1, collection.unitDetail.defaultMaxLevel);
			LabelHp.text = collection.unitDetail.defaultHp.ToString();
			LabelCost.text = collection.unitDetail.deckCost.ToString();
			LabelAtk.text = collection.unitDetail.defaultAttack.ToString();
			LabelDef.text = collection.unitDetail.defaultDefense.ToString();
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.superSkillName.Trim(), "nl");
			// Skill level labels and the remaining-experience rows are hidden for book entries.
			LabelSuperSkillLevel.enabled = false;
			LabelSuperSkillLevel2.enabled = false;
			LabelSuperSkillRequireExp.transform.parent.gameObject.SetActive(false);
			PopupLabelSkill.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.superSkillName, string.Empty);
			PopupLabelSkillLevel.text = "1";
			PopupLabelSkillStatement.text = collection.unitDetail.superSkillStatement;
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.esotericSkillName.Trim(), "nl");
			LabelEsotericSkillLevel.enabled = false;
			LabelEsotericSkillLevel2.enabled = false;
			LabelEsotericSkillRequireExp.transform.parent.gameObject.SetActive(false);
			PopupLabelUltraSkill.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.esotericSkillName, string.Empty);
			PopupLabelUltraSkillStatement.text = collection.unitDetail.esotericSkillStatement;
			LabelLeaderSkillName.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.leaderSkillName, string.Empty);
			LabelLeaderSkillExplain.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.leaderSkillStatement.Trim(), "nl");

			// SetFlavorText puts job and team lines before the flavor text and appends the story
			// unlock conditions.
			LabelFlavor.text = SetFlavorText(UILabelUtility.ReplaceNewLine(collection.unitDetail.flavorText, "nl"));

			UISprite profileObj = GameObject.Find("Sprite_4_Profile").GetComponent<UISprite>();
			// The profile background is sized to the rendered flavor text plus 70. The story
			// buttons later add to this.
			profileObj.height = (int)LabelFlavor.localSize.y + 70;
			
			// Stars use the after-evolution sprite when the shown side has an evolution level
			// above 0.
			setRareStar(collection.unitDetail.rarity, (collection.unitDetail.evolutionLevel > 0)? true : false);
			setType(collection.unitDetail.battleType);
			setAttribute(collection.unitDetail.attribute);
			setSkillCount(Skill1,collection.unitDetail.poisonResistance);
			setSkillCount(Skill2,collection.unitDetail.paralysisResistance);
			setSkillCount(Skill3,collection.unitDetail.petrifactionResistance);
			setSkillCount(Skill4,collection.unitDetail.silenceResistance);
			setSkillCount(Skill5,collection.unitDetail.darknessResistance);
			setSkillCount(Skill6,collection.unitDetail.curseResistance);
			setLimitBreak(0);
			setArousal((collection.unitDetail.evolutionLevel > 0)? true : false);
			// Book unit skills use unitStory1 and unitStory2 as the clear level; 0 shows the
			// not-received text.
			setUnitSkill(1,collection.unitStory1,collection.unitDetail.unitSkillName1,collection.unitDetail.unitSkillStatement1);
			setUnitSkill(2,collection.unitStory2,collection.unitDetail.unitSkillName2,collection.unitDetail.unitSkillStatement2);

			// The full image is replaced only when the texture lookup succeeds; otherwise the
			// previous texture stays.
			TextureModel unityUnitImg = TextureListModel.GetTextureModel("unit/full", collection.unitDetail.img + ".png", true);
			if(unityUnitImg != null)
			{
				TextureUnit.mainTexture = unityUnitImg.Texture;
			}

			// Old dot characters are destroyed before the new one is added. Unity destroys objects
			// at the end of the frame, so the loop still visits each child.
			foreach (Transform child in TransUnit)
			{
				DestroyObject(child.gameObject);
			}

			// The dot character is instantiated from the lightcharacter asset bundle, parented to
			// TransUnit, reset, and recorded on the selected-unit model as dotUnit.
			AssetbundleModel unitModel = AssetbundleListModel.GetAssetbundleModel("lightcharacter", collection.unitDetail.assetName);
			GameObject dotUnit = Instantiate(unitModel.Assetbundle.mainAsset) as GameObject;
			dotUnit.transform.parent = TransUnit;
			GameObjectUtility.Reset(dotUnit);
			UnitSelectedModel unitSelected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
			unitSelected.dotUnit = dotUnit;

			// The toggle label text differs per side; the evolved branch uses another text key and
			// sets isEnableEvo to true.
			AfterEvoButtonLabel.GetComponent<UIGradientLabel>().text = Daldatra.Localization.getText("text_13_692");
			isEnableEvo = false;
		}
		else
		{
			// Evolved side: the same layout fed from evolutionUnitDetail. Here the ultra skill
			// statement also has its newline markers replaced.
			LabelName.text = collection.evolutionUnitDetail.name;
			LabelLv.text = string.Format("{0}/{1}", 1, collection.evolutionUnitDetail.defaultMaxLevel);
			LabelHp.text = collection.evolutionUnitDetail.defaultHp.ToString();
			LabelCost.text = collection.evolutionUnitDetail.deckCost.ToString();
			LabelAtk.text = collection.evolutionUnitDetail.defaultAttack.ToString();
			LabelDef.text = collection.evolutionUnitDetail.defaultDefense.ToString();
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail.superSkillName.Trim(), "nl");
			LabelSuperSkillLevel.enabled = false;
			LabelSuperSkillLevel2.enabled = false;
			LabelSuperSkillRequireExp.transform.parent.gameObject.SetActive(false);
			PopupLabelSkill.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail.superSkillName, string.Empty);
			PopupLabelSkillLevel.text = "1";
			PopupLabelSkillStatement.text = collection.evolutionUnitDetail.superSkillStatement;
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail.esotericSkillName.Trim(), "nl");
			LabelEsotericSkillLevel.enabled = false;
			LabelEsotericSkillLevel2.enabled = false;
			LabelEsotericSkillRequireExp.transform.parent.gameObject.SetActive(false);
			PopupLabelUltraSkill.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail.esotericSkillName, string.Empty);
			PopupLabelUltraSkillStatement.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail.esotericSkillStatement, "nl");
			LabelLeaderSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail.leaderSkillName, string.Empty);
			LabelLeaderSkillExplain.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail.leaderSkillStatement.Trim(), "nl");
			
			LabelFlavor.text = SetFlavorText(UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail.flavorText, "nl"));
			UISprite profileObj = GameObject.Find("Sprite_4_Profile").GetComponent<UISprite>();
			profileObj.height = (int)LabelFlavor.localSize.y + 70;
			
			setRareStar(collection.evolutionUnitDetail.rarity, (collection.evolutionUnitDetail.evolutionLevel > 0)? true : false);
			setType(collection.evolutionUnitDetail.battleType);
			setAttribute(collection.evolutionUnitDetail.attribute);
			
			setSkillCount(Skill1,collection.evolutionUnitDetail.poisonResistance);
			setSkillCount(Skill2,collection.evolutionUnitDetail.paralysisResistance);
			setSkillCount(Skill3,collection.evolutionUnitDetail.petrifactionResistance);
			setSkillCount(Skill4,collection.evolutionUnitDetail.silenceResistance);
			setSkillCount(Skill5,collection.evolutionUnitDetail.darknessResistance);
			setSkillCount(Skill6,collection.evolutionUnitDetail.curseResistance);

			setLimitBreak(0);
			setArousal((collection.evolutionUnitDetail.evolutionLevel > 0)? true : false);
			setUnitSkill(1,collection.unitStory1,collection.evolutionUnitDetail.unitSkillName1,collection.evolutionUnitDetail.unitSkillStatement1);
			setUnitSkill(2,collection.unitStory2,collection.evolutionUnitDetail.unitSkillName2,collection.evolutionUnitDetail.unitSkillStatement2);

			TextureModel unityUnitImg = TextureListModel.GetTextureModel("unit/full", collection.evolutionUnitDetail.img + ".png", true);
			if(unityUnitImg != null)
			{
				TextureUnit.mainTexture = unityUnitImg.Texture;
			}

			foreach (Transform child in TransUnit)
			{
				DestroyObject(child.gameObject);
			}

			AssetbundleModel evoUnitModel = AssetbundleListModel.GetAssetbundleModel("lightcharacter", collection.evolutionUnitDetail.assetName);
			GameObject evoDotUnit = Instantiate(evoUnitModel.Assetbundle.mainAsset) as GameObject;
			evoDotUnit.transform.parent = TransUnit;
			GameObjectUtility.Reset(evoDotUnit);
			UnitSelectedModel unitSelected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
			unitSelected.dotUnit = evoDotUnit;

			AfterEvoButtonLabel.GetComponent<UIGradientLabel>().text = Daldatra.Localization.getText("text_13_693");
			isEnableEvo = true;
		}

		// May start a tutorial step before the panel's scroll position is reset.
		StartTutorialWhenIsNeeded(false);

		PanelDetail.ResetPosition();
	}

	/// <summary>
	/// Builds the profile text: a job line, then a team line followed by a blank line, then the
	/// flavor text, then the unlock conditions of up to two unit stories. Summon and owned views
	/// use different header keys. Each prefers the unit master or unit model and falls back to the
	/// collection entry when that is null.
	/// </summary>
	private string SetFlavorText(string flavorText)
	{
		UnitSelectedModel unitSelected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		string position = string.Empty;
		string positionText = string.Empty;
		string work = string.Empty;
		string workText = string.Empty;
		string conditionText = string.Empty;


		// fromSummon selects the unitMstModel source; otherwise the owned unitModel's master is
		// used.
		if (unitSelected.fromSummon)
		{
			position = unitSelected.unitMstModel == null ? unitSelected.collectionModel.unitDetail.jobName : unitSelected.unitMstModel.jobName;
			positionText = Daldatra.Localization.getText("text_15_1828") + position + System.Environment.NewLine;
			work = unitSelected.unitMstModel == null ? unitSelected.collectionModel.unitDetail.teamName : unitSelected.unitMstModel.teamName;
			workText = Daldatra.Localization.getText("text_15_1829") + work + System.Environment.NewLine + System.Environment.NewLine;
		}
		else
		{
			position = unitSelected.unitModel == null ? unitSelected.collectionModel.unitDetail.jobName : unitSelected.unitModel.unitMst.jobName;
			positionText = Daldatra.Localization.getText("text_15_1830") + position + System.Environment.NewLine;
			work = unitSelected.unitModel == null ? unitSelected.collectionModel.unitDetail.teamName : unitSelected.unitModel.unitMst.teamName;
			workText = Daldatra.Localization.getText("text_15_1831") + work + System.Environment.NewLine + System.Environment.NewLine;
		}

		// Each story's block starts with two newlines and its own header, followed by its first
		// and second open conditions.
		UnitStoryMstModel[] questInfo = Singleton<DataBase>.Instance.GetModel<UnitStoryMstModel[]>();
		if (questInfo != null && questInfo.Length > 0)
		{
			conditionText = conditionText + System.Environment.NewLine + System.Environment.NewLine;
			conditionText = conditionText + Daldatra.Localization.getText("text_15_1832") + System.Environment.NewLine;
			conditionText += getCondition1(questInfo[0]);
			conditionText += getCondition2(questInfo[0]);

			if (questInfo.Length > 1)
			{
				conditionText = conditionText + System.Environment.NewLine + System.Environment.NewLine;
				conditionText = conditionText + Daldatra.Localization.getText("text_15_1833") + System.Environment.NewLine;
				conditionText += getCondition1(questInfo[1]);
				conditionText += getCondition2(questInfo[1]);
			}
		}

		// Order of the result: job, team, flavor, conditions. With no stories the condition part
		// is empty.
		return positionText + workText + flavorText + conditionText;
	}

	/// <summary>
	/// Text for a story's first open condition. Types 1, 2 and 4 have texts: type 1 embeds
	/// openConditionDetail1, and type 4 embeds the name of the quest to clear. Any other type adds
	/// nothing.
	/// </summary>
	private string getCondition1(UnitStoryMstModel unitStoryMst)
	{
		switch(unitStoryMst.openConditionType1)
		{
			case 1:
				return Daldatra.Localization.getText("text_15_1834") + unitStoryMst.openConditionDetail1.ToString() + Daldatra.Localization.getText("text_15_1835");

			case 2:
				return Daldatra.Localization.getText("text_15_1836");

			case 4:
				return Daldatra.Localization.getText("text_15_1837") + System.Environment.NewLine + Daldatra.Localization.getText("text_15_1838") + unitStoryMst.quest1ToClearName + Daldatra.Localization.getText("text_15_1839");

			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Same as getCondition1 for the second condition, except each non-empty result starts with a
	/// newline so it sits under the first.
	/// </summary>
	private string getCondition2(UnitStoryMstModel unitStoryMst)
	{
		switch(unitStoryMst.openConditionType2)
		{
			case 1:
				return System.Environment.NewLine + Daldatra.Localization.getText("text_15_1840") + unitStoryMst.openConditionDetail2.ToString() + Daldatra.Localization.getText("text_15_1841");

			case 2:
				return System.Environment.NewLine + Daldatra.Localization.getText("text_15_1842");

			case 4:
				return System.Environment.NewLine + Daldatra.Localization.getText("text_15_1843") + System.Environment.NewLine + Daldatra.Localization.getText("text_15_1844") + unitStoryMst.quest2ToClearName + Daldatra.Localization.getText("text_15_1845");

			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Sets up one materia slot (1..4) of an owned unit. A unit shows rarity minus 2 slots, so
	/// rarity 3 shows slot 1 and rarity 6 shows all four; the other slots are deactivated. In
	/// unit-top mode, filled slots become selectable and empty ones open the materia page. Other
	/// modes gray empty slots out.
	/// </summary>
	private void setMateriaSlot(int index, int rarity, MateriaData materiaData, UILabel nameLabel, UILabel detailLabel, UITexture imgTexture, GameObject info, GameObject enhancementButton, GameObject removeButton, GameObject equipmentButton)
	{
		// The test is index <= rarity - 2. With rarity 4, slots 1 and 2 pass and slots 3 and 4 are
		// hidden.
		if (index <= 	(rarity-1)-1) {
			MaterialInfo.SetActive (true);
			info.SetActive(true);
			// Any visible slot sets the shared offset, which is applied after all four slots are
			// set.
			getMateriaSlotHeigth = 230;
			
			// A level above 0 means a materia sits in the slot.
			if (materiaData.level > 0) {
				
				// Levels below MaterialPageController.MAX_LEVEL show the number and the max shows
				// LvMAX, both in NGUI color markup. A grade above 0 appends a formatted grade
				// suffix.
				if (materiaData.level < MaterialPageController.MAX_LEVEL) {
					nameLabel.text = string.Format ("[ffd11b]Lv[-]{0}", materiaData.level);
				} else {
					nameLabel.text = string.Format ("[ff3333]LvMAX [-]");
				}
				
				if (materiaData.grade > 0) {
					nameLabel.text += string.Format(Daldatra.Localization.getText("text_15_1846"), materiaData.grade);
				}
				
				// The detail shows the materia value, e.g. val 15 gives +15.
				detailLabel.text = string.Format("+{0}", materiaData.val);
				
				// The lit background marks a filled slot. In unit-top mode, tapping it calls the
				// matching OnMateriaSelectClick_ handler.
				info.transform.FindChild("Sprite_BG").gameObject.SetActive(true);
				info.transform.FindChild("Sprite_BG_Off").gameObject.SetActive(false);
				if (PageSettings == UNIT_TOP_SETTINGS)
				{
					RegistUIButton(info, "OnMateriaSelectClick_"+index);
				}
				else
				{
					UnregistUIButton(info);
				}
					
			} else {
				// マテリア無し
				nameLabel.text = string.Empty;
				// Empty slot: unlit background, and its enhancement and remove buttons hidden.
				detailLabel.text = Daldatra.Localization.getText("text_15_1848");
				
				info.transform.FindChild("Sprite_BG").gameObject.SetActive(false);
				info.transform.FindChild("Sprite_BG_Off").gameObject.SetActive(true);
				
				enhancementButton.SetActive(false);
				removeButton.SetActive(false);

				// In unit-top mode an empty slot opens the materia page. Other modes hide the
				// equip button, gray the slot without its reason label and clear the detail text.
				if (PageSettings == UNIT_TOP_SETTINGS) {
					RegistUIButton (info, "OnMaterialButtonClicked_"+index);
				} else {
					equipmentButton.SetActive(false);
					info.transform.FindChild("GrayOut").gameObject.SetActive(true);
					info.transform.FindChild("GrayOut").FindChild("Reason").gameObject.SetActive(false);
					detailLabel.text = string.Empty;
				}
			}

			// The image, and the materiaData stored on the slot's MaterialBaseController, are set
			// only when img is non-empty and the texture loads. The enhancement and removal
			// handlers read the data back from that component.
			if (materiaData.img != null && materiaData.img != string.Empty) {
				Texture2D mImg = null;
				TextureModel unityMImg = TextureListModel.GetTextureModel("item/material", materiaData.img + ".jpg", true);
				if(unityMImg != null) {
					mImg = unityMImg.Texture;
					imgTexture.mainTexture = mImg;
					imgTexture.gameObject.SetActive(true);
					info.GetComponent<MaterialBaseController>().materiaData = materiaData;
				}
			} else {
				imgTexture.gameObject.SetActive(false);
			}
		} else {
			// Slots beyond the unit's count are hidden entirely.
			info.SetActive(false);
		}
	}
	
	/// <summary>
	/// Renders an owned unit. It shows a pending party cost-over notice, fills name, level, skills
	/// with their bonus and remaining experience, materia slots and layout, badges, limit break,
	/// unit skills, stats with materia bonuses, the experience bar and character images. When the
	/// history top is the evolution effect page, it also fills and opens the before/after evolution
	/// popup.
	/// </summary>
	private void Init(UnitSimpleModel unit) {
		AISetting aiSetting = new AISetting ();
		PartyCostOverModel pcom = Singleton<DataBase>.Instance.GetModel<PartyCostOverModel>();
						
		// The cost-over model is cleared before the window opens, so the notice appears once.
		if (pcom != null && pcom.isPartyCostOver) {
			Singleton<DataBase>.Instance.SetModel<PartyCostOverModel>(null);
			ShowCostOverWindow(pcom, unit.unitMst.name);
		}
		
		LabelName.text = unit.unitMst.name;
		
		// Max level grows with limit break. defaultMaxLevel 50 with addLevel 5 at limit break 2
		// gives 60, shown as unitLevel/60.
		LabelLv.text = string.Format("{0}/{1}"
		                             , unit.unitLevel
		                             , unit.unitStatusMst.defaultMaxLevel + unit.unitStatusMst.addLevel * unit.limitBreakLevel);
		
		LabelCost.text = unit.unitMst.deckCost.ToString();
		
		LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(unit.unitMst.superSkillMst.name.Trim(), "nl");
		// Skill levels show a percent bonus of level × skillLevelDamageFactor × 100. Level 3 with
		// a factor of 0.05 would show 15.
		LabelSuperSkillLevel.text = string.Format(Daldatra.Localization.getText("text_daily_mission_63")
		                                          , unit.unitSuperSkillLevel
		                                          , unit.unitSuperSkillLevel * aiSetting.skillLevelDamageFactor * 100);
		
		LabelSuperSkillLevel2.text = string.Format("[ffd11b]+{0}%[-]"
		                                           , unit.unitSuperSkillLevel * aiSetting.skillLevelDamageFactor * 100);
				
		if (unit.unitMst.superSkillMst.isMaxLevel) {
			LabelSuperSkillRequireExp.text = string.Format(Daldatra.Localization.getText("text_superskill_max"));
		} else {
			// Remaining experience is the skill master's nextExp minus the unit's current skill
			// experience.
			LabelSuperSkillRequireExp.text = string.Format(Daldatra.Localization.getText("text_remain_xp_superskillup")
			                                               , unit.unitMst.superSkillMst.nextExp - unit.unitSuperSkillExp);
		}

		PopupLabelSkill.text = UILabelUtility.ReplaceNewLine(unit.unitMst.superSkillMst.name, string.Empty);
		PopupLabelSkillLevel.text = unit.unitSuperSkillLevel.ToString();
		PopupLabelSkillStatement.text = unit.unitMst.superSkillMst.statement;

		LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(unit.unitMst.esotericSkillMst.name.Trim(),"nl");
		// An esoteric skill whose maxLevel is below 1 has no levels, so dashes replace level and
		// bonus and the remaining experience is empty.
		if (unit.unitMst.esotericSkillMst.maxLevel < 1) {
			LabelEsotericSkillLevel.text = string.Format("[4f2b10]-");
		
			LabelEsotericSkillLevel2.text = string.Format("[ffd11b]-");
		
			LabelEsotericSkillRequireExp.text = string.Empty;
		} else {
			LabelEsotericSkillLevel.text = string.Format(Daldatra.Localization.getText("text_daily_mission_64")
			                                             , unit.unitEsotericSkillLevel
			                                             , unit.unitEsotericSkillLevel * aiSetting.skillLevelDamageFactor * 100);
		

			LabelEsotericSkillLevel2.text = string.Format("[ffd11b]+{0}%[-]"
			                                              , unit.unitEsotericSkillLevel * aiSetting.skillLevelDamageFactor * 100);

			if (unit.unitMst.esotericSkillMst.isMaxLevel) {
				LabelEsotericSkillRequireExp.text = string.Format(Daldatra.Localization.getText("text_superskill_max"));
			} else {
				LabelEsotericSkillRequireExp.text = string.Format(Daldatra.Localization.getText("text_remain_xp_superskillup")
				                                                  , unit.unitMst.esotericSkillMst.nextExp - unit.unitEsotericSkillExp);
			}
		}
		
		PopupLabelUltraSkill.text = UILabelUtility.ReplaceNewLine(unit.unitMst.esotericSkillMst.name, string.Empty);		
		PopupLabelUltraSkillStatement.text = UILabelUtility.ReplaceNewLine(unit.unitMst.esotericSkillMst.statement, "nl");

		LabelLeaderSkillName.text = UILabelUtility.ReplaceNewLine(unit.unitMst.leaderSkill.name, string.Empty);
		LabelLeaderSkillExplain.text = UILabelUtility.ReplaceNewLine(unit.unitMst.leaderSkill.statement.Trim(), "nl");

		LabelFlavor.text = SetFlavorText(UILabelUtility.ReplaceNewLine(unit.unitMst.flavorText, "nl"));

		UISprite profileObj = GameObject.Find("Sprite_4_Profile").GetComponent<UISprite>();
		profileObj.height = (int)LabelFlavor.localSize.y + 70;

		// Reset the materia selection state before the slots are rebuilt. This clears the
		// highlight, hides the shared enhancement and remove buttons, and removes slot bindings so
		// setMateriaSlot can rebind them for the current mode.
		getMateriaSlotHeigth = 0;
		selectMateria = 0;
		GrayOut.SetActive(false);
		GrayOut2.SetActive(false);
		GrayOut3.SetActive(false);
		GrayOut4.SetActive(false);
		MaterialEnhancementButton.SetActive(false);
		MaterialRemoveButton.SetActive(false);
		UnregistUIButton(MaterialInfo1);
		UnregistUIButton(MaterialInfo2);
		UnregistUIButton(MaterialInfo3);
		UnregistUIButton(MaterialInfo4);

		//MateriaSlotSet
		setMateriaSlot(1
		               ,unit.unitMst.rarity
		               ,unit.materiaMst
		               ,MateriaName
		               ,MateriaDetail
		               ,MateriaImgTexture
		               ,MaterialInfo1
		               ,MaterialEnhancementButton
		               ,MaterialRemoveButton
		               ,MaterialEquipmentButton
		               );
		
		// Slots 2 to 4 use the unit's second to fourth materia and their own labels, textures and
		// buttons.
		setMateriaSlot(2
		               ,unit.unitMst.rarity
		               ,unit.materiaMst2
		               ,MateriaName2
		               ,MateriaDetail2
		               ,MateriaImgTexture2
		               ,MaterialInfo2
		               ,MaterialEnhancementButton2
		               ,MaterialRemoveButton2
		               ,MaterialEquipmentButton2
		               );
		
		setMateriaSlot(3
		               ,unit.unitMst.rarity
		               ,unit.materiaMst3
		               ,MateriaName3
		               ,MateriaDetail3
		               ,MateriaImgTexture3
		               ,MaterialInfo3
		               ,MaterialEnhancementButton3
		               ,MaterialRemoveButton3
		               ,MaterialEquipmentButton3
		               );
		
		setMateriaSlot(4
		               ,unit.unitMst.rarity
		               ,unit.materiaMst4
		               ,MateriaName4
		               ,MateriaDetail4
		               ,MateriaImgTexture4
		               ,MaterialInfo4
		               ,MaterialEnhancementButton4
		               ,MaterialRemoveButton4
		               ,MaterialEquipmentButton4
		               );
		
		// With visible slots, skill info sits at -219 - 230 = -449 and the profile at -670 - 230 =
		// -900. Without slots they stay at -230 and -670.
		if(getMateriaSlotHeigth > 0)
		{
			SkillInfo.transform.localPosition = new Vector3 (SkillInfo.transform.localPosition.x,	-219-getMateriaSlotHeigth, 0f); //ステータスのy軸ズレ値（高さ（mslot高さ+グリッド高さ）分ずれる）
			Profile.transform.localPosition = new Vector3 (Profile.transform.localPosition.x, -670-getMateriaSlotHeigth, 0f);
		}
		else
		{
			SkillInfo.transform.localPosition = new Vector3 (SkillInfo.transform.localPosition.x, -230-getMateriaSlotHeigth, 0f); //ステータスのy軸ズレ値（高さ（mslot高さ+グリッド高さ）分ずれる）
			Profile.transform.localPosition = new Vector3 (Profile.transform.localPosition.x, -670-getMateriaSlotHeigth, 0f);
		}

		setRareStar(unit.unitMst.rarity, (unit.unitMst.evolutionLevel > 0)? true : false);
		setType(unit.unitMst.battleType);
		setAttribute(unit.unitMst.attribute);
		// Limit-break markers are clamped to the range 0..4.
		setLimitBreak(Mathf.Clamp(unit.limitBreakLevel, 0, 4));
		setArousal((unit.unitMst.evolutionLevel > 0)? true : false);
		// A protected unit skill (flag 1) is passed as clear level 0 and shows the not-received
		// text.
		setUnitSkill(1,(unit.protectUnitSkill1 == 1)? 0 : 1 ,unit.unitMst.unitSkill1.name,unit.unitMst.unitSkill1.statement);
		setUnitSkill(2,(unit.protectUnitSkill2 == 1)? 0 : 1 ,unit.unitMst.unitSkill2.name,unit.unitMst.unitSkill2.statement);

		// When materia-affected data exists (unitMstId above 0), stats show those values, with the
		// gain in green where they differ; hp 1000 raised to 1200 shows 1200 (+200). Resistances
		// taken from that data get the changed-pip sprite where they differ from the unit master.
		if (unit.materiaEffectedUnitData != null && unit.materiaEffectedUnitData.unitMstId > 0) {
			if (unit.hp != unit.materiaEffectedUnitData.hp) {
				LabelHp.text = string.Format("[ffd11b]{0}[-][4ac11a] (+{1})[-]", unit.materiaEffectedUnitData.hp, unit.materiaEffectedUnitData.hp - unit.hp);
			} else {
				LabelHp.text = string.Format("{0}", unit.materiaEffectedUnitData.hp);
			}
			
			if (unit.attack != unit.materiaEffectedUnitData.attack) {
				LabelAtk.text = string.Format("[ffd11b]{0}[-][4ac11a] (+{1})[-]", unit.materiaEffectedUnitData.attack, unit.materiaEffectedUnitData.attack - unit.attack);
			} else {
				LabelAtk.text = string.Format("{0}", unit.materiaEffectedUnitData.attack);
			}
			
			if (unit.defense != unit.materiaEffectedUnitData.defense) {
				LabelDef.text = string.Format("[ffd11b]{0}[-][4ac11a] (+{1})[-]", unit.materiaEffectedUnitData.defense, unit.materiaEffectedUnitData.defense - unit.defense);
			} else {
				LabelDef.text = string.Format("{0}", unit.materiaEffectedUnitData.defense);
			}
			
			if (unit.unitMst.poisonResistance != unit.materiaEffectedUnitData.unitMst.poisonResistance) {
				setSkillCount(Skill1,unit.materiaEffectedUnitData.unitMst.poisonResistance, true);
			} else {
				setSkillCount(Skill1,unit.materiaEffectedUnitData.unitMst.poisonResistance);
			}
			
			if (unit.unitMst.paralysisResistance != unit.materiaEffectedUnitData.unitMst.paralysisResistance) {
				setSkillCount(Skill2,unit.materiaEffectedUnitData.unitMst.paralysisResistance, true);
			} else {
				setSkillCount(Skill2,unit.materiaEffectedUnitData.unitMst.paralysisResistance);
			}
			
			if (unit.unitMst.petrifactionResistance != unit.materiaEffectedUnitData.unitMst.petrifactionResistance) {
				setSkillCount(Skill3,unit.materiaEffectedUnitData.unitMst.petrifactionResistance, true);
			} else {
				setSkillCount(Skill3,unit.materiaEffectedUnitData.unitMst.petrifactionResistance);
			}
			
			if (unit.unitMst.silenceResistance != unit.materiaEffectedUnitData.unitMst.silenceResistance) {
				setSkillCount(Skill4,unit.materiaEffectedUnitData.unitMst.silenceResistance, true);
			} else {
				setSkillCount(Skill4,unit.materiaEffectedUnitData.unitMst.silenceResistance);
			}
			
			if (unit.unitMst.darknessResistance != unit.materiaEffectedUnitData.unitMst.darknessResistance) {
				setSkillCount(Skill5,unit.materiaEffectedUnitData.unitMst.darknessResistance, true);
			} else {
				setSkillCount(Skill5,unit.materiaEffectedUnitData.unitMst.darknessResistance);
			}
			
			if (unit.unitMst.curseResistance != unit.materiaEffectedUnitData.unitMst.curseResistance) {
				setSkillCount(Skill6,unit.materiaEffectedUnitData.unitMst.curseResistance, true);
			} else {
				setSkillCount(Skill6,unit.materiaEffectedUnitData.unitMst.curseResistance);
			}
			
		} else {
			LabelHp.text = string.Format("{0}", unit.hp);
			LabelAtk.text = string.Format("{0}", unit.attack);
			LabelDef.text = string.Format("{0}", unit.defense);
			setSkillCount(Skill1,unit.unitMst.poisonResistance);
			setSkillCount(Skill2,unit.unitMst.paralysisResistance);
			setSkillCount(Skill3,unit.unitMst.petrifactionResistance);
			setSkillCount(Skill4,unit.unitMst.silenceResistance);
			setSkillCount(Skill5,unit.unitMst.darknessResistance);
			setSkillCount(Skill6,unit.unitMst.curseResistance);
		}

		// Experience bar, using cumulative experience for this level and the next from the rank
		// table. With 1000 at the current level, 1200 at the next and unitExp 1100: width 200,
		// held 100, bar at 0.5, and 100 shown as needed.
		int nextLevel = unit.unitLevel + 1;
		int needExp = GetExpByRankLevel(unit.unitMst.unitLevelRank, nextLevel);
		int currentLvNeedExp = GetExpByRankLevel(unit.unitMst.unitLevelRank, unit.unitLevel);
		int EvlExpWidth = needExp - currentLvNeedExp;
		int haveExpWidth = unit.unitExp - currentLvNeedExp;
		float expRatio = (float)haveExpWidth / (float)EvlExpWidth;

		// At or above the limit-break-adjusted cap, the bar is full and 0 is shown as needed.
		if (unit.unitLevel >= (unit.unitStatusMst.defaultMaxLevel + unit.unitStatusMst.addLevel * unit.limitBreakLevel))
		{
			ExpProgressBar.GetComponent<UISlider>().value = 1.0f;
			NeedExpNum.text = string.Format("{0}", 0);
		}
		else
		{
			ExpProgressBar.GetComponent<UISlider>().value = expRatio;
			NeedExpNum.text = string.Format("{0}", EvlExpWidth-haveExpWidth);
		}
		
		TextureModel unityUnitImg = TextureListModel.GetTextureModel("unit/full", unit.unitMst.img + ".png", true);
		if(unityUnitImg != null)
		{
			TextureUnit.mainTexture = unityUnitImg.Texture;
		}

		foreach (Transform child in TransUnit)
		{
			DestroyObject(child.gameObject);
		}

		AssetbundleModel unitModel = AssetbundleListModel.GetAssetbundleModel("lightcharacter", unit.unitMst.assetName);
		GameObject dotUnit = Instantiate(unitModel.Assetbundle.mainAsset) as GameObject;
		dotUnit.transform.parent = TransUnit;
		GameObjectUtility.Reset(dotUnit);
		UnitSelectedModel unitSelected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		unitSelected.dotUnit = dotUnit;

		// Coming back from the evolution effect page, the popup compares unitModelBeforeEvo with
		// the current unitModel. Both caps use defaultMaxLevel + limitBreakLevel × addLevel.
		string page = PageRoot.PeekHistory ();
		if (page != null && page.Contains ("evolution_effect_page")) {
			int beforeLevelMax = unitSelected.unitModelBeforeEvo.unitStatusMst.defaultMaxLevel + unitSelected.unitModelBeforeEvo.limitBreakLevel * unitSelected.unitModelBeforeEvo.unitStatusMst.addLevel;

			LabelEvolutionStatusBeforeLv.text = string.Format("{0}/{1}", unitSelected.unitModelBeforeEvo.unitLevel, beforeLevelMax);
			LabelEvolutionStatusBeforeStamina.text = string.Format("{0}", unitSelected.unitModelBeforeEvo.hp);
			LabelEvolutionStatusBeforeCost.text = string.Format("{0}", unitSelected.unitModelBeforeEvo.unitMst.deckCost);
			LabelEvolutionStatusBeforeAttack.text = string.Format("{0}", unitSelected.unitModelBeforeEvo.attack);
			LabelEvolutionStatusBeforeDefense.text = string.Format("{0}", unitSelected.unitModelBeforeEvo.defense);
			LabelEvolutionStatusBeforeLeaderSkill.text = UILabelUtility.ReplaceNewLine(unitSelected.unitModelBeforeEvo.unitMst.leaderSkill.statement, "nl");
			
			int afterLevelMax = unitSelected.unitModel.unitStatusMst.defaultMaxLevel + unitSelected.unitModel.limitBreakLevel * unitSelected.unitModel.unitStatusMst.addLevel;

			LabelEvolutionStatusAfterLv.text = string.Format("{0}/{1}", unitSelected.unitModel.unitLevel, afterLevelMax);
			LabelEvolutionStatusAfterStamina.text = string.Format("{0}", unitSelected.unitModel.hp);
			LabelEvolutionStatusAfterCost.text = string.Format("{0}", unitSelected.unitModel.unitMst.deckCost);
			LabelEvolutionStatusAfterAttack.text = string.Format("{0}", unitSelected.unitModel.attack);
			LabelEvolutionStatusAfterDefense.text = string.Format("{0}", unitSelected.unitModel.defense);
			LabelEvolutionStatusAfterLeaderSkill.text = UILabelUtility.ReplaceNewLine(unitSelected.unitModel.unitMst.leaderSkill.statement, "nl");

			// The popup's resistance gauges show only the evolved unit's values.
			setSkillCount(EvolutionStatusSkill1,unitSelected.unitModel.unitMst.poisonResistance);
			setSkillCount(EvolutionStatusSkill2,unitSelected.unitModel.unitMst.paralysisResistance);
			setSkillCount(EvolutionStatusSkill3,unitSelected.unitModel.unitMst.petrifactionResistance);
			setSkillCount(EvolutionStatusSkill4,unitSelected.unitModel.unitMst.silenceResistance);
			setSkillCount(EvolutionStatusSkill5,unitSelected.unitModel.unitMst.darknessResistance);
			setSkillCount(EvolutionStatusSkill6,unitSelected.unitModel.unitMst.curseResistance);

			// Opening the popup turns the dot background off, lets only the 2D popup layer take
			// input, moves the footer to the default layer, and binds escape to close the popup.
			SpriteDotBg.SetActive (false);
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
			EvolutionStatusPopup.SetActive(true);
			RegistNativeButton(EvolutionStatusPopup,NativeButtonUtility.buttonType.Escape,OnEvolutionStatusReturnButtonClicked);
		}

		// Runs even when the evolution popup was just opened; in that case it returns at once and
		// runs again when the popup closes.
		StartTutorialWhenIsNeeded(false);
	}
	
	/// <summary>
	/// First tap on the reveal background for a new unit with a found story. It swaps the new-unit
	/// headlines for the localized new-story headline and rebinds the background to the next step.
	/// </summary>
	private void OnRichAnimBackgdClickedForNewStory()
	{
		//アニメーションをスキップしてストーリー解放表示	
		RichAnimHeadlineNewUnit.SetActive(false);
		RichAnimHeadlineNewUnitDe.SetActive(false);
		RichAnimHeadlineNewUnitFr.SetActive(false);
		showNewStoryAnim();
		RegistUIButton(RichAnimBackgd, "OnRichAnimBackgdClickedForNewStoryDetail");
	}

	/// <summary>
	/// Second tap: hides the story headlines and the status block, shows the story explanation, and
	/// rebinds the background to the close step.
	/// </summary>
	private void OnRichAnimBackgdClickedForNewStoryDetail()
	{
		//アニメーションをスキップしてポップアップを閉じる
		RichAnimHeadlineNewStory.SetActive(false);
		RichAnimHeadlineNewStoryDe.SetActive(false);
		RichAnimHeadlineNewStoryFr.SetActive(false);
		RichAnimStatus.SetActive(false);
		RichAnimExplain.SetActive(true);
		RegistUIButton(RichAnimBackgd, "OnRichAnimBackgdClickedForClosed");
	}

	/// <summary>
	/// Final tap closes the reveal and restores the dot background. For a limit break, it reopens
	/// PopupObject while the detail-click count for the unit is within EnablePopupCount.
	/// TryGetValue leaves the count at 0 when the name is absent, which passes the check. Otherwise
	/// a pending tutorial step may start.
	/// </summary>
	private void OnRichAnimBackgdClickedForClosed()
	{
		RichAnimRoot.SetActive(false);
		SpriteDotBg.SetActive (true);

		//リミットブレイクしたかどうか
		if (SummonResultIsLimitBreak)
		{
			int clickedCount = 0;

			//assets/resources/prefab/ui/summon_effect/summon_effect_base.prefab の m_detailButtonClickedCount と同じ動作
			UnitSelectedModel unitSelected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
			SummonResultModel summonResultModel = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();

			// Uses the selected unit's name, falling back to the first summon result's name.
			if (unitSelected.unit != null)
			{
				summonResultModel.detailButtonClickedCount.TryGetValue(unitSelected.unit.name, out clickedCount);
			}
			else
			{
				summonResultModel.detailButtonClickedCount.TryGetValue(summonResultModel.summonResultUnitList[0].name, out clickedCount);
			}

			if (clickedCount <= EnablePopupCount)
			{
				SpriteDotBg.SetActive (false);
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

				PopupObject.SetActive (true);
				return;
			}
		}

		StartTutorialWhenIsNeeded(false);
	}

	/// <summary>
	/// Renders a unit straight from a summon result: first the reveal animation fields, then the
	/// detail page. A limit-break result shows the after-limit-break stats and prepares the
	/// limit-break popup. Per-unit counters in SummonResultModel then decide whether that popup or
	/// the reveal animation shows. When one does, the method returns before the tutorial check,
	/// which the close step runs later.
	/// </summary>
	private void Init(UnitMstModel unit)
	{
		UnitSelectedModel unitSelected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		SummonResultModel summonResultModel = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();

		//Animation
		RichAnimLabelName.text = string.Format("{0}", unit.name);

		// The reveal uses the same full image as the detail page, when the texture loads.
		TextureModel unityUnitImg2 = TextureListModel.GetTextureModel("unit/full", unit.img + ".png", true);

		if(unityUnitImg2 != null)
		{
			RichAnimCharImg.mainTexture = unityUnitImg2.Texture;
		}

		// A found story fills the explanation with the unit name, story title and area; otherwise
		// the explanation block is hidden.
		if (unit.isFoundQuest)
		{
			RichAnimLabelExplain.text = string.Format(Daldatra.Localization.getText("msg_new_unit_story")
			                                          , unit.name, unit.questInfo.title, unit.questInfo.areaName);
		}
		else
		{
			RichAnimExplain.SetActive(false);
		}
		
		// Battle types 1 to 4 pick the reveal icon; other values leave the icon unchanged.
		switch(unit.battleType)
		{
		case 1:
			RichAnimSpriteIcon.spriteName = "shortdis";
			break;
		case 2:
			RichAnimSpriteIcon.spriteName = "middledis";
			break;
		case 3:
			RichAnimSpriteIcon.spriteName = "longdis";
			break;
		case 4:
			RichAnimSpriteIcon.spriteName = "healing";
			break;
		}
		
		// All stars and rarity backgrounds are cleared first, then the first rarity stars are lit.
		foreach(GameObject starObj in RichAnimStarts)
		{
			starObj.SetActive(false);
		}
		
		foreach(GameObject rarirtyBg in RichAnimRarityBgs)
		{
			rarirtyBg.SetActive(false);
		}
		
		for(int i=0; i < unit.rarity; i++)
		{
			RichAnimStarts[i].SetActive(true);
		}
		
		// Rarity above 5 uses the fifth background (index 4), rarity 3 uses index 2, and rarity 0
		// shows none.
		if(unit.rarity > 0)
		{
			if(unit.rarity > 5)
			{
				RichAnimRarityBgs[4].SetActive(true);		
			}
			else
			{
				RichAnimRarityBgs[unit.rarity-1].SetActive(true);
			}
		}
		
		// A limit-break result shows the after-limit-break unit's level against its raised cap,
		// plus its stats and cost.
		if(unit.isLimitBreak)
		{		
			RichAnimLabelLv.text = string.Format("{0}/{1}"
			                                     , unit.limitBreakInfo.afterUnitDetail.unitLevel
			                                     , unit.limitBreakInfo.afterUnitDetail.unitStatusMst.defaultMaxLevel + unit.limitBreakInfo.afterUnitDetail.limitBreakLevel * unit.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel);
			RichAnimLabelStamina.text = string.Format("{0}",unit.limitBreakInfo.afterUnitDetail.hp);
			RichAnimLabelCost.text = string.Format("{0}",unit.limitBreakInfo.afterUnitDetail.unitMst.deckCost);

			// 騎士は専用アビリティレベルになるので、回復/攻撃で表示かえる
			if (unit.limitBreakInfo.afterUnitDetail.unitMst.battleType == 4) {
				RichAnimLabelAttackName.text = Daldatra.Localization.getText("text_refill_level");
			} else {
				RichAnimLabelAttackName.text = Daldatra.Localization.getText("text_attack_level");
			}

			RichAnimLabelAttack.text = string.Format("{0}",unit.limitBreakInfo.afterUnitDetail.attack);
			RIchAnimLabelDeffense.text = string.Format("{0}",unit.limitBreakInfo.afterUnitDetail.defense);
		}
		else
		{
			RichAnimLabelLv.text = string.Format("{0}/{1}",1,unit.unitStatusMst.defaultMaxLevel.ToString());
			RichAnimLabelStamina.text = string.Format("{0}",unit.unitStatusMst.defaultHp.ToString());
			RichAnimLabelCost.text = string.Format("{0}",unit.deckCost.ToString());

			// 騎士は専用アビリティレベルになるので、回復/攻撃で表示かえる
			if (unit.battleType == 4) {
				RichAnimLabelAttackName.text = Daldatra.Localization.getText("text_refill_level");
			} else {
				RichAnimLabelAttackName.text = Daldatra.Localization.getText("text_attack_level");
			}

			RichAnimLabelAttack.text = string.Format("{0}",unit.unitStatusMst.defaultAttack.ToString());
			RIchAnimLabelDeffense.text = string.Format("{0}",unit.unitStatusMst.defaultDefense.ToString());
		}
		
		//Detail
		
		LabelName.text = unit.name;
		
		// For a limit break, escape is bound to the popup's OK handler, since that popup opens
		// further down.
		if (unit.isLimitBreak) {

			RegistNativeButton(PopupLimitbreak,NativeButtonUtility.buttonType.Escape,OnPopupLimitBreakOkButtonClicked);

			LabelLv.text = string.Format("{0}/{1}"
			                             , unit.limitBreakInfo.afterUnitDetail.unitLevel
			                             , unit.limitBreakInfo.afterUnitDetail.unitStatusMst.defaultMaxLevel + unit.limitBreakInfo.afterUnitDetail.limitBreakLevel * unit.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel);
			LabelHp.text = string.Format("{0}",unit.limitBreakInfo.afterUnitDetail.hp);
			LabelCost.text = string.Format("{0}",unit.limitBreakInfo.afterUnitDetail.unitMst.deckCost);
			LabelAtk.text = string.Format("{0}",unit.limitBreakInfo.afterUnitDetail.attack);
			LabelDef.text = string.Format("{0}",unit.limitBreakInfo.afterUnitDetail.defense);
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(unit.superSkillMst.name.Trim(),"nl");
			LabelSuperSkillLevel.text = string.Format(Daldatra.Localization.getText("text_superskill_1"), unit.limitBreakInfo.afterUnitDetail.unitSuperSkillLevel);
			LabelSuperSkillLevel2.text = string.Format(Daldatra.Localization.getText("text_superskill_2"), unit.limitBreakInfo.afterUnitDetail.unitSuperSkillLevel);
			LabelSuperSkillRequireExp.text = string.Format(" - ");
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(unit.esotericSkillMst.name.Trim(),"nl");
			LabelEsotericSkillLevel.text = string.Format(Daldatra.Localization.getText("text_superskill_1"), unit.limitBreakInfo.afterUnitDetail.unitEsotericSkillLevel);
			LabelEsotericSkillLevel2.text = string.Format(Daldatra.Localization.getText("text_superskill_2"), unit.limitBreakInfo.afterUnitDetail.unitEsotericSkillLevel);
			LabelEsotericSkillRequireExp.text = string.Format(" - ");

			PopupLabelSkillLevel.text = UILabelUtility.ReplaceNewLine(unit.limitBreakInfo.afterUnitDetail.unitSuperSkillLevel.ToString(), string.Empty);
			setLimitBreak(unit.limitBreakInfo.afterUnitDetail.limitBreakLevel);

			// Same experience bar calculation as the owned-unit overload, using the
			// after-limit-break unit.
			int nextLevel = unit.limitBreakInfo.afterUnitDetail.unitLevel + 1;
			int needExp = GetExpByRankLevel(unit.unitLevelRank, nextLevel);
			int currentLvNeedExp = GetExpByRankLevel(unit.unitLevelRank, unit.limitBreakInfo.afterUnitDetail.unitLevel);
			int EvlExpWidth = needExp - currentLvNeedExp;
			int haveExpWidth = unit.limitBreakInfo.afterUnitDetail.unitExp - currentLvNeedExp;
			float expRatio = (float)haveExpWidth / (float)EvlExpWidth;
			
			if (unit.limitBreakInfo.afterUnitDetail.unitLevel >= (unit.limitBreakInfo.afterUnitDetail.unitStatusMst.defaultMaxLevel + unit.limitBreakInfo.afterUnitDetail.limitBreakLevel * unit.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel))
			{
				ExpProgressBar.GetComponent<UISlider>().value = 1.0f;
				NeedExpNum.text = string.Format("{0}", 0);
			}
			else
			{
				ExpProgressBar.GetComponent<UISlider>().value = expRatio;
				NeedExpNum.text = string.Format("{0}", EvlExpWidth-haveExpWidth);
			}

		} else if (TutorialManager.IsFirstNormalSummon()) { // TutorialBattle直後はレベルやスキルレベルを表示させない
			// First normal summon tutorial: base stats at level 1, dashes for skill levels, no
			// limit break and an empty experience bar. The branch below shows the same for other
			// fresh units.
			LabelLv.text = string.Format ("{0}/{1}", 1, unit.unitStatusMst.defaultMaxLevel.ToString ());
			LabelHp.text = string.Format ("{0}", unit.unitStatusMst.defaultHp.ToString ());
			LabelCost.text = string.Format ("{0}", unit.deckCost.ToString ());
			LabelAtk.text = string.Format ("{0}", unit.unitStatusMst.defaultAttack.ToString ());
			LabelDef.text = string.Format ("{0}", unit.unitStatusMst.defaultDefense.ToString ());
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine (unit.superSkillMst.name.Trim (), "nl");
			LabelSuperSkillLevel.text = string.Format (Daldatra.Localization.getText ("text_superskill_1"), "-");
			LabelSuperSkillLevel2.text =  string.Format (Daldatra.Localization.getText ("text_superskill_2"), "-");
			LabelSuperSkillRequireExp.text = string.Format (" - ");
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine (unit.esotericSkillMst.name.Trim (), "nl");
			LabelEsotericSkillLevel.text = string.Format (Daldatra.Localization.getText ("text_superskill_1"), "-");
			LabelEsotericSkillLevel2.text = string.Format (Daldatra.Localization.getText ("text_superskill_2"), "-");
			LabelEsotericSkillRequireExp.text = string.Format (" - ");
			PopupLabelSkillLevel.text = "-";
			setLimitBreak (0);
			ExpProgressBar.GetComponent<UISlider> ().value = 0.0f;
		} else {			
			LabelLv.text = string.Format("{0}/{1}",1,unit.unitStatusMst.defaultMaxLevel.ToString());
			LabelHp.text = string.Format("{0}",unit.unitStatusMst.defaultHp.ToString());
			LabelCost.text = string.Format("{0}",unit.deckCost.ToString());
			LabelAtk.text = string.Format("{0}",unit.unitStatusMst.defaultAttack.ToString());
			LabelDef.text = string.Format("{0}",unit.unitStatusMst.defaultDefense.ToString());
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(unit.superSkillMst.name.Trim(),"nl");
			LabelSuperSkillLevel.text = string.Format( Daldatra.Localization.getText("text_superskill_1"), "-");
			LabelSuperSkillLevel2.text = string.Format( Daldatra.Localization.getText("text_superskill_2"), "-");
			LabelSuperSkillRequireExp.text = string.Format(" - ");
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(unit.esotericSkillMst.name.Trim(),"nl");
			LabelEsotericSkillLevel.text = string.Format( Daldatra.Localization.getText("text_superskill_1"), "-");
			LabelEsotericSkillLevel2.text = string.Format( Daldatra.Localization.getText("text_superskill_2"), "-");
			LabelEsotericSkillRequireExp.text = string.Format(" - ");
			
			PopupLabelSkillLevel.text = "-";
			setLimitBreak(0);
			ExpProgressBar.GetComponent<UISlider>().value = 0.0f;
		}
		
		setRareStar(unit.rarity,unit.evolutionLevel>0?true:false);
		PopupLabelSkill.text = UILabelUtility.ReplaceNewLine(unit.superSkillMst.name, string.Empty);
		PopupLabelSkillStatement.text = UILabelUtility.ReplaceNewLine(unit.superSkillMst.statement, "nl");
		PopupLabelUltraSkill.text = UILabelUtility.ReplaceNewLine(unit.esotericSkillMst.name, string.Empty);
		PopupLabelUltraSkillStatement.text = UILabelUtility.ReplaceNewLine(unit.esotericSkillMst.statement, "nl");
		LabelLeaderSkillName.text = UILabelUtility.ReplaceNewLine(unit.leaderSkill.name, string.Empty);
		LabelLeaderSkillExplain.text = UILabelUtility.ReplaceNewLine(unit.leaderSkill.statement, "nl");
		
		LabelFlavor.text = SetFlavorText(UILabelUtility.ReplaceNewLine(unit.flavorText, "nl"));

		UISprite profileObj = GameObject.Find("Sprite_4_Profile").GetComponent<UISprite>();
		// This overload sizes the profile background to the flavor text plus 60.
		profileObj.height = (int)LabelFlavor.localSize.y + 60;
		
		setType(unit.battleType);
		setAttribute(unit.attribute);
		
		setSkillCount(Skill1,unit.poisonResistance);
		setSkillCount(Skill2,unit.paralysisResistance);
		setSkillCount(Skill3,unit.petrifactionResistance);
		setSkillCount(Skill4,unit.silenceResistance);
		setSkillCount(Skill5,unit.darknessResistance);
		setSkillCount(Skill6,unit.curseResistance);
		
		// Summoned units show the arousal sprite off and both unit skills as not received.
		setArousal(false);
		setUnitSkill(1,0,unit.unitSkill1.name,unit.unitSkill1.statement);
		setUnitSkill(2,0,unit.unitSkill2.name,unit.unitSkill2.statement);
		
		TextureModel unityUnitImg = TextureListModel.GetTextureModel("unit/full", unit.img + ".png",true);

		if(unityUnitImg != null)
		{
			TextureUnit.mainTexture = unityUnitImg.Texture;
		}

		foreach (Transform child in TransUnit)
		{
			DestroyObject(child.gameObject);
		}

		AssetbundleModel unitModel = AssetbundleListModel.GetAssetbundleModel("lightcharacter", unit.assetName);
		GameObject dotUnit = Instantiate(unitModel.Assetbundle.mainAsset) as GameObject;
		dotUnit.transform.parent = TransUnit;
		GameObjectUtility.Reset(dotUnit);
		unitSelected.dotUnit = dotUnit;

		//Level Up Task
		if (unit.isLimitBreak)
		{
			// Limit-break popup content: the level change as before/4->after/4, the max level
			// gain, the stat gains as after minus before, and the price. Its unit base is
			// initialized from this master as not sold.
			SummonResultIsLimitBreak = true;
			
			PopupLimitBreakLimitBreakLevel.text = string.Format("[ffd11b]{0}[-]/4->[4ac11a]{1}[-]/4"
			                                                    , unit.limitBreakInfo.beforeUnitDetail.limitBreakLevel
			                                                    , unit.limitBreakInfo.afterUnitDetail.limitBreakLevel);
			PopupLimitBreakMaxLevel.text = string.Format("+{0}", unit.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel);

			// 騎士は専用アビリティレベルになるので、回復/攻撃で表示かえる
			if (unit.limitBreakInfo.afterUnitDetail.unitMst.battleType == 4) {
				PopupLimitBreakAttackName.text = Daldatra.Localization.getText("text_refill_level");
			} else {
				PopupLimitBreakAttackName.text = Daldatra.Localization.getText("text_attack_level");
			}

			// Attack 120 before and 150 after shows +30.
			PopupLimitBreakAttack.text = string.Format("+{0}", (unit.limitBreakInfo.afterUnitDetail.attack - unit.limitBreakInfo.beforeUnitDetail.attack));
			PopupLimitBreakDefence.text = string.Format("+{0}", (unit.limitBreakInfo.afterUnitDetail.defense - unit.limitBreakInfo.beforeUnitDetail.defense));
			PopupLimitBreakHp.text = string.Format("+{0}", (unit.limitBreakInfo.afterUnitDetail.hp - unit.limitBreakInfo.beforeUnitDetail.hp));
			PopupLimitBreakGp.text = string.Format("{0}", unit.limitBreakInfo.price.unitGrowthPoint);
			PopupLimitBreakGold.text = string.Format("{0}", unit.limitBreakInfo.price.virtualMoney);
			PopupLimitBreakMedal.text = string.Format("{0}", unit.limitBreakInfo.price.medal);
			UnitBaseController unitBaseController = PopupLimitBreakUnitBase.GetComponent<UnitBaseController>();
			unitBaseController.UnitMstModel = unit;
			unitBaseController.isSold = false;
			unitBaseController.Init();
			
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
			
			// PopupObject is remembered here so the reveal's close step can reopen it.
			PopupObject = PopupLimitbreak;
			PopupObject.SetActive (true);
		}
		
		// With more than one summon result, the counter is detailButtonClickedCount, keyed by
		// senderObjectName or the first result's name, and it only matters for limit breaks. With
		// a single result, richAnimLookedCount keyed by the unit name decides whether the reveal
		// animation shows.
		if(summonResultModel.summonResultUnitList.Length > 1) {
			//リミットブレイクしたかどうか
			if (SummonResultIsLimitBreak)
			{
				int clickedCount = 0;
				string unitName = string.Empty;

				//assets/resources/prefab/ui/summon_effect/summon_effect_base.prefab の m_detailButtonClickedCount と同じ動作
				if (unitSelected.senderObjectName != null)
				{
					unitName = unitSelected.senderObjectName;
				}
				else
				{
					unitName = summonResultModel.summonResultUnitList[0].name;
				}

				if(!summonResultModel.detailButtonClickedCount.ContainsKey(unitName))
				{
					summonResultModel.detailButtonClickedCount.Add(unitName, 0);
				}

				// Increment, then read. The first view gives 1, within the default
				// EnablePopupCount of 1, so the popup shows; the second view gives 2 and the page
				// is left as is.
				summonResultModel.detailButtonClickedCount[unitName]++;
				Singleton<DataBase>.Instance.SetModel<SummonResultModel>(summonResultModel);

				summonResultModel.detailButtonClickedCount.TryGetValue(unitName, out clickedCount);
				
				if (clickedCount <= EnablePopupCount)
				{
					SpriteDotBg.SetActive (false);
					NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

					PopupObject.SetActive (true);
					return;
				}
			}
		}
		else
		{
			int clickedCount = 0;

			//assets/resources/prefab/ui/summon_effect/summon_effect_base.prefab の m_detailButtonClickedCount と同じ動作
			if(!summonResultModel.richAnimLookedCount.ContainsKey(unitSelected.unitMstModel.name))
			{
				summonResultModel.richAnimLookedCount.Add(unitSelected.unitMstModel.name, clickedCount);
			}
			else
			{
				summonResultModel.richAnimLookedCount.TryGetValue(unitSelected.unitMstModel.name, out clickedCount);
			}
			
			// The first view counts 1 and shows a reveal. New units with a found story start the
			// three-step reveal, and other new units start the one-step version. Units that are
			// not new only get the close binding, and the reveal root is not shown.
			clickedCount++;
			summonResultModel.richAnimLookedCount[unitSelected.unitMstModel.name] = clickedCount;
			
			Singleton<DataBase>.Instance.SetModel<SummonResultModel>(summonResultModel);
			
			if(clickedCount <= EnablePopupCount)
			{
				SpriteDotBg.SetActive (false);
				FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

				if (unit.isNew && unit.isFoundQuest)
				{
					RegistUIButton(RichAnimBackgd, "OnRichAnimBackgdClickedForNewStory");
					showNewUnitAnim();
					RichAnimRoot.SetActive(true);

					return;
				}

				if (unit.isNew)
				{
					RegistUIButton(RichAnimBackgd, "OnRichAnimBackgdClickedForClosed");
					showNewUnitAnim();
					RichAnimRoot.SetActive(true);

					return;
				}

				RegistUIButton(RichAnimBackgd, "OnRichAnimBackgdClickedForClosed");

				return;
			}
		}

		// Reached only when no popup or reveal was shown above.
		StartTutorialWhenIsNeeded(false);
	}
	
	/// <summary>
	/// Maps battle type 1..4 to the icon, type label and attack or refill title. Other values leave
	/// all three unchanged.
	/// </summary>
	private void setType(int type) {
		switch(type) {
		case 1:
			SpriteType.spriteName = "shortdis";
			LabelType.text = Daldatra.Localization.getText("text_unit_type_closerange");
			LabelAtkName.text = Daldatra.Localization.getText("text_attack_level");
			break;
		case 2:
			SpriteType.spriteName = "middledis";
			LabelType.text = Daldatra.Localization.getText("text_unit_type_longrange");
			LabelAtkName.text = Daldatra.Localization.getText("text_attack_level");
			break;
		case 3:
			SpriteType.spriteName = "longdis";
			LabelType.text = Daldatra.Localization.getText("text_unit_type_magician");
			LabelAtkName.text = Daldatra.Localization.getText("text_attack_level");
			break;
		case 4:
			SpriteType.spriteName = "healing";
			LabelType.text = Daldatra.Localization.getText("text_unit_type_healer");
			LabelAtkName.text = Daldatra.Localization.getText("text_refill_level");
			break;
		}
	}
	
	/// <summary>
	/// Maps attribute 1..5 to the fire, water, wind, light and dark sprite and label. Other values
	/// leave them unchanged.
	/// </summary>
	private void setAttribute(int attr) {
		switch(attr) {
		case 1:
			SpriteAttr.spriteName = "fire";
			LabelAttribute.text = Daldatra.Localization.getText("text_attribute_fire");
			break;
		case 2:
			SpriteAttr.spriteName = "water";
			LabelAttribute.text = Daldatra.Localization.getText("text_attribute_water");
			break;
		case 3:
			SpriteAttr.spriteName = "wind";
			LabelAttribute.text = Daldatra.Localization.getText("text_attribute_wind");
			break;
		case 4:
			SpriteAttr.spriteName = "light";
			LabelAttribute.text = Daldatra.Localization.getText("text_attribute_light");
			break;
		case 5:
			SpriteAttr.spriteName = "dark";
			LabelAttribute.text = Daldatra.Localization.getText("text_attribute_dark");
			break;
		}
	}
	
	/// <summary>
	/// Lights the first rarity stars and hides the rest. Every star, lit or not, gets one sprite
	/// name when afterEvolution is true and the other name otherwise.
	/// </summary>
	private void setRareStar(int rarity, bool afterEvolution) {
		for (int i = 0, l = RareStar.Length; i < l; ++i) {
			if(i < rarity) {
				RareStar[i].SetActive(true);
			} else {
				RareStar[i].SetActive(false);
			}

			if(afterEvolution)
				RareStar[i].GetComponent<UISprite>().spriteName = "icon_star_g";
			else
				RareStar[i].GetComponent<UISprite>().spriteName = "icon_star_s";
		}
	}
	
	/// <summary>
	/// Shows a resistance value as lit pips on children "0" to "3": 0 lights none, 1 lights one, 3
	/// two, 5 three and 7 four. Any other value leaves the gauge unchanged. With materiaEffect,
	/// only the highest lit pip is switched to the gauge_abnormal sprite.
	/// </summary>
	private void setSkillCount(GameObject SkillObj, int num, bool materiaEffect = false) {
		
		switch (num) {
		case 0:
			SkillObj.transform.FindChild("0").gameObject.SetActive(false);
			SkillObj.transform.FindChild("1").gameObject.SetActive(false);
			SkillObj.transform.FindChild("2").gameObject.SetActive(false);
			SkillObj.transform.FindChild("3").gameObject.SetActive(false);
			break;
		case 1:
			SkillObj.transform.FindChild("0").gameObject.SetActive(true);
			SkillObj.transform.FindChild("1").gameObject.SetActive(false);
			SkillObj.transform.FindChild("2").gameObject.SetActive(false);
			SkillObj.transform.FindChild("3").gameObject.SetActive(false);
			if (materiaEffect) {
				SkillObj.transform.FindChild("0").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal";
			}
			break;
		case 3:
			SkillObj.transform.FindChild("0").gameObject.SetActive(true);
			SkillObj.transform.FindChild("1").gameObject.SetActive(true);
			SkillObj.transform.FindChild("2").gameObject.SetActive(false);
			SkillObj.transform.FindChild("3").gameObject.SetActive(false);
			if (materiaEffect) {
				SkillObj.transform.FindChild("1").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal";
			}
			break;
		case 5:
			SkillObj.transform.FindChild("0").gameObject.SetActive(true);
			SkillObj.transform.FindChild("1").gameObject.SetActive(true);
			SkillObj.transform.FindChild("2").gameObject.SetActive(true);
			SkillObj.transform.FindChild("3").gameObject.SetActive(false);
			if (materiaEffect) {
				SkillObj.transform.FindChild("2").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal";
			}
			break;
		case 7:
			SkillObj.transform.FindChild("0").gameObject.SetActive(true);
			SkillObj.transform.FindChild("1").gameObject.SetActive(true);
			SkillObj.transform.FindChild("2").gameObject.SetActive(true);
			SkillObj.transform.FindChild("3").gameObject.SetActive(true);
			if (materiaEffect) {
				SkillObj.transform.FindChild("3").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal";
			}
			break;
		}
	}

	/// <summary>
	/// Picks the on or off arousal sprite.
	/// </summary>
	private void setArousal(bool b) {
		if(b) {
			SpriteEvolution.spriteName = "btn_arousal_on";
		} else {
			SpriteEvolution.spriteName = "btn_arousal_off";
		}
	}
	
	/// <summary>
	/// Lights the first level markers and hides the rest; a level of 0 hides them all.
	/// </summary>
	private void setLimitBreak(int level) {
		for (int i = 0, l = LimitBreak.Length; i < l; ++i) {
			if(i < level) {
				LimitBreak[i].SetActive(true);
			} else {
				LimitBreak[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Fills unit skill row 1 or 2. An empty skill name shows the none text with a dash, clear
	/// level 0 shows the not-received texts, and anything else shows the name and trimmed
	/// statement. Other idx values change nothing.
	/// </summary>
	private void setUnitSkill(int idx, int clearLevel, string skill, string skill_statement = "") {
		string noSettingText = Daldatra.Localization.getText("text_none");//[ef769b]設定なし[-]
		string noSettingText2 = "-";
		string noClearText = Daldatra.Localization.getText("text_not_received");//[34383e]未受取[-]
		string noFavorText = Daldatra.Localization.getText("text_unit_story_cleared");//[34383e]好感度最大で開放[-]

		switch(idx) {
		case 1:
			if (skill == string.Empty) {
				LabelUnitSkill1Name.text = noSettingText;
				LabelUnitSkill1Explain.text = noSettingText2;
			} else {
				if (clearLevel == 0) {
					LabelUnitSkill1Name.text = noClearText;
					LabelUnitSkill1Explain.text = noFavorText;
				} else {
					LabelUnitSkill1Name.text = skill;
					LabelUnitSkill1Explain.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(),"nl");
				}
			}
			break;
		case 2:
			if (skill == string.Empty) {
				LabelUnitSkill2Name.text = noSettingText;
				LabelUnitSkill2Explain.text = noSettingText2;
			} else {
				if (clearLevel == 0) {
					LabelUnitSkill2Name.text = noClearText;
					LabelUnitSkill2Explain.text = noFavorText;
				} else {
					LabelUnitSkill2Name.text = skill;
					LabelUnitSkill2Explain.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
				}
			}
			break;
		}
	}

	/// <summary>
	/// Opens the full image page for the selected unit. image_page entries found on top of the
	/// history are later removed by FixPageRootStack.
	/// </summary>
	public void OnFullScreenButtonClicked() {
		FixPageRootStack();
		if (NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1<<Config.LAYER_NONE)) {
			return;
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

		ImagePageController.dataType = ImagePageController.DataType.UnitSelected;
		Singleton<PageSwitchManager>.Instance.SwitchPage("image_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
	}

	/// <summary>
	/// Requests the lines for the story whose quest id is the clicked button's name, as set by
	/// initStoryButtonAround. OnReceiveSerifList stores the response, and OnReceiveSerifListFinish
	/// switches pages.
	/// </summary>
	public void OnStoryButtonClicked(GameObject Sender)
	{
		if (NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1<<Config.LAYER_NONE))
		{
			return;
		}

		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		
		string quest_id = Sender.name;
		
		string api = "/quest/getQuestSerif?quest_id=" + quest_id;
		MsgPackDataAPI connection = MsgPackDataAPI.CreateConnection<SerifListRes>(api, OnReceiveSerifList);
		
		Singleton<BasicConnectionUtility>.Instance.StartConnection(connection, OnReceiveSerifListFinish, PageSwitchManager.Effect.None);
	}
	
	/// <summary>
	/// Stores the line list. With no lines the page is unlocked again, since no conversation will
	/// open.
	/// </summary>
	private void OnReceiveSerifList(SerifListRes res)
	{
		Singleton<DataBase>.Instance.SetModel<SerifListModel>(res.serifList);
		
		if (res.serifList.serifList.Length > 0)
		{
			IsShowUnitStoryConversation = true;
		}
		else
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
			
			IsShowUnitStoryConversation = false;
		}
	}

	//materia remove api receive
	private void OnReceiveMaterialRemoveFinish (){
		// Runs when the removal request finishes. It keeps the page locked, with the footer on the
		// default layer; the back button of the confirmation window shown by
		// OnReceiveMateriaRemoveResult is what unlocks it.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// Opens the conversation page only when lines were received.
	/// </summary>
	private void OnReceiveSerifListFinish() {
		SerifListModel serifList = Singleton<DataBase>.Instance.GetModel<SerifListModel>();
		
		if(serifList.serifList.Length > 0)
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new ConversationPagePretask());
		}
	}

	/// <summary>
	/// Cumulative experience for a rank and level from the level table model, or 0 when the table
	/// is not loaded.
	/// </summary>
	private int GetExpByRankLevel(int rank, int level)
	{
		LevelMstListModel levelListMst = Singleton<DataBase>.Instance.GetModel<LevelMstListModel>();

		if (levelListMst != null)
		{
			return levelListMst.GetExpByRankLevel(rank, level);
		}

		return 0;
	}

	/// <summary>
	/// Fills the cost-over message with the unit name, the cost before and after, and line breaks,
	/// then shows it with the page locked.
	/// </summary>
	private void ShowCostOverWindow(PartyCostOverModel pcom, string unit_name)
	{
		CostOverLabel.text =   string.Format(Daldatra.Localization.getText ("msg_costover_remove_party")
		                                     , unit_name, System.Environment.NewLine, pcom.beforeCost, pcom.afterCost
		                                     , System.Environment.NewLine, System.Environment.NewLine);	
		
		PopupCostOver.SetActive(true);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
	}

	/// <summary>
	/// Closes the cost-over popup. The lock is kept during FirstEvolutionEnd; otherwise the page is
	/// unlocked.
	/// </summary>
	public void OnCostOverReturnClicked()
	{
		PopupCostOver.SetActive(false);

		if(!TutorialManager.IsFirstEvolutionEnd())
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}

		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Closes the limit-break warning and unlocks the page and footer.
	/// </summary>
	public void OnPopupWarnCanNotLimitBreakBackButtionClicked()
	{
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		PopupWarnCanNotLimitBreak.SetActive(false);
	}

	/// <summary>
	/// Enables the sale button only when it is active in the current mode. deactivateSaleButton
	/// below does the reverse, with gray colors.
	/// </summary>
	private void activateSaleButton()
	{
		if(SaleButton.activeSelf)
		{
			SaleButton.collider.enabled = true;
			SaleButton.GetComponentInChildren<UISprite>().color = Color.white;
			SaleLabel.GetComponentInChildren<UIGradientLabel>().color = Color.white;
		}
	}

	private void deactivateSaleButton()
	{
		if(SaleButton.activeSelf)
		{
			SaleButton.collider.enabled = false;
			SaleButton.GetComponentInChildren<UISprite>().color = Color.gray;
			SaleLabel.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
		}
	}

	/// <summary>
	/// Sale setup for a summoned unit. The button is grayed for limit breaks, presents, or a sell
	/// id of 0, which OnReceiveUnitListInfo writes after a sale. Limit breaks target the
	/// after-limit-break unit id and price; others use sellInfo. The window buttons are rebound on
	/// each call.
	/// </summary>
	private void setSellInfo(UnitMstModel unit)
	{
		if(unit.isLimitBreak || unit.isPresent || unit.sellInfo.unitDataId == 0)
		{
			deactivateSaleButton();
		}

		if(unit.isLimitBreak)
		{
			SaleWindow.unitId = unit.limitBreakInfo.afterUnitDetail.unitDataId;
			SaleWindow.LabelGold.text = string.Format (Daldatra.Localization.getText ("text_13_694"), unit.limitBreakInfo.price.virtualMoney);
			SaleWindow.LabelMedal.text = string.Format (Daldatra.Localization.getText ("text_13_695"), unit.limitBreakInfo.price.medal);
			SaleWindow.LabelPoint.text = string.Format (Daldatra.Localization.getText ("text_13_696"), unit.limitBreakInfo.price.unitGrowthPoint);
		}
		else
		{
			SaleWindow.unitId = unit.sellInfo.unitDataId;
			SaleWindow.LabelGold.text = string.Format (Daldatra.Localization.getText ("text_13_697"), unit.sellInfo.price.virtualMoney);
			SaleWindow.LabelMedal.text = string.Format (Daldatra.Localization.getText ("text_13_698"), unit.sellInfo.price.medal);
			SaleWindow.LabelPoint.text = string.Format (Daldatra.Localization.getText ("text_13_699"), unit.sellInfo.price.unitGrowthPoint);
		}

		RegistUIButton(SaleWindow.SaleButton, "OnSaleWindowGroupSaleButtonClicked");
		RegistUIButton(SaleWindow.CancelButton, "OnSaleWindowGroupCancelButtonClicked");
		RegistUIButton(SaleWindow.BackButton, "OnSaleWindowGroupBackButtonClicked");
	}

	/// <summary>
	/// Sale setup for an owned unit. The button is grayed when the unit is a leader, is in a party
	/// or has majorCharacter 1. The window targets its unitDataId with its sell prices.
	/// </summary>
	private void setSellInfo(UnitSimpleModel unit)
	{
		if(unit.isLeader == 1
			|| unit.includeParty
			|| unit.unitMst.majorCharacter == 1)
		{
			deactivateSaleButton();
		}

		SaleWindow.unitId = unit.unitDataId;
		SaleWindow.LabelGold.text = string.Format (Daldatra.Localization.getText ("text_13_700"), unit.sellInfo.virtualMoney);
		SaleWindow.LabelMedal.text = string.Format (Daldatra.Localization.getText ("text_13_701"), unit.sellInfo.medal);
		SaleWindow.LabelPoint.text = string.Format (Daldatra.Localization.getText ("text_13_702"), unit.sellInfo.unitGrowthPoint);

		RegistUIButton(SaleWindow.SaleButton, "OnSaleWindowGroupSaleButtonClicked");
		RegistUIButton(SaleWindow.CancelButton, "OnSaleWindowGroupCancelButtonClicked");
		RegistUIButton(SaleWindow.BackButton, "OnSaleWindowGroupBackButtonClicked");
	}

	/// <summary>
	/// Sale window group, shown as a nested group in the Inspector. unitId is hidden from the
	/// Inspector and set by setSellInfo; the sale request and the unit-list handler read it.
	/// </summary>
	[System.Serializable]
	public class SaleWindowGroup
	{
		public GameObject Window;
		public GameObject ConfirmationWindow;
		public UILabel LabelMedal;
		public UILabel LabelGold;
		public UILabel LabelPoint;
		public GameObject SaleButton;
		public GameObject CancelButton;
		public GameObject BackButton;

		[HideInInspector]
		public int unitId;
	}

	/// <summary>
	/// Disables sale and cancel before sending, so the request goes out once.
	/// OnReceiveUnitSellResult re-enables them on failure.
	/// </summary>
	public void OnSaleWindowGroupSaleButtonClicked()
	{
		SaleWindow.SaleButton.collider.enabled = false;
		SaleWindow.CancelButton.collider.enabled = false;


		//unit_sale
		//assets/resources/prefab/ui/unit_top/unit_sell.prefabの PlayUnitSell_Animation と重複したコードの為合わせて修正してください
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UnitSellResultRes>(string.Format("/unit/sell_unit?unit_data_ids={0}", SaleWindow.unitId), OnReceiveUnitSellResult);
		// The response goes to OnReceiveUnitSellResult.
		Singleton<APIManager>.Instance.StartConnection(api);
	}

	/// <summary>
	/// Closes the sale window, unlocks the page and restores escape to the page's return.
	/// </summary>
	public void OnSaleWindowGroupCancelButtonClicked()
	{
		SaleWindow.Window.SetActive(false);

		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);

		RegistNativeButton(gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
	}
	
	/// <summary>
	/// Back button on the sale confirmation. It unlocks before calling OnReturnButtonClicked,
	/// because that handler ignores calls while the mask is LAYER_NONE.
	/// </summary>
	public void OnSaleWindowGroupBackButtonClicked()
	{

		SaleWindow.ConfirmationWindow.SetActive(false);
		
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);

		OnReturnButtonClicked();
	}

	/// <summary>
	/// Materia removal window group and its confirmation window, shown as a nested group in the
	/// Inspector.
	/// </summary>
	[System.Serializable]
	public class MateriaRemoveWindowGroup
	{
		public GameObject Window;
		public GameObject ConfirmationWindow;
		public UILabel LabelGold;
		public GameObject RemoveButton;
		public GameObject CancelButton;
		public GameObject BackButton;
		public GameObject ReturnButton;
		
		[HideInInspector]
		public int materiaDataId;
	}
	
	/// <summary>
	/// Toggles the selection of slot 1. Tapping the selected slot clears its gray-out and hides the
	/// shared buttons. Otherwise slot 1 is grayed with its reason shown, the other gray-outs are
	/// hidden, and the shared buttons are rebound to slot 1. The _2 to _4 handlers do the same for
	/// their slots.
	/// </summary>
	public void OnMateriaSelectClick_1()
	{
		if(selectMateria == 1){
			GrayOut.SetActive (false);
			selectMateria = 0;
			MaterialEnhancementButton.SetActive(false);
			MaterialRemoveButton.SetActive(false);
		}else{
			GrayOut.SetActive (true);
			GrayOut.transform.FindChild("Reason").gameObject.SetActive(true);
			GrayOut2.SetActive (false);
			GrayOut3.SetActive (false);
			GrayOut4.SetActive (false);
			selectMateria = 1;
			ActivateMateriaButtons(1);
		}
	}
	
	public void OnMateriaSelectClick_2()
	{
		if(selectMateria == 2){
			GrayOut2.SetActive (false);
			selectMateria = 0;
			MaterialEnhancementButton.SetActive(false);
			MaterialRemoveButton.SetActive(false);
		}else{
			GrayOut.SetActive (false);
			GrayOut2.SetActive (true);
			GrayOut2.transform.FindChild("Reason").gameObject.SetActive(true);
			GrayOut3.SetActive (false);
			GrayOut4.SetActive (false);
			selectMateria = 2;
			ActivateMateriaButtons(2);
		}
	}
	
	public void OnMateriaSelectClick_3()
	{
		if(selectMateria == 3){
			GrayOut3.SetActive (false);
			selectMateria = 0;
			MaterialEnhancementButton.SetActive(false);
			MaterialRemoveButton.SetActive(false);
		}else{
			GrayOut.SetActive (false);
			GrayOut2.SetActive (false);
			GrayOut3.SetActive (true);
			GrayOut3.transform.FindChild("Reason").gameObject.SetActive(true);
			GrayOut4.SetActive (false);
			selectMateria = 3;
			ActivateMateriaButtons(3);
		}
	}
	
	public void OnMateriaSelectClick_4()
	{
		if(selectMateria == 4){
			GrayOut4.SetActive (false);
			selectMateria = 0;
			MaterialEnhancementButton.SetActive(false);
			MaterialRemoveButton.SetActive(false);
		}else{
			GrayOut.SetActive (false);
			GrayOut2.SetActive (false);
			GrayOut3.SetActive (false);
			GrayOut4.SetActive (true);
			GrayOut4.transform.FindChild("Reason").gameObject.SetActive(true);
			selectMateria = 4;
			ActivateMateriaButtons(4);
		}
	}
	
	/// <summary>
	/// Shows the shared enhancement and remove buttons only in unit-top mode and binds them to
	/// per-slot handlers by name. For example, index 2 binds OnMaterialEnhancementButtonClicked_2
	/// and OnMaterialRemoveButtonClicked_2.
	/// </summary>
	public void ActivateMateriaButtons(int index){
		if (PageSettings == UNIT_TOP_SETTINGS) {
			MaterialEnhancementButton.SetActive(true);
			MaterialRemoveButton.SetActive(true);
		}	else {
			MaterialEnhancementButton.SetActive(false);
			MaterialRemoveButton.SetActive(false);
		}
		
		if (PageSettings == UNIT_TOP_SETTINGS) {
			if (MaterialEnhancementButton != null) {
				RegistUIButton(MaterialEnhancementButton, "OnMaterialEnhancementButtonClicked_"+index);
				MaterialEnhancementButton.GetComponentInChildren<UISprite>().color = Color.white;
			}
			if (MaterialRemoveButton != null) {
				RegistUIButton(MaterialRemoveButton, "OnMaterialRemoveButtonClicked_"+index);
			}		
		}
	}
	
	/// <summary>
	/// Slot wrappers bound by name from OnMaterialRemoveButtonClicked.
	/// </summary>
	public void OnMateriaRemoveWindowGroupRemoveButtonClicked_1(){
		OnMateriaRemoveWindowGroupRemoveButtonClicked(1);
	}
	public void OnMateriaRemoveWindowGroupRemoveButtonClicked_2(){
		OnMateriaRemoveWindowGroupRemoveButtonClicked(2);
	}
	public void OnMateriaRemoveWindowGroupRemoveButtonClicked_3(){
		OnMateriaRemoveWindowGroupRemoveButtonClicked(3);
	}
	public void OnMateriaRemoveWindowGroupRemoveButtonClicked_4(){
		OnMateriaRemoveWindowGroupRemoveButtonClicked(4);
	}
	/// <summary>
	/// Sends the removal request with the slot, the selected unit's data id and curMateriaData's
	/// id. The response goes to OnReceiveMateriaRemoveResult, and completion to
	/// OnReceiveMaterialRemoveFinish.
	/// </summary>
	public void OnMateriaRemoveWindowGroupRemoveButtonClicked(int slot_idx){
		UnitSelectedModel unitModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		string api = "/materia/remove_materia?slot_idx=" + slot_idx + "&unit_data_id=" + unitModel.unitModel.unitDataId + "&materia_data_id=" + curMateriaData.materiaDataId;
		MsgPackDataAPI connection = MsgPackDataAPI.CreateConnection<UserDataRes>(api, new System.Action<UserDataRes>(OnReceiveMateriaRemoveResult));
		
		Singleton<BasicConnectionUtility>.Instance.StartConnection(connection, OnReceiveMaterialRemoveFinish, PageSwitchManager.Effect.None);
	}
	
	/// <summary>
	/// Closes the removal window, unlocks the page and restores the escape binding.
	/// </summary>
	public void OnMateriaRemoveWindowGroupCancelButtonClicked()
	{
		MateriaRemoveWindow.Window.SetActive(false);
		
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		
		RegistNativeButton(gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
	}
	
	/// <summary>
	/// Back from the removal confirmation. It clears the selection, unlocks, clean-reloads this
	/// page so the slots reflect the removal, then pops a history entry.
	/// </summary>
	public void OnMateriaRemoveWindowGroupBackButtonClicked()
	{
		MateriaRemoveWindow.ConfirmationWindow.SetActive(false);
		
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		
		GrayOut.SetActive (false);
		GrayOut2.SetActive (false);
		GrayOut3.SetActive (false);
		GrayOut4.SetActive (false);
		selectMateria = 0;
		
		ConnectionTask task = new UnitDetailPretask();
		task.SetUnloadAssetBundleAll(false);
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, task);
		PageRoot.PopHistory (true);
	}
	
	/// <summary>
	/// On success, the removal window is swapped for the confirmation. On failure, the status is
	/// logged and remove and cancel are re-enabled.
	/// </summary>
	private void OnReceiveMateriaRemoveResult(UserDataRes res) {
		if (res.header.IsSuccess ()) {
			MateriaRemoveWindow.Window.SetActive(false);
			MateriaRemoveWindow.ConfirmationWindow.SetActive(true);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			MateriaRemoveWindow.RemoveButton.collider.enabled = true;
			MateriaRemoveWindow.CancelButton.collider.enabled = true;
		}
	}

	/// <summary>
	/// On success it stores the sell result, subtracts its money, medal and growth point amounts
	/// from the cached user data, closes the window and requests the unit list. On failure it logs
	/// and re-enables the buttons.
	/// </summary>
	private void OnReceiveUnitSellResult(UnitSellResultRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<UnitSellResultModel>(res.sellUnit);

			//assets/resources/prefab/ui/unit_top/unit_sell.prefabの OnReceiveGetUnitListInfo と重複したコード
			UserDataModel userModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
			userModel.virtualMoney -= res.sellUnit.sellResult.virtualMoney;
			userModel.medal -= res.sellUnit.sellResult.medal;
			userModel.unitGrowthPoint -= res.sellUnit.sellResult.unitGrowthPoint;

			SaleWindow.Window.SetActive(false);
			
			UnitSellResultModel nextUnitSellResult = Singleton<DataBase>.Instance.GetModel<UnitSellResultModel>();
			
			// Reads back the model just stored; when it is present, the unit list is fetched.
			if(nextUnitSellResult != null)
			{
				MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UnitListRes>("/unit/get_unit_list", OnReceiveUnitListInfo);
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
			}
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			SaleWindow.SaleButton.collider.enabled = true;
			SaleWindow.CancelButton.collider.enabled = true;
		}
	}

	/// <summary>
	/// Stores the refreshed unit list with needGetApi false. It zeroes the sell id of any summon
	/// result entry matching the sold unit, so setSellInfo grays that unit's sale button. It then
	/// shows the confirmation with the page locked.
	/// </summary>
	void OnReceiveUnitListInfo (UnitListRes res){
		if (res.header.IsSuccess()) {
			//assets/resources/prefab/ui/unit_top/unit_sell.prefabの OnReceiveGetUnitListInfo と重複したコード

			res.unitList.needGetApi = false;
			Singleton<DataBase>.Instance.SetModel<UnitListModel>(res.unitList);

			// 売却したユニットがサモンの結果に表示されていた場合はdataIdを0に書き換えておく
			SummonResultModel summonResult = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();
			if(summonResult != null)
			{
				foreach (var unit in summonResult.summonResultUnitList) {
					if (unit.sellInfo.unitDataId == SaleWindow.unitId) {
						unit.sellInfo.unitDataId = 0;
					}
				}
			}

			SaleWindow.ConfirmationWindow.SetActive(true);

			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// Pops each image_page entry from the top of the history, so later peeks and pops see the page
	/// that came before the image view.
	/// </summary>
	private void FixPageRootStack()
	{
		while(PageRoot.PeekHistory() == "image_page")
		{
			PageRoot.PopHistory(false);
		}
	}

	/// <summary>
	/// Shows the German or French new-unit headline for those language codes, and the default
	/// headline for English and any other code.
	/// </summary>
	private void showNewUnitAnim()
	{
		switch(Daldatra.Localization.getLanguageCode())
		{
		case "en":
		default:
			RichAnimHeadlineNewUnit.SetActive(true);
			break;

		case "de":
			RichAnimHeadlineNewUnitDe.SetActive(true);
			break;

		case "fr":
			RichAnimHeadlineNewUnitFr.SetActive(true);
			break;
		}
	}

	/// <summary>
	/// Same language choice, for the new-story headline.
	/// </summary>
	private void showNewStoryAnim()
	{
		switch(Daldatra.Localization.getLanguageCode())
		{
		case "en":
		default:
			RichAnimHeadlineNewStory.SetActive(true);
			break;

		case "de":
			RichAnimHeadlineNewStoryDe.SetActive(true);
			break;

		case "fr":
			RichAnimHeadlineNewStoryFr.SetActive(true);
			break;
		}
	}

	#region ### fix-ui task ###

	/// <summary>
	/// Shows or hides the whole materia area.
	/// </summary>
	private void MaterialInfoSetActive(bool isActive)
	{
		MaterialInfo.SetActive(isActive);
	}

	#endregion
}
