/*
 * Drives a friend search popup with two modes: a keyword search checked against the label's
 * starting text and the player's own uid, and a condition search picked from two NGUI scroll
 * grids. Enabling the popup fills the category grid from FriendSearchConfigModel. Each time the
 * category scroller settles, the value grid is rebuilt from the matching value entry. The back and
 * search buttons play the SortGroup's off animation and then switch to the page from PageRoot's
 * history. The search button also broadcasts the centered grid items as parsed numbers, while the
 * result buttons open the result page through FriendSearchResultPagePretask.
 */
using UnityEngine;

public class FriendSearchPopupPageController : UIControllerBase
{
	/// <summary>
	/// Mode code passed with this controller to FriendSearchResultPagePretask, so the result page
	/// can tell which button started the search.
	/// </summary>
	public const int KEYWORD_SEARCH_CLICKED = 1;
	public const int CONDITION_SEARCH_CLICKED = 2;
	
    public GameObject Page;
    public Camera NGUICamera;
    public GameObject SortGroup;
    public GameObject BackButton;
    public GameObject SearchButton;
    public string animation_on_name;
    public string animation_off_name;
    public UIGrid UIGridCategory;
    public UIGrid UIGridValue;
    public GameObject ValueBase;

    public UILabel KeywordLabel;
    /// <summary>
    /// Keyword label text captured in Awake; while the label still shows this text, the keyword
    /// search treats the field as empty and shows the error popup.
    /// </summary>
    private string _defaultKeywordStr;

    // search button
    public GameObject KeywordSearchResultButton;
    public GameObject ConditionSearchResultButton;

    public static string PrePageName;

    /// <summary>
    /// Read from the database on each enable; CategoryList and CatValueList are taken from it and
    /// decide what the two grids show.
    /// </summary>
    private FriendSearchConfigModel searchConfig;
    public UserSearchCategoryModel[] CategoryList;
    public UserSearchValueModel[] CatValueList;
    /// <summary>
    /// Centering helpers of the two grids, cached on the first enable that has both grids, which is
    /// also the only time their onFinished callbacks are assigned.
    /// </summary>
    private CustomUICenterOnChild CategoryUICOC;
    private CustomUICenterOnChild ValueUICOC;
    /// <summary>
    /// Last category object applied; OnCategorySelected compares the centered object against it so
    /// settling again on the same item does not rebuild the value grid.
    /// </summary>
    private GameObject CurrentCategoryItem;
    public string CurrentCategoryLabel;
    private GameObject CurrentValueItem;
    public string CurrentValueLabel;

    /// <summary>
    /// Set in OnEnable to the first category child; used as the selection when the scroller settles
    /// on a hidden child.
    /// </summary>
    private GameObject FirstCategoryItem;
    private GameObject FirstValueItem;

