/*
 * Drives a scrolling grid of unit cards from which the player picks the base unit for an
 * evolution. OnEnable clears the grid and clones just enough cards to fill the visible panel area.
 * UIWrapContent then recycles those cards through onInitializeScrollItem, which binds each one to
 * a visible entry of UnitListModel and either registers it for selection or greys it out with a
 * reason. A long press fetches the unit's full data from the server and shows a detail window; the
 * UI camera's input mask and the card colliders are switched off during the request and restored
 * afterwards. The sort settings and the display-property index persist in PlayerPrefs and are
 * reapplied on load. The first-evolution tutorial path leaves the navigation buttons unregistered
 * and forces the first four units to show as unable to evolve.
 */
using System;
using UnityEngine;

public class EvolutionBaseCardSelectionPageController : UIControllerBase
{
    /// <summary>
    /// Its eventReceiverMask serves as the page's input lock: it is set to the none layer while the
    /// sort page or a server request is pending, to the popup layer while the detail window is
    /// open, and to the default layer otherwise. Update reads it to decide whether the sort button
    /// is clickable.
    /// </summary>
    public UICamera NGUICamera;

    /// <summary>
    /// Prefab that CreateScrollItem clones for each card; if it is null, OnEnable builds no list at
    /// all.
    /// </summary>
    public GameObject UnitBase;

    /// <summary>
    /// Parent of the card objects. It must carry UIWrapContent and UIGrid components and sit under
    /// a UIPanel, since Awake and OnEnable look all three up without null checks.
    /// </summary>
    public GameObject UIGrid;

    public GameObject ReturnButton;

    public GameObject SwitchButton;

    public GameObject SortButton;

    public GameObject EnhanceButton;

    public GameObject EvolutionMaterialButton;

    public GameObject SaleButton;

    public GameObject BgTexture;

    private UserDataModel user;

    /// <summary>
    /// Captured in Awake together with the clip range, so that every OnEnable can return the scroll
    /// panel to its starting place.
    /// </summary>
    private Vector3 panelPosition;

    private Vector4 panelClipRange;

    /// <summary>
    /// Index into UnitBaseController.DisplayProperties. It starts at 0, is restored from
    /// PlayerPrefs and is advanced by the switch button.
    /// </summary>
    private int propertyIndex;

    /// <summary>
    /// Labels of the unit detail window, filled by OnReceiveEntireUnitInfo and setUnitSkill.
    /// </summary>
    [Serializable]
    public class PartySkillDetailGroup
    {
        public GameObject ReturnButton;

        public UILabel UnitName;

        public UILabel UnitCost;

        public UILabel UnitMateria;

        public UILabel UnitSpecialSkill;

        public UILabel UnitSepcialSkillStatement;

        public UILabel UnitLeaderSkill;

        public UILabel UnitLeaderSkillStatement;

        public UILabel UnitSkill1;

        public UILabel UnitSkill1Statment;

        public UILabel UnitSkill2;

        public UILabel UnitSKill2Statment;
    }

    public GameObject DetailGroupWindow;

    public PartySkillDetailGroup DetailGroup;

    private const string searchKeySortType = "unit_sort_page.sortType";

    private const string searchKeyBattleType = "unit_sort_page.battleType";

