/*
 * Lists the player's units in a recycled scroll grid so one can be picked as the enhancement base,
 * then hands the pick to the enhancement page through a UnitSelectedModel stored in DataBase.
 * Awake caches the scroll panel state and wires the buttons. OnEnable rebuilds the grid from
 * UnitListModel, and UIWrapContent calls onInitializeScrollItem to bind units to reused items. A
 * long press locks the grid, fetches full unit data from the server and opens a detail window
 * until its return handler unlocks everything. Input is gated through the UICamera event mask,
 * which Update reads to decide whether sorting is allowed.
 */
using UnityEngine;
using System;
using Daldatra;

public class EnhancementBaseCardSelectionPageController : UIControllerBase 
{
	/// <summary>
	/// Its UICamera event mask acts as the page's input gate: LAYER_DEFAULT for normal use,
	/// LAYER_NONE while the sort page is opened or a detail request is pending, and LAYER_2DPOPUP
	/// while the detail window is open.
	/// </summary>
	public UICamera NGUICamera;

    // テーブル表示用プレハブ
    public GameObject UnitBase;

    // テーブルの親GameObject
    public GameObject UIGrid;

    /// <summary>
    /// Hidden by OnEnable when the page history is empty, so there is nowhere to return to.
    /// </summary>
    public GameObject ReturnButton;

    public GameObject SwitchButton;

    public GameObject SortButton;

    public GameObject EvolveButton;

    public GameObject SaleButton;

    /// <summary>
    /// Captured in Awake, together with the clip range below, so OnEnable can put the panel back at
    /// its starting offset and clip each time the grid is rebuilt.
    /// </summary>
    private Vector3 panelPosition;

    private Vector4 panelClipRange;

    /// <summary>
    /// Index into UnitBaseController.DisplayProperties shared by the switch button, the saved
    /// preference and every item bound in onInitializeScrollItem, so newly wrapped items match the
    /// ones already shown.
    /// </summary>
    private int propertyIndex = 0;

    /// <summary>
    /// PlayerPrefs keys read by checkPreviousSort; both this key and the battle type key must exist
    /// before a saved sort is replayed.
    /// </summary>
    private const string searchKeySortType = "unit_sort_page.sortType";
    
    private const string searchKeyBattleType = "unit_sort_page.battleType";

    #region ユニット詳細のためのデータ
    /// <summary>
    /// Serializable so its label references can be set in the inspector; OnReceiveEntireUnitInfo
    /// and setUnitSkill write the fetched unit's texts into them.
    /// </summary>
    [System.Serializable]
    public class PartySkillDetailGroup
    {
        public GameObject ReturnButton;
        public UILabel UnitName;            // ユニット名
        public UILabel UnitCost;            // ユニットのコスト
        public UILabel UnitMateria;         // ユニットに装着しているマテリア
        public UILabel UnitSpecialSkill;          // ユニットの必殺技
        public UILabel UnitSepcialSkillStatement; // ユニットの必殺技の説明
        public UILabel UnitLeaderSkill;           // ユニットのリーダースキル
        public UILabel UnitLeaderSkillStatement;  // ユニットのリーダースキルの説明
        public UILabel UnitSkill1;                // ユニットのスキル1
        public UILabel UnitSkill1Statment;        // ユニットのスキルの説明
        public UILabel UnitSkill2;                // ユニットのスキル2
        public UILabel UnitSKill2Statment;        // ユニットのスキルの説明
    }

    /// <summary>
    /// Shown by OnReceiveEntireUnitInfo after a successful fetch and hidden by either detail return
    /// handler.
    /// </summary>
    public GameObject DetailGroupWindow;

    public PartySkillDetailGroup DetailGroup;
    #endregion

    private UnitSortPageController unitSortController;

    private static string page;

    /// <summary>
    /// The panel values must be read here, before any rebuild moves the panel, because OnEnable
    /// restores them on every rebuild.
    /// </summary>
    void Awake()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(UIGrid);
        panelPosition = panel.transform.localPosition;
        panelClipRange = panel.clipRange;

