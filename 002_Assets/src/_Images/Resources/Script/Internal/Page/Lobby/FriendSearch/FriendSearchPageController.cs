/*
 * Drives the friend search page: it wires its buttons to handlers, fills two linked popup lists
 * from the friend search config model, and shows the pending friend application count on a bubble.
 * OnEnable builds the category list and the first value group, then registers OnCategoryChanged so
 * later category picks refill the value list. CategoryList and CatValueList are shared between
 * these two methods and are set in OnEnable before OnCategoryChanged is registered. The notice,
 * list and return buttons switch to other pages through PageSwitchManager.
 */
using UnityEngine;
using System.Collections.Generic;


public class FriendSearchPageController : UIControllerBase {

    #region SerializeField

    [SerializeField]
    public GameObject FriendNoticeButton;

    [SerializeField]
    public GameObject FriendListButton;

    [SerializeField]
    public GameObject KeywordSearchResultButton;

    [SerializeField]
    public GameObject ConditionSearchResultButton;

    [SerializeField]
    public GameObject ReturnButton;

    [SerializeField]
    public UILabel KeywordLabel;

    [SerializeField]
    public UIPopupList CategoryPopupList;

    [SerializeField]
    public UIPopupList ValuePopupList;

    [SerializeField]
    public UILabel LabelFriendNoticeBubble;
    #endregion

    #region Constant

    public const int KEYWORD_SEARCH_CLICKED = 1;

    public const int CONDITION_SEARCH_CLICKED = 2;

    #endregion

    #region Variables

    /// <summary>
    /// Category entries from the config; OnCategoryChanged maps a picked label back to its category
    /// key through this array.
    /// </summary>
    public UserSearchCategoryModel[] CategoryList;

    /// <summary>
    /// Value groups keyed by category; entry 0 seeds the value popup on enable.
    /// </summary>
    public UserSearchValueModel[] CatValueList;

    private FriendSearchConfigModel searchConfig;

  	private FriendApplyCountModel friendApplyCount;
	#endregion

    #region MonoBehaviour

    void Awake() {
        // These method-name strings match the handlers below, so renaming a handler means updating
        // its string here.
        if(FriendNoticeButton != null) RegistUIButton(FriendNoticeButton, "OnFriendNoticeButtonClicked");
        if(FriendListButton != null) RegistUIButton(FriendListButton, "OnFriendListButtonClicked");
        if(KeywordSearchResultButton != null) RegistUIButton(KeywordSearchResultButton, "OnKeywordSearchResultButtonClicked");
        if(ConditionSearchResultButton != null) RegistUIButton(ConditionSearchResultButton, "OnConditionSearchResultButtonClicked");
        if(ReturnButton != null) RegistUIButton(ReturnButton, "OnReturnButtonClicked");
    }

	#endregion

	#region Event Handler
	private void OnEnable(){
		if(CategoryPopupList == null || ValuePopupList == null){
			return;
		}

		// Once both popups hold a selection, re-enabling returns here and keeps the user's picks;
		// the bubble count and the SetAtlasTexture/SetLabelText calls below are then skipped as
		// well.
		if(CategoryPopupList.value != string.Empty && ValuePopupList.value != string.Empty){
			return;
		}

		searchConfig = DataBase.Instance.GetModel<FriendSearchConfigModel>();

		CategoryList = searchConfig.userSearchCategory;
        List<string> catList = new List<string>();

        // Entries with an empty label are left out of the popup; items[0] below needs at least one
        // labeled category.
        foreach(UserSearchCategoryModel catModel in CategoryList) {
            if(catModel.label == string.Empty)
                continue;
            catList.Add(catModel.label);
        }
        CategoryPopupList.items.Clear();
        CategoryPopupList.items = catList;
        CategoryPopupList.value = (CategoryPopupList.items[0]);
        EventDelegate.Add(CategoryPopupList.onChange, OnCategoryChanged);

        CatValueList = searchConfig.userSearchValue;
        // Values start from CatValueList[0], not from a lookup by the selected category; with no
        // value groups the value popup is left unchanged.
        if(CatValueList.Length > 0)
        {
            UserSearchValueListModel[] valueList = CatValueList[0].valueList;
            List<string> valList = new List<string>();
            foreach(UserSearchValueListModel valModel in valueList) {
                if(valModel.label == string.Empty)
                    continue;
                valList.Add(valModel.label);
            }
            ValuePopupList.items.Clear();
            ValuePopupList.items = valList;
            ValuePopupList.value = (ValuePopupList.items[0]);
        }
		
		friendApplyCount = DataBase.Instance.GetModel<FriendApplyCountModel>();
		// Zero hides the bubble's parent object; a count of 3 shows the text "3" through string
		// concatenation.
		if(friendApplyCount.friendApplyCount == 0){
			LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(false);
		}
		else{
			LabelFriendNoticeBubble.text = friendApplyCount.friendApplyCount + string.Empty;
			LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(true);
		}

        SetAtlasTexture (false);
        SetLabelText (false);
    }

    public void OnCategoryChanged() {
        string cat = UIPopupList.current.value;
        string category = string.Empty;
        // Linear match by label; if two entries share a label, the last one's category wins.
        foreach(UserSearchCategoryModel subCatModel in CategoryList) {
            if(subCatModel.label == cat)
                category = subCatModel.category;
        }

        if(category != string.Empty)
        {
            // Each value group whose category matches rewrites the list, so the last match
            // decides; unlike OnEnable, empty labels are kept here, and the first item becomes the
            // new selection.
            foreach(UserSearchValueModel valModel in CatValueList) {
                if(valModel.category == category) {
                    ValuePopupList.items.Clear();
                    foreach(UserSearchValueListModel subValModel in valModel.valueList) {
                        ValuePopupList.items.Add(subValModel.label);
                    }
                    ValuePopupList.value = (ValuePopupList.items[0]);
                }
            }
        }
    }

	public void OnFriendNoticeButtonClicked() {
        // The notice page opens with no transition effect and the list page with a loading effect;
        // both load clean with their own pretask.
        PageSwitchManager.Instance.SwitchPage("friend_notice_page",PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Clean , new FriendNoticePagePretask());
	}

	public void OnFriendListButtonClicked() {
        PageSwitchManager.Instance.SwitchPage("friend_list_page",PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean , new FriendListPagePretask());
	}

    public void OnKeywordSearchResultButtonClicked() {
    }

    public void OnConditionSearchResultButtonClicked() {
    }

    /// <summary>
    /// Same switch as the friend list button, followed by popping the page history.
    /// </summary>
    public void OnReturnButtonClicked() {
        PageSwitchManager.Instance.SwitchPage("friend_list_page",PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean , new FriendListPagePretask());
        PageRoot.PopHistory(true);
    }
	#endregion
}
