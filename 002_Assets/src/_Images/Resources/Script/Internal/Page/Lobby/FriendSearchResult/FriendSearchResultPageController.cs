/*
 * Shows friend search results as a recycled scrolling list and lets the player send a friend
 * request to one of the users. Awake wires the buttons and caches the result array from DataBase.
 * OnEnable rebuilds the list each time the page is shown and again after a request or a sort: it
 * removes old items and creates only as many as fit the visible area plus one, which UIWrapContent
 * then refills through onInitializeScrollItem. A request runs from the item callback to the
 * confirm window, then OK, the server call and OnReceiveFriendActionResult, with _selectedUser
 * carrying the chosen item between these steps. Input is routed by switching the NGUI camera's
 * event mask between the default layer, the popup layer and no layer while popups, requests or the
 * sort page are open.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendSearchResultPageController : UIControllerBase {

    #region SerializeField

    [SerializeField]
    public GameObject FriendSearchButton;

    [SerializeField]
    public GameObject FriendNoticeButton;

    [SerializeField]
    public GameObject FriendListButton;

    [SerializeField]
    public GameObject ReturnButton;

    [SerializeField]
    public GameObject SortButton;

    [SerializeField]
    public GameObject FriendInfoBase;

    [SerializeField]
    public GameObject UserBase;

    [SerializeField]
    public UILabel LabelFriendNoticeBubble;

    [SerializeField]
    public GameObject ConfirmWindow;

    [SerializeField]
    public GameObject OKButton;

    [SerializeField]
    public GameObject CancelButton;

    [SerializeField]
    public GameObject OptionPopup;

    [SerializeField]
    public GameObject InfoPopup;

    [SerializeField]
    public UILabel InfoHint;

    [SerializeField]
    public GameObject FinishInfoButton;

    [SerializeField]
    public UILabel FriendNumLabel;

    [SerializeField]
    public GameObject NotFoundLabel;

    [SerializeField]
    public Camera NGUICamera;

    [SerializeField]
    public UIGrid Grid;

    [SerializeField]
    public GameObject UIGrid;

    [SerializeField]
    public GameObject ScrollPanel;

    [SerializeField]
    public UIPanel scrollPanel;
    #endregion

    #region Variables

    /// <summary>
    /// Item whose request button opened the confirm window; OK and the server reply read its uid,
    /// and Cancel clears it.
    /// </summary>
    private GameObject _selectedUser;

    /// <summary>
    /// Unfiltered result array; its length is what FriendNumLabel shows, even while a sort filter
    /// hides some entries.
    /// </summary>
    private FriendDataModel [] friendList;

    /// <summary>
    /// Array actually shown in the scroll list; sorting replaces it, and OnEnable resets it to the
    /// database array whenever that array is no longer the same reference as friendList.
    /// </summary>
    private FriendDataModel [] filteredList;

    private int friendApplyCount;

    public GameObject SwitchStatusBtn;

    public GameObject SwitchSkillBtn;

    /// <summary>
    /// True from OK until the apply reply arrives, so other code can see that a request is in
    /// flight.
    /// </summary>
    public bool isWorking = false;
    
    /// <summary>
    /// Guards OnSortButtonClicked against opening the sort page twice; OnEscapeCallback and
    /// OnEnable reset it.
    /// </summary>
    private bool sorting = false;

    /// <summary>
    /// Multicast of every created item's SwitchContainer, so a status/skill toggle reaches all
    /// visible items at once.
    /// </summary>
    private event System.Action <string> goSwitchContainer;

    #endregion

    #region MonoBehaviour

    void Awake() {
        RegistUIButton(FriendSearchButton, "OnFriendSearchButtonClicked");
        RegistUIButton(FriendNoticeButton, "OnFriendNoticeButtonClicked");
        RegistUIButton(FriendListButton, "OnFriendListButtonClicked");
        RegistUIButton(ReturnButton, "OnReturnButtonClicked");
        RegistUIButton(FinishInfoButton, "OnFinishInfoButtonClicked");
        RegistUIButton(OKButton, "OnOKButtonClicked");
        RegistUIButton(CancelButton, "OnCancelButtonClicked");
        RegistUIButton(SortButton, "OnSortButtonClicked");
        RegistUIButton(SwitchStatusBtn, "OnSwitchStatusBtnClicked", UIButtonMessage.Trigger.OnClick, 0f);
        RegistUIButton(SwitchSkillBtn, "OnSwitchSkillBtnClicked", UIButtonMessage.Trigger.OnClick, 0f);
        SwitchStatusBtn.SetActive(false);
        // Both fields start as the same array, so the first OnEnable finds no change and keeps
        // them.
        friendList = filteredList = DataBase.Instance.GetModel<FriendDataModel[]>();
    }

    #endregion

    #region Event Handler
    public void OnFriendSearchButtonClicked() {
        if(NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        FriendSearchPopupPageController.PrePageName = "friend_search_result_page";
        PageSwitchManager.Instance.SwitchPage("friend_search_popup_page",PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional , new FriendSearchPagePretask());
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

	public void OnFriendNoticeButtonClicked() {
        PageSwitchManager.Instance.SwitchPage("friend_notice_page",PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Clean , new FriendNoticePagePretask());
        PageRoot.ClearHistory(true);
	}

	public void OnFriendListButtonClicked() {
        PageSwitchManager.Instance.SwitchPage("friend_list_page",PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean , new FriendListPagePretask());
        PageRoot.ClearHistory(true);
	}

    public void OnReturnButtonClicked() {
        PageSwitchManager.Instance.SwitchPage("friend_search_popup_page",PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean , new FriendSearchPagePretask());
    }

    /// <summary>
    /// The template item stays hidden; only its clones made in CreateScrollItem are shown.
    /// </summary>
    private void Start() {
        FriendInfoBase.SetActive(false);
    }
    private void OnEnable() {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);

        sorting = false;

        // Escape on this page leads to the friend list page until a popup registers its own
        // handler.
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnFriendListButtonClicked);
        ConfirmWindow.SetActive(false);
        NotFoundLabel.SetActive(false);

        UserDataModel userData = DataBase.Instance.GetModel<UserDataModel>();

        if (FriendInfoBase == null || userData == null)
        {
            return;
        }

        // Grid and drag position are reset before rebuilding, so a shorter list does not stay
        // scrolled past its end.
        Grid.Reposition();
        Grid.transform.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();

        // Handlers of the items destroyed below are dropped first, so toggles never reach
        // destroyed objects; CreateScrollItem adds the new ones back.
        goSwitchContainer = null;
        // Every sibling of the template under its parent is removed; the template itself is kept
        // for cloning.
        foreach(Transform friendObj in FriendInfoBase.transform.parent) {
            if(friendObj.gameObject != FriendInfoBase) {
                friendObj.gameObject.SetActive(false);
                Destroy(friendObj.gameObject);
            }
        }

        friendApplyCount = DataBase.Instance.GetModel<FriendListModel>().friendApplyCount;

        if(friendApplyCount == 0)
        {
            LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            LabelFriendNoticeBubble.text = friendApplyCount.ToString();
            LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(true);
        }

        var datas = DataBase.Instance.GetModel<FriendDataModel[]>();
        // A new array from the database drops any sort filter; if the reference is unchanged, the
        // sorted filteredList survives the rebuild.
        if(datas != friendList) friendList = filteredList = datas;

        if(filteredList == null || filteredList.Length <= 0) {
            NotFoundLabel.SetActive(true);
            FriendNumLabel.text = "0";
            return ;
        }

        // Count label uses friendList, not filteredList.
        FriendNumLabel.text = friendList == null ? "0" : friendList.Length.ToString();

        UIWrapContent wrapContent = this.UIGrid.GetComponent<UIWrapContent>();
        // Items needed to cover the clip height plus one spare for recycling; for example a clip
        // height of 600 and a cell height of 140 give ceil(4.29) = 5, plus 1 = 6.
        wrapContent.maxVisibleCount = (int) System.Math.Ceiling(scrollPanel.clipRange.w / Grid.cellHeight) + 1;
        int count = wrapContent.maxVisibleCount;
        
        wrapContent.maxCount = filteredList.Length;
        wrapContent.onInitializeItem = onInitializeScrollItem;
        int idx = 0;

        // Entries with uid 0 or marked disabled get no item, and idx only grows when an item is
        // made, so the n-th item made is filled from filteredList[n] by onInitializeScrollItem.
        foreach(var data in filteredList) {
            if(idx >= count) break;
            if(data.userData.uid == 0 || data.isDisable) continue;
            GameObject obj = CreateScrollItem();
            onInitializeScrollItem(obj, -1, idx++);
        }
        
        Grid.Reposition();
        wrapContent.Restart();

        // The wrap content is restarted again one frame later, after the new children have been
        // laid out.
        CoroutineUtility.Instance.WaitOneFrame(() => {
            wrapContent.Restart();
        });

        SetAtlasTexture (false);
        SetLabelText (false);
    }
    /// <summary>
    /// Clones the hidden template under UIGrid and subscribes this page to the item's request
    /// button and to status/skill switching.
    /// </summary>
    public GameObject CreateScrollItem() {
        GameObject obj = NGUITools.AddChild(UIGrid, FriendInfoBase);
        FriendSearchResultBaseController controller = obj.GetComponent<FriendSearchResultBaseController>();
        controller.OnFriendRequestCb += OnRequestButtonClicked;
        controller.isShowTexture = true;
        goSwitchContainer += controller.SwitchContainer;
        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Shows the confirm window and limits input to the 2dPOPUP layer, so the list behind it cannot
    /// be tapped; Escape now cancels the request.
    /// </summary>
    public void OnRequestButtonClicked(GameObject sender) {
        if(ConfirmWindow != null) {
            ConfirmWindow.SetActive(true);
            RegistNativeButton(this.ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnCancelButtonClicked);
            // A null sender keeps the earlier selection.
            if(sender != null) _selectedUser = sender;
        }
        if(NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));                
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    public void OnFinishInfoButtonClicked() {
        CloseInfoPopupWindow();
    }

    /// <summary>
    /// Closes the confirm window without a request and restores the page's Escape handler, the
    /// default input layer and the footer layer.
    /// </summary>
    public void OnCancelButtonClicked() {
        if(ConfirmWindow != null) {
            ConfirmWindow.SetActive(false);
            _selectedUser = null;
            RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnFriendListButtonClicked);
        }
        if(NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));                
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Sends an apply request for the selected user's uid; a uid of 0 or a missing controller sends
    /// nothing.
    /// </summary>
    public void OnOKButtonClicked() {
        if(ConfirmWindow != null) {
            isWorking = true;
            ConfirmWindow.SetActive(false);
            RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnFriendListButtonClicked);

            if(Grid != null) {
                FriendSearchResultBaseController selectedController = _selectedUser.GetComponent<FriendSearchResultBaseController>();
                int UID = 0;
                if(selectedController != null) {
                    UID = selectedController.FriendData.userData.uid;
                }
                if(UID > 0) {
                    NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
                    // The uid is passed as a query parameter, and the reply goes to
                    // OnReceiveFriendActionResult.
                    var connection = MsgPackDataAPI.CreateConnection<FriendListRes> ("/friend/apply_friend?friend_uid="+UID, OnReceiveFriendActionResult);
                    Singleton<BasicConnectionUtility> 
                        .Instance.StartConnection (connection, null, 
                                PageSwitchManager.Effect.InPageLoading);
                }
            }
        }
        if(NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));                
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }
    #endregion

    #region API

    /// <summary>
    /// On success, stores the new applying list and count, removes the applied user from both
    /// arrays, writes friendList back to the database and rebuilds the page through OnEnable, which
    /// also refreshes the notice bubble.
    /// </summary>
    public void OnReceiveFriendActionResult(FriendListRes res) {
        if(res.header.IsSuccess()) {
            DataBase.Instance.GetModel<FriendListModel>().applyingFriendList = res.applyingFriendList;
            DataBase.Instance.GetModel<FriendListModel>().friendApplyCount = res.friendApplyCount;
            FriendSearchResultBaseController selectedController = _selectedUser.GetComponent<FriendSearchResultBaseController>();
            friendList = removeUid(friendList, selectedController.FriendData.userData.uid);
            filteredList = removeUid(filteredList, selectedController.FriendData.userData.uid);
            DataBase.Instance.SetModel<FriendDataModel[]>(friendList);
            if(NGUICamera != null)
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);                
            OnEnable();
        }
        else {
            // On failure, the server message is shown in the info popup and the list is left
            // unchanged.
            Debug.LogWarning("server error: ["+res.header.status+"]" + res.header.errorMessage);
            ShowInfoPopupWindow(res.header.errorMessage);            
        }
        // Cleared on both outcomes.
        isWorking = false;
    }

    /// <summary>
    /// Returns a new array without every entry with the given uid, keeping order; for example uids
    /// [5, 9, 5, 3] with uid 5 give [9, 3], and a uid that is not present gives an equal-length
    /// copy.
    /// </summary>
    private FriendDataModel [] removeUid(FriendDataModel [] friends, int uid) {
        var newFriends = new List<FriendDataModel>();

        foreach(var friend in friends) {
            if(friend.userData.uid != uid) newFriends.Add(friend);
        }

        return newFriends.ToArray();
    }

    /// <summary>
    /// Fetches only the applying list and stores it in FriendListModel on success; the shown list
    /// and the count are not touched.
    /// </summary>
    private void getFriendApplyingListAgain() {
        var connection = MsgPackDataAPI.CreateConnection<ApplyingFriendListRes>("/friend/getApplying", onReceiveApplyingFriendAgain);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(connection, null, PageSwitchManager.Effect.None);
    }

    public void onReceiveApplyingFriendAgain(ApplyingFriendListRes res) {
        if (res.header.IsSuccess())
        {
            DataBase.Instance.GetModel<FriendListModel>().applyingFriendList = res.applyingFriendList;
        }
        else {
            Debug.LogWarning("server error: ["+res.header.status+"]" + res.header.errorMessage);
        }
    }
    #endregion

	#region Link Differrent Page

	/// <summary>
	/// Reuses ConfirmWindow as the container, swapping OptionPopup for InfoPopup; if any of the
	/// three is missing, nothing is shown.
	/// </summary>
	private void ShowInfoPopupWindow(string message){
		if(ConfirmWindow != null && OptionPopup != null && InfoPopup != null){
			ConfirmWindow.SetActive(true);
			OptionPopup.SetActive(false);
			InfoPopup.SetActive(true);
			RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnFinishInfoButtonClicked);
			InfoHint.text = message;
            if(NGUICamera != null)
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));                
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		}
	}

	/// <summary>
	/// Reverses ShowInfoPopupWindow and gives Escape and input back to the page.
	/// </summary>
	private void CloseInfoPopupWindow(){
		if(ConfirmWindow != null && OptionPopup != null && InfoPopup != null){
			ConfirmWindow.SetActive(false);
			OptionPopup.SetActive(true);
			InfoPopup.SetActive(false);
			RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnFriendListButtonClicked);
            if(NGUICamera != null)
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);                
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		}
	}

    #endregion

    #region Sort Page

    /// <summary>
    /// Blocks input on this page, makes sure a UnitSortIndicatorModel exists with its indicator
    /// turned off, and opens the sort page on top of this one.
    /// </summary>
    public void OnSortButtonClicked() {
        if(sorting)
            return;
        sorting = true;
        if(NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);                
        UnitSortIndicatorModel model = DataBase.Instance.GetModel<UnitSortIndicatorModel>();
        if(model == null) model = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;
        model.unitSortIndicator = false;
        DataBase.Instance.SetModel<UnitSortIndicatorModel>(model);
        PageSwitchManager.Instance.SwitchPage("friend_search_result_unit_sort_page",PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional , new UnitSortPageAtlasDLPrerask());
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        // The sort page posts this notice on Escape, which gives input and the Escape handler back
        // to this page.
        EventNoticeCenter.Instance.AddObserver(this,OnEscapeCallback, "EventNoticeNativeEscapeCallbackFromUnitSortPage");
    }

    private void OnEscapeCallback() {
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnFriendListButtonClicked);
        sorting = false;
        if(NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);                
    }

    /// <summary>
    /// param must be an int array of at least two settings; sorting always starts from the database
    /// array, not from the current filteredList, and OnEnable then redraws.
    /// </summary>
    public void ExecuteFriendSortMessage(object param) {
        int [] setting = (int []) param;
        FriendDataModel [] datas = DataBase.Instance.GetModel<FriendDataModel[]>();
        filteredList = UIFriendSortUtility.SortAndFilter(datas, setting[0], setting[1]);
        OnEnable();
    }
    #endregion

    #region Handle Switch btn

    /// <summary>
    /// Awake hides the status button, so the two buttons swap visibility on each toggle and tell
    /// every item which view to show.
    /// </summary>
    void OnSwitchStatusBtnClicked() {
        SwitchStatusBtn.SetActive(false);
        SwitchSkillBtn.SetActive(true);
        if(goSwitchContainer != null) goSwitchContainer("status");
    }

    void OnSwitchSkillBtnClicked() {
        SwitchSkillBtn.SetActive(false);
        SwitchStatusBtn.SetActive(true);
        if(goSwitchContainer != null) goSwitchContainer("skill");        
    }

    #endregion

    #region Handle ScrollView Item

    /// <summary>
    /// UIWrapContent callback: nextIndex indexes filteredList and index is not used; OnEnable
    /// passes -1 for it when making the first items.
    /// </summary>
    void onInitializeScrollItem(GameObject go, int index, int nextIndex) {
        if(go == null) return;
        FriendSearchResultBaseController controller = go.GetComponent<FriendSearchResultBaseController>();
        if(controller != null)
        {
            FriendDataModel friend = filteredList[nextIndex];
            controller.FriendData = friend;
            controller.Init();
        }
    }

    #endregion
}
