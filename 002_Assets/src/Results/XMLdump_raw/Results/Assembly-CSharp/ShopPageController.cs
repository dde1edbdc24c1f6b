/*
 * Runs the shop page, with three tabs of offers (summon stones bought through the platform store,
 * gold packs and items paid for with stones or gold) and three pop-ups that spend stones on
 * stamina, unit slots and materia slots. When the page is enabled it fills the header labels from
 * the cached ShopTopModel, registers purchase callbacks and asks PurchaseManager for the store
 * product list; the list callback rebuilds all three grids. Store purchases go through
 * PurchaseManager, and each finish callback refetches "/shop" before the grids are rebuilt. Gold,
 * item and slot purchases go to shop endpoints, whose responses switch the open pop-up from its
 * confirm view to its result view. Each pop-up routes input to the "2dPOPUP" layer and moves the
 * footer to the default layer, and its close handler reverses both and points the native Escape
 * key back at this page's return handler.
 */
using System;
using UnityEngine;

public partial class ShopPageController : UIControllerBase
{
    /// <summary>
    /// Selects the tab that OnBuyButtonClicked and OnConfirmPurchaseYesButtonClicked act on.
    /// SummonerStone is the first member, so an unset ShopSelected routes buy clicks to the store
    /// purchase path.
    /// </summary>
    private enum ShopType
    {
        SummonerStone,
        Gold,
        Item,
    }
    /// <summary>
    /// Scene references assigned in the editor. Awake registers handlers only on the buttons that
    /// are non-null, but many other methods dereference these fields without a null check.
    /// </summary>
    public GameObject ReturnButton;
    public GameObject WarningButton_1;
    public GameObject WarningButton_2;
    public GameObject WarningWindow;
    public GameObject EnergyWindow;
    public GameObject UnitWindow;
    public GameObject MateriaSlotWindow;
    public GameObject ConfirmPurchaseWindow;
    public GameObject ConfirmPurchaseWindowConfirm;
    public GameObject ConfirmPurchaseWindowResult;
    public UICamera NGUICamera;
    public GameObject Verification_1;
    public GameObject Verification_2;
    public GameObject Verification_3;
    public GameObject Button20;
    public GameObject Button19;
    public GameObject Button16;
    public GameObject ButtonPermit;
    public GameObject ButtonNoPermit;
    public GameObject OKButton;
    public GameObject CancelButton;
    public GameObject ButtonStone;
    public GameObject ButtonGold;
    public GameObject ButtonItem;
    public GameObject BuyEneryButton;
    public GameObject BuyUnitButton;
    public GameObject BuyMateriaSlotButton;
    public GameObject EneryCloseButton;
    public GameObject UnitCloseButton;
    public GameObject MateriaSlotCloseButton;
    public GameObject EneryYesButton;
    public GameObject UnitYesButton;
    public GameObject MateriaSlotYesButton;
    public GameObject EneryNoButton;
    public GameObject UnitNoButton;
    public GameObject MateriaSlotNoButton;
    public GameObject ConfirmPurchaseYesButton;
    public GameObject ConfirmPurchaseCancelButton;
    public GameObject ConfirmPurchaseCloseButtonCenter;
    public GameObject ConfirmPurchaseCloseButtonRight;
    public GameObject ConfirmPurchasePresentBoxButtonLeft;
    public GameObject ConfirmPurchaseItem;
    public GameObject ConfirmPurchaseItemIconBase;
    public GameObject PresentBoxOverflow;
    public GameObject EneryBeforeLabel;
    public GameObject UnitBeforeLabel;
    public GameObject EneryAfterLabel;
    public GameObject UnitAfterLabel;
    public GameObject MateriaSlotBeforeLabel;
    public GameObject MateriaSlotAfterLabel;
    public GameObject ConfirmPurchaseAfterLabel;
    public UILabel UnitPopupLabel;
    public UILabel MateriaPopupLabel;
    public UILabel UnitLabel;
    public UILabel APLabel;
    public UILabel SummonStoneLabel;
    public UILabel GoldLabel;
    public UILabel MonthlyPaidLabel;
    public UILabel ConfirmPurchaseName;
    public UILabel ConfirmPurchasePrice;
    public GameObject StoneGrid;
    public GameObject GoldGrid;
    public GameObject ItemGrid;
    public GameObject ShopBasePrefab;
    public GameObject ShopBaseDetailedPrefab;

    /// <summary>
    /// The tapped offer's GameObject, stored by OnBuyButtonClicked and read later by the confirm
    /// pop-ups and the Yes handler, which return early while it is null or has no
    /// ShopBaseController.
    /// </summary>
    public GameObject _selectedPurchase;
    public NetUIController NetUICon;
    /// <summary>
    /// Set by SubInit once the grids are built and cleared by OnDisable, so each later OnEnable
    /// runs Init again.
    /// </summary>
    private bool _init = false;
    /// <summary>
    /// The shop state currently on screen. It is replaced by OnReceiveFinishConsume and
    /// OnReceiveShopTop, and it is read by the grid builders and the price checks.
    /// </summary>
    private ShopTopModel model;
    /// <summary>
    /// When non-null, CreateStoneGrid builds the stone tab from this model instead of model.
    /// </summary>
    private ShopTopModel model_local;
    private ShopType ShopSelected;
    /// <summary>
    /// Time of the last age answer, stored with UserAge through SaveAgeVerification;
    /// OnReceiveMonthlyPaid counts whole days since it.
    /// </summary>
    private DateTime LastCheckAgeDate;
    private int UserAge;
    /// <summary>
    /// Range id sent to the server by SaveAgeVerificationToServer. The age buttons set it to 1, 2
    /// or 3.
    /// </summary>
    private int UserRangeId;
    /// <summary>
    /// Used only to format a string in OnReceiveMateriaSlotExp.
    /// </summary>
    private int crnMateriaCnt;
    /// <summary>
    /// Copied from model.maxMateria by initPageParam and shown as the before and after counts in
    /// the materia slot pop-up.
    /// </summary>
    private int maxMateriaCnt;
    public GameObject PopupWornClosedBata;
    public GameObject PopupWornClosedBataBackButton;

    // pvpから飛んできた時に処理する
    public static int PvpReturnPage = 0;
    /// <summary>
    /// Filled in before the shop opens from a pvp page, and read by OnReturnButtonClicked to build
    /// the pretask when the return target is a pvp page.
    /// </summary>
    public static int PvpReturnPartyDetailUid = 0;
    public static int PvpReturnPartyDetailIsDefense = 0;

    /// <summary>
    /// Tab to open shortly after Init: 1 for stones, 2 for gold, 3 for items. Any other value
    /// leaves the grids as they are.
    /// </summary>
    public static int subButton = 0;

