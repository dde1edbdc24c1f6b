/*
 * Builds and drives a friend list screen from the FriendListModel held in the DataBase. On enable
 * it clears the scroll grid and clones a template row for each slot that can be seen, and a
 * UIWrapContent then refills those rows through onInitializeScrollItem as the list scrolls.
 * Buttons registered in Awake open the search, notice and sort pages, confirm friend removal, and
 * switch all rows between status and skill views through the GoSwitchContainer event that each
 * created row subscribes to. A successful removal reply replaces the model's list and rebuilds the
 * screen by calling OnEnable again. Each popup or page switch narrows the NGUI camera's event
 * receiver mask and moves the footer menu layer, and closing it puts both back.
 */
using UnityEngine;
using System;

public class FriendListPageController : UIControllerBase
{
    /// <summary>
    /// Template row: CreateScrollItem clones it, refreshList never destroys it, and OnEnable does
    /// nothing while it is unassigned.
    /// </summary>
    public GameObject FriendInfoBase;
    public GameObject FriendSearchButton;
    public GameObject FriendNoticeButton;
    public UILabel LabelFriendNoticeBubble;
    public GameObject SortButton;
    public GameObject ConfirmWindow;
    public GameObject OKButton;
    public GameObject CancelButton;
    public GameObject OptionPopup;
    public GameObject InfoPopup;
    public UILabel InfoHint;
    public UILabel FriendNumLabel;
    public GameObject FinishInfoButton;
    public Camera NGUICamera;
    public UIGrid Grid;
    public GameObject UIGrid;
    public GameObject ScrollPanel;
    public UIPanel scrollPanel;
    public GameObject NonFriendLabel;

    /// <summary>
    /// Row whose remove button was pressed last; OnOKButtonClicked reads the friend's uid from it.
    /// </summary>
    private GameObject selectedFriend;
    /// <summary>
    /// Array taken from the model in refreshList; setFriendNumLabel counts from it.
    /// </summary>
    private FriendDataModel[] friendList;
    public GameObject SwitchStatusBtn;
    public GameObject SwitchSkillBtn;

    /// <summary>
    /// Every row made by CreateScrollItem adds its SwitchContainer here; refreshList resets it to
    /// null before making new rows, so rows from an earlier build stop receiving.
    /// </summary>
    private event Action<string> GoSwitchContainer;



    /// <summary>
    /// Keeps the sort page from opening twice; OnEscapeCallback and OnEnable clear it.
    /// </summary>
    private bool sortPopup = false;
    private UnitSortPageController unitSortController;