        // Outside the first-enhancement tutorial the handlers are registered; the switch button is
        // given 0.0f where the others use the default argument.
        if (!TutorialManager.IsFirstEnhancement())
        {
            if(ReturnButton != null)
            {
                RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if(SwitchButton != null)
            {
                RegistUIButton(SwitchButton, "OnSwitchButtonClicked", UIButtonMessage.Trigger.OnClick, 0.0f);
            }
            if(SortButton != null)
            {
                RegistUIButton(SortButton, "OnSortButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if(EvolveButton != null)
            {
                RegistUIButton(EvolveButton, "OnEvolveButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if(SaleButton != null)
            {
                RegistUIButton(SaleButton, "OnSaleButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if(DetailGroup.ReturnButton != null)
            {
                RegistUIButton(DetailGroup.ReturnButton, "OnUnitDetailReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
        }
        else
        {
            // In the tutorial the return, switch and sort buttons stay visible but lose their
            // colliders so taps never reach them, and gray tinting shows they are off; evolve,
            // sale and the detail return button simply get no handler.
            if(ReturnButton != null)
            {
                ReturnButton.GetComponent<BoxCollider>().enabled = false;
                ReturnButton.GetComponentInChildren<UISprite>().color = Color.gray;
                ReturnButton.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
            }
            if(SwitchButton != null)
            {
                SwitchButton.GetComponent<BoxCollider>().enabled = false;
                SwitchButton.GetComponentInChildren<UISprite>().color = Color.gray;
            }
            if(SortButton != null)
            {
                SortButton.GetComponent<BoxCollider>().enabled = false;
                SortButton.GetComponentInChildren<UISprite>().color = Color.gray;
            }
        }


        // Replaying a saved sort goes through ExecuteSortMessage, which rebuilds the grid by
        // calling OnEnable itself.
        if (!TutorialManager.IsFirstEnhancement()) {
            checkPreviousSort();
        }
    }

    /// <summary>
    /// Polled every frame: the sort button is clickable only while the mask is exactly the default
    /// layer bit, so any handler that switches the mask to LAYER_NONE or LAYER_2DPOPUP turns it
    /// off, and restoring LAYER_DEFAULT turns it back on.
    /// </summary>
    void Update()
    {
    	if(NGUICamera != null && NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_DEFAULT))
    	{
    		SortButton.GetComponent<BoxCollider>().enabled = true;
    	}
    	else
    	{
    		SortButton.GetComponent<BoxCollider>().enabled = false;
    	}
    }

    /// <summary>
    /// Long-press links are cut first, then every grid item's click registration is dropped.
    /// </summary>
    public void OnDisable()
    {
		disableUnitLongPress();

		// ★この画面で作成したボタンが他のページに遷移した後も残っている
		// ので、明示的に破棄
		foreach (Transform t in UIGrid.transform)
        {
            UnregistUIButton(t.gameObject);
        }
    }
	
	/// <summary>
	/// Runs on each activation and also whenever ExecuteSortMessage calls it after a sort, so it
	/// tears down and rebuilds the whole grid each time.
	/// </summary>
	private void OnEnable()
	{
        // 前の画面が無ければ戻るボタンを非表示
        if (string.IsNullOrEmpty(PageRoot.PeekHistory()))
        {
            ReturnButton.SetActive(false);
        }

        // 初回強化の場合は弾く
        if (TutorialManager.IsFirstEnhancement())
        {
            // Sets the tutorial step id before the overlay page is loaded one second later as an
            // additional page on top of this one.
            TutorialManager.ppt_id = 229;
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f,
                () => {
                Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page",
                PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask(), null);
            });
        }

        if (UnitBase == null)
        {
            return;
        }

		UserDataModel userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		UnitListModel unitListModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();

		// Without either model the grid is left untouched.
		if (userDataModel == null || unitListModel == null)
		{
			return;
		}

        // Items are deactivated before Destroy because Unity removes destroyed objects only at the
        // end of the frame; deactivating hides them at once, and childCount stays the same during
        // the loop so every index is visited.
        for (int i = 0; i < UIGrid.transform.childCount; i++)
        {
            GameObject child = UIGrid.transform.GetChild(i).gameObject;
            child.SetActive(false);
            Destroy(child);
        }

        // Resets the scroll to the cached start so the first unit is at the top after a rebuild.
        UIPanel panel = NGUITools.FindInParents<UIPanel>(UIGrid);
        panel.transform.localPosition = panelPosition;
        panel.clipRange = panelClipRange;

        UIWrapContent wrapContent = UIGrid.GetComponent<UIWrapContent>();

		UIGrid thisGrid = UIGrid.GetComponent<UIGrid>();

        int panelWidth, displayCount, i1;
        GameObject item;

        // Rows that fit the clip height plus one spare row, times 4, give the pool size. Example:
        // a clip height of 600 and cellHeight 140 give ceil(4.29) = 5, plus 1 is 6, so
        // maxVisibleCount is 24.
        panelWidth = (int)System.Math.Ceiling(panel.clipRange.w / thisGrid.cellHeight) + 1;
        wrapContent.maxVisibleCount = panelWidth * 4;

		// Only as many items as there are units are created: with 10 visible units and a pool of
		// 24, 10 items are made; with 100 units, 24 are made and the wrap content rebinds them
		// while scrolling.
		displayCount = wrapContent.maxVisibleCount;
		if (unitListModel.VisibleLength < displayCount)
		{
			displayCount = unitListModel.VisibleLength;
		}

		// maxCount limits wrapping to the full unit count, and the callback binds a unit each time
		// an item is reused.
		wrapContent.maxCount = unitListModel.VisibleLength;
		wrapContent.onInitializeItem = onInitializeScrollItem;

		for (i1 = 0; i1 < displayCount; i1++)
		{
			item = this.CreateScrollItem();
			if (item != null)
			{
				// Initial binding uses wrapIndex -1 and realIndex equal to creation order, so the
				// nth item created shows the nth visible unit.
				this.onInitializeScrollItem(item, -1, i1);
                item.SetActive(true);
			}
		}

		enableUnitLongPress();


		// Every item gets the select handler with a 0.5f argument; onInitializeScrollItem also
		// registered the same handler while binding.
		foreach (Transform t in UIGrid.transform)
		{
			this.RegistUIButton(t.gameObject, "OnBaseSelectButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);        
		}

        // The tutorial blocks the first three items with an empty message, which needs at least
        // three children under the grid.
        if(TutorialManager.IsFirstEnhancement())
        {
            DisableUnit(UIGrid.transform.GetChild(0).gameObject, string.Empty);

            DisableUnit(UIGrid.transform.GetChild(1).gameObject, string.Empty);

            DisableUnit(UIGrid.transform.GetChild(2).gameObject, string.Empty);
        }

        // Repositioning and Restart run after all items exist so layout and wrapping start from
        // the full set.
        UIGrid.GetComponent<UIGrid>().repositionNow = true;

		wrapContent.Restart();

        // Applies the saved display mode, if any, to the newly built items.
        SetSkillPreferences();

        SetAtlasTexture(false);
        SetLabelText(false);
	}
    /// <summary>
    /// Unregisters the item's click so OnBaseSelectButtonClicked is no longer sent from it, then
    /// shows its disable overlay with the given message. The parameter hides the UnitBase field
    /// inside this method.
    /// </summary>
    public void DisableUnit(GameObject UnitBase, string message)
    {
        UnitBaseController unit = UnitBase.GetComponent<UnitBaseController>();
        UnregistUIButton(UnitBase);
        unit.DisableLabel.text = message;
        unit.DisableSprite.SetActive(true);
    }


    /// <summary>
    /// 前のソーティングの値を確認する
    /// </summary>
	void checkPreviousSort() {
		// The array order, battle type first and sort type second, matches how ExecuteSortMessage
		// passes result[0] and result[1] to SortUnits.
		if (PlayerPrefs.HasKey(searchKeyBattleType) && PlayerPrefs.HasKey(searchKeySortType))
		{
			int sortType = PlayerPrefs.GetInt(searchKeySortType);
			int battleType = PlayerPrefs.GetInt(searchKeyBattleType);
			int[] result = new int[] { battleType, sortType };

			ExecuteSortMessage(result);
		}
	}

    /// <summary>
    /// Instantiates the prefab as a child of the grid; the caller binds and activates it.
    /// </summary>
    public GameObject CreateScrollItem()
    {
        return NGUITools.AddChild(UIGrid.gameObject, UnitBase);
    }

    #region 進化
    /// <summary>
    /// 進化が押された場合の処理
    /// </summary>
    public void OnEvolveButtonClicked()
    {
        // Clean load of the evolution page with its pretask.
        Singleton<PageSwitchManager>.Instance.SwitchPage(
                "evolution_base_card_selection_page",
                PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                new EvolutionPagePretask(),
                null);
    }

    #endregion

    #region 戻る ボタンが押されたら、ホームへ戻る
    /// <summary>
    /// 戻る が押された場合の処理
    /// </summary>
    public void OnReturnButtonClicked()
    {
        // エスケープ集約実装ではreturnが先に行われるため、条件チェックを入れています
        if (string.IsNullOrEmpty(PageRoot.PeekHistory()))
        {
            return;
        }

        // The destination is read with PopHistory(false); the entry is popped with
        // PopHistory(true) only after the switch is requested.
        string pageId = PageRoot.PopHistory(false);

        PageHistoryRuntimeModel historyModel = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>();

        ConnectionTask pretask = null;

        // home_page, or any page when the history model records home_page as the origin, leads
        // home; enhancement_page, or unit_sale_page reached from unit_detail_page, leads to
        // enhancement_page. For example, pageId unit_sale_page with fromPage unit_detail_page
        // becomes enhancement_page.
        if (pageId == "home_page"
            || (historyModel != null && historyModel.fromPage == "home_page"))
        {
			pageId = "home_page";
            pretask = new HomePagePretask(false);
            // Both redirects turn off unloading of all asset bundles on their pretask.
            pretask.SetUnloadAssetBundleAll(false);
        }
        else if (pageId == "enhancement_page"
            || (pageId == "unit_sale_page" 
            && historyModel != null
            && historyModel.fromPage == "unit_detail_page"))
        {
            pageId = "enhancement_page";
            pretask = new EnhancementPagePretask();
            pretask.SetUnloadAssetBundleAll(false);
        }
        else if (pageId == "area_page")
        {
            // Area and quest pages build their pretask from the stored BattleSelectedModel; any
            // other page id switches with a null pretask.
            BattleSelectedModel battleSelect = BattleSelectedModel.Get();
            pretask = new AreaPagePretask(battleSelect.fieldId, battleSelect.worldId, false);
        }
        else if (pageId == "quest_selection_page")
        {
            BattleSelectedModel battleSelect = BattleSelectedModel.Get();
            int worldId = battleSelect.worldId;
            pretask = new QuestSelectionPagePretask(battleSelect.areaId, false, worldId);
        }

        Singleton<PageSwitchManager>.Instance.SwitchPage(
            pageId, 
            PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
            pretask, null);

        // 履歴からPOPする
        PageRoot.PopHistory(true);
    }
    #endregion

    #region ベースユニットを選択する。
    /// <summary>
    /// ベースユニットが押された場合の処理
    /// </summary>
    /// <param name="sender">Sender.</param>
    public void OnBaseSelectButtonClicked(GameObject sender)
    {
        // 前の画面情報を抑制する
        if (!string.IsNullOrEmpty(PageRoot.PeekHistory()))
        {
            PageRoot.PopHistory(false);
        }

        // 選択されたユニットのモデルを格納。次画面へ渡す
        UnitSelectedModel selectdUnitModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
        // sender must carry a UnitBaseController, since its UnitModel is read without a check.
        selectdUnitModel.unit = sender;
        selectdUnitModel.unitModel = sender.GetComponent<UnitBaseController>().UnitModel;
        Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(selectdUnitModel);

        if (TutorialManager.IsFirstEnhancement())
        {
			// During the tutorial only the unit with master id 50001 advances; any other tap still
			// stores its model but the page does not change.
			if (selectdUnitModel.unitModel.unitMstId == 50001)
			{
				Singleton<PageSwitchManager>.Instance.SwitchPage(
					"enhancement_page",
					PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
					new EnhancementPagePretask(),
					null);
			}
        }
        else
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage(
                "enhancement_page",
                PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                new EnhancementPagePretask(),
                null);
        }

        // History is checked again because the earlier PopHistory(false) happened before the
        // switch; the entry is removed only here.
        if (!string.IsNullOrEmpty(PageRoot.PeekHistory()))
        {
            PageRoot.PopHistory(true);
        }
    }
    #endregion

    public void SetSkillPreferences()
    {
        // -1 is the default for a missing key and means no preference was saved, leaving
        // propertyIndex as it is.
        int temp = PlayerPrefs.GetInt("enhancement_base_card_selection_page_preference", -1);
        if (temp == -1) return;

        this.propertyIndex = temp;
        // GetComponentsInChildren without includeInactive returns only active items.
        foreach(UnitBaseController unitController 
            in UIGrid.transform.GetComponentsInChildren<UnitBaseController>())
        {
            unitController.showType = UnitBaseController.DisplayProperties[propertyIndex];
            unitController.Init();
        }
    }

    #region ロングタップ系の処理を管理する
    /// <summary>
    /// 長押しトリガーを有効にする
    /// </summary>
    void enableUnitLongPress()
    {
        // Pointing each trigger's targets at this object routes the long-press callback to
        // OnLongPressWithSender; skipped while the first party-select tutorial is running.
        foreach (Transform t in UIGrid.transform)
        {
            LongPressTrigger trigger = t.gameObject.GetComponent<LongPressTrigger>();

            if (trigger != null && !TutorialManager.IsFirstPartySelect())
            {
                trigger.targets = new GameObject[] { this.gameObject };
            }
        }
    }

    /// <summary>
    /// 長押しトリガーを無効にする。Sceneを出る際に実行
    /// </summary>
    void disableUnitLongPress()
    {
        // Resets any press in progress and disconnects the trigger so no long press fires after
        // the page is left.
        foreach (Transform t in UIGrid.transform)
        {
            LongPressTrigger trigger = t.gameObject.GetComponent<LongPressTrigger>();
            if (trigger != null)
            {
                trigger.ResetPress();
                trigger.DisconnectLongPress();
            }
        }
    }

    /// <summary>
    /// 長押し時のコールバック
    /// </summary>
    /// <param name="sender">長押しされたゲームオブジェクト</param>
    public void OnLongPressWithSender(GameObject sender)
    {
        // Items without a UnitBaseController are ignored, and nothing is locked.
        UnitBaseController controller = sender.GetComponent<UnitBaseController>();
        if (controller == null)
        {
            return;
        }

        // Setting the mask to LAYER_NONE stops NGUI events while the request is pending, which
        // also makes Update disable the sort button.
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        }

        // Each item's collider, button message and drag component are turned off so the grid can
        // be neither tapped nor scrolled; OnUnitDetailReturnButtonClicked turns the same three
        // back on.
        foreach (Transform t in UIGrid.transform)
        {
            BoxCollider collider = t.gameObject.GetComponent<BoxCollider>();
            if (collider != null)
            {
                collider.enabled = false;
            }

            UICustomButtonMessage message 
                = t.gameObject.GetComponent<UICustomButtonMessage>();
            if (message != null)
            {
                message.enabled = false;
            }

            UIDragPanelContents contents = t.gameObject.GetComponent<UIDragPanelContents>();
            if (contents != null)
            {
                contents.enabled = false;
            }
        }

        // Requests the full unit by its unitDataId; the response goes to OnReceiveEntireUnitInfo.
        MsgPackDataAPI connection
        = MsgPackDataAPI.CreateConnection<EntireUnitRes>(
            string.Concat("/unit/get_entire_unit?unit_data_id=",
            controller.UnitModel.unitDataId),
            this.OnReceiveEntireUnitInfo);

        Singleton<BasicConnectionUtility>.Instance.StartConnection(connection, null, PageSwitchManager.Effect.None);
    }

    /// <summary>
    /// 詳細情報の表示
    /// </summary>
    /// <param name="res">レスポンスの内容</param>
    private void OnReceiveEntireUnitInfo(EntireUnitRes res)
    {
        if (res.header.IsSuccess())
        {
            DetailGroup.UnitName.text 
                = res.unit.unitMst.name;

            // Concatenating with an empty string turns the numeric cost into text.
            DetailGroup.UnitCost.text 
                = string.Concat(res.unit.unitMst.deckCost, string.Empty);

            DetailGroup.UnitMateria.text 
                = UILabelUtility.ReplaceNewLine(res.unit.materiaMst.name, string.Empty);

            DetailGroup.UnitSpecialSkill.text 
                = UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.name, string.Empty);

			// Statements pass "nl" to ReplaceNewLine while names pass an empty string.
			DetailGroup.UnitSepcialSkillStatement.text 
                = UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.statement, "nl");

            DetailGroup.UnitLeaderSkill.text 
                = UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.name, string.Empty);

            DetailGroup.UnitLeaderSkillStatement.text 
                = UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.statement, "nl");

            // A protect flag of 1 becomes clearLevel 0, which setUnitSkill shows as the turn text
            // instead of the skill; any other value shows the skill itself.
            setUnitSkill(1, (res.unit.protectUnitSkill1 == 1) ? 0 : 1, 
                res.unit.unitMst.unitSkill1.name, 
                res.unit.unitMst.unitSkill1.statement);

            setUnitSkill(2, (res.unit.protectUnitSkill2 == 1) ? 0 : 1, 
                         res.unit.unitMst.unitSkill2.name, 
                         res.unit.unitMst.unitSkill2.statement);
                         
            this.DetailGroupWindow.SetActive(true);

			// The escape key is bound to the same handler as the detail return button.
			RegistNativeButton(this.DetailGroupWindow, NativeButtonUtility.buttonType.Escape,
				OnUnitDetailReturnButtonClicked);

			if (NGUICamera != null)
			{
				// Only the popup layer receives events while the window is open, and the footer
				// menu is moved to the default layer.
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
			}

            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            // On failure the grid is unlocked through the normal return path, since
            // OnLongPressWithSender already disabled it.
            OnUnitDetailReturnButtonClicked();
        }
    }