	/// <summary>
	/// Each button is wired to its handler by a method name string, so renaming a handler needs the
	/// matching string changed here as well. The three "No" buttons and the purchase Cancel button
	/// pass one extra string argument that the other buttons do not pass.
	/// </summary>
	void Awake(){
		if (ReturnButton != null)
			RegistUIButton (ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		if (WarningButton_1 != null)
			RegistUIButton (WarningButton_1, "OnWarningButton_1_Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		if (WarningButton_2 != null)
			RegistUIButton (WarningButton_2, "OnWarningButton_2_Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		if (CancelButton != null)
			RegistUIButton (CancelButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		if (OKButton != null)
			RegistUIButton (OKButton, "OnOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		if ( BuyEneryButton != null )
			RegistUIButton( BuyEneryButton, "OnBuyEneryButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( BuyUnitButton != null )
			RegistUIButton( BuyUnitButton, "OnBuyUnitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( BuyMateriaSlotButton != null )
			RegistUIButton( BuyMateriaSlotButton, "OnBuyMateriaSlotButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( EneryCloseButton != null )
			RegistUIButton( EneryCloseButton, "OnEneryCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( UnitCloseButton != null )
			RegistUIButton( UnitCloseButton, "OnUnitCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( MateriaSlotCloseButton != null )
			RegistUIButton( MateriaSlotCloseButton, "OnMateriaSlotCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( EneryYesButton != null )
			RegistUIButton( EneryYesButton, "OnEneryYesButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( UnitYesButton != null )
			RegistUIButton( UnitYesButton, "OnUnitYesButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( MateriaSlotYesButton != null )
			RegistUIButton( MateriaSlotYesButton, "OnMateriaSlotYesButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( EneryNoButton != null )
			RegistUIButton( EneryNoButton, "OnEneryNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "cancel01" );
		if ( UnitNoButton != null )
			RegistUIButton( UnitNoButton, "OnUnitNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "cancel01" );
		if ( MateriaSlotNoButton != null )
			RegistUIButton( MateriaSlotNoButton, "OnMateriaSlotNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "cancel01" );
		if ( ConfirmPurchaseYesButton != null )
			RegistUIButton( ConfirmPurchaseYesButton, "OnConfirmPurchaseYesButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( ConfirmPurchaseCancelButton != null )
			RegistUIButton( ConfirmPurchaseCancelButton, "OnConfirmPurchaseCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "cancel01" );
		if ( ConfirmPurchaseCloseButtonCenter != null )
			RegistUIButton( ConfirmPurchaseCloseButtonCenter, "OnConfirmPurchaseCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( ConfirmPurchaseCloseButtonRight != null )
			RegistUIButton( ConfirmPurchaseCloseButtonRight, "OnConfirmPurchaseCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		if ( ConfirmPurchasePresentBoxButtonLeft != null )
			RegistUIButton( ConfirmPurchasePresentBoxButtonLeft, "ConfirmPurchasePresentBoxButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );		
		if (Button20 != null)
			RegistUIButton (Button20, "OnButton20Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		if (Button19 != null)
			RegistUIButton (Button19, "OnButton19Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		if (Button16 != null)
			RegistUIButton (Button16, "OnButton16Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		if (ButtonPermit != null)
			RegistUIButton (ButtonPermit, "OnButtonPermitClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		if (ButtonNoPermit != null)
			RegistUIButton (ButtonNoPermit, "OnButtonNoPermitClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        if ( PopupWornClosedBataBackButton != null )
            RegistUIButton( PopupWornClosedBataBackButton, "OnPopupWornClosedBataBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		FlurryManager.Instance.LogEvent("Opens shop page");
	}
	
	/// <summary>
	/// NetUICon may come from the inspector. When it does not, the first NetUIController found in
	/// the scene is used, and handlers that depend on it check it for null.
	/// </summary>
	void Start()
	{
		if (NetUICon == null)
		{
			NetUICon = FindObjectOfType<NetUIController>();
		}
	}

	void OnEnable()
	{
		// OnEnable can run again after OnDisable has cleared _init, so a page that is shown again
		// rebuilds its contents.
		if ( !_init )
		{		
			Init();
		}
	}
	
	void OnDisable()
	{
		_init = false;
	}
	
	public void Init()
    {
        // The header is filled from whatever ShopTopModel DataBase already holds. The server copy
        // arrives only through the later purchase and refresh callbacks.
        SetAtlasTexture(false);
        SetLabelText(false);
		// An empty history has no page to return to, so the return button is hidden.
		if( string.IsNullOrEmpty(PageRoot.PeekHistory()) )
		{
			ReturnButton.SetActive(false);
		}
		
		model = DataBase.Instance.GetModel<ShopTopModel> ();
		if ( model != null )
		{
		
			initPageParam( model );
		}

        if (!model.shopEnable)
        {
            PopupWarningClosedBataWindow();
        }
        // The callbacks must be registered before requestProductList, because its success or error
        // callback runs SubInit, which builds the grids and sets _init.
        PurchaseManager.Instance.AddAllPurchaseFinishCallBack(OnGetFinishProductListSuccess, OnGetFinishProductListError, OnGetFinishPurchaseSuccess, OnGetFinishPurchaseError, OnGetFinishConsumeSuccess, OnGetFinishConsumeError);
        PurchaseManager.Instance.requestProductList();
        // CheckSubButton runs after a one-second wait, not at once, which gives the grids time to
        // be built before a tab is switched.
        CoroutineUtility.Instance.WaitAndExecute( 1f, CheckSubButton );
	}

    /// <summary>
    /// Case 1 only calls the section handler. Cases 2 and 3 also set the tab's UIToggle so the tab
    /// bar matches the grid shown. Each handler does nothing when its grid is already active.
    /// </summary>
    public void CheckSubButton()
    {
        switch( subButton )
        {
            case 1:
            OnStoneSectionButtonClicked();
            break;

            case 2:
            OnGoldSectionButtonClicked();
            ButtonGold.GetComponent< UIToggle >().value = true;
            break;

            case 3:
            OnItemSectionButtonClicked();
            ButtonItem.GetComponent< UIToggle >().value = true;
            break;
        }
    }
    
    /// <summary>
    /// A finished store purchase clears the grids, returns input to the Default layer (mask 1
    /// &lt;&lt; 0 = 1) and refetches "/shop". OnReceiveFinishConsume then stores the new model and
    /// asks for the product list again, which rebuilds the grids.
    /// </summary>
    public void OnGetFinishPurchaseSuccess( string msg )
    {
		ClearGrid();
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );

		MsgPackDataAPI ShopTopRequest = MsgPackDataAPI.CreateConnection<ShopTopRes>( "/shop?market=2", OnReceiveFinishConsume );
		APIManager.Instance.StartConnection( ShopTopRequest );
    }

    /// <summary>
    /// A failed purchase is followed by a request to consume the product, so its success or error
    /// callback still refreshes the page.
    /// </summary>
    public void OnGetFinishPurchaseError( string msg )
    {
		PurchaseManager.Instance.requestConsumeProduct();
    }

    public void OnGetFinishConsumeSuccess( string msg )
    {
		ClearGrid();
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );

		MsgPackDataAPI ShopTopRequest = MsgPackDataAPI.CreateConnection<ShopTopRes>( "/shop?market=2", OnReceiveFinishConsume );
		APIManager.Instance.StartConnection( ShopTopRequest );
    }

    /// <summary>
    /// A failed consume takes the same refresh path as a successful one, so the page reloads either
    /// way.
    /// </summary>
    public void OnGetFinishConsumeError( string msg )
    {
		ClearGrid();
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );

		MsgPackDataAPI ShopTopRequest = MsgPackDataAPI.CreateConnection<ShopTopRes>( "/shop?market=2", OnReceiveFinishConsume );
		APIManager.Instance.StartConnection( ShopTopRequest );
    }

	/// <summary>
	/// On success the new shopTop replaces both the DataBase entry and the local model before
	/// labels and button states are refreshed. A failed header only logs a warning and keeps the
	/// old model.
	/// </summary>
	public void OnReceiveFinishConsume( ShopTopRes res )
    {
	    if( res.header.IsSuccess() )
	    {
			if(res.shopTop != null)
			{
				DataBase.Instance.SetModel<ShopTopModel> (res.shopTop);
                model = res.shopTop;
				initPageParam(res.shopTop);
				UpdateGoldAndMateriaStatus();
                // Asking for the product list again makes its callback run SubInit, which rebuilds
                // all three grids from the new model.
                PurchaseManager.Instance.requestProductList();
			}
	    }
	    else
	    {
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
	    }	
	}
    
    /// <summary>
    /// Re-enables or disables each offer's buy button against the current balances, then clears the
    /// offer's _init flag.
    /// </summary>
    private void UpdateGoldAndMateriaStatus()
    {
	    foreach ( Transform StoneScrollItem in GoldGrid.transform )
	    {
		    ShopBaseController purchaseItem = StoneScrollItem.gameObject.GetComponent<ShopBaseController>();
		    if ( purchaseItem != null )
		    {
                // Gold packs are priced in summon stones, stored as a string. The price "50" with
                // 30 stones disables the button, and a price that is not a number makes
                // float.Parse throw FormatException.
                if (float.Parse(purchaseItem.model.price) > model.summonStoneNum)
			    {
					purchaseItem.UnregistPurchaseButton();
				}
				else
				{
					purchaseItem.RegistPurchaseButton();
				}
				purchaseItem._init = false;
			}
		}
        foreach (Transform StoneScrollItem in ItemGrid.transform)
		{
            ShopBaseController purchaseItem = StoneScrollItem.gameObject.GetComponent<ShopBaseController>();
			if (purchaseItem != null)
			{
				// && binds tighter than ||, so each currency check pairs a price type with its own
				// balance. priceType 2, price 500 and goldNum 300 disables the button, and so does
				// a personal or a global purchase limit of zero.
				if (purchaseItem.itemModel.priceType == 1 && purchaseItem.itemModel.price > model.summonStoneNum ||
				    purchaseItem.itemModel.priceType == 2 && purchaseItem.itemModel.price > model.goldNum ||
				    purchaseItem.itemModel.canBuyLeft == 0 ||	// 購入可能回数
				    purchaseItem.itemModel.globalCanBuyLeft == 0)	// 全体購入可能回数
				{
					purchaseItem.UnregistPurchaseButton();
				}
				else
				{
					purchaseItem.RegistPurchaseButton();
				}
				purchaseItem._init = false;
			}
		}
	}

    // ストアの商品一覧が届いた: 一覧を作り直す
    public void OnGetFinishProductListSuccess(string msg)
    {
		// The list error runs SubInit too, so the grids are built from the cached model even when
		// the store list fails.
		SubInit();
    }

    public void OnGetFinishProductListError(string msg)
    {
		SubInit();
        return;
	}
	
	public void SubInit()
    {
		// The grids are cleared first, so a repeated call leaves one set of offers, not two.
		ClearGrid();
		CreateStoneGrid();
		CreateGoldGrid();
		CreateItemGrid();
		
		// Only the first UIDraggablePanel found in the scene is reset, which scrolls it back to
		// its start after the rebuild.
		UIDraggablePanel panel = FindObjectOfType( typeof( UIDraggablePanel ) ) as UIDraggablePanel;
		if( panel != null )
			panel.ResetPosition();
		
		_init = true;
	}
	
	/// <summary>
	/// Each store offer gets a detailed prefab instance wired to OnBuyButtonClicked. When
	/// model.shopEnable is false every buy button is disabled, even if the offers came from
	/// model_local.
	/// </summary>
	public void CreateStoneGrid()
    {
		ShopTopModel md;
		if( model_local != null )
			md = model_local;
		else
			md = model;
		foreach( ProductListModel storeItemModel in md.productList)
		{
			GameObject go = CreateStoneScrollItem();
			ShopBaseController purchaseItem = go.GetComponent<ShopBaseController>();
			purchaseItem.model = storeItemModel;
			purchaseItem._init = false;
			purchaseItem.onPurchaseClicked += this.OnBuyButtonClicked;

            if (!model.shopEnable)
            {
                purchaseItem.UnregistPurchaseButton();
            }
		}
		
		// repositionNow asks UIGrid to lay out the newly added children again.
		if( StoneGrid != null && StoneGrid.GetComponent<UIGrid>() != null )
			StoneGrid.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Gold offers are tagged PurchaseType.Gold and use the plain prefab. The same stone price
	/// check as in UpdateGoldAndMateriaStatus disables packs the player cannot afford.
	/// </summary>
	public void CreateGoldGrid()
    {
		foreach( ProductListModel storeItemModel in model.goldPurchaseList)
		{
			GameObject go = CreateGoldScrollItem();
			ShopBaseController purchaseItem = go.GetComponent<ShopBaseController>();
            purchaseItem.ElementType = ShopBaseController.PurchaseType.Gold;
			purchaseItem.model = storeItemModel;
			purchaseItem._init = false;
			purchaseItem.onPurchaseClicked += this.OnBuyButtonClicked;

            if (float.Parse(purchaseItem.model.price) > model.summonStoneNum)
            {
                purchaseItem.UnregistPurchaseButton();
            }
		}
		
		if( GoldGrid != null && GoldGrid.GetComponent<UIGrid>() != null )
			GoldGrid.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Item offers keep their data in itemModel, not model, and the buy button is disabled by the
	/// price type, price, balance and purchase limit check in the condition below.
	/// </summary>
	public void CreateItemGrid()
    {
		foreach( ProductListItemModel storeItemModel in model.itemPurchaseList)
		{
			GameObject go = CreateItemScrollItem();
			ShopBaseController purchaseItem = go.GetComponent<ShopBaseController>();
			purchaseItem.ElementType = ShopBaseController.PurchaseType.Item;
			purchaseItem.itemModel = storeItemModel;
			purchaseItem._init = false;
			purchaseItem.onPurchaseClicked += this.OnBuyButtonClicked;

			if (purchaseItem.itemModel.priceType == 1 && purchaseItem.itemModel.price > model.summonStoneNum ||
			    purchaseItem.itemModel.priceType == 2 && purchaseItem.itemModel.price > model.goldNum ||
			    purchaseItem.itemModel.canBuyLeft == 0)	// 購入可能回数
			{
				purchaseItem.UnregistPurchaseButton();
			}
		}
		
		if( ItemGrid != null && ItemGrid.GetComponent<UIGrid>() != null )
			ItemGrid.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// NGUITools.AddChild instantiates the prefab under the grid. The stone and item tabs share the
	/// detailed prefab.
	/// </summary>
	public GameObject CreateStoneScrollItem()
    {
		return NGUITools.AddChild( StoneGrid.gameObject, ShopBaseDetailedPrefab );
	}
	
	public GameObject CreateGoldScrollItem()
    {
		return NGUITools.AddChild( GoldGrid.gameObject, ShopBasePrefab );
	}
	
	public GameObject CreateItemScrollItem()
    {
		return NGUITools.AddChild( ItemGrid.gameObject, ShopBaseDetailedPrefab );
	}

	// Callbacks
	public void OnReturnButtonClicked()
    {
		// There is nothing to pop with an empty history, so the click is ignored.
		if( string.IsNullOrEmpty(PageRoot.PeekHistory()) )
			return;
		
		if(NGUICamera!=null)
		{
			// Culling and event masks are set to the none layer, which hides the UI camera and
			// blocks input while the next page loads.
			NGUICamera.gameObject.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
			NGUICamera.eventReceiverMask = ( 1 << Config.LAYER_NONE );
		}
		
		// The loop pops further entries while the target is one of the listed overlay pages. The
		// leading null check binds only to the first comparison.
		string target = PageRoot.PopHistory();
		while( target != null && target == "conversation_page" || target == "login_bonus_list_page" || target == "tutorial_overlay_page" )
		{
			target = PageRoot.PopHistory();
		}
		
		// An exhausted history falls back to home, and unit_detail_page goes back to the area
		// page.
		if( target == null )
		{
			target = "home_page";
		}
		else if( target.Equals("unit_detail_page") )
		{
			target = "area_page";
		}
		
		ConnectionTask task = null;
		if( target.Equals( "home_page" ) )
		{
			task = new HomePagePretask();
		}
		else if( target.Equals( "present_box_page" ) )
		{
			task = new PresentBoxPagePretask();
		}
		else if( target.StartsWith( "area_page" ) )
		{
			BattleSelectedModel bsm = BattleSelectedModel.Get();
			task = new AreaPagePretask( bsm.fieldId, bsm.worldId, false );
			target = "area_page";
		}
		else if( target.Equals( "quest_selection_page" ) )
		{
			BattleSelectedModel bsm = BattleSelectedModel.Get();
			int areaId = bsm.areaId;
			task = new QuestSelectionPagePretask( areaId );
		}
		else if( target.Equals( "summon_top_page" ) )
		{
			task = new SummonTopPagePretask();
		}
		else if( target.Equals( "events/event_quest_top_page" ) )
		{
			task = new EventQuestTopPagePretask();
		}
		else if( target.Equals( "events/daily_quest_detail_page" ) )
		{
			task = new DailyQuestDatailPagePretask();
		}
		else if( target.Equals( "material_page" ) )
		{
			task = new MaterialPagePretask();
		}
		else if( target.Equals( "tower_pages/tower_page" ) )
		{
			task = new TowerPagePretask();
		}
        else if (target.Equals("pvp_pages/pvp_pages_match"))
        {
            task = new PvpMainPagePretask(PvpReturnPage);
        }
        else if (target.Equals("pvp_pages/pvp_party_edit_page"))
        {
            task = new PvpPartyEditPagePretask(1, PvpReturnPage);
        }
        else if ((target.Equals("pvp_pages/pvp_party_detail_page")))
        {
            task = new PvpPartyDetailPagePretask(0, PvpReturnPage, PvpReturnPartyDetailIsDefense, PvpReturnPartyDetailUid);
        }
		else
		{
			Debug.LogError( Daldatra.Localization.getText("debug_13_25") + target );
		}
	
		PageSwitchManager.Instance.SwitchPage( target
		                                      , PageSwitchManager.Effect.Loading
		                                      , PageSwitchManager.LoadType.Clean
		                                      , task );
		// This second pop with true comes after the switch request.
		PageRoot.PopHistory( true );
	}
	
	/// <summary>
	/// Opens the rules web view over the page. Page input is blocked, the footer's event mask goes
	/// to the none layer and the footer moves to the default layer. The close callback puts input
	/// back on Default and the footer back on its own layer, then rebinds Escape to the return
	/// handler.
	/// </summary>
	public void OnWarningButton_1_Clicked()
	{
		if(NetUICon!=null && NGUICamera!=null)
		{
			GameObject webviewObj = NetUICon.SetNetUIActive( NetUIController.NetUIType.Webview_Type, true );
	        WebviewUIController webview = webviewObj.GetComponent<WebviewUIController>() as WebviewUIController;
	        webview.SetFrameActive( true );
			NGUICamera.eventReceiverMask = ( 1 << Config.LAYER_NONE );
			FooterMenuUtility.SetFooterCameraEventMask( Config.LAYER_NONE );
			FooterMenuUtility.SetFooterMenuLayer( Config.LAYER_DEFAULT );
	        webview.CloseCallback = 
					delegate() {
						NGUICamera.eventReceiverMask = ( 1 << Config.LAYER_DEFAULT );
						RegistNativeButton( this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked );
						FooterMenuUtility.SetFooterCameraEventMask( Config.LAYER_FOOTERMENU );
						FooterMenuUtility.SetFooterMenuLayer( Config.LAYER_FOOTERMENU );
	            	};
	        
	        webview.LabelTitle.text = WebviewConfig.MENU_COMMERCIAL_RULE_TEXT;
	        
	        WebviewLoader webViewLoader = webview.GetComponent<WebviewLoader>();
	        webViewLoader.SetMargins(12, 68, 18, 20);
	        
	        WebviewLoader.LoadURL(WebviewConfig.URL_MENU_COMMERCIAL_RULE);
		}
	}
	
	/// <summary>
	/// Same flow as OnWarningButton_1_Clicked with a different title and URL, except that the
	/// footer is left alone while the web view opens. The close callback restores it in the same
	/// way.
	/// </summary>
	public void OnWarningButton_2_Clicked()
	{
		if(NetUICon!=null && NGUICamera!=null)
		{
			GameObject webviewObj = NetUICon.SetNetUIActive( NetUIController.NetUIType.Webview_Type, true );
	        WebviewUIController webview = webviewObj.GetComponent<WebviewUIController>() as WebviewUIController;
	        webview.SetFrameActive( true );

			NGUICamera.eventReceiverMask = ( 1 << Config.LAYER_NONE );
	        webview.CloseCallback = 
					delegate() {
						NGUICamera.eventReceiverMask = ( 1 << Config.LAYER_DEFAULT );
						RegistNativeButton( this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked );
						FooterMenuUtility.SetFooterCameraEventMask( Config.LAYER_FOOTERMENU );
						FooterMenuUtility.SetFooterMenuLayer( Config.LAYER_FOOTERMENU );
	            	};
	        
	        webview.LabelTitle.text = WebviewConfig.MENU_FUND_SETTLEMENT_TEXT;
	        
	        WebviewLoader webViewLoader = webview.GetComponent<WebviewLoader>();
	        webViewLoader.SetMargins(12, 68, 18, 20);
	        
	        WebviewLoader.LoadURL(WebviewConfig.URL_MENU_FUND_SETTLEMENT);
		}
	}

    /// <summary>
    /// The tab routes the click: stones go straight to the platform store, while gold and items
    /// first show a confirmation pop-up. Input then moves to the "2dPOPUP" layer in every case.
    /// </summary>
    public void OnBuyButtonClicked(GameObject sender)
    {
        _selectedPurchase = sender;

        switch (ShopSelected)
        {
            case ShopType.SummonerStone:
                ProcessPurchaseItem();
                break;

            case ShopType.Gold:
                BuyGoldConfirmPopup();
                break;

            case ShopType.Item:
                BuyItemConfirmPopup();
                break;
        }
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP") );
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }
	
	/// <summary>
	/// The monthly spend is saved in DataBase and shown on success. The age checks below run
	/// whether or not the request succeeded.
	/// </summary>
	public void OnReceiveMonthlyPaid(MonthlyPaidRes res)
	{
		if( res.header.IsSuccess() )
		{
			// monthlyPaid model
			DataBase.Instance.SetModel<MonthlyPaidModel>(res.monthlyPaid);
			MonthlyPaidLabel.text = res.monthlyPaid.monthlyPaid.ToString();
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	    
		// Whole days since the last age answer, truncated. 95.7 days gives 95.
		int elapsedDate = (int)(DateTime.Now.Subtract(LastCheckAgeDate).TotalDays);

		Debug.Log(UserAge);

 //for DEBUG
		UserAge = 30;

		// No stored age shows the first verification step. A check older than 90 days shows it
		// again only on the 10th of the month. An age under 20 shows the third panel, and any
		// other case purchases at once.
		if( UserAge == 0 )
		{
			PopupWarningWindow();
			Verification_1.SetActive(true);
			Verification_2.SetActive(false);
			Verification_3.SetActive(false);
		}
		else if( elapsedDate > 90 && DateTime.Now.Day == 10 )
		{
			PopupWarningWindow();
			Verification_1.SetActive(true);
			Verification_2.SetActive(false);
			Verification_3.SetActive(false);
		}
		else if( UserAge < 20 )
		{
			PopupWarningWindow();
			Verification_1.SetActive(false);
			Verification_2.SetActive(false);
			Verification_3.SetActive(true);
		}
		else
		{
			Debug.Log( Daldatra.Localization.getText("debug_13_26") );
			ProcessPurchaseItem();
		}
	}
	
	/// <summary>
	/// Sends the selected offer's productId to the platform store. The result comes back through
	/// the callbacks registered in Init.
	/// </summary>
	public void ProcessPurchaseItem()
	{
		if( _selectedPurchase == null )
			return;
		
		ShopBaseController purchaseItem = _selectedPurchase.GetComponent<ShopBaseController>();
		if( purchaseItem == null )
			return;
		
		string productid = purchaseItem.model.productId;
		PurchaseManager.Instance.requestPurchase(productid);
	}
	
	/// <summary>
	/// Builds the gold confirm view. The name is the pack's point count with the localised gold
	/// word, and the price is the stone amount. ClearPopup runs first so that only the new icon
	/// stays in the pop-up.
	/// </summary>
	public void BuyGoldConfirmPopup()
	{
		ClearPopup();
		if( _selectedPurchase == null )
			return;
		
		ShopBaseController purchaseItem = _selectedPurchase.GetComponent<ShopBaseController>();
		if( purchaseItem == null )
			return;
		
		string productid = purchaseItem.model.productId;
        string name = string.Format("{0} {1}", purchaseItem.model.point, Daldatra.Localization.getText("text_gold"));
        string price = string.Format("{0} {1}", purchaseItem.model.price, Daldatra.Localization.getText("text_15_1793"));
		
		if ( ConfirmPurchaseWindow != null )
        {
            ConfirmPurchaseName.text = name;
            ConfirmPurchasePrice.text = Daldatra.Localization.getText("text_prefab_5") + price;

            GameObject icon = NGUITools.AddChild(ConfirmPurchaseItem, ConfirmPurchaseItemIconBase);
            ItemIconController ctrl = icon.GetComponent<ItemIconController>();
            // A gold pack has no image data, so the icon is set up by category id alone.
            ctrl.CategoryId = 4;	// Materialのカテゴリ
            ctrl.addDepth(50);
            ctrl.Init();
            // A gold pack needs one free present box slot. The overflow warning appears when
            // presentBoxSpaceLeft is 0 and hides when it is 1 or more; it is toggled only when its
            // state must change.
            if (!PresentBoxOverflow.activeSelf && model.presentBoxSpaceLeft < 1)
            {
                PresentBoxOverflow.SetActive(true);
            }
            else if (PresentBoxOverflow.activeSelf && model.presentBoxSpaceLeft >= 1)
            {
                PresentBoxOverflow.SetActive(false);
            }
            // The pop-up always opens on its confirm view, with the result view hidden, and Escape
            // cancels it.
            ConfirmPurchaseWindowConfirm.SetActive(true);
            ConfirmPurchaseWindowResult.SetActive(false);
            ConfirmPurchaseWindow.SetActive(true);
			RegistNativeButton( ConfirmPurchaseWindow, NativeButtonUtility.buttonType.Escape, OnConfirmPurchaseCancelButtonClicked );
        }
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP") );
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

    /// <summary>
    /// Same as the gold pop-up, but the name, image and slot count come from itemModel. The
    /// currency word follows priceType: 1 is stones, 2 is gold, and any other value leaves the
    /// price without a unit.
    /// </summary>
    public void BuyItemConfirmPopup()
    {
        ClearPopup();
        if (_selectedPurchase == null)
            return;

        ShopBaseController purchaseItem = _selectedPurchase.GetComponent<ShopBaseController>();
        if (purchaseItem == null)
            return;
        
        string productid = purchaseItem.itemModel.productId; 
        string name = purchaseItem.itemModel.title;
        string price = string.Format("{0} ", purchaseItem.itemModel.price);
        switch (purchaseItem.itemModel.priceType)
        {
            case 1:
                price += Daldatra.Localization.getText("text_15_1793");
                break;

            case 2:
                price += Daldatra.Localization.getText("text_gold");
                break; 
        }

        if (ConfirmPurchaseWindow != null)
        {
            ConfirmPurchaseName.text = name;
            ConfirmPurchasePrice.text = Daldatra.Localization.getText("text_prefab_5") + price;

            GameObject icon = NGUITools.AddChild(ConfirmPurchaseItem, ConfirmPurchaseItemIconBase);
            ItemIconController ctrl = icon.GetComponent<ItemIconController>();
            ctrl.CardImg = purchaseItem.itemModel.imgName;
            ctrl.CategoryId = purchaseItem.itemModel.imgType;
            ctrl.ObjectId = purchaseItem.itemModel.dataId;
            ctrl.addDepth(50);
            ctrl.Init();
            // An item can need several present box slots. With 2 slots free and
            // presentBoxSlotCount 3, the overflow warning is shown.
            if (!PresentBoxOverflow.activeSelf && model.presentBoxSpaceLeft < purchaseItem.itemModel.presentBoxSlotCount)
            {
                PresentBoxOverflow.SetActive(true);
            }
            else if (PresentBoxOverflow.activeSelf && model.presentBoxSpaceLeft >= purchaseItem.itemModel.presentBoxSlotCount)
            {
                PresentBoxOverflow.SetActive(false);
            }
            ConfirmPurchaseWindowConfirm.SetActive(true);
            ConfirmPurchaseWindowResult.SetActive(false);
            ConfirmPurchaseWindow.SetActive(true);
            RegistNativeButton(ConfirmPurchaseWindow, NativeButtonUtility.buttonType.Escape, OnConfirmPurchaseCancelButtonClicked);
        }
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP") );
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

	/// <summary>
	/// Turning off the Yes collider works as a lock: a second tap returns at the check above until
	/// a close or cancel handler turns it back on. Cancel is locked too, so the pop-up cannot close
	/// while the request is in flight.
	/// </summary>
	public void OnConfirmPurchaseYesButtonClicked()
	{
		if( _selectedPurchase == null )
			return;
		
		ShopBaseController purchaseItem = _selectedPurchase.GetComponent<ShopBaseController>();
		if( purchaseItem == null )
			return;
		
		if( !ConfirmPurchaseYesButton.GetComponent<BoxCollider>().enabled )
			return;
		
		ConfirmPurchaseYesButton.GetComponent<BoxCollider>().enabled = false;
		ConfirmPurchaseCancelButton.GetComponent<BoxCollider>().enabled = false;
		
		if ( NetUICon != null )
		{
			NetUICon.SetNetUIActive( NetUIController.NetUIType.InPageLoading_Type, true );
		}
		
		// The endpoint depends on the tab and on which model holds the productId: model for gold,
		// itemModel for items.
		string requestStr = String.Empty;
		switch( ShopSelected )
		{
			case ShopType.Gold:
				requestStr = "/shop/purchase_gold?product_id=" + purchaseItem.model.productId;
				break;
			case ShopType.Item:
				requestStr = "/shop/purchase_item?product_id=" + purchaseItem.itemModel.productId;
				break;
			default:
				UpdateLabel();
				break;
		}
		Debug.Log(requestStr);
		MsgPackDataAPI msgPackRequest = MsgPackDataAPI.CreateConnection<BaseMsgPackDataRes>( requestStr, OnReceivePurchaseResponse );
		// UpdateLabel is handed to the connection utility as a callback, so the page can refetch
		// "/shop" through it.
		BasicConnectionUtility.Instance.StartConnection( msgPackRequest, ()=>{ UpdateLabel(); }, PageSwitchManager.Effect.None );
		
		// Escape goes back to the return handler while the request runs.
		RegistNativeButton(this.gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
	}
	
	/// <summary>
	/// The result view defaults to one centred close button. An item purchase that succeeds shows
	/// the present box button and the right-hand close button instead, and the shop-level error
	/// text is shown when the purchase fails.
	/// </summary>
	public void OnReceivePurchaseResponse( BaseMsgPackDataRes res )
	{
        Debug.Log("OnReceivePurchaseResponse()");
        Debug.Log(res.header.IsSuccess());
        ConfirmPurchasePresentBoxButtonLeft.SetActive(false);
        ConfirmPurchaseCloseButtonRight.SetActive(false);
        ConfirmPurchaseCloseButtonCenter.SetActive(true);
		if( res.header.IsSuccess() )
		{
			switch( ShopSelected )
			{
				case ShopType.Gold:
					FlurryManager.Instance.LogEvent("Spend Gems to purchase Gold pack in Gold tab shop");
					break;
				case ShopType.Item:
					FlurryManager.Instance.LogEvent("Spend Gems to purchase Item in Materia tab shop");
                    ConfirmPurchasePresentBoxButtonLeft.SetActive(true);
                    ConfirmPurchaseCloseButtonRight.SetActive(true);
                    ConfirmPurchaseCloseButtonCenter.SetActive(false);
					break;
				default:
					break;
			}
			
			ConfirmPurchaseAfterLabel.GetComponent<UILabel>().text = Daldatra.Localization.getText("shop_purchase_completed_text");
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
			// The server's "nl" markers are turned into line breaks before the text is shown.
			string errmsg = UILabelUtility.ReplaceNewLine(res.header.errorMessage, "nl");
			ConfirmPurchaseAfterLabel.GetComponent<UILabel>().text =  errmsg;
		}
		
		ConfirmPurchaseWindowConfirm.SetActive( false );
		ConfirmPurchaseWindowResult.SetActive( true );
		
		// NetUICon is used here without a null check, though the Yes handler checked it before
		// showing the loading overlay.
		NetUICon.SetNetUIActive(NetUIController.NetUIType.InPageLoading_Type, false);
		RegistNativeButton(this.gameObject,NativeButtonUtility.buttonType.Escape,OnConfirmPurchaseCloseButtonClicked);
	}
	
	/// <summary>
	/// Hides the confirm pop-up, sends input back to Default, turns the Yes and Cancel colliders
	/// back on and returns the footer and Escape to their page state.
	/// </summary>
	public void OnConfirmPurchaseCancelButtonClicked()
	{
		if(ConfirmPurchaseWindow != null)
		{
			ConfirmPurchaseWindow.SetActive(false);
		}
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );
		ConfirmPurchaseYesButton.GetComponent<BoxCollider>().enabled =  true;
		ConfirmPurchaseCancelButton.GetComponent<BoxCollider>().enabled =  true;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		RegistNativeButton(this.gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
	}
	
	/// <summary>
	/// Unlike cancel, this also puts the pop-up back on its confirm view, so the next open does not
	/// start on an old result.
	/// </summary>
	public void OnConfirmPurchaseCloseButtonClicked()
	{
        Debug.Log("OnConfirmPurchaseCloseButtonClicked()");
		if(ConfirmPurchaseWindow != null)
		{
			ConfirmPurchaseWindow.SetActive(false);
			ConfirmPurchaseWindowConfirm.SetActive( true );
			ConfirmPurchaseWindowResult.SetActive( false );

		}
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );
		ConfirmPurchaseYesButton.GetComponent<BoxCollider>().enabled =  true;
		ConfirmPurchaseCancelButton.GetComponent<BoxCollider>().enabled =  true;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		RegistNativeButton(this.gameObject,NativeButtonUtility.buttonType.Escape,OnReturnButtonClicked);
	}

    /// <summary>
    /// Goes to the present box page with input blocked by the none culling mask, like the return
    /// path.
    /// </summary>
    public void ConfirmPurchasePresentBoxButtonClicked()
    {
        if(NGUICamera!=null)
        {
            NGUICamera.gameObject.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
        }
        PageSwitchManager.Instance.SwitchPage("present_box_page"
                                              , PageSwitchManager.Effect.Loading
                                              , PageSwitchManager.LoadType.Clean
                                              , new PresentBoxPagePretask());
    }

    

    /// <summary>
    /// Shows the server's closed-shop message in a label found by its scene path, and routes input
    /// to the popup layer until the back button closes the pop-up.
    /// </summary>
    public void PopupWarningClosedBataWindow()
    {
        if (PopupWornClosedBata != null)
        {
            
            PopupWornClosedBata.SetActive(true);
            GameObject obj = GameObject.Find("Popup_Panel/Warning_Closed_Bata/Sprite_Popup_Frame/Sprite_Popup_bg/Label_Unit");
            UILabel label = obj.GetComponentInChildren<UILabel>();
            label.text = this.model.message;
        }
        if (NGUICamera != null)
            NGUICamera.eventReceiverMask = (1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP"));
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }
    
	/// <summary>
	/// Escape on the warning window acts as Cancel, which closes it without buying.
	/// </summary>
	public void PopupWarningWindow()
	{
		if(WarningWindow != null)
		{
			WarningWindow.SetActive(true);
			RegistNativeButton(WarningWindow, NativeButtonUtility.buttonType.Escape, OnCancelButtonClicked);
		}
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP") );
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// Each age button saves an age and range id with the current time, locally and on the server,
	/// then moves to a later verification panel. 20 gives range 3 and shows panel 3; 19 and 16 give
	/// ranges 2 and 1 and show panel 2.
	/// </summary>
	public void OnButton20Clicked()
	{
		UserAge = 20;
		UserRangeId = 3;
		LastCheckAgeDate = DateTime.Now;

		SaveAgeVerification();

		Verification_1.SetActive(false);
		Verification_2.SetActive(false);
		Verification_3.SetActive(true);
	}
	public void OnButton19Clicked()
	{
		UserAge = 19;
		UserRangeId = 2;
		LastCheckAgeDate = DateTime.Now;
		
		SaveAgeVerification();
		
		Verification_1.SetActive(false);
		Verification_2.SetActive(true);
		Verification_3.SetActive(false);
	}
	public void OnButton16Clicked()
	{
		UserAge = 16;
		UserRangeId = 1;
		LastCheckAgeDate = DateTime.Now;
		
		SaveAgeVerification();
		
		Verification_1.SetActive(false);
		Verification_2.SetActive(true);
		Verification_3.SetActive(false);
	}
	
	/// <summary>
	/// Consent on panel 2 moves to panel 3.
	/// </summary>
	public void OnButtonPermitClicked()
	{
		Verification_1.SetActive(false);
		Verification_2.SetActive(false);
		Verification_3.SetActive(true);
	}
	
	/// <summary>
	/// Declining closes the warning and restores input and the footer without purchasing.
	/// </summary>
	public void OnButtonNoPermitClicked()
	{
		if(WarningWindow != null)
		{
			WarningWindow.SetActive(false);
		}
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	/// <summary>
	/// OK closes the warning, restores input and then starts the store purchase for the selected
	/// offer.
	/// </summary>
	public void OnOKButtonClicked()
	{
		if(WarningWindow != null)
		{
			WarningWindow.SetActive(false);
		}
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		Debug.Log( Daldatra.Localization.getText("debug_13_27") );
		ProcessPurchaseItem();
	}
	
	public void OnCancelButtonClicked()
	{
		if(WarningWindow != null)
		{
			WarningWindow.SetActive(false);
		}
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	/// <summary>
	/// Opens the stamina pop-up on its confirm view, with the cost taken from
	/// model.recoverySummonStoneCost. Escape acts as No.
	/// </summary>
	public void OnBuyEneryButtonClicked()
	{
		if (EnergyWindow != null)
		{
			EnergyWindow.SetActive(true);
			EneryBeforeLabel.GetComponent<UILabel>().text = string.Format(Daldatra.Localization.getText("text_stamina_confirmation"),model.recoverySummonStoneCost);
			EneryBeforeLabel.SetActive(true);
			EneryAfterLabel.SetActive(false);
			EneryNoButton.SetActive(true);
			EneryYesButton.SetActive(true);
			EneryCloseButton.SetActive(false);
			RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnEneryNoButtonClicked);
		}
		
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP") );
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	
	/// <summary>
	/// Opens the unit slot pop-up on its confirm view. The before label shows the current and the
	/// expanded limit, so a maxUnit of 100 shows 100 and 102.
	/// </summary>
	public void OnBuyUnitButtonClicked()
	{
		if (UnitWindow != null)
		{
			UnitWindow.SetActive(true);
			UnitBeforeLabel.SetActive(true);
			UnitAfterLabel.SetActive(false);
			UnitNoButton.SetActive(true);
			UnitYesButton.SetActive(true);
			UnitCloseButton.SetActive(false);		
			RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnUnitNoButtonClicked);
		}
		
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP") );
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

		UnitPopupLabel.text = string.Format(Daldatra.Localization.getText("text_lib_confirmation"), model.unitExpandCost);
		UnitBeforeLabel.GetComponent<UILabel>().text = string.Format( Daldatra.Localization.getText("text_unit_expand"), model.maxUnit, model.maxUnit+2 );
	}
	
	/// <summary>
	/// Closes the stamina result and restores input, the footer and Escape. The colliders turned
	/// back on here are the unit pop-up's.
	/// </summary>
	public void OnEneryCloseButtonClicked()
	{
		if (EnergyWindow != null)
		{
			EnergyWindow.SetActive(false);
		}
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );

		UnitYesButton.GetComponent<BoxCollider>().enabled =  true;
		UnitNoButton.GetComponent<BoxCollider>().enabled =  true;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}
	
	/// <summary>
	/// Closes the stamina confirm view without a request.
	/// </summary>
	public void OnEneryNoButtonClicked()
	{
		if (EnergyWindow != null)
		{
			EnergyWindow.SetActive(false);
		}
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}
	
	/// <summary>
	/// Sends the stamina request at once, with no collider lock or loading overlay.
	/// OnReceiveStaminaRec then switches the pop-up to its result view.
	/// </summary>
	public void OnEneryYesButtonClicked()
	{
		MsgPackDataAPI msgPackRequest = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>( "/shop/recovery_stamina", OnReceiveStaminaRec );
		BasicConnectionUtility.Instance.StartConnection( msgPackRequest, ()=>{ UpdateLabel(); }, PageSwitchManager.Effect.None );
	}
	
	/// <summary>
	/// Closes the unit result view and turns back on the Yes and No colliders that
	/// OnUnitYesButtonClicked locked.
	/// </summary>
	public void OnUnitCloseButtonClicked()
	{
		if (UnitWindow != null)
		{
			UnitWindow.SetActive(false);
		}
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );

		UnitYesButton.GetComponent<BoxCollider>().enabled =  true;
		UnitNoButton.GetComponent<BoxCollider>().enabled =  true;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}
	
	/// <summary>
	/// Closes the unit confirm view without a request.
	/// </summary>
	public void OnUnitNoButtonClicked()
	{
		if (UnitWindow != null)
		{
			UnitWindow.SetActive(false);
		}
		if(NGUICamera!=null)
			NGUICamera.eventReceiverMask = ( 1 << UnityEngine.LayerMask.NameToLayer("Default") );
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}
	
	/// <summary>
	/// The Yes collider works as a lock against double taps. Both colliders stay off until
	/// OnUnitCloseButtonClicked turns them back on.
	/// </summary>
	public void OnUnitYesButtonClicked()
	{
		if( !UnitYesButton.GetComponent<BoxCollider>().enabled )
			return;
		
		UnitYesButton.GetComponent<BoxCollider>().enabled = false;
		UnitNoButton.GetComponent<BoxCollider>().enabled = false;
		
		if ( NetUICon != null )
		{
			NetUICon.SetNetUIActive( NetUIController.NetUIType.InPageLoading_Type, true );
		}
		
		MsgPackDataAPI msgPackRequest = MsgPackDataAPI.CreateConnection<UnitExpRsltRes>( "/shop/exec_unit_exp", OnReceiveUnitExp );
		BasicConnectionUtility.Instance.StartConnection( msgPackRequest, ()=>{ UpdateLabel(); }, PageSwitchManager.Effect.None );
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}
	
	/// <summary>
	/// Opens the materia slot pop-up. The before label shows maxMateriaCnt and maxMateriaCnt + 2,
	/// which is 30 and 32 for a count of 30, and the popup label shows model.materiaExpandCost.
	/// </summary>
	public void OnBuyMateriaSlotButtonClicked()
	{
		if (MateriaSlotWindow != null)
		{
			MateriaSlotWindow.SetActive(true);
			MateriaSlotBeforeLabel.SetActive(true);
			MateriaSlotAfterLabel.SetActive(false);
			MateriaSlotNoButton.SetActive(true);
			MateriaSlotYesButton.SetActive(true);
			MateriaSlotCloseButton.SetActive(false);		
			RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnMateriaSlotNoButtonClicked);
		}
		
		if(NGUICamera!=null)
			NGUICamera.GetComponent< UICamera >().eventReceiverMask = ( 1 << Config.LAYER_2DPOPUP );
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		
		MateriaPopupLabel.text = string.Format(Daldatra.Localization.getText("text_15_1396"), model.materiaExpandCost );
		MateriaSlotBeforeLabel.GetComponent<UILabel>().text = string.Format( Daldatra.Localization.getText("text_15_1804"), maxMateriaCnt, maxMateriaCnt + 2 );
	}
	
	/// <summary>
	/// Closes the materia result view and turns the Yes and No colliders back on.
	/// </summary>
	public void OnMateriaSlotCloseButtonClicked()
	{
		if (MateriaSlotWindow != null)
		{
			MateriaSlotWindow.SetActive(false);
		}
		if(NGUICamera!=null)
			NGUICamera.GetComponent< UICamera >().eventReceiverMask = ( 1 << Config.LAYER_DEFAULT );
		
		MateriaSlotYesButton.GetComponent<BoxCollider>().enabled =  true;
		MateriaSlotNoButton.GetComponent<BoxCollider>().enabled =  true;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}
	
	/// <summary>
	/// Closes the materia confirm view without a request.
	/// </summary>
	public void OnMateriaSlotNoButtonClicked()
	{
		if (MateriaSlotWindow != null)
		{
			MateriaSlotWindow.SetActive(false);
		}
		if(NGUICamera!=null)
			NGUICamera.GetComponent< UICamera >().eventReceiverMask = ( 1 << Config.LAYER_DEFAULT );
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}
	
	/// <summary>
	/// Same lock, overlay and request pattern as the unit expansion, sent to the materia slot
	/// endpoint.
	/// </summary>
	public void OnMateriaSlotYesButtonClicked()
	{
		if( !MateriaSlotYesButton.GetComponent<BoxCollider>().enabled )
			return;
		
		MateriaSlotYesButton.GetComponent<BoxCollider>().enabled = false;
		MateriaSlotNoButton.GetComponent<BoxCollider>().enabled = false;
		
		if ( NetUICon != null )
		{
			NetUICon.SetNetUIActive( NetUIController.NetUIType.InPageLoading_Type, true );
		}
		
		MsgPackDataAPI msgPackRequest = MsgPackDataAPI.CreateConnection<MateriaSlotExpRsltRes>( "/shop/exec_materia_slot_exp", OnReceiveMateriaSlotExp );
		BasicConnectionUtility.Instance.StartConnection( msgPackRequest, ()=>{ UpdateLabel(); }, PageSwitchManager.Effect.None );
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}
	
	/// <summary>
	/// On success the new limit is shown and written to the cached UserDataModel. On failure the
	/// server's error text is shown. In both cases the pop-up moves to its result view with only
	/// Close shown, and the loading overlay is hidden.
	/// </summary>
	public void OnReceiveMateriaSlotExp(MateriaSlotExpRsltRes res)
	{
		if( res.header.IsSuccess() )
		{
			MateriaSlotAfterLabel.GetComponent<UILabel>().text = string.Format( Daldatra.Localization.getText("text_15_1805"), System.Environment.NewLine, res.materiaSlotExpRslt.afterMaxMateria );
			string crnStr = string.Format(Daldatra.Localization.getText("text_15_1806"), crnMateriaCnt, res.materiaSlotExpRslt.afterMaxMateria);

			UserDataModel userModel = DataBase.Instance.GetModel<UserDataModel>();
			if( userModel != null)
			{
				userModel.maxMateria = res.materiaSlotExpRslt.afterMaxMateria;
				DataBase.Instance.SetModel<UserDataModel>(userModel);
			}
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
			string errmsg = UILabelUtility.ReplaceNewLine(res.header.errorMessage, "nl");
			MateriaSlotAfterLabel.GetComponent<UILabel>().text =  errmsg;
		}
		
		MateriaSlotBeforeLabel.SetActive(false);
		MateriaSlotAfterLabel.SetActive(true);
		MateriaSlotNoButton.SetActive(false);
		MateriaSlotYesButton.SetActive(false);
		MateriaSlotCloseButton.SetActive(true);
		
		NetUICon.SetNetUIActive(NetUIController.NetUIType.InPageLoading_Type, false);
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnMateriaSlotCloseButtonClicked);
	}
	
	
	
	/// <summary>
	/// Shows the stone grid and sets ShopSelected, which routes later buy clicks. The scroll panel
	/// is reset and its scrollbars updated only when the grid was hidden, so repeated taps keep the
	/// scroll position.
	/// </summary>
	public void OnStoneSectionButtonClicked()
	{
		Debug.Log( "OnStoneSectionButtonClicked" );
		if( !StoneGrid.activeSelf )
		{
			ShopSelected = ShopType.SummonerStone;
			GoldGrid.SetActive( false );
			ItemGrid.SetActive( false );
			StoneGrid.SetActive( true );
			StoneGrid.transform.parent.gameObject.GetComponent< UIDraggablePanel >().ResetPosition();
			StoneGrid.transform.parent.gameObject.GetComponent< UIDraggablePanel >().UpdateScrollbars( true );
		}
	}
	
	/// <summary>
	/// The same switch for the gold tab, which sends later buy clicks to the gold confirm pop-up.
	/// </summary>
	public void OnGoldSectionButtonClicked()
	{
		Debug.Log( "OnGoldSectionButtonClicked" );
		if( !GoldGrid.activeSelf )
		{
			ShopSelected = ShopType.Gold;
			StoneGrid.SetActive( false );
			ItemGrid.SetActive( false );
			GoldGrid.SetActive( true );
			GoldGrid.transform.parent.gameObject.GetComponent< UIDraggablePanel >().ResetPosition();
			GoldGrid.transform.parent.gameObject.GetComponent< UIDraggablePanel >().UpdateScrollbars( true );
		}
	}
	
	/// <summary>
	/// The same switch for the item tab, which sends later buy clicks to the item confirm pop-up.
	/// </summary>
	public void OnItemSectionButtonClicked()
	{
		Debug.Log( "OnItemSectionButtonClicked" );
		if( !ItemGrid.activeSelf )
		{
			ShopSelected = ShopType.Item;
			StoneGrid.SetActive( false );
			GoldGrid.SetActive( false );
			ItemGrid.SetActive( true );
			ItemGrid.transform.parent.gameObject.GetComponent< UIDraggablePanel >().ResetPosition();
			ItemGrid.transform.parent.gameObject.GetComponent< UIDraggablePanel >().UpdateScrollbars( true );
		}
	}

	/// <summary>
	/// Closes the closed-shop pop-up and gives input back to the page and the footer.
	/// </summary>
	public void OnPopupWornClosedBataBackButtonClicked()
    {
        NGUICamera.eventReceiverMask = (1 << UnityEngine.LayerMask.NameToLayer("Default"));
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        PopupWornClosedBata.SetActive(false);
    }

	/// <summary>
	/// On success the new unit limit goes to the header label and the cached UserDataModel. Either
	/// way the pop-up shows its result view, the overlay is hidden and Escape closes the result.
	/// </summary>
	public void OnReceiveUnitExp( UnitExpRsltRes res )
	{
		if( res.header.IsSuccess() )
		{
			//Analytics
			FlurryManager.Instance.LogEvent("Use Gem to increase Unit Slot");
			
			UnitAfterLabel.GetComponent<UILabel>().text = string.Format(Daldatra.Localization.getText("msg_unit_count_expanded"), System.Environment.NewLine, res.unitExpRslt.afterMaxUnit);
			UnitLabel.text = string.Format( "[ffd11b]{0}[-]",  res.unitExpRslt.afterMaxUnit );			
			
			UserDataModel userModel = DataBase.Instance.GetModel<UserDataModel>();
			if( userModel != null)
			{
				userModel.maxUnit = res.unitExpRslt.afterMaxUnit;
				DataBase.Instance.SetModel<UserDataModel>(userModel);
			}
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
			string errmsg = UILabelUtility.ReplaceNewLine( res.header.errorMessage, "nl" );
			UnitAfterLabel.GetComponent<UILabel>().text = errmsg;
		}
		
		UnitBeforeLabel.SetActive(false);
		UnitAfterLabel.SetActive(true);
		UnitNoButton.SetActive(false);
		UnitYesButton.SetActive(false);
		UnitCloseButton.SetActive(true);
		
		NetUICon.SetNetUIActive(NetUIController.NetUIType.InPageLoading_Type, false);
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnUnitCloseButtonClicked);
	}
	
	/// <summary>
	/// On success the refilled stamina updates the header label and the cached user model, and on
	/// failure the raw error text is shown. No loading overlay is hidden here because
	/// OnEneryYesButtonClicked does not show one.
	/// </summary>
	public void OnReceiveStaminaRec( StaminaRecRsltRes res )
	{
		if( res.header.IsSuccess() )
		{
			//Anlytics
			FlurryManager.Instance.LogEvent("Use Gem to refill energy");
			
			APLabel.text = string.Format("[ffd11b]{0}[-]", res.staminaRecRslt.afterStamina );

			UserDataModel userModel = DataBase.Instance.GetModel<UserDataModel>();
			if( userModel != null)
			{
				userModel.stamina = res.staminaRecRslt.afterStamina;
				DataBase.Instance.SetModel<UserDataModel>(userModel);
			}
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
			EneryAfterLabel.GetComponent<UILabel>().text = res.header.errorMessage;
		}
		
		EneryBeforeLabel.SetActive(false);
		EneryAfterLabel.SetActive(true);
		EneryNoButton.SetActive(false);
		EneryYesButton.SetActive(false);
		EneryCloseButton.SetActive(true);
		
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnEneryCloseButtonClicked);
	}

	/// <summary>
	/// Refetches the shop state. Its response goes to OnReceiveShopTop, which rebuilds every grid.
	/// </summary>
	private void UpdateLabel()
	{
		MsgPackDataAPI ShopTopRequest = MsgPackDataAPI.CreateConnection< ShopTopRes >( "/shop?market=2", OnReceiveShopTop );
		APIManager.Instance.StartConnection( ShopTopRequest );
	}
	
	/// <summary>
	/// A failed request only logs, but the cached model is still read back and the page rebuilt
	/// from it, so the screen shows the last stored state.
	/// </summary>
	private void OnReceiveShopTop( ShopTopRes res )
	{
	    if( res.header.IsSuccess() )
	    {
			DataBase.Instance.SetModel<ShopTopModel> (res.shopTop);
		}
	    else
	    {
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
	    }
		// model
		model = DataBase.Instance.GetModel<ShopTopModel> ();
		
		if ( model != null )
		{
			initPageParam( model );
			ClearGrid();
			CreateStoneGrid ();
			CreateGoldGrid ();
			CreateItemGrid ();
			
			// UIWrapContent.Restart runs on each grid after its children are replaced. Only the
			// stone panel's scrollbars are updated here.
			StoneGrid.GetComponent<UIWrapContent>().Restart();
			GoldGrid.GetComponent<UIWrapContent>().Restart();
			ItemGrid.GetComponent<UIWrapContent>().Restart();

			StoneGrid.transform.parent.gameObject.GetComponent< UIDraggablePanel >().UpdateScrollbars( true );
		}
	}

	/// <summary>
	/// Fills the header from the model. The values are wrapped in NGUI colour markup, so 120 stones
	/// shows as "[ffd11b]120[-]".
	/// </summary>
	private void initPageParam( ShopTopModel model ) {
		UnitLabel.text = string.Format("[ffd11b]{0}[-]", model.maxUnit );
		APLabel.text = string.Format("[ffd11b]{0}[-]", model.stamina );
		SummonStoneLabel.text = string.Format("[ffd11b]{0}[-]", model.summonStoneNum);
		GoldLabel.text = string.Format("[ffd11b]{0}[-]", model.goldNum);
		maxMateriaCnt = model.maxMateria;
		// A local notification covers the missing stamina. staminaMax 50 and stamina 30 gives 20;
		// a full bar removes the notification.
		if (model.staminaMax > model.stamina)
		{
			LocalNotificationUtility.SetStaminaNotification( model.staminaMax - model.stamina );
		}
		else
		{
			LocalNotificationUtility.RemoveStaminaNotification();
		}
		
		// At the cap the expansion button gets its off sprite, and both its handler and its
		// collider are removed. Nothing here turns it back on when the cap is not reached.
		if (model.maxUnit >= model.maxUnitMax )
		{
			BuyUnitButton.transform.Find("Background").gameObject.GetComponent<UISprite>().spriteName = "btn_unit_add_off";
			UnregistUIButton(BuyUnitButton);
			BuyUnitButton.collider.enabled = false;
		}

		if (model.maxMateria >= model.maxMateriaMax )
		{
			BuyMateriaSlotButton.transform.Find("Background").gameObject.GetComponent<UISprite>().spriteName = "btn_materia_add_off";
			UnregistUIButton(BuyMateriaSlotButton);
			BuyMateriaSlotButton.collider.enabled = false;
		}

		//curTime代入
		ShopBaseController.getTimerDateTime = System.DateTime.Now;
	}
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so DetachChildren removes the items from the
	/// grid at once, so a rebuild in the same frame does not also lay out the old children.
	/// </summary>
	private void ClearGrid()
	{
		if ( StoneGrid != null)
		{
			foreach (Transform StoneScrollItem in StoneGrid.transform)
			{
				Destroy(StoneScrollItem.gameObject);
			}
			StoneGrid.transform.DetachChildren();
		}

		if ( GoldGrid != null)
		{
			foreach (Transform GoldScrollItem in GoldGrid.transform)
			{
				Destroy(GoldScrollItem.gameObject);
			}
			GoldGrid.transform.DetachChildren();
		}

		if ( ItemGrid != null)
		{
			foreach (Transform ItemScrollItem in ItemGrid.transform)
			{
				Destroy(ItemScrollItem.gameObject);
			}
			ItemGrid.transform.DetachChildren();
		}
	}

	/// <summary>
	/// Removes the previous item icon so each confirm pop-up holds only the icon it adds.
	/// </summary>
	private void ClearPopup()
	{
		if (ConfirmPurchaseItem != null)
		{
			foreach (Transform Icon in ConfirmPurchaseItem.transform)
			{
				Destroy(Icon.gameObject);
			}
		}
		ConfirmPurchaseItem.transform.DetachChildren();
	}
	
	
	/// <summary>
	/// Stores the age and the check date in PlayerPrefs, saves them to disk and then sends the
	/// range id to the server.
	/// </summary>
	private void SaveAgeVerification()
	{
		PlayerPrefs.SetInt("UserAge", UserAge);
		PlayerPrefs.SetString("LastCheckAgeDate", LastCheckAgeDate.ToLongDateString());
		PlayerPrefs.Save();
		
		SaveAgeVerificationToServer();
	}
	
	/// <summary>
	/// Sends UserRangeId as a query parameter. The empty response is handled by OnReceiveSaveRange.
	/// </summary>
	private void SaveAgeVerificationToServer()
	{
		//年齢の情報生成
		string requestStr = "/UserAgeCertification/execInputAgeRange?id="+UserRangeId;
		MsgPackDataAPI ShopTopRequest = MsgPackDataAPI.CreateConnection< EmptyRes >( requestStr, OnReceiveSaveRange );
		APIManager.Instance.StartConnection( ShopTopRequest );
	}
	
	/// <summary>
	/// Success needs no action. A failure is only logged, and the local copy in PlayerPrefs is
	/// kept.
	/// </summary>
	public void OnReceiveSaveRange( EmptyRes res )
	{
		if( res.header.IsSuccess() )
		{
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}
	
	private void ReadAgeVerification()
	{
		UserAge = PlayerPrefs.GetInt("UserAge", 0);
		DateTime.TryParse(PlayerPrefs.GetString("LastCheckAgeDate","Tuesday, 1 January 2014"), out LastCheckAgeDate );
	}
}