    private void Awake()
    {
        // The panel state is read here, before any scrolling, so it records the list's initial
        // offset and clipping.
        UIPanel uIPanel = NGUITools.FindInParents<UIPanel>(UIGrid);
        this.panelPosition = uIPanel.transform.localPosition;
        this.panelClipRange = uIPanel.clipRange;
        // During the first-evolution tutorial no navigation button is registered. The return,
        // switch and sort buttons lose their colliders and turn gray, which leaves only card
        // selection usable.
        if (!TutorialManager.IsFirstEvolution())
        {
            if (this.ReturnButton != null)
            {
                base.RegistUIButton(this.ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
            }
            if (this.SwitchButton != null)
            {
                base.RegistUIButton(this.SwitchButton, "OnSwitchButtonClicked", UIButtonMessage.Trigger.OnClick, 0f, null);
            }
            if (this.SortButton != null)
            {
                base.RegistUIButton(this.SortButton, "OnSortButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
            }
            if (this.EnhanceButton != null)
            {
                base.RegistUIButton(this.EnhanceButton, "OnEnhanceButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
            }
            if (this.EvolutionMaterialButton != null)
            {
                base.RegistUIButton(this.EvolutionMaterialButton, "OnEvolutionMaterialButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
            }
            if (this.SaleButton != null)
            {
                base.RegistUIButton(this.SaleButton, "OnSaleButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
            }
            if (this.DetailGroup.ReturnButton != null)
            {
                base.RegistUIButton(this.DetailGroup.ReturnButton, "OnUnitDetailReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
            }
        }
        else
        {
            if (this.ReturnButton != null)
            {
                this.ReturnButton.GetComponent<BoxCollider>().enabled = false;
                this.ReturnButton.GetComponentInChildren<UISprite>().color = Color.gray;
                this.ReturnButton.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
            }
            if (this.SwitchButton != null)
            {
                this.SwitchButton.GetComponent<BoxCollider>().enabled = false;
                this.SwitchButton.GetComponentInChildren<UISprite>().color = Color.gray;
            }
            if (this.SortButton != null)
            {
                this.SortButton.GetComponent<BoxCollider>().enabled = false;
                this.SortButton.GetComponentInChildren<UISprite>().color = Color.gray;
            }
        }
        // Reapplies the last sort chosen on the sort page, but only outside the tutorial.
        if (!TutorialManager.IsFirstEvolution())
        {
            this.checkPreviousSort();
        }
    }

    private void Update()
    {
        // Runs every frame. The sort collider is on only while the mask is exactly the default
        // layer, so it stays off while the sort page, a detail request or the detail window holds
        // input.
        if (this.NGUICamera != null && this.NGUICamera.GetComponent<UICamera>().eventReceiverMask == 1 << Config.LAYER_DEFAULT)
        {
            this.SortButton.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            this.SortButton.GetComponent<BoxCollider>().enabled = false;
        }
    }

    public void OnDisable()
    {
        // Resets pending long presses and unregisters every card's button, so that cards which are
        // recycled or destroyed keep no handlers.
        this.disableUnitLongPress();
        foreach (Transform transform in this.UIGrid.transform)
        {
            base.UnregistUIButton(transform.gameObject);
        }
    }

    private void OnEnable()
    {
        // With no page history, there is nowhere to return to, so the return button is hidden.
        if (string.IsNullOrEmpty(PageRoot.PeekHistory()))
        {
            this.ReturnButton.SetActive(false);
        }
        if (this.UnitBase == null)
        {
            return;
        }
        this.user = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        UnitListModel model = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
        if (this.user == null || model == null)
        {
            return;
        }
        // Each old card is deactivated before Destroy because Unity destroys objects only at the
        // end of the frame. Deactivating hides the card at once, and the index loop still covers
        // every child because none are removed yet.
        for (int i = 0; i < this.UIGrid.transform.childCount; i++)
        {
            GameObject gameObject = this.UIGrid.transform.GetChild(i).gameObject;
            gameObject.SetActive(false);
            UnityEngine.Object.Destroy(gameObject);
        }
        // The tutorial overlay is loaded additively. Zeroing evolutionUnitId on the first four
        // units makes onInitializeScrollItem show them as unable to evolve with the tutorial
        // message; the list is assumed to hold at least four units.
        if (TutorialManager.IsFirstEvolution())
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask(), null);
            model.unitList[0].unitMst.evolutionUnitId = 0;
            model.unitList[1].unitMst.evolutionUnitId = 0;
            model.unitList[2].unitMst.evolutionUnitId = 0;
            model.unitList[3].unitMst.evolutionUnitId = 0;
        }
        // Undoes any scrolling left over from the last visit, using the values saved in Awake.
        UIPanel uIPanel = NGUITools.FindInParents<UIPanel>(this.UIGrid);
        uIPanel.transform.localPosition = this.panelPosition;
        uIPanel.clipRange = this.panelClipRange;
        UIWrapContent component = this.UIGrid.GetComponent<UIWrapContent>();
        UIGrid component2 = this.UIGrid.GetComponent<UIGrid>();
        // Number of pooled cards is rows visible in the clip height plus one, times four. For
        // example, a clip height of 600 with a cellHeight of 140 gives ceil(4.29)=5, plus 1 makes
        // 6, and 6 × 4 = 24 cards.
        int num = (int)Math.Ceiling((double)(uIPanel.clipRange.w / component2.cellHeight)) + 1;
        component.maxVisibleCount = num * 4;
        int num2 = component.maxVisibleCount;
        // Builds no more cards than there are entries; with 10 visible units, only 10 cards are
        // created even if 24 fit.
        if (model.VisibleLength < num2)
        {
            num2 = model.VisibleLength;
        }
        // maxCount spans the whole list, so the wrap content recycles the pooled cards across
        // every entry and calls onInitializeScrollItem to rebind them.
        component.maxCount = model.VisibleLength;
        component.onInitializeItem = new UIWrapContent.OnInitializeItem(this.onInitializeScrollItem);
        for (int j = 0; j < num2; j++)
        {
            GameObject gameObject2 = this.CreateScrollItem();
            if (gameObject2 != null)
            {
                // The wrap index is -1 because UIWrapContent has not placed the card yet; the real
                // index j binds it to the j-th visible unit.
                this.onInitializeScrollItem(gameObject2, -1, j);
                gameObject2.SetActive(true);
            }
        }
        // Long-press targets are set only after the new cards exist. Repositioning and restarting
        // the wrap content then lays out the fresh children.
        this.enableUnitLongPress();
        this.UIGrid.GetComponent<UIGrid>().repositionNow = true;
        component.Restart();
        this.SetSkillPreferences();
        base.SetAtlasTexture(false);
        base.SetLabelText(false);
        UITexture component3 = this.BgTexture.GetComponent<UITexture>();
        // The background is loaded only once, when the texture slot is still empty.
        if (component3 != null && component3.mainTexture == null)
        {
            TextureModel textureModel = TextureListModel.GetTextureModel("party_edit_page", "bg_party.jpg", true);
            if (textureModel != null)
            {
                component3.mainTexture = textureModel.Texture;
            }
        }
    }

    public GameObject CreateScrollItem()
    {
        // Each call adds a new clone of UnitBase as a child of the grid.
        return NGUITools.AddChild(this.UIGrid, this.UnitBase);
    }

    public void OnEnhanceButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage("enhancement_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EnhancementPagePretask(), null);
    }

    public void OnEvolutionMaterialButtonClicked()
    {
        EvolutionMaterialPageController.PageSettings = 1;
        Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionMaterialPagePretask(), null);
    }

    public void OnReturnButtonClicked()
    {
        // Does nothing without history; OnEnable has already hidden the button in that case.
        if (string.IsNullOrEmpty(PageRoot.PeekHistory()))
        {
            return;
        }
        PageHistoryRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>();
        string pageName = PageRoot.PopHistory(false);
        // When the page was entered from the home page, return goes to the enhancement base
        // selection page instead of the popped history entry.
        if (model != null && model.fromPage == "home_page")
        {
            pageName = "enhancement_base_card_selection_page";
        }
        ConnectionTask task;
        // The pretask matches the target page; any page not listed here is switched to with no
        // pretask.
        switch (pageName)
        {
            case "enhancement_base_card_selection_page":
                task = new EnhancementPagePretask();
                break;
            case "evolution_material_page":
                task = new EvolutionMaterialPagePretask();
                break;
            case "evolution_material_card_selection_page":
                task = new EnvolutionMaterialCardSelectionPagePretask();
                break;
            default:
                task = null;
                break;
        }
        Singleton<PageSwitchManager>.Instance.SwitchPage(pageName, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, task, null);
        // The history entry is popped again with true after the page switch has been issued.
        PageRoot.PopHistory(true);
    }

    public void OnBaseSelectButtonClicked(GameObject sender)
    {
        if (!string.IsNullOrEmpty(PageRoot.PeekHistory()))
        {
            PageRoot.PopHistory(false);
        }
        // The chosen card and its unit model are stored in the DataBase so that the material
        // selection page can get them.
        UnitSelectedModel unitSelectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
        unitSelectedModel.unit = sender;
        unitSelectedModel.unitModel = sender.GetComponent<UnitBaseController>().UnitModel;
        Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelectedModel);
        if (TutorialManager.IsFirstEvolution())
        {
            // Advances the tutorial step counter when selection happens inside the first-evolution
            // tutorial.
            TutorialManager.ppt_id++;
        }
        // Uses LoadType.Normal, whereas the other navigation handlers use Clean.
        Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_material_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new EnvolutionMaterialCardSelectionPagePretask(), null);
        if (!string.IsNullOrEmpty(PageRoot.PeekHistory()))
        {
            PageRoot.PopHistory(true);
        }
    }

    public void SetSkillPreferences()
    {
        // A value of -1 means no preference is stored, and the cards keep the current
        // propertyIndex. A stored value is used as an index without a check, so it must be within
        // DisplayProperties, as OnSwitchButtonClicked keeps it.
        int @int = PlayerPrefs.GetInt("evolution_base_card_selection_page_preference", -1);
        if (@int == -1)
        {
            return;
        }
        this.propertyIndex = @int;
        UnitBaseController[] componentsInChildren = this.UIGrid.transform.GetComponentsInChildren<UnitBaseController>();
        foreach (UnitBaseController unitBaseController in componentsInChildren)
        {
            unitBaseController.showType = UnitBaseController.DisplayProperties[@int];
            unitBaseController.Init();
        }
    }

    private void enableUnitLongPress()
    {
        foreach (Transform transform in this.UIGrid.transform)
        {
            LongPressTrigger component = transform.gameObject.GetComponent<LongPressTrigger>();
            // Points each card's LongPressTrigger at this page's GameObject; this is skipped while
            // the first-party-select tutorial is active.
            if (component != null && !TutorialManager.IsFirstPartySelect())
            {
                component.targets = new GameObject[]
				{
					base.gameObject
				};
            }
        }
    }

    private void disableUnitLongPress()
    {
        foreach (Transform transform in this.UIGrid.transform)
        {
            LongPressTrigger component = transform.gameObject.GetComponent<LongPressTrigger>();
            if (component != null)
            {
                // Clears any press in progress before disconnecting, so that a long press that has
                // half fired is dropped.
                component.ResetPress();
                component.DisconnectLongPress();
            }
        }
    }

    public void OnLongPressWithSender(GameObject sender)
    {
        UnitBaseController component = sender.GetComponent<UnitBaseController>();
        if (component == null)
        {
            return;
        }
        // Locks the page before the server call: the camera mask goes to the none layer, and each
        // card's collider, button message and drag handler are disabled.
        // OnUnitDetailReturnButtonClicked undoes all of this, both on close and on failure.
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        foreach (Transform transform in this.UIGrid.transform)
        {
            BoxCollider component2 = transform.gameObject.GetComponent<BoxCollider>();
            if (component2 != null)
            {
                component2.enabled = false;
            }
            UICustomButtonMessage component3 = transform.gameObject.GetComponent<UICustomButtonMessage>();
            if (component3 != null)
            {
                component3.enabled = false;
            }
            UIDragPanelContents component4 = transform.gameObject.GetComponent<UIDragPanelContents>();
            if (component4 != null)
            {
                component4.enabled = false;
            }
        }
        // The unit is requested by its unitDataId, and the response arrives at
        // OnReceiveEntireUnitInfo.
        MsgPackDataAPI mpa = MsgPackDataAPI.CreateConnection<EntireUnitRes>("/unit/get_entire_unit?unit_data_id=" + component.UnitModel.unitDataId, new Action<EntireUnitRes>(this.OnReceiveEntireUnitInfo));
        Singleton<BasicConnectionUtility>.Instance.StartConnection(mpa, null, PageSwitchManager.Effect.None);
    }

    private void OnReceiveEntireUnitInfo(EntireUnitRes res)
    {
        if (res.header.IsSuccess())
        {
            this.DetailGroup.UnitName.text = res.unit.unitMst.name;
            // Concatenating with an empty string turns the numeric cost into text.
            this.DetailGroup.UnitCost.text = res.unit.unitMst.deckCost + string.Empty;
            this.DetailGroup.UnitMateria.text = UILabelUtility.ReplaceNewLine(res.unit.materiaMst.name, string.Empty);
            this.DetailGroup.UnitSpecialSkill.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.name, string.Empty);
            this.DetailGroup.UnitSepcialSkillStatement.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.statement, "nl");
            this.DetailGroup.UnitLeaderSkill.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.name, string.Empty);
            this.DetailGroup.UnitLeaderSkillStatement.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.statement, "nl");
            // A protectUnitSkill value of 1 becomes clearLevel 0, which shows the locked texts;
            // any other value becomes 1 and shows the real skill. For example, protectUnitSkill2 =
            // 1 shows skill 2 as locked.
            this.setUnitSkill(1, (res.unit.protectUnitSkill1 != 1) ? 1 : 0, res.unit.unitMst.unitSkill1.name, res.unit.unitMst.unitSkill1.statement);
            this.setUnitSkill(2, (res.unit.protectUnitSkill2 != 1) ? 1 : 0, res.unit.unitMst.unitSkill2.name, res.unit.unitMst.unitSkill2.statement);
            this.DetailGroupWindow.SetActive(true);
            // The Escape native button, such as a device back key, closes the window the same way
            // the close button does.
            base.RegistNativeButton(this.DetailGroupWindow, NativeButtonUtility.buttonType.Escape, new Action(this.OnUnitDetailReturnButtonClicked));
            if (this.NGUICamera != null)
            {
                // Only the popup layer receives input while the window is open, and the footer is
                // moved to the default layer.
                this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            }
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
        else
        {
            Debug.LogWarning(string.Concat(new object[]
			{
				"server error: [",
				res.header.status,
				"]",
				res.header.errorMessage
			}));
            // On a server error the list is unlocked just as if the window had been closed, so the
            // page does not stay frozen.
            this.OnUnitDetailReturnButtonClicked();
        }
    }

    public void OnUnitDetailReturnButtonClicked()
    {
        // Re-enables every card component that OnLongPressWithSender disabled, then restores the
        // long-press targets, the camera mask and the footer layer.
        foreach (Transform transform in this.UIGrid.transform)
        {
            BoxCollider component = transform.gameObject.GetComponent<BoxCollider>();
            if (component != null)
            {
                component.enabled = true;
            }
            UICustomButtonMessage component2 = transform.gameObject.GetComponent<UICustomButtonMessage>();
            if (component2 != null)
            {
                component2.enabled = true;
            }
            UIDragPanelContents component3 = transform.gameObject.GetComponent<UIDragPanelContents>();
            if (component3 != null)
            {
                component3.enabled = true;
            }
        }
        this.enableUnitLongPress();
        this.DetailGroupWindow.SetActive(false);
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    public void OnDetailGroupReturnButtonClicked()
    {
        // Hides the window and restores only the camera mask and footer layer; card components and
        // long-press targets are left as they are.
        this.DetailGroupWindow.SetActive(false);
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    private void setUnitSkill(int idx, int clearLevel, string skill, string skill_statement = "")
    {
        string text = Daldatra.Localization.getText("text_15_1862");
        string text2 = "-";
        string text3 = Daldatra.Localization.getText("text_15_1863");
        string text4 = Daldatra.Localization.getText("text_15_1864");
        // The checks run in order for either slot. An empty skill name shows the no-skill text
        // with "-"; clearLevel 0 shows the locked texts; anything else shows the name and the
        // trimmed statement with newline markers converted. Since the empty check comes first, a
        // unit with no skill shows the no-skill text even if the skill is protected. An idx other
        // than 1 or 2 changes nothing.
        switch (idx)
        {
            case 1:
                if (skill == string.Empty)
                {
                    this.DetailGroup.UnitSkill1.text = text;
                    this.DetailGroup.UnitSkill1Statment.text = text2;
                }
                else if (clearLevel == 0)
                {
                    this.DetailGroup.UnitSkill1.text = text3;
                    this.DetailGroup.UnitSkill1Statment.text = text4;
                }
                else
                {
                    this.DetailGroup.UnitSkill1.text = skill;
                    this.DetailGroup.UnitSkill1Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
                }
                break;
            case 2:
                if (skill == string.Empty)
                {
                    this.DetailGroup.UnitSkill2.text = text;
                    this.DetailGroup.UnitSKill2Statment.text = text2;
                }
                else if (clearLevel == 0)
                {
                    this.DetailGroup.UnitSkill2.text = text3;
                    this.DetailGroup.UnitSKill2Statment.text = text4;
                }
                else
                {
                    this.DetailGroup.UnitSkill2.text = skill;
                    this.DetailGroup.UnitSKill2Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
                }
                break;
        }
    }

    public void OnSwitchButtonClicked(GameObject sender)
    {
        // The pre-increment and modulo cycle the index; with three properties, it goes 0→1→2→0.
        // Every live card is redrawn, and the new index is saved for SetSkillPreferences.
        this.propertyIndex = ++this.propertyIndex % UnitBaseController.DisplayProperties.Length;
        UnitBaseController[] componentsInChildren = this.UIGrid.transform.GetComponentsInChildren<UnitBaseController>();
        foreach (UnitBaseController unitBaseController in componentsInChildren)
        {
            unitBaseController.showType = UnitBaseController.DisplayProperties[this.propertyIndex];
            unitBaseController.Init();
        }
        PlayerPrefs.SetInt("evolution_base_card_selection_page_preference", this.propertyIndex);
    }

    public void OnSortButtonClicked()
    {
        // Locks input and the sort button, sets the indicator flag on the sort model (creating the
        // model if absent) and opens the sort page on top of this one.
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        this.SortButton.GetComponent<BoxCollider>().enabled = false;
        UnitSortIndicatorModel unitSortIndicatorModel = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
        if (unitSortIndicatorModel == null)
        {
            unitSortIndicatorModel = (ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel);
        }
        unitSortIndicatorModel.unitSortIndicator = true;
        Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(unitSortIndicatorModel);
        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sort_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
    }

    private void checkPreviousSort()
    {
        // Only sorts when both keys exist. The array order [battleType, sortType] matches how
        // ExecuteSortMessage hands array[0] and array[1] to SortUnits.
        if (PlayerPrefs.HasKey("unit_sort_page.battleType") && PlayerPrefs.HasKey("unit_sort_page.sortType"))
        {
            int @int = PlayerPrefs.GetInt("unit_sort_page.sortType");
            int int2 = PlayerPrefs.GetInt("unit_sort_page.battleType");
            int[] param = new int[]
			{
				int2,
				@int
			};
            this.ExecuteSortMessage(param);
        }
    }

    public void OnSaleButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sale_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitSalePretask(), null);
    }

    public void ExecuteSortMessage(object param)
    {
        // Expects an int array with at least two entries, [battleType, sortType]. The unit list is
        // sorted first, then the grid is rebuilt through OnEnable, but only when the grid has a
        // UIWrapContent.
        int[] array = (int[])param;
        UIUnitSortUtility.SortUnits(array[0], array[1]);
        UIWrapContent component = this.UIGrid.GetComponent<UIWrapContent>();
        if (component != null)
        {
            component.RemoveOnMove();
            this.OnEnable();
        }
    }

    private bool isMajorCharacter(UnitSimpleModel model)
    {
        // A true result means the unit is still held back and is shown as disabled; only units
        // with majorCharacter equal to 1 can be held back.
        if (model.unitMst.majorCharacter != 1)
        {
            return false;
        }
        int num = this.user.questId;
        // Quest ids below 100000 are scaled by ten before comparison; for example, 10018 becomes
        // 100180, which is at most 100181, so unit 50001 stays held back.
        if (num < 100000)
        {
            num *= 10;
        }
        // Unit 50001 is checked against the quest id and units 50002 to 50005 against chapter
        // limits. For example, chapterId 6 releases 50002 (6 > 5) but still holds 50003. Any other
        // unit id is never held back.
        switch (model.unitMstId)
        {
            case 50001:
                return num <= 100181;
            case 50002:
                return this.user.chapterId <= 5;
            case 50003:
                return this.user.chapterId <= 7;
            case 50004:
                return this.user.chapterId <= 9;
            case 50005:
                return this.user.chapterId <= 12;
            default:
                return false;
        }
    }

    private void disableUnit(GameObject unit, string message)
    {
        // The selection handler is registered on a disabled card only when
        // TutorialManager.CanShowFooter returns true; the card then gets the overlay and message.
        if (TutorialManager.CanShowFooter())
        {
            base.RegistUIButton(unit, "OnBaseSelectButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        UnitBaseController component = unit.GetComponent<UnitBaseController>();
        component.DisableLabel.text = message;
        component.DisableSprite.SetActive(true);
    }

    private void enableUnit(GameObject unit)
    {
        // Because cards are recycled, both this method and disableUnit set the label and overlay
        // explicitly, so the previous unit's state does not carry over.
        base.RegistUIButton(unit, "OnBaseSelectButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        UnitBaseController component = unit.GetComponent<UnitBaseController>();
        component.DisableLabel.text = string.Empty;
        component.DisableSprite.SetActive(false);
    }

    private void onInitializeScrollItem(GameObject go, int wrapIndex, int realIndex)
    {
        if (go == null)
        {
            return;
        }
        UnitListModel model = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
        if (model == null)
        {
            return;
        }
        // An index outside the visible range is logged and the card is left as it was.
        if (realIndex < 0 || realIndex >= model.VisibleLength)
        {
            Debug.LogWarning("real index is out of range. " + realIndex);
            return;
        }
        UnitBaseController component = go.GetComponent<UnitBaseController>();
        if (component == null)
        {
            return;
        }
        UnitSimpleModel visibleItem = model.GetVisibleItem(realIndex);
        component.UnitModel = visibleItem;
        component.showType = UnitBaseController.DisplayProperties[this.propertyIndex];
        component.Init();
        // The message for having no evolution target differs between the tutorial and normal play;
        // each format receives Environment.NewLine as its argument.
        string format = TutorialManager.IsFirstEvolution() ? Daldatra.Localization.getText("text_13_607") : Daldatra.Localization.getText("text_13_608");
        // The reasons are checked in priority order, and only the first failing one is shown. For
        // example, a unit missing both materials and gold shows only the material message. A unit
        // passing every check becomes selectable.
        if (visibleItem.unitMst.evolutionUnitId == 0)
        {
            this.disableUnit(go, string.Format(format, Environment.NewLine));
        }
        else if (this.isMajorCharacter(visibleItem))
        {
            this.disableUnit(go, string.Format(Daldatra.Localization.getText("text_13_609"), Environment.NewLine));
        }
        else if (!visibleItem.haveLevel)
        {
            this.disableUnit(go, string.Format(Daldatra.Localization.getText("text_15_1700"), Environment.NewLine));
        }
        else if (!visibleItem.haveMaterial)
        {
            this.disableUnit(go, string.Format(Daldatra.Localization.getText("text_15_1701"), Environment.NewLine));
        }
        else if (!visibleItem.haveGold)
        {
            this.disableUnit(go, string.Format(Daldatra.Localization.getText("text_15_1702"), Environment.NewLine));
        }
        else
        {
            this.enableUnit(go);
        }
    }
}