    /// <summary>
    /// Reverses every lock made in OnLongPressWithSender, re-links long presses, hides the window
    /// and restores the default mask, which lets Update re-enable the sort button, and restores the
    /// footer layer.
    /// </summary>
    public void OnUnitDetailReturnButtonClicked()
    {
        foreach (Transform t in UIGrid.transform)
        {
            BoxCollider collider = t.gameObject.GetComponent<BoxCollider>();
            if (collider != null)
            {
                collider.enabled = true;
            }

            UICustomButtonMessage message 
                = t.gameObject.GetComponent<UICustomButtonMessage>();
            if (message != null)
            {
                message.enabled = true;
            }

            UIDragPanelContents contents = t.gameObject.GetComponent<UIDragPanelContents>();
            if (contents != null)
            {
                contents.enabled = true;
            }
        }
        
        enableUnitLongPress();
		
        this.DetailGroupWindow.SetActive(false);

		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		}

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// popupイベントに対するユニット詳細コールバック
    /// </summary>
    public void OnDetailGroupReturnButtonClicked()
    {
        // Hides the window and restores the mask and footer layer but leaves the items' colliders,
        // button messages, drag components and long-press targets as they are.
        this.DetailGroupWindow.SetActive(false);

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// idx selects the label pair for skill 1 or 2; any other value changes nothing. An empty skill
    /// name shows the lock text with "-", clearLevel 0 shows the turn texts, and otherwise the name
    /// and its trimmed statement are shown.
    /// </summary>
    private void setUnitSkill(int idx, int clearLevel, string skill, string skill_statement = "")
    {
        // All texts are fetched from localization on each call, whichever case is used.
        string skillLockText = Daldatra.Localization.getText("text_15_1862");
        string skillLockStatement = "-";

        string skillTurnText = Daldatra.Localization.getText("text_15_1863");
        string skillTurnStatement = Daldatra.Localization.getText("text_15_1864");

        switch (idx)
        {
        case 1:
            if(skill == string.Empty)
            {
                this.DetailGroup.UnitSkill1.text = skillLockText;
                this.DetailGroup.UnitSkill1Statment.text = skillLockStatement;
            }
            else if (clearLevel == 0)
            {
                this.DetailGroup.UnitSkill1.text = skillTurnText;
                this.DetailGroup.UnitSkill1Statment.text = skillTurnStatement;
            }
            else
            {
                this.DetailGroup.UnitSkill1.text = skill;
                this.DetailGroup.UnitSkill1Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
            }
            break;
        case 2:
            if(skill == string.Empty)
            {
                this.DetailGroup.UnitSkill2.text = skillLockText;
                this.DetailGroup.UnitSKill2Statment.text = skillLockStatement;
            }
            else if (
            clearLevel == 0)
            {
                this.DetailGroup.UnitSkill2.text = skillTurnText;
                this.DetailGroup.UnitSKill2Statment.text = skillTurnStatement;
            }
            else
            {
                this.DetailGroup.UnitSkill2.text = skill;
                this.DetailGroup.UnitSKill2Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
            }
            break;
        }

    }

    #endregion

    #region スキル表示にて、開放済み or 未開放（スキル名、必殺技名）の切り替えを実行する
    /// <summary>
    /// スキルの切り替えを実行するボタン
    /// </summary>
    /// <param name="sender">Sender.</param>
    public void OnSwitchButtonClicked(GameObject sender)
    {
        // Steps through the display properties and wraps: with 3 entries, index 2 goes back to 0.
        // The new index is saved so SetSkillPreferences restores it on the next build.
        propertyIndex = (propertyIndex + 1) % UnitBaseController.DisplayProperties.Length;

        foreach (UnitBaseController unitController 
            in UIGrid.transform.GetComponentsInChildren<UnitBaseController>())
        {
            unitController.showType = UnitBaseController.DisplayProperties[propertyIndex];
            unitController.Init();
        }

        PlayerPrefs.SetInt("enhancement_base_card_selection_page_preference", propertyIndex);
    }
    #endregion

    #region ...でてくる詳細データ
    public void OnSortButtonClicked()
    {
		// Input is blocked and the sort button disabled while the sort page is shown on top as an
		// additional page.
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		}

		SortButton.GetComponent<BoxCollider>().enabled = false;

		// ソートのインジケータを有効化する
		UnitSortIndicatorModel unitSortDataModel
			= Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
		// Reuses the stored indicator model or creates one, sets its flag and stores it back.
		if (unitSortDataModel == null)
		{
			unitSortDataModel = ScriptableObject.CreateInstance(
				"UnitSortIndicatorModel") as UnitSortIndicatorModel;
		}
		unitSortDataModel.unitSortIndicator = true;
		Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(unitSortDataModel);

		// ページの切り替え
        Singleton<PageSwitchManager>.Instance.SwitchPage(
                "unit_sort_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
				
		// Subscribes this object to the escape notification posted under that name from the sort
		// page.
		Singleton<EventNoticeCenter>.Instance.AddObserver(this, this.onSortEscapeCallBack, "EventNoticeNativeEscapeCallbackFromUnitSortPage");
    }

    /// <summary>
    /// エスケープコールバック
    /// </summary>
    private void onSortEscapeCallBack()
    {
    }

    /// <summary>
    /// 売却ページに遷移させる
    /// </summary>
    public void OnSaleButtonClicked()
    {
        // Clean load of the sale page with its pretask.
        Singleton<PageSwitchManager>.Instance.SwitchPage(
                "unit_sale_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitSalePretask(), null);
    }
    #endregion

    #region 実際のソートを出来るメソッド
    /// <summary>
    /// ソートを実行する
    /// </summary>
    /// <param name="param">Parameter.</param>
    public void ExecuteSortMessage(object param)
    {
        // param must be an int array with battle type at 0 and sort type at 1; any other type
        // throws on the cast.
        int[] result = (int[])param;

        // SortUnits reorders the unit data, and the grid is rebuilt through OnEnable so every item
        // rebinds in the new order; without a UIWrapContent the data is sorted but the grid is not
        // redrawn.
        UIUnitSortUtility.SortUnits(result[0], result[1]);

        UIWrapContent wrapContent = UIGrid.GetComponent<UIWrapContent>();
        if (wrapContent != null)
        {
            wrapContent.RemoveOnMove();
            OnEnable();
        }
    }
    #endregion



    #region スクロール項目の初期化
    /// <summary>
    /// スクロール項目の初期化
    /// </summary>
    /// <param name="go">要素</param>
    /// <param name="wrapIndex">ラップ番号</param>
    /// <param name="realIndex">本来の番号</param>
    private void onInitializeScrollItem(GameObject go, int wrapIndex, int realIndex)
    {
        // Called directly for the first items and by UIWrapContent whenever an item is recycled;
        // realIndex is the unit's position in the visible list.
        if (go == null)
        {
            return;
        }

        UnitListModel unitListModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();

        if (unitListModel == null)
        {
            return;
        }

        // Out-of-range indices are logged and skipped: with 10 visible units, realIndex 10 or -1
        // leaves the item unchanged.
        if (realIndex < 0 || realIndex >= unitListModel.VisibleLength)
        {
            Debug.LogWarning("real index is out of range. " + realIndex);
            return;
        }
        
        UnitBaseController controller = go.GetComponent<UnitBaseController>();
        if (controller != null)
        {
            UnitSimpleModel unitModel = unitListModel.GetVisibleItem(realIndex);
            controller.UnitModel = unitModel;
            // Uses the current propertyIndex so recycled items match the display mode chosen with
            // the switch button.
            controller.showType = UnitBaseController.DisplayProperties[propertyIndex];
            controller.Init();

            RegistUIButton(controller.gameObject, "OnBaseSelectButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
                
        }
    }
    #endregion
}
