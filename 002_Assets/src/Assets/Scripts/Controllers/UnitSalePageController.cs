/*
 * Runs a unit-sale screen. The player taps units in a scrolling NGUI grid to build a sale list of
 * up to ten, and sees the medals, gold and growth points the sale would return. Confirming opens a
 * popup, with an extra alert first when any chosen unit has rarity 4 or more, and then sends a
 * sell request followed by a unit-list reload. The NGUI camera's event mask works as the page's
 * input mode: it switches between the default, "none" and popup layers while popups, the sort page
 * or server calls are open, and the footer menu layer moves with it. reset() rebuilds the grid
 * from the stored unit list, and a long press fetches one unit's full data for a skill detail
 * popup.
 */
using System;
using System.Collections.Generic;
using MsgPack;
using UnityEngine;
using Daldatra;
using Daldatra.iOS;

/// <summary>
/// For UnitSellUnit
/// </summary>
public class UnitSalePageController : UIControllerBase
{

    /// <summary>
    /// Cap on SaleList: OnUnitSelected refuses new picks at this count, and the selection label
    /// shows the count over this value.
    /// </summary>
    private const int _max = 10;

    /// <summary>
    /// Prefab cloned for every grid cell and for every confirm-window slot; OnEnable skips the grid
    /// build when it is unassigned.
    /// </summary>
    public GameObject UnitBase;

    /// <summary>
    /// Shows owned units over the user's unit capacity; set by reset.
    /// </summary>
    public UILabel LabelUnit;
    /// <summary>
    /// The plain Label* fields show clamped totals of the current selection, and the Popup* twins
    /// show the same totals through localized format strings in the confirm popup.
    /// </summary>
    public UILabel LabelMedal;
    public UILabel PopupLabelMedal;
    public UILabel LabelGold;
    public UILabel PopupLabelGold;
    public UILabel LabelPoint;
    public UILabel PopupLabelPoint;
    public UILabel LabelSelectNum;

    /// <summary>
    /// The player's current balances, read from UserDataModel in reset.
    /// </summary>
    public UILabel LabelCurrentMedal;
    public UILabel LabelCurrentGold;
    public UILabel LabelCurrentPoint;

    public UIGradientLabel SaleLabel;

    /// <summary>
    /// Written into the selection label by reset; updateSellInfo overwrites that text with the real
    /// count whenever reset runs to its end.
    /// </summary>
    [NonSerialized] private int _now = 0;

    public GameObject ReturnButton;
    public GameObject SaleButton;
    public GameObject SwitchButton;
    public GameObject SortButton;

    public GameObject BackButton;
    public GameObject PartyButton;

    public GameObject ConfirmWindow;
    public GameObject CommitWindow;
    public GameObject AlertWindow;
    public GameObject OKButton;
    public GameObject CancelButton;
    public GameObject AlertOKButton;
    public GameObject AlertCancelButton;
    /// <summary>
    /// Tint for the sale button sprite and label while the button is disabled.
    /// </summary>
    public Color disableColor = new Color(0.25f, 0.25f, 0.25f, 1.0f);

    /// <summary>
    /// Holds the scroll cells; it must carry UIWrapContent and UIGrid components and sit under a
    /// UIPanel.
    /// </summary>
    public GameObject UIGrid;
    /// <summary>
    /// Its children are fixed slots: refreshUnitsInConfirmWindow puts the clone for SaleList[i]
    /// into child i.
    /// </summary>
    public GameObject PopupGrid;

    /// <summary>
    /// Its UICamera eventReceiverMask decides which layer takes input: the default layer for normal
    /// use, LAYER_NONE while busy, and the 2D popup layer while a popup is open.
    /// </summary>
    public Camera NGUICamera;

    /// <summary>
    /// Captured in Awake so that reset can return the scroll view to its starting place.
    /// </summary>
    private Vector3 panelPosition;
    private Vector4 panelClipRange;

	/// <summary>
	/// Index into UnitBaseController.DisplayProperties for what each cell shows; saved under a
	/// PlayerPrefs key.
	/// </summary>
	private int propertyIndex = 0;

    /// <summary>
    /// Last sort pair received by ExecuteSortMessage, reapplied by reset so a rebuild keeps the
    /// order; null until the first sort.
    /// </summary>
    private int[] lastSortParameters;

    /// <summary>
    /// Selected units in the order they were picked; position plus one is the badge number on each
    /// cell. Cleared by reset and after a successful sale.
    /// </summary>
    private List<UnitSimpleModel> SaleList = new List<UnitSimpleModel>();

    #region UnitDetailData

    /// <summary>
    /// Root of the skill detail popup shown after a long press.
    /// </summary>
    public GameObject DetailGroupWindow;
    public PartySkillDetailGroup DetailGroup;
    /// <summary>
    /// Serializable group of labels in the detail popup, filled by OnReceiveEntireUnitInfo and
    /// setUnitSkill, plus the button that closes it.
    /// </summary>
    [System.Serializable]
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