    void Awake()
    {
        RegistUIButton(this.FriendSearchButton, "OnFriendSearchButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        RegistUIButton(this.FriendNoticeButton, "OnFriendNoticeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        RegistUIButton(this.OKButton, "OnOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        RegistUIButton(this.CancelButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        RegistUIButton(this.FinishInfoButton, "OnFinishInfoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        RegistUIButton(this.SortButton, "OnSortButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        RegistUIButton(this.SwitchStatusBtn, "OnSwitchStatusBtnClicked", UIButtonMessage.Trigger.OnClick, 0f);
        RegistUIButton(this.SwitchSkillBtn, "OnSwitchSkillBtnClicked", UIButtonMessage.Trigger.OnClick, 0f);
        // The status switch starts hidden; the two switch handlers later swap the buttons so one
        // of them shows at a time.
        SwitchStatusBtn.SetActive(false);
    }

    void OnEnable()
    {
        if (this.FriendInfoBase == null)
        {
            return;
        }
        // OnEnable also runs after a server reply and after sorting, so it acts as the full
        // refresh of the screen.
        sortPopup = false;
        ConfirmWindow.SetActive(false);
        refreshList();
        SetAtlasTexture();
        SetLabelText();
    }

    private void refreshList()
    {
        this.Grid.Reposition();
        this.Grid.transform.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();

        // Unity's Destroy takes effect only at the end of the frame, so each old row is
        // deactivated first to hide it at once.
        foreach (Transform t in Grid.gameObject.transform)
        {
            if (t.gameObject != FriendInfoBase)
            {
                t.gameObject.SetActive(false);
                GameObject.Destroy(t.gameObject);
            }
        }

        var f = Singleton<DataBase>.Instance.GetModel<FriendListModel>();
        this.friendList = f.friendList;

        // The bubble shows the number of pending friend requests; its parent is hidden when that
        // number is zero.
        if (f.friendApplyCount == 0)
        {
            this.LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            this.LabelFriendNoticeBubble.text = f.friendApplyCount.ToString();
            this.LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(true);
        }

        this.setFriendNumLabel();

        // An empty array shows the no-friend label and leaves the wrap content unchanged.
        if (this.friendList.Length <= 0)
        {
            this.NonFriendLabel.SetActive(true);
            return;
        }
        this.NonFriendLabel.SetActive(false);

        UIWrapContent wrapContent = this.UIGrid.GetComponent<UIWrapContent>();
        // One more row than fits in the clip height covers a row cut off while scrolling: a 600
        // high clip with 120 high cells gives ceil(5) + 1 = 6 rows, and a 650 high clip gives
        // ceil(5.42) + 1 = 7.
        wrapContent.maxVisibleCount = (int)Math.Ceiling(this.scrollPanel.clipRange.w / this.Grid.cellHeight) + 1;

        int maxVisibleCount = wrapContent.maxVisibleCount;
        wrapContent.maxCount = f.FriendListVisibleLength;
        wrapContent.onInitializeItem = onInitializeScrollItem;
        this.GoSwitchContainer = null;
        int visibleIndex = 0;
        // At most maxVisibleCount rows are made, and entries with uid 0, disabled entries or ones
        // whose leader unit is not visible are skipped. Row k is filled from GetVisibleItem(k),
        // not from the entry that produced it. For example, with three entries where the second is
        // disabled, rows 0 and 1 get visible items 0 and 1.
        foreach (FriendDataModel friend in friendList)
        {
            if (visibleIndex >= maxVisibleCount)
            {
                break;
            }
            if (friend.userData.uid == 0 || friend.isDisable || friend.leaderUnitData.isVisible == false)
            {
                continue;
            }
            GameObject go = CreateScrollItem();
            onInitializeScrollItem(go, -1, visibleIndex);
            visibleIndex++;
        }

        this.Grid.Reposition();
        wrapContent.Restart();

        // The restart is repeated one frame later, after the old rows' Destroy has taken effect.
        Singleton<CoroutineUtility>.Instance.WaitOneFrame(
            () =>
            {
                wrapContent.Restart();
            }
        );
    }

    /// <summary>
    /// GameObject生成
    /// </summary>
    public GameObject CreateScrollItem()
    {
        // NGUITools.AddChild parents the clone under the grid; the clone then reports removal
        // presses to onUnFriendButtonClicked and joins GoSwitchContainer.
        GameObject go = NGUITools.AddChild(this.Grid.gameObject, this.FriendInfoBase);
        FriendListBaseController baseController = go.GetComponent<FriendListBaseController>();
        baseController.onFriendCancelCb += onUnFriendButtonClicked;
        baseController.isShowTexture = true;
        GoSwitchContainer += baseController.SwitchContainer;

        go.SetActive(true);
        return go;
    }


    public void OnFriendSearchButtonClicked()
    {
        if (this.NGUICamera != null)
        {
            // Setting the mask to LAYER_NONE stops input on this screen while the search popup is
            // loaded on top of it.
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }

        FriendSearchPopupPageController.PrePageName = "friend_list_page";
        Singleton<PageSwitchManager>.Instance.SwitchPage(
            "friend_search_popup_page",
            PageSwitchManager.Effect.None,
            PageSwitchManager.LoadType.Additional,
            new FriendSearchPagePretask()
        );

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    public void OnFriendNoticeButtonClicked()
    {
        
        // The notice page replaces this one with a clean load, and the page history is cleared
        // after the switch.
        Singleton<PageSwitchManager>.Instance.SwitchPage(
            "friend_notice_page",
            PageSwitchManager.Effect.Fade,
            PageSwitchManager.LoadType.Clean,
            new FriendNoticePagePretask()
        );
        PageRoot.ClearHistory();
    }

    /// <summary>
    /// 解除ボタンが押されたときの動作
    /// </summary>
    private void onUnFriendButtonClicked(GameObject sender)
    {
        // The Escape native button is mapped to cancel, and the mask is limited to the 2dPOPUP
        // layer so that only the confirm window gets input.
        if (ConfirmWindow != null)
        {
            ConfirmWindow.SetActive(true);
            RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnCancelButtonClicked);
            selectedFriend = sender;
        }

        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }


    /// <summary>
    /// Shows the same confirm window, but leaves selectedFriend and the Escape mapping as they
    /// were.
    /// </summary>
    public void OnReleaseButtonClicked()
    {
        if (ConfirmWindow != null)
        {
            ConfirmWindow.SetActive(true);
        }

        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Hides the confirm window and returns input to the Default layer and the footer menu to its
    /// own layer.
    /// </summary>
    public void OnCancelButtonClicked()
    {
        if (ConfirmWindow != null)
        {
            ConfirmWindow.SetActive(false);
        }
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    public void OnOKButtonClicked()
    {
        if (ConfirmWindow != null)
        {
            // Colliders under the grid are turned off before the request so that rows can't be
            // pressed again while it is pending.
            disableAllListElements();
            ConfirmWindow.SetActive(false);

            if (Grid != null && selectedFriend != null)
            {
                FriendListBaseController baseController = selectedFriend.GetComponent<FriendListBaseController>();
                int deleteUserId = 0;
                if (baseController != null)
                {
                    deleteUserId = baseController.FriendData.userData.uid;
                }
                // A request is sent only for a positive uid, passed as a query parameter; the
                // reply goes to OnReceiveFriendActionResult.
                if (deleteUserId > 0)
                {
                    this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
                    string url = "/friend/remove_friend?friend_uid=" + deleteUserId;
                    var api = MsgPackDataAPI.CreateConnection<FriendListRes>(url, this.OnReceiveFriendActionResult);
                    Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
                }
            }
        }
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        
    }

    public void OnFinishInfoButtonClicked()
    {
        this.CloseInfoPopupWindow();
    }

    /// <summary>
    /// On success the server's list replaces the model's and OnEnable rebuilds every row; on
    /// failure the status is logged and the server's message is shown in the info popup.
    /// </summary>
    public void OnReceiveFriendActionResult(FriendListRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.GetModel<FriendListModel>().friendList = res.friendList;
            OnEnable();
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            ShowInfoPopupWindow(res.header.errorMessage);
        }
    }

    /// <summary>
    /// Reuses ConfirmWindow and swaps OptionPopup for InfoPopup; nothing is shown unless all three
    /// are assigned. Escape closes it through OnFinishInfoButtonClicked.
    /// </summary>
    private void ShowInfoPopupWindow(string message)
    {
        if (ConfirmWindow != null && OptionPopup != null && InfoPopup != null)
        {
            ConfirmWindow.SetActive(true);
            OptionPopup.SetActive(false);
            InfoPopup.SetActive(true);
            InfoHint.text = message;
            RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnFinishInfoButtonClicked);
            if (this.NGUICamera != null)
            {
                this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
            }

            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
    }

    /// <summary>
    /// Undoes ShowInfoPopupWindow, giving ConfirmWindow its option content back for the next
    /// removal.
    /// </summary>
    private void CloseInfoPopupWindow()
    {
        if (ConfirmWindow != null && OptionPopup != null && InfoPopup != null)
        {
            ConfirmWindow.SetActive(false);
            OptionPopup.SetActive(true);
            InfoPopup.SetActive(false);
            if (this.NGUICamera != null)
            {
                this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            }

            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        }
    }

    /// <summary>
    /// Counts entries with a nonzero uid that are not disabled; leader visibility is not checked
    /// here. For example, five entries with one disabled and a maxFriend of 50 show "4/50".
    /// </summary>
    private void setFriendNumLabel()
    {
        if (friendList == null)
            return;
        int count = 0;
        foreach (FriendDataModel friend in friendList)
        {
            if (friend.userData.uid == 0 || friend.isDisable)
            {
                continue;
            }
            ++count;
        }
        UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        if (userData != null)
        {
            this.FriendNumLabel.text = count + "/" + userData.maxFriend;
        }
    }


#region UnionSortPopup

    /// <summary>
    /// Opens the unit sort page on top of this one, with input here blocked by LAYER_NONE.
    /// </summary>
    public void OnSortButtonClicked()
    {
        if (sortPopup)
        {
            return;
        }
        sortPopup = true;

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }

        // A UnitSortIndicatorModel is created when the DataBase has none; its flag is set to false
        // and the model is stored back before the page loads.
        var sortIndicatorModel = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
        if (sortIndicatorModel == null)
        {
            sortIndicatorModel = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;
        }
        
        sortIndicatorModel.unitSortIndicator = false;
        Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(sortIndicatorModel);

        Singleton<PageSwitchManager>.Instance.SwitchPage(
           "unit_sort_page",
           PageSwitchManager.Effect.None,
           PageSwitchManager.LoadType.Additional,
           new UnitSortPageAtlasDLPrerask()
        );

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

        // The escape notice from the sort page clears sortPopup so that the sort button works
        // again.
        Singleton<EventNoticeCenter>.Instance.AddObserver(this, this.OnEscapeCallback, "EventNoticeNativeEscapeCallbackFromUnitSortPage");
    }

    private void OnEscapeCallback()
    {
        sortPopup = false;
    }

    /// <summary>
    /// param must be an int[] with at least two elements, passed to SortFriends as its two
    /// arguments; OnEnable then rebuilds the rows in the new order.
    /// </summary>
    public void ExecuteFriendSortMessage(object param)
    {
        int[] sortSetting = (int[])param;
        UIFriendSortUtility.SortFriends(sortSetting[0], sortSetting[1]);
        this.OnEnable();
    }
#endregion

    /// <summary>
    /// Both switch handlers swap the button visibility and send the view name to every subscribed
    /// row.
    /// </summary>
    private void OnSwitchStatusBtnClicked()
    {
        SwitchStatusBtn.SetActive(false);
        SwitchSkillBtn.SetActive(true);
        if (this.GoSwitchContainer != null)
            this.GoSwitchContainer("status");
    }
    private void OnSwitchSkillBtnClicked()
    {
        SwitchSkillBtn.SetActive(false);
        SwitchStatusBtn.SetActive(true);
        if (this.GoSwitchContainer != null)
            this.GoSwitchContainer("skill");
    }

    /// <summary>
    /// Called by the wrap content when it reuses a row and called directly by refreshList with
    /// index -1; only nextIndex is used, to pick the visible item.
    /// </summary>
    private void onInitializeScrollItem(GameObject go, int index, int nextIndex)
    {
        FriendListModel model = Singleton<DataBase>.Instance.GetModel<FriendListModel>();
        if (model == null || go == null)
        {
            return;
        }
        FriendListBaseController baseController = go.GetComponent<FriendListBaseController>();
        if (baseController != null)
        {
            baseController.FriendData = model.GetVisibleItem(nextIndex);
            baseController.Init();
        }
    }

    /// <summary>
    /// リスト要素をすべて操作無効にする
    /// </summary>
    void disableAllListElements()
    {
        // Collects every collider below the grid so that no list row takes taps.
        Collider[] cols = this.Grid.GetComponentsInChildren<Collider>();
        foreach (Collider col in cols)
        {
            col.enabled = false;
        }
    }

}