    public GameObject ErrorPopup;
    public UILabel ErrorMessLabel;
    public GameObject ErrorPopupBackBtn;
    /// <summary>
    /// Set when a result-page switch starts and cleared only in OnEnable, so further taps on either
    /// result button are ignored until the popup is enabled again.
    /// </summary>
    private bool _isSearching = false;
    protected void Awake(){

        if( BackButton != null ) {
            RegistUIButton( BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        
        if( SearchButton != null ) {
            RegistUIButton( SearchButton, "OnSearchButtonClicked", UIButtonMessage.Trigger.OnClick );
        }

        if ( KeywordSearchResultButton != null ) {
        	RegistUIButton( KeywordSearchResultButton, "OnKeywordSearchResultButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01" );
		}

        if ( ConditionSearchResultButton != null ) {
        	RegistUIButton( ConditionSearchResultButton, "OnConditionSearchResultButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01" );
		}

        // The label's text is captured here, before any input, so the keyword search can later
        // tell whether it was changed.
        if (KeywordLabel != null) {
            _defaultKeywordStr = KeywordLabel.text;
        }
        
        if( ErrorPopupBackBtn != null ){
            RegistUIButton( ErrorPopupBackBtn, "OnErrorPopupBackBtnClicked", UIButtonMessage.Trigger.OnClick );
        }
    }

    protected void Start(){
    }

    protected void OnEnable(){
        SetAtlasTexture(false);
        SetLabelText(false);
        // The SortGroup background texture is reached by a fixed path under this object's parent.
        var sortPanel = transform.parent.Find("Camera/Anchor_Top/SortGroup/Panel/Sprite_BG_Paper").gameObject;
        var texture = sortPanel.GetComponent<UITexture>();

        string localeLang = Daldatra.Localization.getLanguageCode();
        // The Japanese language code is mapped to "en", so "ja" loads friend_search_bg2_en; any
        // other code loads friend_search_bg2_ followed by that code.
        if( localeLang == "ja" ) {
            localeLang = "en";
        }
        texture.mainTexture = Resources.Load<Texture>("Img/friend_search_bg2_"+localeLang);

		// Escape goes to OnBackButtonClicked; the error popup takes Escape over while shown and
		// OnErrorPopupBackBtnClicked hands it back here.
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, new System.Action(OnBackButtonClicked));
		
		_isSearching = false;
		
        if( NGUICamera != null ) {
            // Only the 2D popup layer receives input while the popup is open; the back button sets
            // LAYER_NONE and the error popup switches to LAYER_2DCOMMON.
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
        }
        
        // Without both grids the rest of the setup is skipped, so no config lists are loaded.
        if(UIGridCategory == null || UIGridValue == null){return;}
        if(CategoryUICOC == null )
        {
          	CategoryUICOC = UIGridCategory.gameObject.GetComponent<CustomUICenterOnChild>(); 
          	CategoryUICOC.onFinished = OnCategorySelected;
        }
        if(ValueUICOC == null )
        {
          	ValueUICOC = UIGridValue.gameObject.GetComponent<CustomUICenterOnChild>(); 
          	ValueUICOC.onFinished = OnValueSelected;
        }
        
        
        searchConfig = Singleton<DataBase>.Instance.GetModel<FriendSearchConfigModel>();
        if(searchConfig != null)
        {
	        CategoryList = searchConfig.userSearchCategory;
		    // Category children are matched to CategoryList by position: with 5 children and 3
		    // categories, children 0 to 2 are shown with labels and children 3 and 4 are hidden.
		    int i = 0;
		    foreach(Transform child in UIGridCategory.transform)
		    {
		            if(i < CategoryList.Length)
		            {
			            child.gameObject.SetActive( true );
			            child.GetComponentInChildren<UILabel>().text = CategoryList[i].label;
			            if(i==0){FirstCategoryItem = child.gameObject;}
		            }
		            else
		            {
			            child.gameObject.SetActive( false );
		            }
		            i++;
		    }
		    // Layout is requested before the scroller is recentered on index 0.
		    UIGridCategory.repositionNow = true;
		    
		    if( CategoryUICOC != null )
		    {
		    	CategoryUICOC.Recenter(0);
		    }
		}
		if(searchConfig != null)
        {
        	CatValueList = searchConfig.userSearchValue;
        }



    }
    
    private void OnCategorySelected()
    {
    	// The body runs one frame later through CoroutineUtility, so it reads centeredObject as it
    	// stands after that frame.
    	Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(1, () => {
		    if(CurrentCategoryItem != CategoryUICOC.centeredObject)
		    {
		        foreach(Transform child in UIGridValue.transform)
		        {
			            // Old value entries are removed before the entries for the new category
			            // are added.
			            Destroy(child.gameObject);
		        }
		        // If the scroller settled on a hidden child, the first category is used instead.
		        if(!CategoryUICOC.centeredObject.activeSelf)
		        {
			        CurrentCategoryItem = FirstCategoryItem;
		        }
		        else
		        {
		        	CurrentCategoryItem = CategoryUICOC.centeredObject;
		        }
		        CurrentCategoryItem.SetActive( true );
		        UILabel label = CurrentCategoryItem.GetComponentInChildren<UILabel>();
		        CurrentCategoryLabel = label.text;
		        string category = string.Empty;
		        // The category key is found by matching the display label; if several match, the
		        // last one wins, and if none matches, category stays empty and no value entries
		        // are added.
		        foreach(UserSearchCategoryModel catModel in CategoryList)
		        {
			        if(catModel.label == CurrentCategoryLabel)
			        {
			            category = catModel.category;
			        }
		        }
		        
		        if(category != string.Empty)
		        {
			        // Only the first value model with the matching category fills the grid, one
			        // ValueBase copy per entry with its label on child 0; the break ends the
			        // search there.
			        foreach(UserSearchValueModel valModel in CatValueList)
			        {
			            if(valModel.category == category)
			            {
			                foreach(UserSearchValueListModel val in valModel.valueList)
			                {
					            GameObject valChild = NGUITools.AddChild(UIGridValue.gameObject, ValueBase);
					            UILabel valLabel = valChild.transform.GetChild(0).GetComponent<UILabel>();
					            valLabel.text = val.label;
					            valChild.SetActive( true );
			                }
			                UIGridValue.repositionNow = true;
			                if( ValueUICOC != null )
						    {
						    	// After recentering, the centered value and its label become the
						    	// current selection used by the condition search.
						    	ValueUICOC.Recenter(0);
							    CurrentValueItem = ValueUICOC.centeredObject;
							    CurrentValueItem.SetActive( true );
							    CurrentValueLabel = CurrentValueItem.gameObject.GetComponentInChildren<UILabel>().text;
						    }
			                break;
			            }
			        }
		        }
			}
		
		});
    }
    
    private void OnValueSelected()
    {
    	// Same one-frame delay as OnCategorySelected; the current value changes only when the
    	// centered object differs from it.
    	Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(1, () => {
		    if((ValueUICOC != null) && (CurrentValueItem != ValueUICOC.centeredObject))
		    {
		    	if(!ValueUICOC.centeredObject.activeSelf)
		    	{
			    	CurrentValueItem = FirstValueItem;
		    	}
		    	else
		    	{
		    		CurrentValueItem = ValueUICOC.centeredObject;
		    	}
			    CurrentValueItem.SetActive( true );
			    UILabel label = CurrentValueItem.GetComponentInChildren<UILabel>();
		        CurrentValueLabel = label.text;
		    }
		});
    }

    protected void OnDisable () {
    }
    
    /// <summary>
    /// Input is cut off first, and only a SortGroup clip named animation_off_name leads to the page
    /// switch; with no such clip nothing else happens.
    /// </summary>
    public void OnBackButtonClicked() {
        if( NGUICamera != null ) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        }
        foreach( AnimationState anim in SortGroup.animation )
        {
        	if(anim.name == animation_off_name)
        	{
        		SortGroup.animation.Play(animation_off_name);
    	        if(Singleton<CoroutineUtility>.Instance != null)
    	        {
				    //strPage 존재여부
    	        	string page = PageRoot.PopHistory(false);
				    if(!string.IsNullOrEmpty(page))
				    {
		        		Singleton<CoroutineUtility>.Instance.WaitAndExecute(anim.length, 
			            () => {
							Singleton<PageSwitchManager>.Instance.SwitchPage( page, PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, null, null );
							PageRoot.PopHistory(true);
			            });
				    }
		        }
		        break;
        	}
        }
    }
    