        /// <summary>
        /// Filled by setUnitSkill with the skill name, a locked text or an empty text.
        /// </summary>
        public UILabel UnitSkill1;
        public UILabel UnitSkill1Statment;
        public UILabel UnitSkill2;
        public UILabel UnitSKill2Statment;
    }

    #endregion

    /// <summary>
    /// Stores the grid panel's starting position and clip range before anything scrolls; reset
    /// restores both.
    /// </summary>
    private void Awake()
    {
        var panel = NGUITools.FindInParents<UIPanel>(UIGrid);

        panelPosition = panel.transform.localPosition;
        panelClipRange = panel.clipRange;
    }

    /// <summary>
    /// Maps sort names to SortUtility.Parameter values cast to int, in descending and ascending
    /// pairs.
    /// </summary>
    private static Dictionary<string, int> UNIT_SALE_CLASS = new Dictionary<string, int> {
        // 取得ソート
        { "GetOrderDesending",       (int)SortUtility.Parameter.GetOrderDesending },
        { "GetOrderAscending",       (int)SortUtility.Parameter.GetOrderAscending },
        // レア順
        { "RarityDesending",         (int)SortUtility.Parameter.RarityDesending },
        { "RarityAscending",         (int)SortUtility.Parameter.RarityAscending },
        // 種族順
        { "KindDesending",           (int)SortUtility.Parameter.KindDesending },
        { "KindAscending",           (int)SortUtility.Parameter.KindAscending },
        // LV順
        { "LvDesending",             (int)SortUtility.Parameter.UnitLvDesending },
        { "LvAscending",             (int)SortUtility.Parameter.UnitLvAscending },
        // ステータスソート
        { "AttackDesending",         (int)SortUtility.Parameter.AttackDesending },
        { "AttackAscending",         (int)SortUtility.Parameter.AttackAscending },
        { "DefenseDesending",        (int)SortUtility.Parameter.DefenseDesending },
        { "DefenseAscending",        (int)SortUtility.Parameter.DefenseAscending },
        { "AgilityDesending",        (int)SortUtility.Parameter.AgilityDesending },
        { "AgilityAscending",        (int)SortUtility.Parameter.AgilityAscending },
        { "MagicalPowerDesending",   (int)SortUtility.Parameter.MagicalPowerDesending },
        { "MagicalPowerAscending",   (int)SortUtility.Parameter.MagicalPowerAscending },
        // コストソート
        { "DeckCostDesending",       (int)SortUtility.Parameter.DeckCostDesending },
        { "DeckCostAscending",       (int)SortUtility.Parameter.DeckCostAscending },
    };

    /// <summary>
    /// Binds each assigned button to its handler by method name through RegistUIButton and skips
    /// unassigned ones. It runs on every OnEnable.
    /// </summary>
    void registerButtons()
    {
        if (ReturnButton != null)
        {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked");
        }

        if (SaleButton != null)
        {
            RegistUIButton(SaleButton, "OnSaleButtonClicked");
        }

        if (OKButton != null)
        {
            RegistUIButton(OKButton, "OnOKButtonClicked");
        }

        if (CancelButton != null)
        {
            RegistUIButton(CancelButton, "OnCancelButtonClicked");
        }

        if (AlertOKButton != null)
        {
            RegistUIButton(AlertOKButton, "OnAlertOKButtonClicked");
        }

        if (AlertCancelButton != null)
        {
            RegistUIButton(AlertCancelButton, "OnAlertCancelButtonClicked");
        }

        if (SwitchButton != null)
        {
            RegistUIButton(SwitchButton, "OnSwitchButtonClicked", UIButtonMessage.Trigger.OnClick, 0.0f);
        }

        if (SortButton != null)
        {
            RegistUIButton(SortButton, "OnSortButtonClicked");
        }

        if (BackButton != null)
        {
            RegistUIButton(BackButton, "OnBackButtonClicked");
        }

        if (PartyButton != null)
        {
            RegistUIButton(PartyButton, "OnPartyButtonClicked");
        }

        // DetailGroup is a serialized class, so the check is on its button rather than on the
        // group.
        if (DetailGroup.ReturnButton != null)
        {
            RegistUIButton(DetailGroup.ReturnButton, "OnUnitDetailReturnButtonClicked");
        }
    }

    /// <summary>
    /// The sort button takes taps only while the mask is exactly the default layer, so it cannot be
    /// pressed over a popup or during a request.
    /// </summary>
    void Update()
    {
        // ボタンの状態を変更
        if (NGUICamera != null && NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_DEFAULT))
        {
            SortButton.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            SortButton.GetComponent<BoxCollider>().enabled = false;
        }

        // During any long press the sale button is forced off every frame; otherwise
        // CheckSaleButton sets it from the selection.
        if (LongPressTrigger.isAnElementPressed)
        {
            // 売るボタン
            SaleButton.collider.enabled = false;
            SaleButton.GetComponentInChildren<UISprite>().color = disableColor;
            SaleLabel.GetComponent<UIGradientLabel>().color = disableColor;
        }
        else
        {
            CheckSaleButton();
        }
    }

    /// <summary>
    /// Disconnects the long-press triggers and removes the click binding from every grid cell;
    /// EnableUnit binds them again when reset rebuilds the cells.
    /// </summary>
    public void OnDisable()
    {
        disableUnitLongPress();

        foreach (Transform child in UIGrid.transform)
        {
            UnregistUIButton(child.gameObject);
        }
    }

	/// <summary>
	/// Registers buttons, handles the back-history state, then rebuilds the grid and applies the
	/// saved display mode.
	/// </summary>
	private void OnEnable()
	{
        registerButtons();

        var fallbackPage = PageRoot.PeekHistory();
        if (String.IsNullOrEmpty(fallbackPage))
        {
            // With no history there is no page to return to, so the return button is hidden.
            ReturnButton.SetActive(false);
        }
        else
        {
            var paramModel = Singleton<DataBase>.Instance.GetModel<UnitSalePageParamModel>();
            if (paramModel != null) {
                // If the page was opened with the summon flag and the previous page is
                // unit_top_page, the flag is cleared here and set on UnitTopPageParamModel instead
                // (created when absent), so it is carried back to that page once.
                if (paramModel.isSummon && fallbackPage == "unit_top_page") {
                    paramModel.isSummon = false;
                    Singleton<DataBase>.Instance.SetModel<UnitSalePageParamModel>(paramModel);
                    UnitTopPageParamModel unitTopModel = Singleton<DataBase>.Instance.GetModel<UnitTopPageParamModel>();
                    // The UnityEngine.Object bool conversion is false for null and for destroyed
                    // objects.
                    if (!unitTopModel) {
                        unitTopModel = ScriptableObject.CreateInstance<UnitTopPageParamModel>();
                    }
                    unitTopModel.isSummon = true;
                    Singleton<DataBase>.Instance.SetModel<UnitTopPageParamModel>(unitTopModel);
                }
            }
        }

		// Without the prefab no cells can be built, so the rest is skipped; button registration
		// and history handling above have already run.
		if (UnitBase == null)	return;

        // reset builds the cells first, so SetSkillPreferences then has cells to apply the saved
        // display mode to.
        reset();

        SetSkillPreferences();

        SetAtlasTexture(false);

		SetLabelText(false);
	}

    /// <summary>
    /// Clones the unit prefab as a new child of the grid.
    /// </summary>
    public GameObject CreateScrollItem()
    {
        return NGUITools.AddChild(UIGrid, UnitBase);
    }

    /// <summary>
    /// Toggles the tapped unit in SaleList. With ten units selected, tapping a new unit does
    /// nothing, while tapping a selected one removes it and renumbers the rest.
    /// </summary>
    public void OnUnitSelected(GameObject sender)
    {
        // Restores the sale button's click binding if its message component is missing.
        if (!SaleButton.GetComponent<UICustomButtonMessage>())
        {
            RegistUIButton(SaleButton, "OnSaleButtonClicked");
        }

        UnitBaseController controller = sender.GetComponent<UnitBaseController>();
        if (controller == null || controller.UnitModel == null)
        {
            Debug.LogWarning("no controller or model set for " + sender);
            return;
        }

        UnitSimpleModel unit = controller.UnitModel;

        //売却数上限を超えている場合
        if (!SaleList.Contains(unit) && SaleList.Count >= _max)
        {
            return;
        }

        //既に選択されていたら、リストから削除、未選択なら追加
        if (SaleList.Contains(unit))
        {
            SaleList.Remove(unit);
            controller.isInSale = false;
        }
        else
        {
            SaleList.Add(unit);
            controller.isInSale = true;
        }

        // Redraws the tapped cell with its new isInSale state.
        controller.Init();

        updateSellInfo();
        // Every cell is renumbered because a removal shifts later positions: removing A from [A,
        // B, C] turns B into 1 and C into 2.
        refreshSaleList();
        CheckSaleButton();
    }

    /// <summary>
    /// Sums the return values of every selected unit as ints, and each total is clamped to
    /// 0..99999999 for display only. Three units worth 40000000 gold each show 99999999.
    /// </summary>
    private void updateSellInfo()
    {
        // 回収情報の表示
        int medal = 0;
        int gold = 0;
        int point = 0;
        foreach (UnitSimpleModel unit in SaleList)
        {
            medal += unit.sellInfo.medal;
            gold += unit.sellInfo.virtualMoney;
            point += unit.sellInfo.unitGrowthPoint;
        }

        LabelMedal.text = Mathf.Clamp(medal, 0, 99999999).ToString();
        PopupLabelMedal.text = String.Format(Daldatra.Localization.getText("text_13_703"), Mathf.Clamp(medal, 0, 99999999));
        LabelGold.text = Mathf.Clamp(gold, 0, 99999999).ToString();
        PopupLabelGold.text = String.Format(Daldatra.Localization.getText("text_13_704"), Mathf.Clamp(gold, 0, 99999999));
        LabelPoint.text = Mathf.Clamp(point, 0, 99999999).ToString();
        PopupLabelPoint.text = String.Format(Daldatra.Localization.getText("text_13_705"), Mathf.Clamp(point, 0, 99999999));

        // The NGUI color markup colours only the count, for example 3/10.
        LabelSelectNum.text = String.Format("[ffd11b]{0}[-]/{1}", SaleList.Count, _max);
    }

    /// <summary>
    /// Gives each cell its 1-based position in SaleList; IndexOf returns -1 for unselected units,
    /// so they get 0.
    /// </summary>
    private void refreshSaleList()
    {
        //売り予定の場合、売却リストでの順番を表示させる
        for (int idx = 0; idx < UIGrid.transform.childCount; ++idx)
        {
            Transform child = UIGrid.transform.GetChild(idx);
            UnitBaseController controller = child.GetComponent<UnitBaseController>();
            UnitSimpleModel unit = controller.UnitModel;

            controller.SaleIdx = SaleList.IndexOf(unit) + 1;
            controller.Init();
        }
    }

    /// <summary>
    /// True when any selected unit has rarity 4 or higher; units without master data are skipped.
    /// OnSaleButtonClicked uses it to choose the alert.
    /// </summary>
    private bool hasFourStarUnit()
    {
        foreach (UnitSimpleModel unit in SaleList)
        {
            if (unit.unitMst != null && unit.unitMst.rarity >= 4)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Enables the sale button only when something is selected and no long press is active,
    /// switching its collider and tinting its sprite and label together.
    /// </summary>
    public void CheckSaleButton()
    {
        // 売るボタン
        if (SaleList.Count > 0 && !LongPressTrigger.isAnElementPressed)
        {
            SaleButton.collider.enabled = true;
            SaleButton.GetComponentInChildren<UISprite>().color = Color.white;
            SaleLabel.GetComponent<UIGradientLabel>().color = Color.white;
        }
        else
        {
            SaleButton.collider.enabled = false;
            SaleButton.GetComponentInChildren<UISprite>().color = disableColor;
            SaleLabel.GetComponent<UIGradientLabel>().color = disableColor;
        }
    }

    /// <summary>
    /// Does nothing without history. PopHistory(false) gives the page to return to, with
    /// unit_top_page as the fallback for null. Each known page is reopened with its own pretask and
    /// a Clean load, and PopHistory(true) is called after the switch.
    /// </summary>
    public void OnReturnButtonClicked()
    {
        if (String.IsNullOrEmpty(PageRoot.PeekHistory())) {
            return;
        }
        var fallbackPage = PageRoot.PopHistory(false) ?? "unit_top_page";
        switch (fallbackPage)
        {
            case "unit_detail_page":
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new UnitDetailPretask()
                );
                break;
            case "party_edit_page":
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new PartyEditPagePretask(1)
                );
                break;
            case "pvp_pages/pvp_party_edit_page":
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "pvp_pages/pvp_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new PvpPartyEditPagePretask(1, 1)
                );
                break;
            case "evolution_material_card_selection_page":
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "evolution_material_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new EnvolutionMaterialCardSelectionPagePretask()
                );
                break;
            case "evolution_material_page":
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "evolution_material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new EvolutionMaterialPagePretask()
                );
                break;
            case "evolution_base_card_selection_page":
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "evolution_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new EvolutionPagePretask()
                );
                break;
            case "enhancement_page":
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "enhancement_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new EnhancementPagePretask()
                );
                break;
            // This page uses the same pretask as enhancement_page.
            case "enhancement_base_card_selection_page":
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "enhancement_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new EnhancementPagePretask()
                );
                break;
            default:
                var paramModel = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>();
                // Going back to unit_top_page when the history model records home_page as the
                // origin opens the enhancement base selection page instead.
                if (paramModel != null && paramModel.fromPage == "home_page" && fallbackPage == "unit_top_page") {
                    Singleton<PageSwitchManager>.Instance.SwitchPage(
                        "enhancement_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                        new EnhancementPagePretask()
                    );
                } else {
                    Singleton<PageSwitchManager>.Instance.SwitchPage(
                        "unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                        new UnitTopPretask()
                    );
                }
                break;
        }
        PageRoot.PopHistory(true);
    }

    /// <summary>
    /// Opens party editing with a Normal load, unlike the Clean loads used when returning.
    /// </summary>
    public void OnPartyButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage(
            "party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal,
            new PartyEditPagePretask(1)
        );
    }

    /// <summary>
    /// A LAYER_NONE mask means a step is already running, so a second press is ignored. The mask
    /// goes to LAYER_NONE while the popup is chosen, then to the popup layer so only the open
    /// window takes input.
    /// </summary>
    public void OnSaleButtonClicked()
    {
        if (NGUICamera != null && NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_NONE))
        {
            return;
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        }

        // Rarity 4 or higher shows the alert first; the confirm window opens from
        // OnAlertOKButtonClicked.
        if (hasFourStarUnit() && AlertWindow != null)
        {
            AlertWindow.SetActive(true);
            // The native back key on the alert acts as its cancel button.
            RegistNativeButton(AlertWindow, NativeButtonUtility.buttonType.Escape, OnAlertCancelButtonClicked);
        }
        else if (ConfirmWindow != null)
        {
            refreshUnitsInConfirmWindow();

            ConfirmWindow.SetActive(true);
            RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnCancelButtonClicked);
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Closes the confirm window and gives input back to the page; SaleList keeps its contents.
    /// </summary>
    public void OnCancelButtonClicked()
    {
        if (ConfirmWindow != null)
        {
            ConfirmWindow.SetActive(false);
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Closes both windows, since this handler can be reached from the alert or after it, then
    /// restores page input and the footer layer.
    /// </summary>
    public void OnAlertCancelButtonClicked()
    {
        if (ConfirmWindow != null)
        {
            ConfirmWindow.SetActive(false);
        }

        if (AlertWindow != null)
        {
            AlertWindow.SetActive(false);
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Collects the selected ids as strings, then queues two server requests in order: the sale,
    /// and a reload of the unit list.
    /// </summary>
    public void OnOKButtonClicked()
    {
        //売却リクエスト開始
        var summonResult = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();
        string[] unitIds = new string[SaleList.Count];
        for (int index = 0; index < SaleList.Count; ++index)
        {
            unitIds[index] = SaleList[index].unitDataId.ToString();
            // Summon result entries whose sell id matches a unit being sold have that id set to 0,
            // so they no longer refer to it.
            if (summonResult != null)
            {
                foreach (UnitMstModel mst in summonResult.summonResultUnitList) {
                    if (mst.sellInfo.unitDataId == SaleList[index].unitDataId) {
                        mst.sellInfo.unitDataId = 0;
                    }
                }
            }
        }

        GroupConnectionTask task = new GroupConnectionTask();
        // On a successful sale, closes the popups, adds the amounts the server returned to the
        // user model and empties the selection.
        task.AddRequestToServer<UnitSellUnitRequest, UnitSellResultModel>(
            (model) => {
                //成功したら売れたユニット情報を画面から削除する
                if (ConfirmWindow != null)
                {
                    ConfirmWindow.SetActive(false);
                }

                if (AlertWindow != null)
                {
                    AlertWindow.SetActive(false);
                }

                UserDataModel userModel = (UserDataModel)Singleton<DataBase>.Instance.GetModel<UserDataModel>();
                // The server's amounts are used, not the totals computed locally in
                // updateSellInfo.
                userModel.virtualMoney += model.sellResult.virtualMoney;
                userModel.medal += model.sellResult.medal;
                userModel.unitGrowthPoint += model.sellResult.unitGrowthPoint;

                SaleList.Clear();
                CheckSaleButton();
            },
            false
        ).SetUnitIds(unitIds);

        //ユニット取得くるよ！
        task.AddRequestToServer<UnitGetUnitListRequest, UnitListModel>(
            (_) => {
                //完了ウィンドウを表示する
                if (CommitWindow != null)
                {
                    CommitWindow.SetActive(true);
                    // The native back key on the completion window goes through
                    // OnBackButtonClicked, which gives input back to the page.
                    RegistNativeButton(CommitWindow, NativeButtonUtility.buttonType.Escape, OnBackButtonClicked);
                }

                // リセット
                reset();
            },
            true
        );

        // Both requests are sent as one queued group behind a loading effect.
        task.Enqueue(PageSwitchManager.Effect.Loading);
    }

    /// <summary>
    /// Moves from the rarity alert to the confirm window; the mask stays on the popup layer.
    /// </summary>
    public void OnAlertOKButtonClicked()
    {
        if (ConfirmWindow != null)
        {
            refreshUnitsInConfirmWindow();

            ConfirmWindow.SetActive(true);
            RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnCancelButtonClicked);
        }

        if (AlertWindow != null)
        {
            AlertWindow.SetActive(false);
            RegistNativeButton(AlertWindow, NativeButtonUtility.buttonType.Escape, OnAlertCancelButtonClicked);
        }
    }

	/// <summary>
	/// Reads the saved display index; -1 means nothing is saved, and propertyIndex and the cells
	/// are left as they are.
	/// </summary>
	public void SetSkillPreferences()
	{
		int index = PlayerPrefs.GetInt("unit_sale_page_preference", -1);
		if (index == -1)	return;

		propertyIndex = index;

		foreach (UnitBaseController controller in UIGrid.transform.GetComponentsInChildren<UnitBaseController>())
		{
			controller.showType = UnitBaseController.DisplayProperties[index];
			controller.Init();
		}
	}

    /// <summary>
    /// Steps to the next display mode with wraparound, skipping index 5: from 4 the index goes to 5
    /// and is bumped to 6.
    /// </summary>
    public void OnSwitchButtonClicked(GameObject sender)
    {
		propertyIndex = (propertyIndex + 1) % UnitBaseController.DisplayProperties.Length;
        if (propertyIndex == 5)
        {
			propertyIndex++;
        }

		foreach (UnitBaseController controller in UIGrid.transform.GetComponentsInChildren<UnitBaseController>())
		{
			controller.showType = UnitBaseController.DisplayProperties[propertyIndex];
			controller.Init();
		}
	
		// Saved so that the next OnEnable restores this mode.
		PlayerPrefs.SetInt("unit_sale_page_preference", propertyIndex);
    }

    /// <summary>
    /// Ignored while busy or while a popup is open. Otherwise it blocks input, turns off its own
    /// collider and opens the sort page on top of this one; Update turns the collider back on once
    /// the mask is the default layer again.
    /// </summary>
    public void OnSortButtonClicked()
    {
        if (NGUICamera != null)
        {
            if (NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_NONE)
            || NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_2DPOPUP))
            {
                return;
            }
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        }

        //二重押し防止
        SortButton.GetComponent<BoxCollider>().enabled = false;

        // Creates the sort indicator model when the database has none, then sets its flag.
        UnitSortIndicatorModel sortModel = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
        if(sortModel == null)
            sortModel = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;
        sortModel.unitSortIndicator = true;
        Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(sortModel);

        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sort_page",
            PageSwitchManager.Effect.None,
            PageSwitchManager.LoadType.Additional);
    }

    /// <summary>
    /// Expects an int[] with at least two entries. The pair is remembered for reset, and when the
    /// grid has a UIWrapContent the cells are rebuilt in the new order.
    /// </summary>
    public void ExecuteSortMessage(object param)
    {
        int[] parameters = (int[])param;

        UIUnitSortUtility.SortUnits(parameters[0], parameters[1]);
        lastSortParameters = parameters;

        UIWrapContent wrapContent = UIGrid.GetComponent<UIWrapContent>();
        if (wrapContent != null)
        {
            wrapContent.RemoveOnMove();
            reset();
        }
    }

    /// <summary>
    /// Closes the completion window and gives input back to the page.
    /// </summary>
    public void OnBackButtonClicked()
    {
        if (CommitWindow != null)
        {
            CommitWindow.SetActive(false);
        }

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    // リセット
    private void reset()
    {
        // Empties the selection and zeroes the popup totals, reapplies the last sort and reloads
        // the balances. It then destroys the active cells and creates new ones from the first list
        // entries.
        SaleList.Clear();
        LabelMedal.text = "0";
        PopupLabelMedal.text = String.Format(Daldatra.Localization.getText("text_received_medal"), 0);
        LabelGold.text = "0";
        PopupLabelGold.text = String.Format(Daldatra.Localization.getText("text_received_gold"), 0);
        LabelPoint.text = "0";
        PopupLabelPoint.text = String.Format(Daldatra.Localization.getText("text_received_xp"), 0);
        LabelSelectNum.text = String.Format("[ffd11b]{0}[-]/{1}", _now, _max);

        // The sort is reapplied before the cells are rebuilt, so the new cells come out in the
        // chosen order.
        if (lastSortParameters != null && lastSortParameters.Length >= 2)
        {
            UIUnitSortUtility.SortUnits(lastSortParameters[0], lastSortParameters[1]);
        }

        // 獲得ユニット数、獲得報酬
        UserDataModel userModel = (UserDataModel)Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        UnitListModel unitModel = (UnitListModel)Singleton<DataBase>.Instance.GetModel<UnitListModel>();

        // Without both models the old cells stay and the totals and sale button are not refreshed.
        if (userModel == null || unitModel == null)
        {
            return;
        }

        LabelCurrentMedal.text = Mathf.Clamp(userModel.medal, 0, 99999999).ToString();
        LabelCurrentGold.text = Mathf.Clamp(userModel.virtualMoney, 0, 99999999).ToString();
        LabelCurrentPoint.text = Mathf.Clamp(userModel.unitGrowthPoint, 0, 99999999).ToString();
        // Yellow markup colours the owned count against the capacity.
        LabelUnit.text = String.Format("[FFFF00]{0}[-]/{1}", unitModel.unitList.Length, userModel.maxUnit);

        // ユニット初期化
        for (int idx = 0; idx < UIGrid.transform.childCount; ++idx)
        {
            GameObject unit = UIGrid.transform.GetChild(idx).gameObject;

            // Only active children are removed. Destroy finishes at frame end, so each cell is
            // deactivated first to hide it at once.
            if (unit.activeSelf == true)
            {
                unit.SetActive(false);
                Destroy(unit);
            }
        }

        UIPanel panel = NGUITools.FindInParents<UIPanel>(UIGrid);

        // Scrolls the view back to where it stood in Awake.
        panel.transform.localPosition = panelPosition;
        panel.clipRange = panelClipRange;

        // unitlistをリロード
        UIWrapContent wrapContent = UIGrid.GetComponent<UIWrapContent>();

        // Creates no more cells than the wrap content can show or the list holds: with 12 visible
        // slots and 5 units, 5 cells are made.
        int numToPlot = wrapContent.maxVisibleCount;
        if (unitModel.VisibleLength < numToPlot)
        {
            numToPlot = unitModel.VisibleLength;
        }

        wrapContent.maxCount = unitModel.VisibleLength;
        // The wrap content calls this to rebind recycled cells to new list positions while
        // scrolling.
        wrapContent.onInitializeItem = onInitializeScrollItem;

        // プロットの初期化。
        for (int j = 0; j < numToPlot; ++j)
        {
            GameObject unit = CreateScrollItem();
            if (unit != null)
            {
                // The first cells get wrap index -1 and list positions 0 upward.
                onInitializeScrollItem(unit, -1, j);
                unit.SetActive(true);
            }
        }

        // 幅をリセットしたらリポジション
        enableUnitLongPress();
        // Grid reposition and the wrap restart wait one frame, so the cells destroyed above are
        // gone first.
        Singleton<CoroutineUtility>.Instance.WaitOneFrame( () => {
            UIGrid.GetComponent<UIGrid>().repositionNow = true;
            wrapContent.Restart();
        });

        // With the selection empty this shows zero totals and 0/10 and disables the sale button.
        updateSellInfo();
        CheckSaleButton();
    }

    /// <summary>
    /// Makes a cell unsellable: removes its click binding, shows the overlay with the reason and
    /// switches its tap sound to the error effect.
    /// </summary>
    public void DisableUnit(GameObject UnitBase, string message)
    {
        UnitBaseController unitController = UnitBase.GetComponent<UnitBaseController>();
        UnregistUIButton(UnitBase);

        //説明文を載せる
        unitController.DisableLabel.text = message;
        unitController.DisableSprite.SetActive(true);

        //サウンドも切り替え
        CustomUIPlaySound playSound = unitController.GetComponent<CustomUIPlaySound>();
        if (playSound != null)
        {
            playSound.audioClip = Singleton<SoundManager>.Instance.GetSE("error01");
        }
    }

    /// <summary>
    /// Makes a cell sellable: taps go to OnUnitSelected on this page, the overlay is hidden and the
    /// tap sound is the normal push effect.
    /// </summary>
    public void EnableUnit(GameObject unit)
    {
        UnitBaseController controller = unit.GetComponent<UnitBaseController>();
        RegistUIButton(unit, gameObject, "OnUnitSelected", UIButtonMessage.Trigger.OnClick, 0.1f);

        //説明文を取る
        controller.DisableLabel.text = string.Empty;
        controller.DisableSprite.SetActive(false);

        //サウンドも切り替え
        CustomUIPlaySound playSound = controller.GetComponent<CustomUIPlaySound>();
        if (playSound != null)
        {
            playSound.audioClip = Singleton<SoundManager>.Instance.GetSE("push01");
        }
    }

    /// <summary>
    /// Binds a cell to the visible list entry at realIndex. A null cell, a missing list or an
    /// out-of-range index returns early and leaves the cell's active state unchanged.
    /// </summary>
    private void onInitializeScrollItem(GameObject go, int wrapIndex, int realIndex)
    {
        if (go == null)
        {
            return;
        }

        UnitListModel unitModel = (UnitListModel)Singleton<DataBase>.Instance.GetModel<UnitListModel>();
        if (unitModel == null)
            return;
        if (realIndex < 0 || realIndex >= unitModel.VisibleLength)
        {
            Debug.LogWarning("real index is out of range. " + realIndex);
            return;
        }

        UnitBaseController unitController = go.GetComponent<UnitBaseController>();
        if (unitController != null)
        {
            UnitSimpleModel model = unitModel.GetVisibleItem(realIndex);
            unitController.UnitModel = model;
            // Recycled cells get back their selection state and badge number from SaleList.
            unitController.isInSale = SaleList.Contains(model);
            unitController.SaleIdx = SaleList.IndexOf(model) + 1;
            unitController.showType = UnitBaseController.DisplayProperties[propertyIndex];
            unitController.Init();

            // hold spirits, party and main char can't be sold
            if (model.includeParty)
            {
                DisableUnit(unitController.gameObject, String.Format(Daldatra.Localization.getText("text_13_706"), Environment.NewLine));
            }
            else if(model.isLeader == 1)
            {
                DisableUnit(unitController.gameObject, String.Format(Daldatra.Localization.getText("text_13_707"), Environment.NewLine));
            }
            else if (model.unitMst.majorCharacter == 1)
            {
                DisableUnit(unitController.gameObject, String.Format(Daldatra.Localization.getText("text_13_708"), Environment.NewLine));
            }
            else
            {
                EnableUnit(unitController.gameObject);
            }
        }

        go.SetActive(true);
    }

    /// <summary>
    /// Clears the units in every popup slot, then clones one non-interactive cell per selected unit
    /// into the slot with the same index.
    /// </summary>
    private void refreshUnitsInConfirmWindow()
    {
        if (ConfirmWindow == null)
        {
            return;
        }

        //売却リストをクリア
        foreach (Transform child in PopupGrid.transform)
        {
            foreach (Transform grandchild in child)
            {
                // Destroy finishes at frame end, so the new clones are added while the old ones
                // are still present.
                Destroy(grandchild.gameObject);
            }
        }

        for (int index = 0; index < SaleList.Count; ++index)
        {
            // PopupGrid needs at least SaleList.Count children; GetChild throws for a missing
            // index.
            Transform parent = PopupGrid.transform.GetChild(index);

            GameObject unit = NGUITools.AddChild(parent.gameObject, UnitBase);
            GameObjectUtility.Reset(unit);

            // no input for a sold unit
            unit.collider.enabled = false;

            UnitBaseController controller = unit.GetComponent<UnitBaseController>();
            controller.UnitModel = SaleList[index];
            controller.Init();

            unit.SetActive(true);

            // Moved to the popup layer, which is the one the camera is set to take input from.
            LayerManager.ChangeLayerRecursively(unit.transform, Config.LAYER_2DPOPUP);
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Sets this page as the long-press target of every cell, so long presses reach
    /// OnLongPressWithSender; skipped during the first party-select tutorial.
    /// </summary>
    private void enableUnitLongPress()
    {
        foreach (Transform child in UIGrid.transform)
        {
            LongPressTrigger trigger = child.gameObject.GetComponent<LongPressTrigger>();
            if (trigger != null)
            {
                if (!TutorialManager.IsFirstPartySelect())
                {
                    trigger.targets = new GameObject[]{ gameObject };
                }
            }
        }
    }

    /// <summary>
    /// Clears any press in progress and disconnects every cell's long-press trigger.
    /// </summary>
    private void disableUnitLongPress()
    {
        foreach (Transform child in UIGrid.transform)
        {
            LongPressTrigger trigger = child.gameObject.GetComponent<LongPressTrigger>();
            if (trigger != null)
            {
                trigger.ResetPress();
                trigger.DisconnectLongPress();
            }
        }
    }

    /// <summary>
    /// Blocks input, turns off collider, click and drag on every cell, and requests the pressed
    /// unit's full data. OnUnitDetailReturnButtonClicked undoes all of this, including after a
    /// failed response.
    /// </summary>
    public void OnLongPressWithSender(GameObject sender)
    {
        // get sender unit
        UnitBaseController unitController = sender.GetComponent<UnitBaseController>();
        if (unitController == null)
        {
            return;
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        }

        // make unit base one-shot button
        foreach (Transform child in UIGrid.transform)
        {
            BoxCollider collider = child.gameObject.GetComponent<BoxCollider>();
            if (collider != null)
            {
                collider.enabled = false;
            }

            UICustomButtonMessage buttonMessage = child.gameObject.GetComponent<UICustomButtonMessage>();
            if (buttonMessage != null)
            {
                buttonMessage.enabled = false;
            }

            UIDragPanelContents dragContoller = child.gameObject.GetComponent<UIDragPanelContents>();
            if (dragContoller != null)
            {
                dragContoller.enabled = false;
            }
        }

        // The unit is identified by its unitDataId in the query string.
        MsgPackDataAPI getEntireListRequest = MsgPackDataAPI.CreateConnection<EntireUnitRes>(
            "/unit/get_entire_unit?unit_data_id=" + unitController.UnitModel.unitDataId,
            OnReceiveEntireUnitInfo
            );

        Singleton<BasicConnectionUtility>.Instance.StartConnection(getEntireListRequest);
    }

    /// <summary>
    /// On success, fills the detail popup and moves input to the popup layer; on failure, logs the
    /// status and restores the grid as if the popup had been closed.
    /// </summary>
    private void OnReceiveEntireUnitInfo(EntireUnitRes res)
    {
        if (res.header.IsSuccess())
        {
            UnitModel data = res.unit;

            DetailGroup.UnitName.text       = data.unitMst.name;
            // Concatenation with an empty string turns the cost into text.
            DetailGroup.UnitCost.text       = data.unitMst.deckCost + "";
            DetailGroup.UnitMateria.text    = UILabelUtility.ReplaceNewLine(data.materiaMst.name, "");

            DetailGroup.UnitSpecialSkill.text                = UILabelUtility.ReplaceNewLine(data.unitMst.superSkillMst.name, "");
            DetailGroup.UnitSepcialSkillStatement.text       = UILabelUtility.ReplaceNewLine(data.unitMst.superSkillMst.statement, "nl");

            DetailGroup.UnitLeaderSkill.text                 = UILabelUtility.ReplaceNewLine(data.unitMst.leaderSkill.name, "");
            DetailGroup.UnitLeaderSkillStatement.text        = UILabelUtility.ReplaceNewLine(data.unitMst.leaderSkill.statement, "nl");

            // A protect flag of 1 passes clearLevel 0, which makes setUnitSkill show the locked
            // texts.
            setUnitSkill(1, (data.protectUnitSkill1 == 1) ? 0 : 1, data.unitMst.unitSkill1.name, data.unitMst.unitSkill1.statement);
            setUnitSkill(2, (data.protectUnitSkill2 == 1) ? 0 : 1, data.unitMst.unitSkill2.name, data.unitMst.unitSkill2.statement);

            DetailGroupWindow.SetActive(true);
            RegistNativeButton(DetailGroupWindow, NativeButtonUtility.buttonType.Escape, OnUnitDetailReturnButtonClicked);

            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
            }

            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        } else {
            //エラー
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            OnUnitDetailReturnButtonClicked();
        }
    }

    /// <summary>
    /// Turns collider, click and drag back on for every cell, reattaches the long-press targets,
    /// closes the popup and gives input back to the default layer.
    /// </summary>
    public void OnUnitDetailReturnButtonClicked()
    {
        foreach (Transform child in UIGrid.transform)
        {
            BoxCollider collider = child.gameObject.GetComponent<BoxCollider>();
            if (collider != null)
            {
                collider.enabled = true;
            }

            UICustomButtonMessage buttonMessage = child.gameObject.GetComponent<UICustomButtonMessage>();
            if (buttonMessage != null)
            {
                buttonMessage.enabled = true;
            }

            UIDragPanelContents dragContoller = child.gameObject.GetComponent<UIDragPanelContents>();
            if (dragContoller != null)
            {
                dragContoller.enabled = true;
            }
        }

        enableUnitLongPress();

        DetailGroupWindow.SetActive(false);

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Closes the detail popup and restores page input, but leaves the cells' colliders, clicks and
    /// drags as they are.
    /// </summary>
    public void OnDetailGroupReturnButtonClicked()
    {
        DetailGroupWindow.SetActive(false);

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Fills the labels for skill slot 1 or 2; any other idx changes nothing. An empty name wins
    /// over the lock and shows the empty texts, clearLevel 0 shows the locked texts, and otherwise
    /// the name and the trimmed statement are shown. A null name is not equal to string.Empty, so
    /// it skips the empty branch.
    /// </summary>
    private void setUnitSkill(int idx, int clearLevel, string skill, string skill_statement = "")
	{
		string emptytext = Daldatra.Localization.getText("text_15_1862");
		string emptyst = "-";
		string lock_text = Daldatra.Localization.getText("text_15_1863");
		string lock_st = Daldatra.Localization.getText("text_15_1864");

		switch (idx)
		{
			case 1:
				if (skill == string.Empty)
				{
					DetailGroup.UnitSkill1.text = emptytext;
					DetailGroup.UnitSkill1Statment.text = emptyst;
				}
				else if (clearLevel == 0)
				{
					DetailGroup.UnitSkill1.text = lock_text;
					DetailGroup.UnitSkill1Statment.text = lock_st;
				}
				else
				{
					DetailGroup.UnitSkill1.text = skill;
					DetailGroup.UnitSkill1Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
				}
				break;
			case 2:
				if (skill == string.Empty)
				{
					DetailGroup.UnitSkill2.text = emptytext;
					DetailGroup.UnitSKill2Statment.text = emptyst;
				}
				else if (clearLevel == 0)
				{
					DetailGroup.UnitSkill2.text = lock_text;
					DetailGroup.UnitSKill2Statment.text = lock_st;
				}
				else
				{
					DetailGroup.UnitSkill2.text = skill;
					DetailGroup.UnitSKill2Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
				}
				break;
		}
	}
}
