/*
 * Shows the friend requests this player has received or sent, one row per request, cloned from a
 * template for the selected tab. The tabs set showApplying and rebuild the rows from the stored
 * FriendListModel. A row's admit, refuse or cancel calls friendAction, which sends the friend's
 * uid to the server and sets isWorking until the reply arrives, so the tabs are blocked meanwhile.
 * A successful reply replaces the model and rebuilds the list; a failed one shows its message in
 * InfoPopup. While the popup is open it takes over the Escape button, and closing it gives Escape
 * back to the page.
 */
using UnityEngine;
using System.Collections.Generic;

// friend_notice_page: requests received (admit or refuse) and requests sent (cancel).
public class FriendNoticePageController : UIControllerBase
{
    public GameObject FriendListButton;
    public GameObject FriendSearchButton;
    public GameObject ApplyTabButton;
    public GameObject ApplyingTabButton;
    public GameObject ApplyBase;
    public GameObject ApplyingBase;
    public UIGrid Grid;
    public UIPanel scrollPanel;
    public GameObject NonApplyLabel;
    public UILabel LabelFriendNoticeBubble;
    public GameObject InfoPopup;
    public UILabel InfoHint;
    public GameObject FinishInfoButton;
    public Camera NGUICamera;
    /// <summary>
    /// Set while a friend request is in flight; it blocks the tab buttons until the reply.
    /// </summary>
    public bool isWorking = false;

    /// <summary>
    /// false shows received requests (ApplyBase rows), true shows sent ones (ApplyingBase rows).
    /// </summary>
    private bool showApplying = false;
    private readonly List<FriendNoticeBaseController> items = new List<FriendNoticeBaseController>();

    void Awake()
    {
        RegistUIButton(FriendListButton, "OnFriendListButtonClicked");
        RegistUIButton(FriendSearchButton, "OnFriendSearchButtonClicked");
        RegistUIButton(ApplyTabButton, "OnApplyTabButtonClicked");
        RegistUIButton(ApplyingTabButton, "OnApplyingTabButtonClicked");
        RegistUIButton(FinishInfoButton, "OnFinishInfoButtonClicked");
    }

    void OnEnable()
    {
        // Cleared on each enable so the tabs respond again after the page is reopened.
        isWorking = false;
        InfoPopup.SetActive(false);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnFriendListButtonClicked);
        refreshList();
        SetAtlasTexture();
        SetLabelText();
    }

    void Update()
    {
        // Every frame, each row gets the panel's scrolled distance (its negated local y) through
        // the method of the current tab.
        float panelY = -scrollPanel.transform.localPosition.y;
        foreach (FriendNoticeBaseController item in items)
        {
            if (showApplying) item.ShowApplyingTexture(panelY);
            else item.ShowApplyTexture(panelY);
        }
    }

    private void refreshList()
    {
        foreach (FriendNoticeBaseController item in items)
        {
            // Hidden at once because Destroy only takes effect at the end of the frame.
            item.gameObject.SetActive(false);
            Destroy(item.gameObject);
        }
        items.Clear();
        // These are the row templates, kept hidden; rows are clones of them.
        ApplyBase.SetActive(false);
        ApplyingBase.SetActive(false);

        FriendListModel model = Singleton<DataBase>.Instance.GetModel<FriendListModel>();
        // The bubble counts received requests on either tab, and its parent is hidden when the
        // count is 0.
        LabelFriendNoticeBubble.text = model.friendApplyCount.ToString();
        LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(model.friendApplyCount > 0);

        // A missing list counts as empty.
        FriendDataModel[] list = (showApplying ? model.applyingFriendList : model.applyFriendList) ?? new FriendDataModel[0];
        foreach (FriendDataModel friend in list)
        {
            // Entries with uid 0 or marked disabled get no row.
            if (friend.userData.uid == 0 || friend.isDisable) continue;
            GameObject go = NGUITools.AddChild(Grid.gameObject, showApplying ? ApplyingBase : ApplyBase);
            FriendNoticeBaseController c = go.GetComponent<FriendNoticeBaseController>();
            c.FriendData = friend;
            c.isShowTexture = true;
            // All three callbacks are hooked on every row, whichever tab it belongs to.
            c.OnFriendAdmitCb += OnFriendAdmit;
            c.OnFriendRefuseCb += OnFriendRefuse;
            c.OnFriendApplyingCancelCb += OnFriendApplyingCancel;
            // The clone starts inactive like its template, so it is switched on here.
            go.SetActive(true);
            items.Add(c);
        }
        // The empty-list label appears only when no row was built.
        NonApplyLabel.SetActive(items.Count == 0);
        Grid.Reposition();
    }

    public void OnApplyTabButtonClicked()
    {
        if (isWorking) return;
        showApplying = false;
        refreshList();
    }

    public void OnApplyingTabButtonClicked()
    {
        if (isWorking) return;
        showApplying = true;
        refreshList();
    }

    public void OnFriendListButtonClicked()
    {
        PageSwitchManager.Instance.SwitchPage("friend_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new FriendListPagePretask());
        // History is cleared after the switch, so there is no back step into this page.
        PageRoot.ClearHistory(true);
    }

    public void OnFriendSearchButtonClicked()
    {
        if (NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        FriendSearchPopupPageController.PrePageName = "friend_notice_page";
        PageSwitchManager.Instance.SwitchPage("friend_search_popup_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new FriendSearchPagePretask());
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    private void OnFriendAdmit(GameObject sender)
    {
        friendAction(sender, "/friend/admit_friend");
    }

    private void OnFriendRefuse(GameObject sender)
    {
        friendAction(sender, "/friend/refuse_friend");
    }

    private void OnFriendApplyingCancel(GameObject sender)
    {
        friendAction(sender, "/friend/cancel_apply_friend");
    }

    private void friendAction(GameObject sender, string path)
    {
        // Example: admitting uid 42 requests "/friend/admit_friend?friend_uid=42".
        int uid = sender.GetComponent<FriendNoticeBaseController>().FriendData.userData.uid;
        isWorking = true;
        // Because a callback is passed, it also runs for failed headers, which is why the result
        // handler checks IsSuccess.
        var api = MsgPackDataAPI.CreateConnection<FriendListDataRes>(path + "?friend_uid=" + uid, OnReceiveFriendActionResult);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
    }

    public void OnReceiveFriendActionResult(FriendListDataRes res)
    {
        isWorking = false;
        if (res.header.IsSuccess())
        {
            // The server returns the whole list, which replaces the model; the current tab is then
            // rebuilt from it.
            Singleton<DataBase>.Instance.SetModel<FriendListModel>(res.friendListData);
            refreshList();
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            InfoHint.text = res.header.errorMessage;
            InfoPopup.SetActive(true);
            // Escape now closes the popup instead of leaving the page.
            RegistNativeButton(InfoPopup, NativeButtonUtility.buttonType.Escape, OnFinishInfoButtonClicked);
        }
    }

    public void OnFinishInfoButtonClicked()
    {
        InfoPopup.SetActive(false);
        // Gives Escape back to the page's move to the friend list.
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnFriendListButtonClicked);
    }
}