    public void OnSearchButtonClicked() {
		// Follows the same animation and history path as the back button, but leaves the input
		// mask unchanged.
		foreach( AnimationState anim in SortGroup.animation )
        {
        	if(anim.name == animation_off_name)
        	{
	            SortGroup.animation.Play(animation_off_name);
	            if(Singleton<CoroutineUtility>.Instance != null)
	            {
				    //strPage 존재여부
	            	string page = PageRoot.PopHistory(false);
					if(!string.IsNullOrEmpty(page))
					{
		            	Singleton<CoroutineUtility>.Instance.WaitAndExecute(anim.length,
						() => {
							Singleton<PageSwitchManager>.Instance.SwitchPage( page, PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, null, null );
							PageRoot.PopHistory(true);
				            
				            // After the page switch, the centered category and value numbers are
				            // sent as {category, value} to every receiver under the page's parent;
				            // DontRequireReceiver means having no handler is not an error.
				            int battle_type = getSelectedBattleType(true);
				            int ai_type = getSelectedBattleType(false);
				            
				            int[] battleTypeAndAiType = { battle_type, ai_type };
				            
							Page.transform.parent.BroadcastMessage( "ExecuteSortMessage", battleTypeAndAiType, SendMessageOptions.DontRequireReceiver );
						});
					}
	            }
	            break;
        	}
        }
    }
    
