using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitTopPageController : UIControllerBase
{
    /// <summary>
    /// ユニット状態フィルター
    /// </summary>
    private const int TYPE_LIMIT = 1;
    private const int TYPE_RIZE = 2;


    public UnityEngine.GameObject UnitBase;
    public UILabel LabelUnit;
    public UnityEngine.GameObject ReturnButton;
    public UnityEngine.GameObject PartyButton;
    public UnityEngine.GameObject SaleButton;
    public UnityEngine.GameObject SwitchButton;
    public UnityEngine.GameObject SortButton;
    public UnityEngine.GameObject UIGrid;
    public UnityEngine.GameObject InfoPopup;
    public UnityEngine.GameObject InfoPopupBackButton;
    public UITexture InfoPopupMaterialImgTexture;
    public UILabel InfoPopupMaterialName;
    public UILabel InfoPopupMaterialDescription;
    public UnityEngine.GameObject Confirm1Popup;
    public UnityEngine.GameObject Confirm1PopupOkButton;
    public UnityEngine.GameObject Confirm1PopupCancelButton;
    public UITexture Confirm1PopupLeftImgTexture;
    public UILabel Confirm1PopupLeftTitle;
    public UILabel Confirm1PopupLeftExplain;
    public UITexture Confirm1PopupRightImgTexture;
    public UILabel Confirm1PopupRightTitle;
    public UILabel Confirm1PopupRightExplain;
    public UnityEngine.GameObject Confirm1PopupBackgroundLayer;
    public UnityEngine.GameObject Confirm2Popup;
    public UnityEngine.GameObject Confirm2OkButton;
    public UnityEngine.GameObject Confirm2CancelButton;
    public UITexture Confirm2ImgTexture;
    public UILabel Confirm2Title;
    public UILabel Confirm2Explain;
    public UnityEngine.GameObject Confirm2PopupBackgroundLayer;
    public UnityEngine.GameObject Confirm3Popup;
    public UnityEngine.GameObject Confirm3OkButton;
    public UnityEngine.GameObject Confirm3CancelButton;
    public UITexture Confirm3ImgTexture;
    public UILabel Confirm3Title;
    public UILabel Confirm3Explain;
    public UnityEngine.GameObject Confirm3PopupBackgroundLayer;
    public UnityEngine.GameObject InfoPopup2;
    public UnityEngine.GameObject InfoPopup2UnitBase;
    public UILabel InfoPopup2LimitBreakLevel;
    public UILabel InfoPopup2MaxLevel;
    public UILabel InfoPopup2Attack;
    public UILabel InfoPopup2Defence;
    public UILabel InfoPopup2Hp;
    public UILabel LabelEvolutionStatusAttackHealTitle;
    public UnityEngine.GameObject InfoPopup2BackButton;
    public UnityEngine.GameObject DetailGroupWindow;
    public UnityEngine.GameObject ErrorPopup;
    public UILabel ErrorPopupExplain;
    public UnityEngine.GameObject ErrorPopupButton;
    public UnityEngine.GameObject UnitPresentPopup;
    public UnityEngine.GameObject UnitPresentPopupUnitName;
    public UnityEngine.GameObject UnitPresentPopupCancelButton;

    public UnityEngine.GameObject UnitTopTitle;
    public UnityEngine.GameObject UnitSummonTitle;

    public UnityEngine.Camera NGUICamera;

    public static int PageSettings = 0;

    private string         defaultTitle;
    private string         defaultTitleHint;
    private List<UnitBaseController> cachedUnitController;
    private Dictionary<UnityEngine.GameObject, UnitBaseController> cachedUnitObject;
    private UIWrapContent wrapContent;
    private int            currentUnitShowType;

    public const int DEFAULT_SETTINGS  = 0;
    public const int SUMMON_SETTINGS   = 1;
    public const int MATERIA_SETTINGS  = 2;
    public const int UNIT_SELECT_SETTINGS = 3;

    private const string searchKeySortType = "unit_sort_page.sortType";
    private const string searchKeyBattleType = "unit_sort_page.battleType";

    [Serializable]
    public class PartySkillDetailGroup
    {
        public UnityEngine.GameObject ReturnButton;
        public UILabel             UnitName;
        public UILabel             UnitCost;
        public UILabel             UnitMateria;
        public UILabel             UnitSpecialSkill;
        public UILabel             UnitSepcialSkillStatement;
        public UILabel             UnitLeaderSkill;
        public UILabel             UnitLeaderSkillStatement;

        public UILabel UnitSkill1;
        public UILabel UnitSkill1Statment;
        public UILabel UnitSkill2;
        public UILabel UnitSKill2Statment;
    }
    public PartySkillDetailGroup DetailGroup;

    void Awake()
    {
        if (UnitBase.transform.parent == null) {
            UnitBase      = NGUITools.AddChild(UIGrid.gameObject, UnitBase);
        }
        defaultTitle     = UnitTopTitle.transform.Find("Label_title").GetComponent<UIGradientLabel>().text;
        defaultTitleHint = UnitTopTitle.transform.Find("Label_Hint").GetComponent<UILabel>().text;

        cachedUnitController = new List<UnitBaseController>();
        cachedUnitObject = new Dictionary<UnityEngine.GameObject, UnitBaseController>();
        foreach(UnitBaseController unitController in UIGrid.GetComponentsInChildren<UnitBaseController>()){
            cachedUnitController.Add(unitController);
            cachedUnitObject.Add(unitController.gameObject, unitController);
        }

        wrapContent = UIGrid.GetComponent<UIWrapContent>();
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {
        if (DetailGroupWindow.activeSelf) {
            OnUnitDetailReturnButtonClicked();
        }
    }

    /// <summary>
    /// ボタンにコールバック関数をセットする
    /// </summary>
    private void registerButtons()
    {
        string lastPage = PageRoot.PeekHistory();
        if (lastPage != null && lastPage.Contains("tutorial_overlay_page") && TutorialManager.IsFirstMaterial()) {
            if (InfoPopupBackButton != null) {
                RegistUIButton(InfoPopupBackButton, "OnReturnButtonClickedTutorialMaterial", UIButtonMessage.Trigger.OnClick);
            }
            if (Confirm1PopupOkButton != null) {
                RegistUIButton(Confirm2OkButton, "OnConfirm2OkButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            return;
        }

        if (TutorialManager.IsFirstPartySelect()) {

            TutorialManager.ppt_id = 215;

            //編成画面へボタン
            if (PartyButton != null && PartyButton.activeSelf) {
                RegistUIButton(PartyButton, "OnPartyButtonClicked", UIButtonMessage.Trigger.OnClick);
                PartyButton.GetComponentInChildren<UISprite>().color = Color.white;
            }

            //ユニット部分登録
            if (UnitBase.transform.parent == null) {
                UnitBase = NGUITools.AddChild(UIGrid.gameObject, UnitBase);
            }
            //もどるボタン
            if (ReturnButton != null && ReturnButton.activeSelf) {
                ReturnButton.GetComponent<BoxCollider>().enabled = false;
                ReturnButton.GetComponentInChildren<UISprite>().color = Color.gray;
                ReturnButton.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
            }
            //売却ボタン
            if (SaleButton != null && SaleButton.activeSelf) {
                SaleButton.GetComponent<BoxCollider>().enabled = false;
                SaleButton.GetComponentInChildren<UISprite>().color = Color.gray;
                SaleButton.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
            }
            //並び順／絞込みボタン
            if (SwitchButton != null && SwitchButton.activeSelf) {
                SwitchButton.GetComponent<BoxCollider>().enabled = false;
                SwitchButton.GetComponentInChildren<UISprite>().color = Color.gray;
                SwitchButton.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
            }
            //ソート
            if (SortButton != null && SortButton.activeSelf) {
                SortButton.GetComponent<BoxCollider>().enabled = false;
                SortButton.GetComponentInChildren<UISprite>().color = Color.gray;
                SortButton.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
            }
            return;
        }


        //戻るメニュー
        if (ReturnButton != null && ReturnButton.activeSelf) {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
            ReturnButton.GetComponentInChildren<UISprite>().color = Color.white;
        }

        //編成画面へボタン
        if (PartyButton != null) {
            RegistUIButton(PartyButton, "OnPartyButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        //売却ボタン
        if (SaleButton != null && SaleButton.activeSelf) {
            RegistUIButton(SaleButton, "OnSaleButtonClicked", UIButtonMessage.Trigger.OnClick);
            SaleButton.GetComponentInChildren<UISprite>().color = Color.white;
        }
        //並び順／絞込みボタン
        if (SwitchButton != null && SwitchButton.activeSelf) {
            RegistUIButton(SwitchButton, "OnSwitchButtonClicked", UIButtonMessage.Trigger.OnClick, 0f);
            SwitchButton.GetComponentInChildren<UISprite>().color = Color.white;
        }
        //ソート
        if (SortButton != null && SortButton.activeSelf) {
            RegistUIButton(SortButton, "OnSortButtonClicked", UIButtonMessage.Trigger.OnClick);
            SortButton.GetComponentInChildren<UISprite>().color = Color.white;
        }
        //INFOPOPUP（覚醒後）
        if (InfoPopupBackButton != null) {
            RegistUIButton(InfoPopupBackButton, "OnInfoPopupBackButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        //確認MODAL
        if (Confirm1PopupOkButton != null) {
            RegistUIButton(Confirm1PopupOkButton, "OnConfirm1PopupOkButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        //確認MODAL
        if (Confirm1PopupCancelButton != null) {
            RegistUIButton(Confirm1PopupCancelButton, "OnConfirm1PopupCancelButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        //確認MODAL
        if (Confirm1PopupBackgroundLayer != null) {
            RegistUIButton(Confirm1PopupBackgroundLayer, "OnConfirm1PopupBackgroundLayerClicked", UIButtonMessage.Trigger.OnClick);
        }
        //確認MODAL
        if (Confirm2OkButton != null) {
            RegistUIButton(Confirm2OkButton, "OnConfirm2OkButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Confirm2CancelButton != null) {
            RegistUIButton(Confirm2CancelButton, "OnConfirm2CancelButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Confirm2PopupBackgroundLayer != null) {
            RegistUIButton(Confirm2PopupBackgroundLayer, "OnConfirm2PopupBackgroundLayerClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (UnitPresentPopupCancelButton != null) {
            RegistUIButton(UnitPresentPopupCancelButton, "OnUnitPresentPopupCancelButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        //確認MODAL(限界突破）
        if (Confirm3PopupBackgroundLayer != null) {
            RegistUIButton(Confirm3PopupBackgroundLayer, "OnConfirm3PopupBackgroundLayerClicked", UIButtonMessage.Trigger.OnClick);
        }
        //確認MODAL(限界突破）
        if (Confirm3OkButton != null) {
            RegistUIButton(Confirm3OkButton, "OnConfirm3OkButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Confirm3CancelButton != null) {
            RegistUIButton(Confirm3CancelButton, "OnConfirm3CancelButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        //確認MODAL(覚醒・限界突破済）
        if (InfoPopup2BackButton != null) {
            RegistUIButton(InfoPopup2BackButton, "OnInfoPopup2BackButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        //スキル詳細画面戻るボタン
        if (DetailGroup.ReturnButton != null) {
            RegistUIButton(DetailGroup.ReturnButton, "OnUnitDetailReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
    }

    /// <summary>
    /// ユニットボタンにコールバック関数をセットする
    /// </summary>
    private void registerUnitButtons()
    {
        if (TutorialManager.IsFirstPartySelect() || PageSettings == UNIT_SELECT_SETTINGS) {
            return;
        }

        foreach (Transform child in UIGrid.transform) {
            UnitBaseController unit = child.gameObject.GetComponent<UnitBaseController>();

            unit.SetEnable();

            // ユニット詳細画面へ
            if (unit.isInPresent) {
                RegistUIButton(child.gameObject, "OnPresentUnitButtonClicked", UIButtonMessage.Trigger.OnClick);
            } else {
                string lastPage = PageRoot.PeekHistory();

                if (lastPage != null && lastPage.Contains("tutorial_overlay_page") && TutorialManager.IsFirstMaterial()) {
                    if (unit.UnitModel != null) {
                        if (unit.UnitModel.unitMstId == 50001
                            || unit.UnitModel.unitMstId == 50002) {
                            RegistUIButton(child.gameObject, "OnUnitDetailButtonClicked", UIButtonMessage.Trigger.OnClick);
                        }
                    }
                    UIDraggablePanel panel = this.UIGrid.transform.parent.GetComponent<UIDraggablePanel>();
                    panel.enabled = false;
                } else {
                    if (unit.attachEvent) {
                        StartCoroutine(RegisterUnitBaseButton(child.gameObject));
                    }
                }
            }
        }
    }

    private IEnumerator RegisterUnitBaseButton(GameObject button)
    {
        yield return new WaitForSeconds(1);
        RegistUIButton(button, "OnUnitDetailButtonClicked", UIButtonMessage.Trigger.OnClick);
    }

    // UnitTopPage Update
    void Update()
    {
        // SoftKeyboard戻るボタン
        if(NGUICamera!=null && NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_DEFAULT) && !TutorialManager.IsFirstPartySelect()) {
            SortButton.GetComponent<BoxCollider>().enabled = true;
        }else{
            SortButton.GetComponent<BoxCollider>().enabled = false;
        }
    }

    public void OnDisable()
    {
        disableUnitLongPress();

        foreach (Transform child in UIGrid.transform) {
            UnregistUIButton(child.gameObject);
        }
    }

    public void Init()
    {
        registerButtons();

        UIGrid grid = NGUITools.FindInParents<UIGrid>(UIGrid);
        grid.Reposition();
        grid.transform.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();

        SetAtlasTexture(false);
        SetLabelText(false);

        // 最初のユニットソートの場合
        if (TutorialManager.IsFirstPartySelect()) {
            TutorialManager.ppt_id = 9218;
            Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
        }

        //
        // ユニット情報一覧の取得
        //
        string lastPage = PageRoot.PeekHistory();
        if (lastPage != null && lastPage.Contains("summon_effect")) {
            PageSettings = SUMMON_SETTINGS;
        }

        UnitSelectedModel usm = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>() as UnitSelectedModel;
        if (usm != null && usm.fromSummon && lastPage == "unit_detail_page") {
            PageSettings = SUMMON_SETTINGS;
        }

        UnitTopPageParamModel option = Singleton<DataBase>.Instance.GetModel<UnitTopPageParamModel>() as UnitTopPageParamModel;
        if (option != null && option.isSummon && lastPage == "unit_sale_page") {
            option.isSummon = false;
            Singleton<DataBase>.Instance.SetModel<UnitTopPageParamModel>(option);
            PageSettings = SUMMON_SETTINGS;
        }

        lastPage = PageRoot.PeekHistory();

        if (UnitBase == null) return;

        //ユーザー情報の取得
        UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>() as UserDataModel;
        if (userData == null) return;

        foreach (UnityEngine.GameObject unit in cachedUnitObject.Keys) {
            unit.SetActive(false);
        }

        switch (PageSettings) {
            case SUMMON_SETTINGS:
                UnitTopTitle.SetActive(false);
                UnitSummonTitle.SetActive(true);
                SortButton.SetActive(false);
                SwitchButton.SetActive(false);
                SaleButton.SetActive(true);
                PartyButton.SetActive(false);
                ReturnButton.SetActive(true);
                RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
                break;
            case MATERIA_SETTINGS:
                UnitTopTitle.SetActive(true);
                UnitSummonTitle.SetActive(false);
                SortButton.SetActive(true);
                SwitchButton.SetActive(true);
                SaleButton.SetActive(false);
                PartyButton.SetActive(false);
                ReturnButton.SetActive(true);
                RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
                break;
            case UNIT_SELECT_SETTINGS:
                UnitTopTitle.SetActive(true);
                UnitSummonTitle.SetActive(false);
                SortButton.SetActive(true);
                SwitchButton.SetActive(true);
                SaleButton.SetActive(false);
                PartyButton.SetActive(false);
                ReturnButton.SetActive(true);
                RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
                break;
            case DEFAULT_SETTINGS:
            default:
                UnitTopTitle.SetActive(true);
                UnitSummonTitle.SetActive(false);
                SortButton.SetActive(true);
                SwitchButton.SetActive(true);
                SaleButton.SetActive(false);
                PartyButton.SetActive(false);
                ReturnButton.SetActive(false);
                break;

        }

        if (PageSettings == SUMMON_SETTINGS) {
            //今回ガチャではせたユニットを取得
            SummonResultModel model = Singleton<DataBase>.Instance.GetModel<SummonResultModel>() as SummonResultModel;
            if (model == null) return;

            // 取得ユニットの表示
            for (int i = 0, len = model.summonResultUnitList.Length; i < len; i++) {
                UnityEngine.GameObject scrollItem = CreateScrollItem();
                if (scrollItem != null) {
                    UnitBaseController unitBase = scrollItem.GetComponent<UnitBaseController>() as UnitBaseController;
                    if (unitBase != null) {
                        unitBase.UnitMstModel = model.summonResultUnitList[i];
                        unitBase.isSold      = false;
                        unitBase.Init();
                    }
                    scrollItem.name = scrollItem.name + i;
                    scrollItem.SetActive(true);
                }
            }

            UIPanel panel = NGUITools.FindInParents<UIPanel>(UIGrid);
            int maxVisibleCount = (int)(Math.Ceiling(panel.clipRange.w / grid.cellHeight) + 1) * 4;
            wrapContent.maxVisibleCount = maxVisibleCount;
            int visibleCount = wrapContent.maxVisibleCount;

            wrapContent.maxCount = model.summonResultUnitList.Length;
        } else {
            //ユニット一覧の取得
            UnitListModel model = Singleton<DataBase>.Instance.GetModel<UnitListModel>() as UnitListModel;
            if (model == null) return;

            if (lastPage != null && lastPage.Contains("tutorial_overlay_page") && TutorialManager.IsFirstMaterial()) {

                int firstMaterialmonsterIdx = 0;

                for (int i = 0, iLen = model.unitList.Length; i < iLen; i++) {
                    if (model.unitList[i].unitMstId == 50001
                        || model.unitList[i].unitMstId == 50002) {
                        firstMaterialmonsterIdx = i;
                        break;
                    }
                }

                UnitSimpleModel[] swapUnitList = new UnitSimpleModel[model.unitList.Length];
                swapUnitList[0] = model.unitList[firstMaterialmonsterIdx];

                int swapIdx = 1;
                for (int i = 0, iLen = model.unitList.Length; i < iLen; i++) {
                    if ((model.unitList[i].unitMstId != 50001)
                        && (model.unitList[i].unitMstId != 50002)) {
                        swapUnitList[swapIdx] = model.unitList[i];
                        swapIdx++;
                    }
                }
                model.unitList = swapUnitList;
            } else {
                if (!TutorialManager.IsFirstPartySelect()) {
                    checkPreviousSort();
                }
            }

            UIPanel panel = NGUITools.FindInParents<UIPanel>(UIGrid);
            int maxVisibleCount = (int)(Math.Ceiling(panel.clipRange.w / grid.cellHeight) + 1) * 4;
            wrapContent.maxVisibleCount = maxVisibleCount;
            int visibleCount = wrapContent.maxVisibleCount;
            wrapContent.maxCount = model.VisibleLength;
            wrapContent.onInitializeItem = onInitializeScrollItem;

            int count = 0;
            for (int i = 0, len = model.unitList.Length; i < len; i++) {
                if (!model.unitList[i].isVisible) continue;
                if (count >= visibleCount) break;
                UnityEngine.GameObject scrollItem = CreateScrollItem();
                onInitializeScrollItem(scrollItem, -1, count);

                count++;
            }

            enableUnitLongPress();

            LabelUnit.text = string.Format("[ffd11b]{0}[-]/{1}", model.unitList.Length, userData.maxUnit);
        }

        //レンダリング終了を待ってからポジションを再取得
        Singleton<CoroutineUtility>.Instance.WaitOneFrame(() => {
            grid.Reposition();
            wrapContent.Restart();
        });

        //ユニットボックスを非表示
        UnitBase.SetActive(false);

        if (lastPage != null && lastPage.Contains("tutorial_overlay_page") && TutorialManager.IsFirstMaterial()) {
            PageSettings = MATERIA_SETTINGS;

            TutorialManager.ppt_id = 420;
            Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
        }

        Confirm2OkButton.SetActive(true);

        registerUnitButtons();

        //各ページごとにヘッダーの設定
        updateTitle();
    }

    private void updateTitle()
    {
        UIGradientLabel title = UnitTopTitle.transform.Find("Label_title").GetComponent<UIGradientLabel>();
        UILabel titleHint = UnitTopTitle.transform.Find("Label_Hint").GetComponent<UILabel>();
        switch (PageSettings) {
            case UNIT_SELECT_SETTINGS:
                title.text = Daldatra.Localization.getText("text_15_1849");
                titleHint.text = Daldatra.Localization.getText("text_15_1850");
                break;
            default:
                title.text = defaultTitle;
                titleHint.text = defaultTitleHint;
                break;
        }
    }

    /// <summary>
    /// 前回ソートデータ読み込み
    /// </summary>
    private void checkPreviousSort()
    {
        if (PlayerPrefs.HasKey(searchKeyBattleType) && PlayerPrefs.HasKey(searchKeySortType)) {
            int sortType = PlayerPrefs.GetInt(searchKeySortType);
            int battleType = PlayerPrefs.GetInt(searchKeyBattleType);

            int[] obj = new int[]{ battleType, sortType };

            ExecuteSortMessageInit(obj);
        }
    }

    /// <summary>
    /// Unit Prefabから新規Itemを生成する
    /// </summary>
    /// <returns>生成されたItem</returns>
    public UnityEngine.GameObject CreateScrollItem()
    {
        UnityEngine.GameObject child = null;
        foreach (Transform widget in UnitBase.transform.parent) {
            if (!widget.gameObject.activeSelf && widget.gameObject != UnitBase) {
                widget.gameObject.SetActive(true);
                child = widget.gameObject;
                break;
            }
        }
        if (child == null) {
            child = NGUITools.AddChild(UnitBase.transform.parent.gameObject, UnitBase);
        }
        return child;
    }

    /// <summary>
    /// もどるボタン
    /// </summary>
    public void OnReturnButtonClicked()
    {
        string lastPage = PageRoot.PopHistory(false);

        PageHistoryRuntimeModel pageh = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>() as PageHistoryRuntimeModel;

        if (PageSettings == SUMMON_SETTINGS) {
            Singleton<PageSwitchManager>.Instance.SwitchPage("summon_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new SummonTopPagePretask());
        }
        else if (PageSettings == MATERIA_SETTINGS) {
            Singleton<PageSwitchManager>.Instance.SwitchPage("material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MaterialPagePretask());
        }
        else if (lastPage == "party_edit_page") {
            string beforelastPage = PageRoot.PeekHistory();
            if (beforelastPage == "party_select_page") {
                PartyRuntimeModel.Get().ShowPartner = true;
                PartyEditPageController.PageSettings = 2;
                Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask(1));
            }
            else {
                Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(1));
            }
        }
        //PVP
        else if (lastPage == "pvp_pages/pvp_party_edit_page") {
            Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PvpPartyEditPagePretask(2, 1));
        }
        else if (pageh != null && pageh.fromPage == "home_page" && lastPage == "unit_sale_page") {
            Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sale_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitSalePretask());
        }
        PageRoot.PopHistory(true);
    }

    /// <summary>
    /// もどるボタン(モンスター強化一覧：素材最初のコール例外用)
    /// </summary>
    public void OnReturnButtonClickedTutorialMaterial()
    {
        InfoPopup.SetActive(false);

        FlurryManager.Instance.LogEvent("FirstMaterialEnd");
        TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstMaterialEnd,
            (api) => {
            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
                TutorialOverlayPageController page = FindObjectOfType<TutorialOverlayPageController>();
                if (page != null) {
                    page.Reset();
                }
            });
        });
    }

    /// <summary>
    /// 編成画面へボタン
    /// </summary>
    public void OnPartyButtonClicked()
    {
        if (TutorialManager.IsFirstPartySelect()) {
            TutorialManager.ppt_id = 215;
            Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(0));
        } else {
            Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(1));
        }
    }

    /// <summary>
    /// 売却画面へボタン
    /// </summary>
    public void OnSaleButtonClicked()
    {
        if (PageSettings == SUMMON_SETTINGS) {
            UnitSalePageParamModel option = Singleton<DataBase>.Instance.GetModel<UnitSalePageParamModel>() as UnitSalePageParamModel;
            if (!option) option = UnitSalePageParamModel.CreateInstance<UnitSalePageParamModel>();
            option.isSummon = true;
            Singleton<DataBase>.Instance.SetModel<UnitSalePageParamModel>(option);
        }
        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sale_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitSalePretask());
    }

    /// <summary>
    /// OnUnitDetailButtonClicked
    /// </summary>
    public void OnUnitDetailButtonClicked(UnityEngine.GameObject sender)
    {
        // 選ばれたユニットを保存しておく
        UnitSelectedModel selectedModel = UnitSelectedModel.CreateInstance<UnitSelectedModel>();
        selectedModel.unit = sender;
        selectedModel.senderObjectName = sender.name.ToString();
        if (PageSettings == SUMMON_SETTINGS) {
            selectedModel.unitMstModel = sender.GetComponent<UnitBaseController>().UnitMstModel;
            selectedModel.fromSummon = true;
        } else {
            selectedModel.unitModel = sender.GetComponent<UnitBaseController>().UnitModel;
            selectedModel.fromSummon = false;
        }
        Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(selectedModel);

        if (PageSettings == MATERIA_SETTINGS) {

            MaterialSelectedModel material = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>() as MaterialSelectedModel;
            Texture2D texture = null;
            texture = getMaterialTexture(material.selectedMaterialData.img);
            if (texture != null) {
                InfoPopupMaterialImgTexture.mainTexture = texture;
            }
            InfoPopupMaterialName.text = material.selectedMaterialData.name;
            InfoPopupMaterialDescription.text = material.selectedMaterialData.description;

            if (material.selectedMaterialData.type == 1) {

                texture = getMaterialTexture(material.selectedMaterialData.img);
                if (texture != null) {
                    Confirm3ImgTexture.mainTexture = texture;
                }
                Confirm3Title.text = material.selectedMaterialData.name;
                Confirm3Explain.text = material.selectedMaterialData.description;

                Confirm3Popup.SetActive(true);
                RegistNativeButton(Confirm3Popup, NativeButtonUtility.buttonType.Escape, this.OnConfirm3CancelButtonClicked);

            }
            else if (material.selectedMaterialData.type != 1) {
                // “強化の囲い”で既に何らか装備していると、先に装備されているものを装備剥げるか聞く
                if (selectedModel.unitModel.materia > 0) {
                    texture = getMaterialTexture(selectedModel.unitModel.materiaMst.img);
                    if (texture != null) {
                        Confirm1PopupLeftImgTexture.mainTexture = texture;
                    }
                    Confirm1PopupLeftExplain.GetComponent<UILabel>().text = selectedModel.unitModel.materiaMst.description;
                    texture = getMaterialTexture(material.selectedMaterialData.img);
                    if (texture != null) {
                        Confirm1PopupRightImgTexture.mainTexture = texture;
                    }
                    Confirm1PopupRightExplain.GetComponent<UILabel>().text = material.selectedMaterialData.description;

                    Confirm1Popup.SetActive(true);

                    RegistNativeButton(Confirm1Popup, NativeButtonUtility.buttonType.Escape, this.OnConfirm1PopupCancelButtonClicked);
                }
                // ”装備”されていないときはこちらの画面
                else {

                    texture = getMaterialTexture(material.selectedMaterialData.img);
                    if (texture != null) {
                        Confirm2ImgTexture.mainTexture = texture;
                    }
                    Confirm2Title.GetComponent<UILabel>().text = material.selectedMaterialData.name;
                    Confirm2Explain.GetComponent<UILabel>().text = material.selectedMaterialData.description;

                    Confirm2Popup.SetActive(true);
                    RegistNativeButton(Confirm2Popup, NativeButtonUtility.buttonType.Escape, this.OnConfirm2CancelButtonClicked);
                }
            }

            string lastPage = PageRoot.PeekHistory();
            if (lastPage != null && lastPage.Contains("tutorial_overlay_page") && TutorialManager.IsFirstMaterial()) {
                TutorialManager.ppt_id = 421;
                TutorialOverlayPageController page = FindObjectOfType<TutorialOverlayPageController>();
                if (page != null) {
                    page.Reset();
                }
            }

            if (NGUICamera != null) {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP");
            }
            // フッターメニューOFF
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

        } else {
            if (PageSettings == SUMMON_SETTINGS) {
                UnitDetailPageParamModel option = Singleton<DataBase>.Instance.GetModel<UnitDetailPageParamModel>() as UnitDetailPageParamModel;
                if (!option) option = UnitDetailPageParamModel.CreateInstance<UnitDetailPageParamModel>();

                option.returnTo = PageName.UnitTopPage;
                Singleton<DataBase>.Instance.SetModel<UnitDetailPageParamModel>(option);

                Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask(PageSettings == SUMMON_SETTINGS));
            } else {
                Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask());
            }
        }
    }

    /// <summary>
    /// プレゼントユニットボタンのコールバック関数
    /// </summary>
    /// <param name="sender">押されたオブジェクト</param>
    public void OnPresentUnitButtonClicked(UnityEngine.GameObject sender)
    {
        // プレゼント中のユニットが押された場合の処理
        UnitBaseController controller = sender.GetComponent<UnitBaseController>();

        UnitPresentPopupUnitName.GetComponent<UILabel>().text = controller.Name;
        UnitPresentPopup.SetActive(true);

        if (NGUICamera != null) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
        }
        // フッターメニューOFF
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// プレゼントユニットポップアップのキャンセルボタン
    /// </summary>
    /// <param name="sender">押されたオブジェクト</param>
    public void OnUnitPresentPopupCancelButtonClicked(UnityEngine.GameObject sender)
    {
        UnitPresentPopup.SetActive(false);

        if (NGUICamera != null) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        // フッターメニューON
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    public void OnLongPressWithSender(UnityEngine.GameObject sender)
    {
        UnitBaseController unit = sender.GetComponent<UnitBaseController>();
        if (unit == null) return;

        //オブジェクトの各クリックを封印
        if(NGUICamera != null) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        foreach (Transform child in UIGrid.transform) {
            BoxCollider bc = child.gameObject.GetComponent<BoxCollider>() as BoxCollider;
            if (bc != null) bc.enabled = false;
            UICustomButtonMessage message = child.gameObject.GetComponent<UICustomButtonMessage>() as UICustomButtonMessage;
            if (message != null) message.enabled = false;
            UIDragPanelContents content =child.gameObject.GetComponent<UIDragPanelContents>() as UIDragPanelContents;
            if (content != null) content.enabled = false;
        }
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<EntireUnitRes>("/unit/get_entire_unit?unit_data_id=" + unit.UnitModel.unitDataId, OnReceiveEntireUnitInfo);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
    }
    private void OnReceiveEntireUnitInfo(EntireUnitRes res)
    {
        if (res.header.IsSuccess()) {
            DetailGroup.UnitName.text = res.unit.unitMst.name;
            DetailGroup.UnitCost.text = res.unit.unitMst.deckCost + string.Empty;
            DetailGroup.UnitMateria.text = UILabelUtility.ReplaceNewLine(res.unit.materiaMst.name, string.Empty);
            DetailGroup.UnitSpecialSkill.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.name, string.Empty);
            DetailGroup.UnitSepcialSkillStatement.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.statement, "nl");
            DetailGroup.UnitLeaderSkill.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.name, string.Empty);
            DetailGroup.UnitLeaderSkillStatement.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.statement, "nl");

            setUnitSkill(1, (res.unit.protectUnitSkill1 == 1) ? 0 : 1, res.unit.unitMst.unitSkill1.name, res.unit.unitMst.unitSkill1.statement);
            setUnitSkill(2, (res.unit.protectUnitSkill2 == 1) ? 0 : 1, res.unit.unitMst.unitSkill2.name, res.unit.unitMst.unitSkill2.statement);

            DetailGroupWindow.SetActive(true);

            RegistNativeButton(DetailGroupWindow, NativeButtonUtility.buttonType.Escape, this.OnUnitDetailReturnButtonClicked);
            if (NGUICamera != null) {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_FRONTEFFECT;
            }
            // フッターメニューOFF
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        } else {
            UnityEngine.Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            OnUnitDetailReturnButtonClicked();
        }
    }

    public void OnUnitDetailReturnButtonClicked()
    {
        foreach (Transform child in UIGrid.transform) {
            BoxCollider bc = child.gameObject.GetComponent<BoxCollider>() as BoxCollider;
            if (bc != null) bc.enabled = true;
            UICustomButtonMessage message = child.gameObject.GetComponent<UICustomButtonMessage>() as UICustomButtonMessage;
            if (message != null) message.enabled = true;
            UIDragPanelContents content =child.gameObject.GetComponent<UIDragPanelContents>() as UIDragPanelContents;
            if (content != null) content.enabled = true;
        }
        enableUnitLongPress();

        DetailGroupWindow.SetActive(false);
        if (NGUICamera != null) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        // フッターメニューON
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// 並べ替えボタン
    /// </summary>
    /// <param name="sender">渡ってきたボタン</param>
    public void OnSwitchButtonClicked(UnityEngine.GameObject sender)
    {
        currentUnitShowType++;
        currentUnitShowType = NGUIMath.RepeatIndex(currentUnitShowType, 8);
        foreach (UnitBaseController controller in cachedUnitController) {
            controller.showType = (UnitBaseController.ShowPropertyType)currentUnitShowType;
            controller.Init();
        }
    }

    /// <summary>
    /// 並び替えボタン
    /// </summary>
    public void OnSortButtonClicked()
    {
        if(NGUICamera != null){
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        SortButton.GetComponent<BoxCollider>().enabled = false;

        UnitSortIndicatorModel indicator = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>() as UnitSortIndicatorModel;
        if (indicator == null) {
            indicator = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;
        }
        indicator.unitSortIndicator = true;
        Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(indicator);

        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sort_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
    }

    /// <summary>
    /// INFOPOPUP（覚醒後）
    /// </summary>
    public void OnInfoPopupBackButtonClicked()
    {
        InfoPopup.SetActive(false);
        Singleton<PageSwitchManager>.Instance.SwitchPage("material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MaterialPagePretask());
    }

    /// <summary>
    /// 覚醒しますか はいボタン
    /// </summary>
    public void OnConfirm1PopupOkButtonClicked()
    {
#if !NoConnection
        RequestArmMateria();
#endif
    }
    /// <summary>
    /// 覚醒しますか キャンセルボタン
    /// </summary>
    public void OnConfirm1PopupCancelButtonClicked()
    {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        Confirm1Popup.SetActive(false);
    }
    /// <summary>
    /// マスクレイヤークリック
    /// </summary>
    public void OnConfirm1PopupBackgroundLayerClicked()
    {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        Confirm1Popup.SetActive(false);
    }

    /// <summary>
    /// 覚醒ですか はいボタン
    /// </summary>
    public void OnConfirm2OkButtonClicked()
    {
#if !NoConnection
        Confirm2OkButton.SetActive(false);
        RequestArmMateria();
#endif
    }
    /// <summary>
    /// 覚醒ですか キャンセルボタン
    /// </summary>
    public void OnConfirm2CancelButtonClicked()
    {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        Confirm2Popup.SetActive(false);
    }
    /// <summary>
    /// マスクレイヤークリック
    /// </summary>
    public void OnConfirm2PopupBackgroundLayerClicked()
    {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        Confirm2Popup.SetActive(false);
    }

    /// <summary>
    /// 限界突破させますか はいボタン
    /// </summary>
    public void OnConfirm3OkButtonClicked()
    {
#if !NoConnection
        RequestLimitBreakWithMateria();
#endif
    }
    /// <summary>
    /// 限界突破させますか キャンセルボタン
    /// </summary>
    public void OnConfirm3CancelButtonClicked()
    {
        Confirm3Popup.SetActive(false);

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }
    /// <summary>
    /// マスクレイヤークリック
    /// </summary>
    public void OnConfirm3PopupBackgroundLayerClicked()
    {
        Confirm3Popup.SetActive(false);

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// 限界突破完了
    /// </summary>
    public void OnInfoPopup2BackButtonClicked()
    {
        InfoPopup2.SetActive(false);
        MateriaPageParamModel option = MateriaPageParamModel.CreateInstance<MateriaPageParamModel>();
        option.viewTypeRuntime = 1;
        Singleton<DataBase>.Instance.SetModel<MateriaPageParamModel>(option);
        //ユニット一覧の取得
        UnitListModel model = Singleton<DataBase>.Instance.GetModel<UnitListModel>() as UnitListModel;
        if (model != null) {
            model.needGetApi = true;
            Singleton<DataBase>.Instance.SetModel<UnitListModel>(model);
        }

        Singleton<PageSwitchManager>.Instance.SwitchPage("material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MaterialPagePretask());
    }

    /// <summary>
    /// ソートメッセージ（初期化）
    /// </summary>
    /// <param name="param">引数</param>
    public void ExecuteSortMessageInit(object param)
    {
        int[] obj = (int[])param;
        UnitListModel model = Singleton<DataBase>.Instance.GetModel<UnitListModel>() as UnitListModel;
        if (model != null) {
            UIUnitSortUtility.SortUnits(obj[0], obj[1]);

            UIWrapContent content = UIGrid.GetComponent<UIWrapContent>();
            if (content != null) {
                content.RemoveOnMove();

                Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, () => {
                    
                    content.Restart();
                });
            }
        }
    }

    /// <summary>
    /// ソートメッセージ
    /// </summary>
    /// <param name="param">引数</param>
    public void ExecuteSortMessage(object param)
    {
        int[] obj = (int[])param;
        UnitListModel model = Singleton<DataBase>.Instance.GetModel<UnitListModel>() as UnitListModel;
        if (model != null) {
            UIUnitSortUtility.SortUnits(obj[0], obj[1]);

            UIWrapContent content = UIGrid.GetComponent<UIWrapContent>();
            if (content != null) {
                content.RemoveOnMove();

                Init();

                Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, () => {
                    
                    content.Restart();
                });
            }
        }
    }

    /// <summary>
    /// 覚醒リクエスト
    /// </summary>
    private void RequestArmMateria()
    {
        UnitSelectedModel unitModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>() as UnitSelectedModel;
        MaterialSelectedModel materialModel = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>() as MaterialSelectedModel;

        Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UnitArmMateriaRes>(string.Format("/unit/armMateria?unit_data_id={0}&materia_data_id={1}", unitModel.unitModel.unitDataId, materialModel.selectedMaterialData.materiaDataId), OnReceiveArmMateriaResult);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, OnArmMateriaFinish);
    }

    /// <summary>
    /// 覚醒レスポンス
    /// </summary>
    /// <param name="res"></param>
    private void OnReceiveArmMateriaResult(UnitArmMateriaRes res)
    {
        Confirm1Popup.SetActive(false);
        Confirm2Popup.SetActive(false);

        if (res.header.IsSuccess()) {
            if (res.armMateria.status == "OK") {
                InfoPopup.SetActive(true);
                RegistNativeButton(InfoPopup, NativeButtonUtility.buttonType.Escape, this.OnInfoPopupBackButtonClicked);
            } else {
                //エラーポップアップ
                RegistUIButton(ErrorPopupButton, "OnErrorPopupButtonClicked", UIButtonMessage.Trigger.OnClick);
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
                ErrorPopup.SetActive(true);
                RegistNativeButton(ErrorPopup, NativeButtonUtility.buttonType.Escape, this.OnErrorPopupButtonClicked);
            }
        } else {
            UnityEngine.Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    private void OnArmMateriaFinish()
    {
        if (TutorialManager.IsFirstMaterial()) {
            TutorialManager.ppt_id++;
            TutorialOverlayPageController page = FindObjectOfType<TutorialOverlayPageController>();
            page.Reset();

            FlurryManager.Instance.LogEvent("FirstMaterialEnd");
            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstMaterialEnd,
                                              (api) => {
                Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
            });
        }
    }

    private void OnErrorPopupButtonClicked()
    {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        ErrorPopup.SetActive(false);
    }

    /// <summary>
    /// 限界突破リクエスト
    /// </summary>
    private void RequestLimitBreakWithMateria()
    {
        UnitSelectedModel unitModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>() as UnitSelectedModel;
        MaterialSelectedModel materialModel = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>() as MaterialSelectedModel;

        Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<LimitBreakRes>(string.Format("/unit/limitBreak?unit_data_id={0}&materia_data_id={1}", unitModel.unitModel.unitDataId, materialModel.selectedMaterialData.materiaDataId), OnReceiveLimitBreak);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
    }

    /// <summary>
    /// 限界突破レスポンス
    /// </summary>
    /// <param name="res"></param>
    private void OnReceiveLimitBreak(LimitBreakRes res)
    {
        Confirm3Popup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        if (res.header.IsSuccess()) {

            UnitSelectedModel model = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>() as UnitSelectedModel;

            foreach (Transform widget in InfoPopup2UnitBase.transform) {
                Destroy(widget.gameObject);
            }
            UnityEngine.GameObject child = NGUITools.AddChild(InfoPopup2UnitBase, UnitBase);
            UnitBaseController unitController = child.GetComponent<UnitBaseController>();
            if (unitController != null) {
                unitController.UnitModel = model.unitModel;
                unitController.Init();
                child.SetActive(true);
            }

            int jobType = model.unitModel.unitMst.battleType;
            if (LabelEvolutionStatusAttackHealTitle != null) {
                if (jobType == 4) {
                    LabelEvolutionStatusAttackHealTitle.GetComponent<UILabel>().text = Daldatra.Localization.getText("text_refill_level");
                } else {
                    LabelEvolutionStatusAttackHealTitle.GetComponent<UILabel>().text = Daldatra.Localization.getText("text_attack_level");
                }
            }

            InfoPopup2LimitBreakLevel.text =
                string.Format("{0}/4->{1}/4",
                              res.limitBreak.limitBreakInfo.beforeUnitDetail.limitBreakLevel,
                              res.limitBreak.limitBreakInfo.afterUnitDetail.limitBreakLevel);

            int afterMaxLevel = res.limitBreak.limitBreakInfo.afterUnitDetail.unitStatusMst.defaultMaxLevel +
                res.limitBreak.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel*res.limitBreak.limitBreakInfo.afterUnitDetail.limitBreakLevel;
            int beforeMaxLevel = res.limitBreak.limitBreakInfo.beforeUnitDetail.unitStatusMst.defaultMaxLevel +
                res.limitBreak.limitBreakInfo.beforeUnitDetail.unitStatusMst.addLevel*res.limitBreak.limitBreakInfo.beforeUnitDetail.limitBreakLevel;
            InfoPopup2MaxLevel.text = string.Format("+{0}", afterMaxLevel - beforeMaxLevel);
            InfoPopup2Attack.text = string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.attack - res.limitBreak.limitBreakInfo.beforeUnitDetail.attack);
            InfoPopup2Defence.text = string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.defense - res.limitBreak.limitBreakInfo.beforeUnitDetail.defense);
            InfoPopup2Hp.text = string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.hp - res.limitBreak.limitBreakInfo.beforeUnitDetail.hp);

            InfoPopup2.SetActive(true);
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

            model.unitModel = res.limitBreak.unitData;
            Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(model);

        } else {
            UnityEngine.Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    private void onInitializeScrollItem(UnityEngine.GameObject go, int index, int nextIndex)
    {
        //ユニット一覧の取得
        UnitListModel model = Singleton<DataBase>.Instance.GetModel<UnitListModel>() as UnitListModel;
        if (model == null) return;

        int realIndex = nextIndex;
        UnitBaseController controller;
        if (go != null && cachedUnitObject.TryGetValue(go, out controller)) {
            UnitSimpleModel item = model.GetVisibleItem(realIndex);
            setUnitParameter(controller, item);
            go.SetActive(true);
        }
    }

    /// <summary>
    /// 長押し機能の有効にする
    /// </summary>
    private void enableUnitLongPress()
    {
        foreach (Transform child in UIGrid.transform) {
            LongPressTrigger trigger = child.gameObject.GetComponent<LongPressTrigger>();
            if (trigger != null && !TutorialManager.IsFirstPartySelect()) {
                trigger.targets = new GameObject[]{ base.gameObject };
            }
        }
    }

    /// <summary>
    /// 長押し機能の無効にする
    /// </summary>
    private void disableUnitLongPress()
    {
        foreach (Transform child in UIGrid.transform) {
            LongPressTrigger trigger = child.gameObject.GetComponent<LongPressTrigger>();
            if (trigger != null) {
                trigger.ResetPress();
                trigger.DisconnectLongPress();
            }
        }
    }

    public void OnUnitButtonClicked(UnityEngine.GameObject sender)
    {
        PageRoot.PopHistory(false);

        if(NGUICamera != null) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        PartyEditRuntimeModel pModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>() as PartyEditRuntimeModel;
        bool isLeader = pModel.IsLeader;
        PartyModel party = pModel.CurrentPartyModel;
        PvpPartyModel pvpParty = pModel.CurrentPvpPartyModel;
        int index = pModel.SelectUnitIndex;
        int mode = pModel.editMode;

        pModel = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
        pModel.UnitModel = sender.GetComponent<UnitBaseController>().UnitModel;
        pModel.IsLeader = isLeader;
        pModel.CurrentPartyModel = party;
        pModel.CurrentPvpPartyModel = pvpParty;
        pModel.SelectUnitIndex = index;
        Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(pModel);

        UnitSelectedModel uModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
        uModel.unit = sender;
        uModel.unitModel = pModel.UnitModel;
        Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(uModel);
        if (TutorialManager.IsFirstPartySelect()) {
            if (TutorialManager.ppt_id == 9216) {
                if (pModel.UnitModel.unitMstId == 721) {
                    TutorialManager.ppt_id = 9217;
                    Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(3));
                }
            }else if (TutorialManager.ppt_id == 9218) {
                if (pModel.UnitModel.unitMstId == 791) {
                    TutorialManager.ppt_id = 9221;
                    Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(3));
                }
            }else if (TutorialManager.ppt_id == 9220) {
                if (pModel.UnitModel.unitMstId == 781) {
                    TutorialManager.ppt_id = 9221;
                    Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(3));
                }
            }
        } else {
            switch (mode) {
                case 2:
                    Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask(2));
                    PartyEditPageController.needSaveParty = true;
                    break;
                case 3:
                    Singleton<PageSwitchManager>.Instance.SwitchPage("joint_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new JointPartyEditPagePretask(2));
                    break;
                case 4:
                    Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PvpPartyEditPagePretask(2, 1));
                    PvpPartyEditPageController.needSaveParty = true;
                    break;
                case 5:
                    Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PvpPartyEditPagePretask(7, 1));
                    PvpPartyEditPageController.needSaveParty = true;
                    break;
                default:
                    Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask(3));
                    break;
            }
        }

        PageRoot.PopHistory(true);
    }

    public void OnCurrentUnitClicked(UnityEngine.GameObject sender)
    {
        PageRoot.PopHistory(false);

        PartyEditRuntimeModel pModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>() as PartyEditRuntimeModel;

        int             index        = pModel.SelectUnitIndex;
        int             mode         = pModel.editMode;
        PvpPartyModel   pvpParty     = pModel.CurrentPvpPartyModel;

        PartyModel      party        = pModel.CurrentPartyModel;
        UnitSelectedModel uModel     = ScriptableObject.CreateInstance<UnitSelectedModel>();
        uModel.unit = sender;
        uModel.unitModel = pModel.UnitModel;
        Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(uModel);

        //最後のユニットなら
        if (pModel.IsLastUnit) return;
        //PartyEditRuntimeModelが装備選択でもぶっ壊れないように
        //validだけちゃんと返すようにしている
        pModel = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
        pModel.UnitModel = ScriptableObject.CreateInstance<UnitSimpleModel>() as UnitSimpleModel;
        pModel.UnitModel.unitMst = ScriptableObject.CreateInstance<UnitMstModel>() as UnitMstModel;
        pModel.UnitModel.unitMst.leaderSkill = ScriptableObject.CreateInstance<UnitLeaderSkillMst>() as UnitLeaderSkillMst;

        pModel.CurrentPvpPartyModel = pvpParty;
        pModel.CurrentPartyModel    = party;
        pModel.SelectUnitIndex = index;

        Debug.Log("unitmstid=" + pModel.UnitModel.unitMstId);
        Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(pModel);


        switch (mode) {
            case 2:
                Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask(2));
                PartyEditPageController.needSaveParty = true;
                break;
            case 3:
                Singleton<PageSwitchManager>.Instance.SwitchPage("joint_party_edit_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, new JointPartyEditPagePretask(2));
                break;
            case 4:
                Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_party_edit_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, new PvpPartyEditPagePretask(2, 1));
                PvpPartyEditPageController.needSaveParty = true;
                break;
            case 5:
                Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_party_edit_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, new PvpPartyEditPagePretask(7, 1));
                PvpPartyEditPageController.needSaveParty = true;
                break;
            default:
                Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask(3));
                break;
        }

        PageRoot.PopHistory(true);
    }

    /// <summary>
    /// パーティ編成設定
    /// </summary>
    /// <param name="unit"></param>
    public void EnableUnit(UnityEngine.GameObject unit)
    {
        RegistUIButton(unit, "OnUnitButtonClicked", UIButtonMessage.Trigger.OnClick);

        UnitBaseController controller;
        if (cachedUnitObject.TryGetValue(unit, out controller)) controller.SetEnable();
    }

    /// <summary>
    /// ユニットセット解除設定
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="message"></param>
    private void DisableUnit(UnityEngine.GameObject unit, string message)
    {
        UnregistUIButton(unit);

        UnitBaseController controller;
        if (cachedUnitObject.TryGetValue(unit, out controller)) controller.SetDisable(message);
    }

    private int getAvailableCost(PartyModel party, PartyUnitModel unit)
    {
        int usedCost = 0;
        foreach (PartyUnitModel member in party.partyUnit) {
            if(member.isPartnerUnit != 1 && member.unitMstId != 0){
                usedCost += member.deckCost;
            }
        }
        //現在編成枠のユニット分を引いて編成に割り当てられるコストを算出する
        usedCost -= unit.deckCost;

        UserDataModel user = Singleton<DataBase>.Instance.GetModel<UserDataModel>() as UserDataModel;
        return user.deckCost - usedCost;
    }

    private bool isJobAvailable(PartyModel party, PartyUnitModel current, int type)
    {
        Dictionary<int, int> typeUsage = new Dictionary<int, int>();
        foreach (PartyUnitModel member in party.partyUnit) {
            if (member.isPartnerUnit != 1 && member.unitMstId > 0 && member.unitDataId != current.unitDataId) {
                if (typeUsage.ContainsKey(member.battleType)) {
                    typeUsage[member.battleType]++;
                } else {
                    typeUsage[member.battleType] = 1;
                }
            }
        }
        if (typeUsage.ContainsKey(type)) {
            return typeUsage[type] < 2;
        } else {
            return true;
        }
    }

    private int getPvpAvailableCost(PvpPartyModel party, PartyUnitModel unit)
    {
        int usedCost = 0;
        foreach (PartyUnitModel member in party.partyUnit) {
            if(member.isPartnerUnit != 1 && member.unitMstId != 0){
                usedCost += member.deckCost;
            }
        }
        //現在編成枠のユニット分を引いて編成に割り当てられるコストを算出する
        usedCost -= unit.deckCost;

        UserDataModel user = Singleton<DataBase>.Instance.GetModel<UserDataModel>() as UserDataModel;
        return user.deckCost - usedCost;
    }

    private bool isPvpJobAvailable(PvpPartyModel party, PartyUnitModel current, int type)
    {
        Dictionary<int, int> typeUsage = new Dictionary<int, int>();
        foreach (PartyUnitModel member in party.partyUnit) {
            if (member.isPartnerUnit != 1 && member.unitMstId > 0 && member.unitDataId != current.unitDataId) {
                if (typeUsage.ContainsKey(member.battleType)) {
                    typeUsage[member.battleType]++;
                } else {
                    typeUsage[member.battleType] = 1;
                }
            }
        }
        if (typeUsage.ContainsKey(type)) {
            return typeUsage[type] < 2;
        } else {
            return true;
        }
    }

    /// <summary>
    /// 現在editしているジョイント、プレイヤーティアムにユニットが含まれているか
    /// </summary>
    /// <param name="unitDataId"></param>
    /// <param name="partyUnit"></param>
    /// <param name="currentUnit"></param>
    /// <returns></returns>
    private bool isInParty(int unitDataId, PartyUnitModel[] partyUnit, PartyUnitModel currentUnit)
    {
        foreach (PartyUnitModel member in partyUnit) {
            if (member.unitMstId != 0 && member.isPartnerUnit != 1 && member.unitDataId == unitDataId && currentUnit.unitDataId != unitDataId) return true;
        }
        return false;
    }

    private bool isSameUnitInParty(UnitSimpleModel unit, PartyUnitModel[] partyUnit, PartyUnitModel currentUnit)
    {
        foreach (PartyUnitModel member in partyUnit) {
            if (member.unitMstId != 0 && member.isPartnerUnit != 1 && member.unitUniqueId == unit.unitMst.unitUniqueId && unit.unitDataId != currentUnit.unitDataId && unit.unitMst.unitUniqueId != currentUnit.unitUniqueId) return true;
        }
        return false;
    }

    private void setUnitParameter(UnitBaseController controller, UnitSimpleModel model)
    {
        if(controller == null || model == null) return;

        controller.UnitModel = model;
        controller.showType  = (UnitBaseController.ShowPropertyType)currentUnitShowType;
        controller.showParty = true;
        if(PageSettings != SUMMON_SETTINGS && controller.isInPresent) {
            controller.isInPresent = false;
        }
        if (PageSettings == UNIT_SELECT_SETTINGS) {
            controller.showParty = false;
            PartyEditRuntimeModel pModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>() as PartyEditRuntimeModel;
            int mode = pModel.editMode;
            PvpPartyModel pvpParty = pModel.CurrentPvpPartyModel;
            PartyModel party = pModel.CurrentPartyModel;
            PartyUnitModel current = pModel.CurrentUnitModel;
            if (mode == 4 || mode == 5) {
                if (current.unitMstId != 0 && controller.UnitModel.unitDataId == current.unitDataId) {
                    if (pModel.IsLastAtkUnit && mode == 4 || pModel.IsLastDefUnit && mode == 5) {

                        DisableUnit(controller.gameObject, string.Format(Daldatra.Localization.getText("text_15_1851"), System.Environment.NewLine, System.Environment.NewLine, System.Environment.NewLine));
                    } else {
                        controller.DisableLabel.text = string.Format(Daldatra.Localization.getText("text_15_1852"), System.Environment.NewLine, System.Environment.NewLine);
                        controller.DisableSprite.SetActive(true);
                        Debug.Log("registering current unit clicked");
                        RegistUIButton(controller.gameObject, "OnCurrentUnitClicked", UIButtonMessage.Trigger.OnClick);
                    }
                } else if (isInParty(controller.UnitModel.unitDataId, pvpParty.partyUnit, current)) {

                    DisableUnit(controller.gameObject, string.Format(Daldatra.Localization.getText("text_15_1853"), System.Environment.NewLine));
                } else if (controller.UnitModel.unitMst.deckCost > getPvpAvailableCost(pvpParty, current)) {

                    DisableUnit(controller.gameObject, Daldatra.Localization.getText("text_15_1854"));
                } else if (isSameUnitInParty(model, pvpParty.partyUnit, current)) {

                    DisableUnit(controller.gameObject, string.Format(Daldatra.Localization.getText("text_15_1855"), System.Environment.NewLine));
                } else {
                    EnableUnit(controller.gameObject);
                }
            } else {
                if (current.unitMstId != 0 && controller.UnitModel.unitDataId == current.unitDataId) {
                    if (pModel.IsLastUnit){

                        DisableUnit(controller.gameObject, string.Format(Daldatra.Localization.getText("text_15_1856"), System.Environment.NewLine, System.Environment.NewLine, System.Environment.NewLine));
                    } else {
                        controller.DisableLabel.text = string.Format(Daldatra.Localization.getText("text_15_1857"), System.Environment.NewLine, System.Environment.NewLine);
                        controller.DisableSprite.SetActive(true);
                        Debug.Log("registering current unit clicked");
                        RegistUIButton(controller.gameObject, "OnCurrentUnitClicked", UIButtonMessage.Trigger.OnClick);
                    }
                Debug.Log(party.partyUnit);
                Debug.Log(current);
                Debug.Log(controller.UnitModel.unitDataId);
                } else if (isInParty(controller.UnitModel.unitDataId, party.partyUnit, current)) {

                    DisableUnit(controller.gameObject, string.Format(Daldatra.Localization.getText("text_15_1858"), System.Environment.NewLine));
                } else if (controller.UnitModel.unitMst.deckCost > getAvailableCost(party, current)) {

                    DisableUnit(controller.gameObject, Daldatra.Localization.getText("text_15_1859"));
                } else if (isSameUnitInParty(model, party.partyUnit, current)) {

                    DisableUnit(controller.gameObject, string.Format(Daldatra.Localization.getText("text_15_1860"), System.Environment.NewLine));
                } else {
                    EnableUnit(controller.gameObject);
                }
            }
        }
        controller.Init();
        // 覚醒画面
        if (PageSettings == MATERIA_SETTINGS) {

            MaterialSelectedModel material = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>() as MaterialSelectedModel;
            MateriaListModel materialList = Singleton<DataBase>.Instance.GetModel<MateriaListModel>() as MateriaListModel;

            string grayOutReason = string.Empty;

            bool isSame = false;
            bool isRankOver = false;
            bool isMaxBreak = false;
            bool isOverChange = false;   //今後の為に置いているらしい。

            if (material.selectedMaterialData.materiaMstId == model.materia) {
                isSame = true;
                grayOutReason = Daldatra.Localization.getText("text_13_709");
            }
            if (material && material.selectedMaterialData.type == 1 && model.unitMst.uniqueUnitMinRarity > material.selectedMaterialData.capableRank) {
                isRankOver = true;
                grayOutReason = Daldatra.Localization.getText("text_13_710");
            }
            if (material && material.selectedMaterialData.type == 1 && model.limitBreakLevel >= model.unitStatusMst.limitBreakLimit) {
                isMaxBreak = true;
                if (model.unitMst.majorCharacter == 1) {
                    grayOutReason = Daldatra.Localization.getText("text_15_1861");
                }
                else {
                    grayOutReason = Daldatra.Localization.getText("text_13_711");
                }
            }

            if (isSame || isRankOver || isMaxBreak || isOverChange) {
                //覚醒選択リスト用
                controller.grayOutSprite.SetActive(true);
                controller.grayOutReason.text = grayOutReason;
                controller.attachEvent = false;
                (controller.GetComponent<UIButtonColorCurve>() as UIButtonColorCurve).enabled = false;

            } else {
                //覚醒選択リスト用
                controller.grayOutSprite.SetActive(false);
                controller.grayOutReason.text = string.Empty;
                controller.attachEvent = true;
                (controller.GetComponent<UIButtonColorCurve>() as UIButtonColorCurve).enabled = true;

            }

            if(controller.attachEvent) {
                StartCoroutine(RegisterUnitBaseButton(controller.gameObject));
            }else{
                UnregistUIButton(controller.gameObject);
            }
        } else {
            controller.grayOutSprite.SetActive(false);
            controller.grayOutReason.text = string.Empty;
            controller.attachEvent = true;
            (controller.GetComponent<UIButtonColorCurve>() as UIButtonColorCurve).enabled = true;
        }
    }


    private Texture2D getMaterialTexture(string img)
    {
        Texture2D texture = null;

        // 素材のテクスチャを取得する
        TextureModel textureModel = TextureListModel.GetTextureModel("item/material",
                                                                     img + ".jpg",
                                                                     true);
        if (textureModel != null) {
            texture = textureModel.Texture;
        }
        return texture;
    }

    public void OnDetailGroupReturnButtonClicked()
    {
        DetailGroupWindow.SetActive(false);
    }

    private void setUnitSkill(int idx, int clearLevel, string skill, string skill_statement = "")
    {
        string noneSkillText        = Daldatra.Localization.getText("text_15_1862");
        string noneSkillStatementText = "-";
        string noClearText = Daldatra.Localization.getText("text_15_1863");
        string noClearTextStatement = Daldatra.Localization.getText("text_15_1864");

        switch (idx) {
            case 1:
                if (skill == string.Empty) {
                    DetailGroup.UnitSkill1.text = noneSkillText;
                    DetailGroup.UnitSkill1Statment.text = noneSkillStatementText;
                } else {
                    if (clearLevel == 0) {
                        DetailGroup.UnitSkill1.text = noClearText;
                        DetailGroup.UnitSkill1Statment.text = noClearTextStatement;
                    } else {
                        DetailGroup.UnitSkill1.text = skill;
                        DetailGroup.UnitSkill1Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
                    }
                }
                break;
            case 2:
                if (skill == string.Empty) {
                    DetailGroup.UnitSkill2.text = noneSkillText;
                    DetailGroup.UnitSKill2Statment.text = noneSkillStatementText;
                } else {
                    if (clearLevel == 0) {
                        DetailGroup.UnitSkill2.text = noClearText;
                        DetailGroup.UnitSKill2Statment.text = noClearTextStatement;
                    } else {
                        DetailGroup.UnitSkill2.text = skill;
                        DetailGroup.UnitSKill2Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
                    }
                }
                break;
        }
    }

}
