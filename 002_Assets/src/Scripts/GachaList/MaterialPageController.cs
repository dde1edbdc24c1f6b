/*
 * Shows the player's materia as a scrolling grid and greys out entries that can't be picked. A tap
 * either opens another page or opens a confirmation popup that sends an arm or limit-break
 * request. Unity calls Awake to wire the buttons and OnEnable to read the stored view type and the
 * previous page name. Update then runs Init whenever _init is false, so the sort, view-switch and
 * disable paths rebuild the grid only by clearing that flag. Popups become modal by narrowing the
 * NGUI camera's event mask to the popup layer, and every close path restores the default layer and
 * footer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// RegistUIButton, UnregistUIButton, RegistNativeButton, SetAtlasTexture and SetLabelText are
/// called unqualified and are not declared here, so they are inherited through UIControllerBase.
/// </summary>
public class MaterialPageController : UIControllerBase
{
	public static int STATUS_NORMAL = 0;
    /// <summary>
    /// STATUS_EQUIP marks a materia that is equipped on a unit. It decides both the navigation in
    /// OnMaterialClicked and the arm and equip grey-out reasons in setGrayOut.
    /// </summary>
    public static int STATUS_EQUIP = 1;
	public static int STATUS_SELL = 2;
	public static int STATUS_USED = 3;
	/// <summary>
	/// setGrayOut compares materia level against this outside unit-detail mode. An unequipped
	/// materia at level 16 or higher is blocked there with the LvMAX reason.
	/// </summary>
	public static int MAX_LEVEL = 16;
	
	public GameObject ReturnButton;
    public GameObject SaleButton;
    public GameObject SlotUpButton;
    public GameObject SortButton;
	public GameObject UIGrid;
    /// <summary>
    /// When the inspector leaves this unassigned, Start looks it up in the scene. It shows and
    /// hides the in-page loading indicator around the slot expansion request, and each call is
    /// skipped while it is null.
    /// </summary>
    public NetUIController NetUICon;

    /// <summary>
    /// False means Update will call Init on the next frame. OnDisable, the two view buttons and
    /// ExecuteSortMessage clear it to force a full rebuild of the grid.
    /// </summary>
    private bool _init = false;
    /// <summary>
    /// These three flags are set in OnEnable by substring tests on the previous page name.
    /// IsFromUnitDetail switches taps from navigation to picking a materia for the selected unit.
    /// </summary>
    public bool IsFromMenu;
	public bool IsFromUnitDetail;
	public bool IsFromHome;

    //再確認ポップアップ1に使用
    public GameObject Confirm1Popup;
    public GameObject Confirm1PopupOkButton;
    public GameObject Confirm1PopupCancelButton;
    public UITexture Confirm1PopupLeftImgTexture;
    public GameObject Confirm1PopupLeftTitle;
    public GameObject Confirm1PopupLeftExplain;
    public UITexture Confirm1PopupRightImgTexture;
    public GameObject Confirm1PopupRightTitle;
    public GameObject Confirm1PopupRightExplain;
    public GameObject Confirm1PopupBackgroundLayer;

    //再確認ポップアップ2に使用
    public GameObject Confirm2Popup;
	public GameObject Confirm2OkButton;
	public GameObject Confirm2CancelButton;
	public UITexture Confirm2ImgTexture;
	public GameObject Confirm2Title;
	public GameObject Confirm2Explain;
	public GameObject Confirm2PopupBackgroundLayer;

    //再確認ポップアップ3に使用
    public GameObject Confirm3Popup;
    public GameObject Confirm3OkButton;
    public GameObject Confirm3CancelButton;
    public UITexture Confirm3ImgTexture;
    public UILabel Confirm3Title;
    public UILabel Confirm3Explain;
    public GameObject Confirm3PopupBackgroundLayer;
    
    //取得ポップアップに使用
    public GameObject InfoPopup;
	public GameObject InfoPopupBackButton;
	public UITexture InfoPopupMaterialImgTexture;
	public GameObject InfoPopupMaterialName;
	public GameObject InfoPopupMaterialDescription;
    
    //装備完了ポップアップに使用
    public GameObject InfoPopup2;
    public GameObject InfoPopup2UnitBase;
    public UILabel InfoPopup2LimitBreakLevel;
    public UILabel InfoPopup2MaxLevel;
    public UILabel InfoPopup2Attack;
    public UILabel InfoPopup2Defence;
    public UILabel InfoPopup2Hp;
    public GameObject InfoPopup2BackButton;

    /// <summary>
    /// Cached user materia model, refreshed in Init. setGrayOut reads restrictedLimitMateriaCount
    /// from it, so Init must have run before any item is initialised.
    /// </summary>
    private UserMateriaDataModel list = null;  // マテリア全リストを取得するとき使う
    private int SelectedMaterialId = 0;
    /// <summary>
    /// Kept so that a failed unit lookup in OnReceiveEntireUnitInfo can turn the tapped item's
    /// collider back on.
    /// </summary>
    private GameObject SelectedMateria = null;


    public GameObject MaterialBase;
    public GameObject UnitBase;

    public GameObject MateriaSlotWindow = null;
    public GameObject MateriaSlotBuyButton = null;
    public GameObject MateriaSlotCloseMiddleButton = null;
    public GameObject MateriaSlotCloseLeftButton = null;
    public GameObject MateriaToShopButton = null;
    public GameObject MateriaSlotYesButton = null;
    public GameObject MateriaSlotNoButton = null;
    public UILabel MateriaSlotLabel = null;
    public GameObject MateriaSlotBeforeLabel = null;
    public GameObject MateriaSlotAfterLabel = null;
    /// <summary>
    /// Chooses between the training list and the special evolution list. Init uses it to pick the
    /// sort order, and it decides which of the evolution, training and sort buttons show.
    /// </summary>
    public VIEW_TYPE viewType = VIEW_TYPE.RIZE;

    public UILabel LabelCount = null;
    public UISprite titleBg = null;
    public GameObject RizeButton;
	public GameObject EvoButton;
    public Camera NGUICamera;

    /// <summary>
    /// Materia kinds read from materiaData.eType. whichViewType maps every kind except LIMIT to the
    /// training view.
    /// </summary>
    public enum TYPE
    {
 	   LIMIT 		= 1, //ユニーク
	   RIZE 		= 2, //育成
	   COMBO		= 3, //COMBO
	   ABNOMAL		= 4, //状態異常
	   AVOIDANCE	= 5, //回避
    }
    /// <summary>
    /// RIZE gets the value 2 through implicit numbering after LIMIT = 1.
    /// </summary>
    public enum VIEW_TYPE
    {
  	   LIMIT = 1, //特殊進化
  	   RIZE, //育成
	}

    /// <summary>
    /// Static, so all instances share one count. Init sets it from the length of userMateriaData,
    /// and both count labels print it.
    /// </summary>
    private static int crnMateriaCnt;
    private int maxMateriaCnt; // 保持できる最大のマテリア数 
	/// <summary>
	/// Upper limit for slot expansion, read in Init. A failed expansion offers the shop button only
	/// while maxMateriaCnt is still below this value.
	/// </summary>
	private int maxMateriaCntMax;
    /// <summary>
    /// Init fills this from the user model's staminaRecoveryCost field, and the expansion popup
    /// shows it as the price.
    /// </summary>
    private int costExpandMateria; // スロット拡張する料金

    /// <summary>
    /// Index into MaterialBaseController.DisplayProperties that sets each item's showType. Nothing
    /// in this class changes it from 0.
    /// </summary>
    private int propertyIndex = 0;


    /// <summary>
    /// Captured in Awake before any scrolling happens. Init can then put the clipping panel back at
    /// its start point on every rebuild.
    /// </summary>
    private Vector3 panelPosition;
    private Vector4 panelClipRange;
    private int[] lastSortParameters;

    /// <summary>
    /// Captures the scroll panel's starting offset and clip range, then registers a handler for
    /// every button reference that is set. When TutorialManager.IsFirstMaterial is true it stops
    /// right after the capture, so neither the buttons nor the error handler are wired.
    /// </summary>
    void Awake()
    {
		UIPanel panel = NGUITools.FindInParents<UIPanel>(this.UIGrid);
        this.panelPosition = panel.transform.localPosition;
        this.panelClipRange = panel.clipRange;

        // In the tutorial the buttons stay unregistered. Instead, Init wires the first list item
        // after a delay through TutorialOnMaterialClicked.
        if (TutorialManager.IsFirstMaterial() == true) return;

		// ReturnButtonの登録
		if( this.ReturnButton != null ){
			this.RegistUIButton(this.ReturnButton, "OnReturnButtonClicked" );
		}
		if( this.InfoPopupBackButton != null ){
			this.RegistUIButton(this.InfoPopupBackButton, "OnInfoPopupBackButtonClicked" );
		}
		// 再確認ポップアップ1
		if( this.Confirm1PopupOkButton != null ){
			// Handlers are registered by method name, and a null reference simply skips that
			// button.
			RegistUIButton(this.Confirm1PopupOkButton,   "OnConfirm1PopupOkButtonClicked" );
		}
		if( this.Confirm1PopupCancelButton != null ){
			RegistUIButton(this.Confirm1PopupCancelButton, "OnConfirm1PopupCancelButtonClicked" );
		}
		if( this.Confirm1PopupBackgroundLayer != null ){
			RegistUIButton(this.Confirm1PopupBackgroundLayer, "OnConfirm1PopupBackgroundLayerClicked");
		}

        // 再確認ポップアップ2
		if( this.Confirm2OkButton != null ){
			RegistUIButton(this.Confirm2OkButton, "OnConfirm2OkButtonClicked");
		}
		if( this.Confirm2PopupBackgroundLayer != null ){
			RegistUIButton(this.Confirm2PopupBackgroundLayer, "OnConfirm2PopupBackgroundLayerClicked" );
		}
		if( this.Confirm2CancelButton != null ){
			RegistUIButton(this.Confirm2CancelButton, "OnConfirm2CancelButtonClicked");
		}

        // 再確認ポップアップ3
		if( this.Confirm3PopupBackgroundLayer != null ){
			RegistUIButton(this.Confirm3PopupBackgroundLayer, "OnConfirm3PopupBackgroundLayerClicked");
		}
		if( this.Confirm3OkButton != null ){
			RegistUIButton(this.Confirm3OkButton, "OnConfirm3OkButtonClicked");
		}
		if( this.Confirm3CancelButton != null ){
			RegistUIButton(this.Confirm3CancelButton, "OnConfirm3CancelButtonClicked");
		}

        // 装備完了ポップアップ2
		if( this.InfoPopup2BackButton != null ){
			RegistUIButton(this.InfoPopup2BackButton, "OnInfoPopup2BackButtonClicked");
		}

        // 進化ボタンの登録
		if( this.RizeButton != null ){
			RegistUIButton(this.RizeButton, "OnRizeButtonClicked" );
		}
		if( this.EvoButton != null ){
			RegistUIButton(this.EvoButton, "OnEvoButtonClicked" );
		}

        // コストUPボタンの登録
		if( this.SlotUpButton != null ){
			// The header slot button and the popup's buy button both open the same expansion popup
			// in its question state.
			RegistUIButton(this.SlotUpButton, "OnBuyMateriaSlotClicked");
		}
		if( this.MateriaSlotBuyButton != null ){
			RegistUIButton(this.MateriaSlotBuyButton, "OnBuyMateriaSlotClicked");
		}
		if( this.MateriaSlotCloseMiddleButton != null ){
			// Both close buttons share one handler. OnReceiveMateriaSlotExp chooses which of the
			// two is visible.
			RegistUIButton(this.MateriaSlotCloseMiddleButton, "OnMateriaSlotCloseButtonClicked");
		}
		if( this.MateriaSlotCloseLeftButton != null ){
			RegistUIButton(this.MateriaSlotCloseLeftButton, "OnMateriaSlotCloseButtonClicked");
		}
		if( this.MateriaToShopButton != null ){
			RegistUIButton(this.MateriaToShopButton, "OnToShopButtonClicked");
		}
		if( this.MateriaSlotYesButton != null ){
			RegistUIButton(this.MateriaSlotYesButton, "OnMateriaSlotYesButtonClicked");
		}
		if( this.MateriaSlotNoButton != null ){
			RegistUIButton(this.MateriaSlotNoButton, "OnMateriaSlotNoButtonClicked");
		}

        // 売却ボタンの登録
		if( this.SaleButton != null ){
			RegistUIButton(this.SaleButton, "OnSaleButtonClicked");
		}

        // ソートボタンの登録
		if( this.SortButton != null ){
			RegistUIButton(this.SortButton, "OnSortButtonClicked");
		}

        // From here on, any API error reaches onError, which finishes every pending request.
        APIManager.Instance.SetErrorEvent(this.onError);
    }

    void Start()
    {
        // If no NetUIController exists in the scene, this stays null and the loading indicator
        // calls are skipped.
        if (this.NetUICon == null)
        {
            this.NetUICon = GameObject.FindObjectOfType<NetUIController>();
        }
    }


    /// <summary>
    /// Prepares the page each time it is shown: it reads the view type and the previous page name
    /// and sets up the return button. The grid itself is built later by Init from Update, because
    /// _init is false on the first enable and after OnDisable.
    /// </summary>
    void OnEnable()
    {
        this.SetAtlasTexture(false);
        this.SetLabelText(false);

        // Without the list item prefab no entry can be built, so the rest of the setup is skipped.
        if (this.MaterialBase == null) return;

        list = DataBase.Instance.GetModel<UserMateriaDataModel>();
        // With no materia model stored, the view type and return button keep whatever state they
        // had.
        if (list == null) return;

        // Tutorial path: after one second the tutorial overlay loads on top of this page. Dragging
        // is turned off so the first list item stays where the overlay expects it.
        if ( TutorialManager.IsFirstMaterial( ) == true )
        {
            CoroutineUtility.Instance.WaitAndExecute(1.0f, () => 
            {
                TutorialManager.ppt_id = 418;
                PageSwitchManager.Instance.SwitchPage(
                        "tutorial_overlay_page",
                        PageSwitchManager.Effect.None,
                        PageSwitchManager.LoadType.Additional,
                        new TutorialCommonPretask(),
                        null
                        );
            });

            UIDraggablePanel uIDraggablePanel = this.UIGrid.transform.parent.GetComponent<UIDraggablePanel>();
            if (uIDraggablePanel != null) uIDraggablePanel.enabled = false;

            return;
        }

        if (TutorialManager.IsFirstMaterial())
        {
            this.IsFromMenu = true;
            this.IsFromUnitDetail = false;
            return;
        }
        else
        {
            // A page parameter left by OnMaterialClicked or the view buttons chooses the view
            // once. Unity's bool conversion is false for a missing or destroyed object, and the
            // training view is the fallback.
            MateriaPageParamModel pageParam = DataBase.Instance.GetModel<MateriaPageParamModel>();
            if (pageParam)
            {
                viewType = pageParam.eViewTypeRuntime;
                // Storing null clears the model, so the parameter applies only to this visit.
                pageParam = null;
                DataBase.Instance.SetModel<MateriaPageParamModel>(pageParam);
            }
            else
            {
                viewType = VIEW_TYPE.RIZE;
            }

            // History is only peeked here, not popped. When it returns null, the three flags keep
            // their earlier values.
            string prevPage = PageRoot.PeekHistory();
            if (prevPage != null)
            {
				this.IsFromHome = prevPage.Contains("home_page") ? true : false;
                this.IsFromMenu = prevPage.Contains("menu") ? true : false;
				this.IsFromUnitDetail = prevPage.Contains("unit_detail") ? true : false;
            }
        }

        // The return button and the native back key exist only in unit-detail mode. Elsewhere the
        // button is hidden and no escape handler is set here.
        if (this.IsFromUnitDetail)
        {
            this.ReturnButton.SetActive(true);
            RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
        }
        else
        {
            this.ReturnButton.SetActive(false);
        }

        
    }

    /// <summary>
    /// Clearing the flag makes Update rebuild the grid the next time this page is enabled.
    /// </summary>
    void OnDisable()
    {
        _init = false;
    }

    /// <summary>
    /// Init runs on the first frame after the flag drops. Several rebuild requests made in one
    /// frame therefore produce a single rebuild.
    /// </summary>
    void Update()
    {
        if (_init == false)
        {
            Init();
        }
    }

    /// <summary>
    /// Rebuilds the list in order: apply the saved sort, destroy old items, reset the scroll panel,
    /// and create only as many items as can be visible. UIWrapContent then recycles those items for
    /// the remaining entries. Last, it sets the buttons and the count label for the current view.
    /// </summary>
    void Init()
    {
        // Set before any work, so an exception partway through does not make Update retry on every
        // frame.
        _init = true;

        // イニシャライズとアップデートを一緒にした暫定コードです
        UserDataModel model = DataBase.Instance.GetModel<UserDataModel>();
        this.maxMateriaCnt = model.maxMateria;
        this.costExpandMateria = model.staminaRecoveryCost;
        // The last choice made on the sort page is kept in PlayerPrefs, and -1 is returned for a
        // key never saved. The saved sort applies only when both keys hold a value.
        int battleType = PlayerPrefs.GetInt("materia_sort_page.battleType", -1);
        int sortType = PlayerPrefs.GetInt("materia_sort_page.sortType", -1);
        if ((battleType != -1) && (sortType != -1))
        {
            UIMateriaSortUtility.SortMateriaList(battleType, sortType);
        }

        // The special evolution view always sorts again with fixed arguments, after and on top of
        // any saved sort.
        if (this.viewType == VIEW_TYPE.LIMIT)
        {
            UIMateriaSortUtility.SortMateriaList(5, 1);		
        }

        list = DataBase.Instance.GetModel<UserMateriaDataModel>();

        this.maxMateriaCntMax = list.maxMateriaCountMax;
        // The label counts every owned materia, while the grid shows only VisibleLength entries.
        MaterialPageController.crnMateriaCnt = list.userMateriaData.Length;

        // 子要素を削除
        for (int i = 0; i < this.UIGrid.transform.childCount; i++)
        {

            // Destroy is deferred to the end of the frame, so childCount stays the same during
            // this loop and index i reaches every old child. Deactivating first hides each child
            // at once.
            GameObject materiaBase = this.UIGrid.transform.GetChild(i).gameObject;
            materiaBase.SetActive(false);                 // 削除する場合と非表示にする場合があった。
            UnityEngine.Object.Destroy(materiaBase);
        }

        // 画面右側からUIを追加するため、クリッピングの基準点を作り直す
        UIPanel panel = NGUITools.FindInParents<UIPanel>(this.UIGrid);
        // Restoring the offset and clip range from Awake undoes any earlier scroll, so the new
        // items lay out from the panel's starting edge.
        panel.transform.localPosition = this.panelPosition;
        panel.clipRange = this.panelClipRange;

        // UIWrapContent を取得
        UIWrapContent wrapContent = this.UIGrid.GetComponent<UIWrapContent>();

        UIGrid grid = this.UIGrid.GetComponent<UIGrid>();
        // Counts the rows that fit in the clip height, rounded up, plus one spare, and the next
        // line multiplies by 4. For example, clip height 700 and cell height 200 give ceil(3.5)+1
        // = 5 rows, so 20 items are pooled.
        int crnClipingNum = (int)System.Math.Ceiling((double)(panel.clipRange.w / grid.cellHeight)) + 1;
        wrapContent.maxVisibleCount = crnClipingNum * 4;
        int num = wrapContent.maxVisibleCount;
        // With fewer visible materia than pool slots, only that many items are created. With none,
        // the loop creates nothing.
        if (list.VisibleLength < num)
        {
            num = list.VisibleLength;
        }
        

        // コールバック関数を登録
        wrapContent.maxCount = list.VisibleLength;
        wrapContent.onInitializeItem = this.onInitializeScrollItem;

        // アイテムを生成
        for (int i = 0; i < num; ++i)
        { 
            var t = CreateScrollItem();
			
            if (t != null)
            {
                // Called directly to fill the first slots, with -1 as the wrap index. The callback
                // never reads the wrap index.
                onInitializeScrollItem(t, -1, i);
				
				t.SetActive(true);
            }

            // チュートリアルだった場合イベントを登録する
            if( TutorialManager.IsFirstMaterial() == true )
            {
                StartCoroutine(TutorialOnMaterialClicked(t));
                break;
            }
        }

        // 更新
        this.UIGrid.GetComponent<UIGrid>().repositionNow = true;

        // UIWrapContent を更新
		wrapContent.Restart();
        
        // ResetPosition scrolls the draggable panel back to its start now that the content has
        // changed.
        UIDraggablePanel scrollView = this.UIGrid.transform.parent.GetComponent<UIDraggablePanel>();
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
	
		// 育成・限界突破に合わせ、タイトルを変更・ボタン表示
		if (this.viewType == VIEW_TYPE.RIZE){ //育成画面
			this.titleBg.GetComponent<UISprite>().spriteName = "title_materia";
			this.EvoButton.SetActive( true );
			this.RizeButton.SetActive( false );
            this.SortButton.SetActive(true);
		}else if (this.viewType == VIEW_TYPE.LIMIT){ //限界突破
			this.titleBg.GetComponent<UISprite>().spriteName = "title_materia";
			this.EvoButton.SetActive( false );
			this.RizeButton.SetActive( true );
            this.SortButton.SetActive(false);
		}

        //反映結果ポップアップボタンの表示（この位置じゃないとだめだった、なんでだろう）

		Confirm2OkButton.SetActive( true );

        //マテリア一覧人数更新 
        LabelCount.text = string.Format(Daldatra.Localization.getText("text_15_1716"), MaterialPageController.crnMateriaCnt, this.maxMateriaCnt);
    }

    /// <summary>
    /// Waits 1.5 seconds before wiring the tutorial item, so a tap during that time does nothing.
    /// </summary>
    IEnumerator TutorialOnMaterialClicked(GameObject button)
    {
        yield return new WaitForSeconds(1.5f);
        this.RegistUIButton(button, "OnMaterialClicked");
    }

    /// <summary>
    /// Acts only in unit-detail mode: it loads the unit detail page fresh and pops this page's
    /// entry from history. From any other origin the call does nothing.
    /// </summary>
    public void OnReturnButtonClicked()
    {
		if (this.IsFromUnitDetail){
			PageSwitchManager.Instance.SwitchPage(
					"unit_detail_page",
					PageSwitchManager.Effect.Loading,
					PageSwitchManager.LoadType.Clean,
					new UnitDetailPretask(),
					null
					);
            PageRoot.PopHistory(true);
        }

    }

    /// <summary>
    /// Stores the tapped materia and the view type that fits its kind. In list mode it then leaves
    /// for another page. In unit-detail mode it opens the confirmation popup for either arming or
    /// limit break.
    /// </summary>
    public void OnMaterialClicked(GameObject sender)
    {
        MaterialBaseController materiaBase = sender.GetComponent<MaterialBaseController>();
        this.SelectedMaterialId = materiaBase.materiaData.materiaMstId;
        this.SelectedMateria = sender;

        MaterialSelectedModel model = ScriptableObject.CreateInstance<MaterialSelectedModel>();
        model.selectedMaterialData = materiaBase.materiaData;
        DataBase.Instance.SetModel<MaterialSelectedModel>(model);

        MateriaPageParamModel pageParam = ScriptableObject.CreateInstance<MateriaPageParamModel>();
        // Recorded so that the next visit to this page opens the view that fits the tapped kind.
        pageParam.eViewTypeRuntime = whichViewType(materiaBase.materiaData.eType);
        DataBase.Instance.SetModel<MateriaPageParamModel>(pageParam);

        if (!this.IsFromUnitDetail)
        {
            // Equipped materia: the collider is turned off to block repeat taps while the owning
            // unit is fetched by unitDataId. OnReceiveEntireUnitInfo turns it back on if the
            // request fails.
            if (model.selectedMaterialData.status == STATUS_EQUIP)
            {
                // 装備しているユニットの詳細へ
                sender.gameObject.GetComponent<BoxCollider>().enabled = false;
                MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<EntireUnitRes>(
                    "/unit/get_entire_unit?unit_data_id=" + model.selectedMaterialData.unitDataId,
                    this.OnReceiveEntireUnitInfo);
                APIManager.Instance.StartConnection(api);
            }
            else if (model.selectedMaterialData.eType != TYPE.LIMIT)
            {
                // 育成マテリアは強化ページへ
                MaterialSelectedModel selectedModel = ScriptableObject.CreateInstance<MaterialSelectedModel>();
                selectedModel.selectedMaterialData = model.selectedMaterialData;
                DataBase.Instance.SetModel<MaterialSelectedModel>(selectedModel);

                // 二重遷移防止
                if (NGUICamera.GetComponent<UICamera>().eventReceiverMask.value == 1 << Config.LAYER_NONE) return;
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

                PageHistoryRuntimeModel historyModel = ScriptableObject.CreateInstance<PageHistoryRuntimeModel>();
                historyModel.fromPage = "materia_page";
                DataBase.Instance.SetModel<PageHistoryRuntimeModel>(historyModel);

                MateriaEnhancementPagePretask pretask = new MateriaEnhancementPagePretask();
                pretask.SetUnloadAssetBundleAll(false);
                PageSwitchManager.Instance.SwitchPage(
                        "materia_enhancement_page",
                        PageSwitchManager.Effect.Loading,
                        PageSwitchManager.LoadType.Clean,
                        pretask,
                        null
                        );
            }
            else
            {
                // A LIMIT materia tapped outside unit-detail mode leads to the unit list instead.
                PageSwitchManager.Instance.SwitchPage(
                        "unit_top_page",
                        PageSwitchManager.Effect.Loading,
                        PageSwitchManager.LoadType.Clean,
                        new UnitTopPretask(),
                        null
                        );
            }
            // List mode ends here. The popups below are used only when picking a materia for a
            // unit.
            return;
        }

        Texture2D texture;
        // Limit break uses popup 3 and arming uses popup 2, and each binds the native back key to
        // its own cancel handler. A missing texture leaves the popup's previous image in place.
        if (model.selectedMaterialData.eType == TYPE.LIMIT)
        {
            // 限界突破の再確認
            texture = getMaterialTexture(materiaBase.materiaData.img);
            if (texture != null)
            {
                this.Confirm3ImgTexture.mainTexture = texture;
            }
            this.Confirm3Title.text = string.Format("{0}", materiaBase.materiaData.name);
            this.Confirm3Explain.text = materiaBase.materiaData.description;
            this.Confirm3Popup.SetActive(true);
            RegistNativeButton(this.Confirm3Popup, NativeButtonUtility.buttonType.Escape, this.OnConfirm3CancelButtonClicked);
        }
        else
        {
            // 装備の再確認
            texture = getMaterialTexture(materiaBase.materiaData.img);
            if (texture != null)
            {
                this.Confirm2ImgTexture.mainTexture = texture;
            }
            this.Confirm2Title.GetComponent<UILabel>().text = string.Format("{0}", materiaBase.materiaData.name);
            this.Confirm2Explain.GetComponent<UILabel>().text = materiaBase.materiaData.description;
            this.Confirm2Popup.SetActive(true);
            RegistNativeButton(this.Confirm2Popup, NativeButtonUtility.buttonType.Escape, this.OnConfirm2CancelButtonClicked);
        }

        // Only the popup layer now receives input, and the footer menu moves to the default layer,
        // which the mask excludes, so the footer no longer receives taps.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// On success the fetched unit becomes the selected unit and unit detail loads. On failure the
    /// error is logged and the tapped item becomes tappable again.
    /// </summary>
    private void OnReceiveEntireUnitInfo(EntireUnitRes res)
	{
		if( res.header.IsSuccess() ){
			UnitSelectedModel unitSelectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
			unitSelectedModel.unitModel = res.unit;
			unitSelectedModel.fromSummon = false;
			DataBase.Instance.SetModel<UnitSelectedModel>( unitSelectedModel );
            PageSwitchManager.Instance.SwitchPage(
                    "unit_detail_page",
                    PageSwitchManager.Effect.Loading,
                    PageSwitchManager.LoadType.Clean,
                    new UnitDetailPretask(),
					null
                    );
		}else{
			Debug.LogWarning( "server error: ["+res.header.status +"]"+ res.header.errorMessage  );
            if (this.SelectedMateria != null) {
                this.SelectedMateria.GetComponent<BoxCollider>().enabled = true;
            }
		}
	}
    
    private void OnReceiveArmMateriaResult(UnitArmMateriaRes res)
	{
        // Both arm confirmation popups close and normal input returns before the result is
        // checked. A failed request therefore leaves the list usable, with only a log entry.
        this.Confirm1Popup.SetActive(false);
        this.Confirm2Popup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

		if( res.header.IsSuccess() ){
			MaterialSelectedModel model = DataBase.Instance.GetModel<MaterialSelectedModel>();
			
			
			// Same lookup as getMaterialTexture. When the texture is not loaded, the info popup
			// keeps its previous image.
			TextureModel imgModel = TextureListModel.GetTextureModel("item/material",model.selectedMaterialData.img+".jpg");
			if (imgModel != null)
			{
				Texture2D infoPopupMaterialimg = imgModel.Texture;
				this.InfoPopupMaterialImgTexture.mainTexture = infoPopupMaterialimg;
			}
            this.InfoPopupMaterialName.GetComponent<UILabel>().text = model.selectedMaterialData.name;
			this.InfoPopupMaterialDescription.GetComponent<UILabel>().text = model.selectedMaterialData.description;
            this.InfoPopup.SetActive(true);
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            RegistNativeButton(this.InfoPopup, NativeButtonUtility.buttonType.Escape, this.OnInfoPopupBackButtonClicked);
            
			// The server's arm result is stored, and the selected unit is replaced with the armed
			// unit data from the response.
			DataBase.Instance.SetModel<UnitArmMateriaModel>( res.armMateria );
			
			UnitSelectedModel unitModel = DataBase.Instance.GetModel<UnitSelectedModel>();
            unitModel.unitModel = res.armMateria.unitData;
            DataBase.Instance.SetModel<UnitSelectedModel>(unitModel);
			
            // Removes the stored PartyModel array after the unit's equipment has changed.
            unsetModel();

			// アトラス再生成するほどユニット数と画像の関係があるとは思えないので、アトラスはいじらない


        }else{
			Debug.LogWarning( "server error: ["+res.header.status +"]"+ res.header.errorMessage  );
		}
	}
	
	private void OnReceiveLimitBreak(LimitBreakRes res)
	{
        // The limit-break confirmation closes and default input returns before the result is read,
        // so a failure leaves the page usable.
        Confirm3Popup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        if( res.header.IsSuccess() ){
			UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel<UnitSelectedModel>();
			
			 // ユニット画像設定
			GameObject unitBase = NGUITools.AddChild(this.InfoPopup2UnitBase, this.UnitBase);
			UnitBaseController baseCon = unitBase.GetComponent<UnitBaseController>();
		     
			if (baseCon != null)
		     {
		           baseCon.UnitModel = unitSelectedModel.unitModel;
		           baseCon.Init();
                   unitBase.SetActive(true);
		       }
           
            // Shows the limit break level before and after, out of 4, for example 1/4->2/4.
            this.InfoPopup2LimitBreakLevel.text = ( string.Format("{0}/4->{1}/4", res.limitBreak.limitBreakInfo.beforeUnitDetail.limitBreakLevel, res.limitBreak.limitBreakInfo.afterUnitDetail.limitBreakLevel));
            // beforeMaxLv is built from the after-break detail and afterMaxLv from the
            // before-break detail, so their difference is the gain in max level. For example,
            // default 50, addLevel 5 and limit break level 1 to 2 give 60 - 55, shown as +5.
            int beforeMaxLv = res.limitBreak.limitBreakInfo.afterUnitDetail.unitStatusMst.defaultMaxLevel 
                            + ( res.limitBreak.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel 
                            *   res.limitBreak.limitBreakInfo.afterUnitDetail.limitBreakLevel );
            int afterMaxLv =  res.limitBreak.limitBreakInfo.beforeUnitDetail.unitStatusMst.defaultMaxLevel 
                            + ( res.limitBreak.limitBreakInfo.beforeUnitDetail.unitStatusMst.addLevel 
                            *   res.limitBreak.limitBreakInfo.beforeUnitDetail.limitBreakLevel );

            this.InfoPopup2MaxLevel.text = ( string.Format("+{0}", beforeMaxLv - afterMaxLv));
            // Each stat line is the after value minus the before value, with a plus sign added by
            // the format.
            this.InfoPopup2Attack.text = ( string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.attack- res.limitBreak.limitBreakInfo.beforeUnitDetail.attack ));
           this.InfoPopup2Defence.text = ( string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.defense - res.limitBreak.limitBreakInfo.beforeUnitDetail.defense));
            this.InfoPopup2Hp.text = ( string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.hp - res.limitBreak.limitBreakInfo.beforeUnitDetail.hp));
           
            this.InfoPopup2.SetActive(true);
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            
            UnitSelectedModel unitModel = DataBase.Instance.GetModel<UnitSelectedModel>();
            // The stored selected unit is replaced with the unit data from the limit-break
            // response.
            unitModel.unitModel = res.limitBreak.unitData;
			DataBase.Instance.SetModel<UnitSelectedModel>( unitModel );
			
			// アトラス再生成をたまに戻してみる
            this.SetAtlasTexture(false);


            unsetModel();
		  }else{
			Debug.LogWarning( "server error: ["+res.header.status +"]"+ res.header.errorMessage  );
		}
	}
    /// <summary>
    /// Registered in Awake. On any API error, every outstanding request is finished when at least
    /// one is running.
    /// </summary>
    void onError(string error, APIRequestBase api)
    {
        if (APIManager.Instance.GetApiNum() > 0)
        { 
            APIManager.Instance.FinishAllApi();
        }
    }
    /// <summary>
    /// Resets the connection task manager's receive events when this page is destroyed.
    /// </summary>
    void OnDestroy()
    {
        ConnectionTaskManager.Instance.ResetReceiveEvent();
    }

    /// <summary>
    /// Closes the arm result popup and reloads either unit detail or this page, so the new
    /// equipment is visible.
    /// </summary>
    public void OnInfoPopupBackButtonClicked()
    {
		string prevPage = PageRoot.PeekHistory();

        InfoPopup.SetActive(false);

        //再生成
        if (IsFromUnitDetail)
        {
            // In unit-detail mode history is popped twice, once here without the flag and once
            // below with it. From the list, only the second pop happens.
            PageRoot.PopHistory(false);

            PageSwitchManager.Instance.SwitchPage(
                "unit_detail_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new UnitDetailPretask(),
                null
                );
        }
        else
        {
            PageSwitchManager.Instance.SwitchPage(
                "material_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new MaterialPagePretask(),
                null
                );
        }

        PageRoot.PopHistory(true);


        // Input and the footer layer are restored after the page switch request is made.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }
    /*
     *再確認ポップアップ1の処理（装備・進化時の再確認に利用）
     */
    public void OnConfirm1PopupOkButtonClicked()
    {
        //装備を実行
        RequestArmMateria();
    }
    
    /// <summary>
    /// Cancel and a background tap behave the same way. Each closes the popup, restores default
    /// input and the footer, and points the native back key at the return handler again.
    /// </summary>
    public void OnConfirm1PopupCancelButtonClicked()
    {
        Confirm1Popup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
    }
    public void OnConfirm1PopupBackgroundLayerClicked()
    {
        Confirm1Popup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
    }

    /*
     *再確認ポップアップ2の処理（装備時の再確認に利用）
     */
    public void OnConfirm2OkButtonClicked()
    {
		RequestArmMateria();
    }
    
	public void OnConfirm2CancelButtonClicked()
	{
		Confirm2Popup.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
	}
	public void OnConfirm2PopupBackgroundLayerClicked()
	{
		Confirm2Popup.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
    }

    /// <summary>
    /// Sends the selected unit, the selected materia's data id and the unit's current slot index,
    /// for example /unit/armMateria?unit_data_id=10&amp;materia_data_id=25&amp;slot_idx=1. Both
    /// models must already be stored; OnMaterialClicked stores the materia one.
    /// </summary>
    private void RequestArmMateria()
    {
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel<UnitSelectedModel>();
		MaterialSelectedModel materiaSelectedModel = DataBase.Instance.GetModel<MaterialSelectedModel>();

		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UnitArmMateriaRes>(
			string.Format("/unit/armMateria?unit_data_id={0}&materia_data_id={1}&slot_idx={2}", 
			              unitSelectedModel.unitModel.unitDataId,materiaSelectedModel.selectedMaterialData.materiaDataId, unitSelectedModel.curMateriaIdx), 
			              this.OnReceiveArmMateriaResult);
		
		BasicConnectionUtility.Instance.StartConnection(
		api,
		null,
		PageSwitchManager.Effect.None
		);

    }

    /*
     *再確認ポップアップ3の処理（装備・進化時の再確認に利用）
     */
    public void OnConfirm3OkButtonClicked()
    {
        RequestLimitBreakWithMateria();
    }
    
    /// <summary>
    /// Same closing steps as the other confirmation cancels, applied to the limit-break popup.
    /// </summary>
    public void OnConfirm3CancelButtonClicked()
    {
        Confirm3Popup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
    }
    public void OnConfirm3PopupBackgroundLayerClicked()
    {
        Confirm3Popup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
    }

    /// <summary>
    /// Like RequestArmMateria but without a slot index, and the response goes to
    /// OnReceiveLimitBreak.
    /// </summary>
    private void RequestLimitBreakWithMateria()
    {
        UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel<UnitSelectedModel>();
        MaterialSelectedModel materiaSelectedModel = DataBase.Instance.GetModel<MaterialSelectedModel>();

        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<LimitBreakRes>(
            string.Format("/unit/limitBreak?unit_data_id={0}&materia_data_id={1}",
                          unitSelectedModel.unitModel.unitDataId, materiaSelectedModel.selectedMaterialData.materiaDataId),
                          this.OnReceiveLimitBreak);

        BasicConnectionUtility.Instance.StartConnection(
            api,
            null,
            PageSwitchManager.Effect.None
            );
    }
    /*
     * 装備完了ポップアップ2の処理
     */
	public void OnInfoPopup2BackButtonClicked()
    {
        // Unlike the arm result popup, this path pops no page history before reloading.
        InfoPopup2.SetActive(false);

        //再生成
        if (IsFromUnitDetail)
        {
            PageSwitchManager.Instance.SwitchPage(
                "unit_detail_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new UnitDetailPretask(),
                null
                );
        }
        else
        {
            PageSwitchManager.Instance.SwitchPage(
                "material_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new MaterialPagePretask(),
                null
                );
        }



		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }     

    
    /// <summary>
    /// Switches to the special evolution view without leaving the page. The stored parameter keeps
    /// this view for the next visit, and clearing _init rebuilds the grid on the next frame.
    /// </summary>
    public void OnEvoButtonClicked()
    {
        // 特殊進化
        this.viewType = VIEW_TYPE.LIMIT;

        MateriaPageParamModel pageParam = ScriptableObject.CreateInstance<MateriaPageParamModel>();
        pageParam.eViewTypeRuntime = this.viewType;
        DataBase.Instance.SetModel<MateriaPageParamModel>(pageParam);

        this._init = false;
    }

    /// <summary>
    /// Mirror of OnEvoButtonClicked for the training view.
    /// </summary>
    public void OnRizeButtonClicked()
    {
        // 育成
        this.viewType = VIEW_TYPE.RIZE;

        MateriaPageParamModel pageParam = ScriptableObject.CreateInstance<MateriaPageParamModel>();
        pageParam.eViewTypeRuntime = this.viewType;
        DataBase.Instance.SetModel<MateriaPageParamModel>(pageParam);

        this._init = false;
    }

    /// <summary>
    /// Opens the expansion popup in its question state: the before label and the yes and no buttons
    /// are visible, and the close and shop buttons are hidden. Escape then acts as No.
    /// </summary>
    public void OnBuyMateriaSlotClicked()
    {
        if (this.MateriaSlotWindow != null)
        {
            this.MateriaSlotWindow.SetActive(true);
            this.MateriaSlotBeforeLabel.SetActive(true);
            this.MateriaSlotAfterLabel.SetActive(false);
			this.MateriaSlotNoButton.SetActive( true );
			this.MateriaSlotYesButton.SetActive( true );
            this.MateriaSlotCloseMiddleButton.SetActive(false);
            this.MateriaSlotCloseLeftButton.SetActive(false);
            this.MateriaToShopButton.SetActive(false);
            RegistNativeButton(this.MateriaSlotWindow, NativeButtonUtility.buttonType.Escape, this.OnMateriaSlotNoButtonClicked);

        }
        if (this.NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

        this.MateriaSlotLabel.text = string.Format(Daldatra.Localization.getText("text_15_814"), this.costExpandMateria);
        // The offer shows the current limit and that limit plus 2, for example 40 -> 42.
        this.MateriaSlotBeforeLabel.GetComponent<UILabel>().text = string.Format(Daldatra.Localization.getText("text_15_1717"), this.maxMateriaCnt, this.maxMateriaCnt + 2);
    }
    
    /// <summary>
    /// Turns the yes and no colliders back on after OnMateriaSlotYesButtonClicked disabled them, so
    /// a later purchase can be sent.
    /// </summary>
    public void OnMateriaSlotCloseButtonClicked()
    {
        if (this.MateriaSlotWindow != null)
        {
            this.MateriaSlotWindow.SetActive(false);
        }
        if (this.NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        this.MateriaSlotYesButton.GetComponent<BoxCollider>().enabled = true;
        this.MateriaSlotNoButton.GetComponent<BoxCollider>().enabled = true;
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
    }

    /// <summary>
    /// Resets the mask by the layer named Default instead of a Config value, and does not touch the
    /// footer layer before loading the shop.
    /// </summary>
    void OnToShopButtonClicked()
    {
        if (this.MateriaSlotWindow != null)
        {
            this.MateriaSlotWindow.SetActive(false);
        }
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);
        if (this.NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
        PageSwitchManager.Instance.SwitchPage(
                "shop_top_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new ShopTopPagePretask(1)
                );
    }
    
    public void OnMateriaSlotNoButtonClicked()
    {
        if (this.MateriaSlotWindow != null)
        {
            this.MateriaSlotWindow.SetActive(false);
        }
        if (this.NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);

    }
    
    /// <summary>
    /// The disabled Yes collider acts as the in-flight flag. A second tap returns at once, and only
    /// the close handler turns it back on.
    /// </summary>
    public void OnMateriaSlotYesButtonClicked()
    {
        // 二重送信防止
        if ( this.MateriaSlotYesButton.GetComponent<BoxCollider>().enabled == false  ) return;
        this.MateriaSlotYesButton.GetComponent<BoxCollider>().enabled = false;
        this.MateriaSlotNoButton.GetComponent<BoxCollider>().enabled = false;


        if (this.NetUICon != null)
        {
           this.NetUICon.SetNetUIActive(NetUIController.NetUIType.InPageLoading_Type, true);
        }
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MateriaSlotExpRsltRes>("/shop/exec_materia_slot_exp", this.OnReceiveMateriaSlotExp);

        // The callback passed with the request refreshes the count label through UpdateLabel,
        // which uses a different text key from Init.
        BasicConnectionUtility.Instance.StartConnection(api,
		() =>
		{
           this.UpdateLabel();
		},
        PageSwitchManager.Effect.None);

        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnReturnButtonClicked);

    }
    
    /// <summary>
    /// Moves the popup into its result state. On success the new limit is stored and only the
    /// middle close button is offered. On failure the server message is shown after ReplaceNewLine
    /// with the nl marker.
    /// </summary>
    public void OnReceiveMateriaSlotExp(MateriaSlotExpRsltRes res)
    {
        if (res.header.IsSuccess())
        {
            this.MateriaSlotAfterLabel.GetComponent<UILabel>().text = string.Format(Daldatra.Localization.getText("text_15_1718"), System.Environment.NewLine, res.materiaSlotExpRslt.afterMaxMateria);
            this.maxMateriaCnt = res.materiaSlotExpRslt.afterMaxMateria;

			this.MateriaSlotCloseMiddleButton.SetActive(true);
            this.MateriaSlotCloseLeftButton.SetActive(false);
            this.MateriaToShopButton.SetActive(false);
		}else{
			Debug.LogWarning( "server error: ["+res.header.status +"]"+ res.header.errorMessage  );

            string sReplacedErrorMsg = UILabelUtility.ReplaceNewLine(res.header.errorMessage, "nl");
            this.MateriaSlotAfterLabel.GetComponent<UILabel>().text = sReplacedErrorMsg;

            // The shop is offered only while the limit is below maxMateriaCntMax. For example, a
            // limit of 40 against a maximum of 100 shows the left close and shop buttons, while
            // 100 against 100 shows only the middle close.
            if (maxMateriaCnt < maxMateriaCntMax)
            {
                this.MateriaSlotCloseMiddleButton.SetActive(false);
                this.MateriaSlotCloseLeftButton.SetActive(true);
                this.MateriaToShopButton.SetActive(true);
            }
            else
            {
                this.MateriaSlotCloseMiddleButton.SetActive(true);
                this.MateriaSlotCloseLeftButton.SetActive(false);
                this.MateriaToShopButton.SetActive(false);
            }
        }
		this.MateriaSlotBeforeLabel.SetActive(false);
		this.MateriaSlotAfterLabel.SetActive(true);
		this.MateriaSlotNoButton.SetActive(false);
		this.MateriaSlotYesButton.SetActive(false);

        if (this.NetUICon != null)
        {
           this.NetUICon.SetNetUIActive(NetUIController.NetUIType.InPageLoading_Type, false);
        }

        // Escape now closes the result popup, which also turns the yes and no colliders back on.
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, this.OnMateriaSlotCloseButtonClicked);
    }

    /*
     * 売却ボタンを押したときの処理
     * 売却ページへ遷移
     */
    public void OnSaleButtonClicked()
    {
        PageSwitchManager.Instance.SwitchPage(
            "materia_sale_page",
            PageSwitchManager.Effect.Loading,
            PageSwitchManager.LoadType.Clean,
            new MateriaSalePretask()
            );
    }

    /*
     * ソートボタンを押したときの処理
     * ソートポップアップへ遷移
     */
    public void OnSortButtonClicked()
    {
        // Input is limited to the popup layer while the sort page loads on top. ExecuteSortMessage
        // later clears _init, and the rebuild applies the sort saved in PlayerPrefs.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        
        MateriaSortIndicatorModel model = DataBase.Instance.GetModel<MateriaSortIndicatorModel>();
        if (model == null)
        {
            // Created by type name when none is stored, then flagged and stored.
            model = (MateriaSortIndicatorModel)ScriptableObject.CreateInstance("MateriaSortIndicatorModel");
        }
        model.materiaSortIndicator = true;
        DataBase.Instance.SetModel<MateriaSortIndicatorModel>(model);

        PageSwitchManager.Instance.SwitchPage(
                    "materia_sort_page",
                    PageSwitchManager.Effect.None,
                    PageSwitchManager.LoadType.Additional
                    );
        
    }
    /// <summary>
    /// The parameter is ignored. Clearing the flag makes Update call Init, which reads the sort
    /// from PlayerPrefs.
    /// </summary>
    public void ExecuteSortMessage(System.Object param)
    {
        this._init = false;
    }
    private void UpdateLabel()
    {
        //マテリア一覧人数更新 
        LabelCount.text = string.Format(Daldatra.Localization.getText("text_15_1720"), MaterialPageController.crnMateriaCnt, this.maxMateriaCnt);
    }

    /// <summary>
    /// Looks up img plus .jpg in the item/material texture list. It returns null when the texture
    /// is not there, and callers then keep their old image.
    /// </summary>
    private Texture2D getMaterialTexture(string img)
    {
        Texture2D texture = null;
        TextureModel imgModel = TextureListModel.GetTextureModel("item/material", img + ".jpg");
        if (imgModel != null)
        {
            texture = imgModel.Texture;
        }
        return texture;
    }

    void unsetModel()
    {
        DataBase.Instance.DeleteModel<PartyModel[]>();
    }

    /// <summary>
    /// Only LIMIT maps to the special evolution view. Every other kind, and any value outside the
    /// enum, maps to training.
    /// </summary>
    private VIEW_TYPE whichViewType(TYPE type)
    {
        switch (type)
        { 
            case TYPE.RIZE:
            case TYPE.COMBO:
            case TYPE.ABNOMAL:
            case TYPE.AVOIDANCE:
                return VIEW_TYPE.RIZE;

            case TYPE.LIMIT:
                return VIEW_TYPE.LIMIT;
        }
        return VIEW_TYPE.RIZE;
    }


    #region IScrollCallback メンバ

    /// <summary>
    /// Adds a new instance of the MaterialBase prefab as a child of the grid and returns it.
    /// </summary>
    public GameObject CreateScrollItem()
    {
        return NGUITools.AddChild(this.UIGrid.gameObject, MaterialBase);

    }

    /// <summary>
    /// Fills one item from the visible entry at realIndex, fetching the model from DataBase on
    /// every call instead of using the cached list. Indices outside 0 to VisibleLength-1 only log a
    /// warning and leave the item showing its old data.
    /// </summary>
    private void onInitializeScrollItem(GameObject go, int wrapIndex, int realIndex)
    {
        if (go == null)
        {
            return;
        }

        UserMateriaDataModel materiaDataModel = DataBase.Instance.GetModel<UserMateriaDataModel>();

        if (materiaDataModel == null)
        {
            return;
        }

        if (realIndex < 0 || realIndex >= materiaDataModel.VisibleLength) // VisibleLengthはUIGridに表示される数のこと
        {
            Debug.LogWarning("real index is out of range. " + realIndex);
            return;
        }

        var mbc = go.GetComponent<MaterialBaseController>();

        if (mbc != null)
        {
            var materiaData = materiaDataModel.GetVisibleItem(realIndex);
            mbc.materiaData = materiaData;
            mbc.showType = MaterialBaseController.DisplayProperties[propertyIndex];
            mbc.Init();

            // Runs after mbc.Init so the grey-out rules see the materia data just assigned.
            this.setGrayOut(go); // UIGridに配置されているMaterialBaseControllerのグレーアウトを設定するメソッド
            
        }
    }

	/// <summary>
	/// Decides whether one item can be tapped. It first drops the tap handler, then collects every
	/// reason that blocks the item in the current mode. It registers OnMaterialClicked again only
	/// for unblocked items and for equipped items in list mode.
	/// </summary>
	private void setGrayOut(GameObject go)
	{
                  
            MaterialBaseController materiaBase = go.GetComponent<MaterialBaseController>();
    
        if(	materiaBase.materiaData != null )
        {	
			// Dropping the handler first stops a recycled item from keeping the tap handler of the
			// materia it showed before.
			UnregistUIButton(go);//グレーアウトしているマテリア選択操作は行えないようにする

            bool equip = false;
            bool armed = false;
            bool selected = false;
            bool unableEvol = false;
			bool limitMax = false;
            bool restricted = false;
            bool majorLimit = false;
			bool levelMax = false;
			bool unableLv = false;
			bool noDuplication = false;

            // The grey sprite is switched on for every item here, so only the armed branch below
            // ends with it off.
            materiaBase.grayOut.GetComponent<UISprite>().enabled = true;
			

			if( this.IsFromUnitDetail)
			{
				// このページはユニット詳細からもアクセスされるため、関連する制限はそういったモードで処理する


	            UnitSelectedModel unitModel = DataBase.Instance.GetModel<UnitSelectedModel>();
	            // A materia whose data id matches the unit's materiaMst counts as already
	            // selected.
	            if (unitModel.unitModel.materiaMst.materiaDataId == materiaBase.materiaData.materiaDataId)
	            {
	                selected = true;
	            }
	            // A limit materia needs a capableRank of at least the unit's uniqueUnitMinRarity.
	            // For example, min rarity 5 against rank 4 blocks it.
	            if (materiaBase.materiaData.eType == TYPE.LIMIT
	                && unitModel.unitModel.unitMst.uniqueUnitMinRarity 
	                    > materiaBase.materiaData.capableRank)
	            {
	                unableEvol = true;
	            }
	            if (materiaBase.materiaData.eType == TYPE.LIMIT
	                && unitModel.unitModel.limitBreakLevel 
	                    >= unitModel.unitModel.unitStatusMst.limitBreakLimit)
	            {
	                limitMax = true;
	            }
	            // restrictedLimitMateriaCount from the cached list caps how many limit materia one
	            // unit can take.
	            if (materiaBase.materiaData.eType == TYPE.LIMIT
	                && unitModel.unitModel.limitMateriaCount >= this.list.restrictedLimitMateriaCount)
	            {
	                restricted = true;
	            }
	            if (materiaBase.materiaData.eType == TYPE.LIMIT
	                && unitModel.unitModel.unitMst.majorCharacter == 1)
	            {
	                majorLimit = true;
	            }


				// 装備されているものを使うのは禁止
	            if (materiaBase.materiaData.status == STATUS_EQUIP)
	            {
	                equip = true;
	            }

				// リミブレで育成マテリアは禁止
                if( materiaBase.materiaData.eType != TYPE.LIMIT &&
                        unitModel.unitModel.unitMst.rarity < 3 )
                {
                  unableLv = true;
                }

	            // In this mode, any materia not flagged as duplicated is blocked.
	            if ( !materiaBase.materiaData.duplicated )
	            {
	                noDuplication = true;
	            }
			}else{
				// キャラクターを選んでいないモードでの制限
                if (materiaBase.materiaData.level >= MAX_LEVEL 
                    && materiaBase.materiaData.status != STATUS_EQUIP)
                {
                    levelMax = true;
                }
	            if (materiaBase.materiaData.status == STATUS_EQUIP)
	            {
	                armed = true;
	            }

			}


			
            if (equip || armed || selected || unableEvol || limitMax || restricted || majorLimit || levelMax || unableLv || noDuplication)
            {
                // グレーアウト設定
                string grayOutReason = string.Empty;
				// The reasons are checked in this order and each later match overwrites the text,
				// so the last match wins. For example, an equipped materia that is also not
				// duplicated shows the in-use text.
				if( noDuplication )
				{
					grayOutReason = Daldatra.Localization.getText("text_not_allowed_duplicated");
				}
	            if (equip || armed || selected)
	            {
	                grayOutReason = Daldatra.Localization.getText("text_currently_used");
	            }
	            if (unableEvol)
	            {
                    grayOutReason = Daldatra.Localization.getText("text_without_rank");

	            }
                // The evolve-done text also needs num above 0. With num 0 the earlier reason, or
                // the empty text, stays.
                if (materiaBase.materiaData.num > 0 && limitMax)
	            {
                    grayOutReason = Daldatra.Localization.getText("text_evolve_done");
	            }
	            if (restricted)
	            {
                    grayOutReason = string.Format(Daldatra.Localization.getText("text_times_used_count"), this.list.restrictedLimitMateriaCount);
	            }
	            if (majorLimit)
	            {

                    grayOutReason = Daldatra.Localization.getText("text_cannot_be_used");

	            }

				if( levelMax ){
					// A literal label, unlike the other reasons, which come from localization.
					grayOutReason = "LvMAX";
				}

                // 育成マテでは企画都合で星４以上のユニットへの装備を禁止する
                if (unableLv) {
                    grayOutReason = Daldatra.Localization.getText("text_cannot_be_used");
                }

                materiaBase.grayOutReason.text = grayOutReason;
                materiaBase.grayOut.SetActive(true);
                          
                // Level-max items keep the grey sprite and stay untappable. Armed items in list
                // mode stay tappable, with the grey-out object active and its sprite turned off.
                if (levelMax)
                {
                    //グレーアウトが表示されていれば色も変更する
                    materiaBase.grayOut.GetComponent<UISprite>().enabled = true;

                }else if( armed ){					
					// 装着中のマテリアは、解除できるようにしておく
					RegistUIButton(go,"OnMaterialClicked");
					materiaBase.grayOut.GetComponent<UISprite>().enabled = false;
				}

            }else{
				// 制限は通過したのでボタンイベント有効にしてグレーアウトしない。
				RegistUIButton(go,"OnMaterialClicked");
                materiaBase.grayOut.SetActive(false);				
                
            }
        }
		
	}
	#endregion





}