    /// <summary>
    /// Takes the name of the centered object in the category grid (true) or value grid (false),
    /// drops its first six characters and parses the rest: a name ending in "3" after six
    /// characters returns 3, and a non-numeric tail returns 0 after a warning.
    /// </summary>
    private int getSelectedBattleType(bool battleType)
    {
        int intWorld;
        
        string datatmp = battleType == true ? 
        UIGridCategory.GetComponent<CustomUICenterOnChild>().centeredObject.gameObject.name.Substring(6) 
        : UIGridValue.GetComponent<CustomUICenterOnChild>().centeredObject.gameObject.name.Substring(6);
        
        bool result_int = int.TryParse(datatmp, out intWorld);
        if(!result_int)
        {
        	Debug.LogWarning("getSelectedBattleType : "+intWorld+" unvalid game object name");
            intWorld = 0;
        }
        
        return intWorld;
    }

    public void OnKeywordSearchResultButtonClicked() {
    	if (_isSearching) return;
		
		// The two error cases are an unchanged label and the player's own uid as a decimal string;
		// each shows the error popup, gives it Escape and moves input to LAYER_2DCOMMON.
		if (_defaultKeywordStr == KeywordLabel.text) {
    		ErrorMessLabel.text = Daldatra.Localization.getText("msg_enter_keyword");
            ErrorPopup.SetActive( true );
            RegistNativeButton(ErrorPopup, NativeButtonUtility.buttonType.Escape, new System.Action(OnErrorPopupBackBtnClicked));
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DCOMMON);
    	}
    	else {
    		UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
    		if (userData.uid.ToString() == KeywordLabel.text) {
    			ErrorMessLabel.text = Daldatra.Localization.getText("msg_id_unsearchable");
	            ErrorPopup.SetActive( true );
	            RegistNativeButton(ErrorPopup, NativeButtonUtility.buttonType.Escape, new System.Action(OnErrorPopupBackBtnClicked));
	            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DCOMMON);
    		}
    		else {
				// The flag is set before switching, so a second tap during loading is ignored.
				_isSearching = true;
				Singleton<PageSwitchManager>.Instance.SwitchPage( "friend_search_result_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Reload, new FriendSearchResultPagePretask(this, KEYWORD_SEARCH_CLICKED), null );
				PageRoot.PopHistory(true);
    		}
    	}
	}

    public void OnConditionSearchResultButtonClicked() {
    	if (_isSearching) return;
    	
		// If no value is centered, the grid is recentered on index 0; otherwise CurrentValueLabel
		// keeps what OnValueSelected last set.
		CurrentValueItem = ValueUICOC.centeredObject;
		if(CurrentValueItem == null)
		{
			ValueUICOC.Recenter(0);
			CurrentValueItem = ValueUICOC.centeredObject;
			CurrentValueItem.SetActive( true );
			CurrentValueLabel = CurrentValueItem.gameObject.GetComponentInChildren<UILabel>().text;
		}

		_isSearching = true;
		Singleton<PageSwitchManager>.Instance.SwitchPage( "friend_search_result_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Reload, new FriendSearchResultPagePretask(this, CONDITION_SEARCH_CLICKED), null );
        PageRoot.PopHistory(true);
	}

    // error popup close button ==================================================================
    private void OnErrorPopupBackBtnClicked() {
        // Reverses the error popup setup: the message is cleared, the popup hidden, Escape
        // returned to OnBackButtonClicked and input restored to LAYER_2DPOPUP.
        ErrorMessLabel.text = string.Empty;
        ErrorPopup.SetActive(false);
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, new System.Action(OnBackButtonClicked));
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
    }
}
