/*
 * Runs the present box page: it lists the player's pending presents, claims them from the server
 * one at a time or in bulk, and shows the popups that follow a claim. Presents from the cached
 * PresentBoxTopModel are added to a scrolling grid in batches of 20; scrolling to the end, or a
 * list that gets short after a claim, loads the next batch. A claim sends a receive request whose
 * reply goes to OnReceiveInfo, which removes the claimed rows and shows a result or warning
 * window. The box is then fetched again, and OnReceivePresentBoxInfoAfterReceive refreshes the
 * header counts. Limit-break and story results are queued and shown one popup at a time, each OK
 * button opening the next.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Heroicrpg;
using Daldatra;
using MiniJSON;
using UIControllerBaseWithBanners;

public class PresentBoxPageController : UIControllerBase
{
    /// <summary>
    /// Offset used to build grid item names as "PBase_" + (NameMakerConst - presentDataId), e.g. id
    /// 123 gives "PBase_99999877"; resetLoopcount and refreshData read ids back from these names by
    /// the same subtraction.
    /// </summary>
    private const double NameMakerConst = 100000000;
    public GameObject NGUICamera;
    public GameObject PresentBase;
    public GameObject SortButton;
    public GameObject UIGrid;
    public GameObject AllReceiveButton;
    public GameObject AllExceptUnitButton;
    public GameObject DeleteWindow;
    public UILabel DeleteLabel;
    public GameObject DeleteReturnButton;
    public GameObject UnitBase;
    public GameObject LimitBreakWindow;
    public UILabel LimitBreakLevel;
    public UILabel LimitBreakMaxLevel;
    public UILabel LimitBreakATK;
    public UILabel LimitBreakDEF;
    public UILabel LimitBreakHP;
    public UILabel LimitBreakGrowthPoint;
    public UILabel LimitBreakGold;
    public UILabel LimitBreakMedal;
    public UILabel LabelEvolutionStatusAttackHealTitle;
    public GameObject UnitPosition;
    public GameObject LimitBreakOKButton;
    public GameObject BannerButton;
    public GameObject BannerBase;
    public GameObject SellWindow;
    public UILabel SellUnitName;
    public UILabel SellEnhancePoint;
    public UILabel SellGold;
    public UILabel SellMedal;
    public GameObject SellPosition;
    public GameObject SellOKButton;
    public GameObject ReceiveWindow;
    public UILabel ReceiveLabel;
    public GameObject ReceiveOKButton;
    public GameObject WarningWindow;
    public UILabel WarningTextLabel;
    public GameObject WarningReturnButton;
    public GameObject WarningReturnMiddleButton;
    public GameObject ToShopButton;
    public GameObject ToMateriaButton;
    public GameObject PopupContents;
    public GameObject StoryPopup;
    public UILabel PopupStoryLabel;
    public UILabel SummonStone;
    public UILabel SummonPoint;
    public UILabel UnitNum;
    public UILabel MateriaNum;
    public UILabel PresentNum;
    public UISprite NoPresent;
    public UIScrollBar ListScrollBar;
    /// <summary>
    /// True from the start of a batch load until 0.5 s later; while set, reaching the end of the
    /// scroll bar does not start another load.
    /// </summary>
    private bool _isGettingList = false;
    /// <summary>
    /// Set when a single present is tapped and cleared by the receive or limit-break OK button, so
    /// scroll-end loading is held off while that claim is in progress.
    /// </summary>
    private bool _triggeredClick = false;
    private PresentBoxTopModel presentBoxModel;
    /// <summary>
    /// Filled by SaveLimitBreakAndStory from each receive reply and drained one entry per popup by
    /// CheckLimitBreakAndStory; limit-break entries are always shown before story entries.
    /// </summary>
    private Queue<PresentReceiveModel> LimitBreakQueue = new Queue<PresentReceiveModel>();
    private Queue<PresentReceiveModel> SellInfoQueue = new Queue<PresentReceiveModel>();
    private Queue<PresentReceiveModel> StoryReleaseQueue = new Queue<PresentReceiveModel>();
    /// <summary>
    /// Display name of the present claimed by a single tap; null for bulk claims, which makes
    /// OnReceiveInfo show a count instead of a name.
    /// </summary>
    private string tempName = null;
    /// <summary>
    /// Claim-mode flags read by OnReceiveInfo and reset to false at its end, so each reply sees
    /// only the mode of the request that produced it.
    /// </summary>
    private bool oneUnitFlag;
    private bool allReceiveFlag;
    /// <summary>
    /// Index in presentList of the next present to add to the grid; loopPresentBase advances it,
    /// clear sets it to 0 and resetLoopcount rebuilds it from the grid's children.
    /// </summary>
    private int loopcount = 0;
    private NetUIController NetUICon;

    /// <summary>
    /// Handlers are registered by method name, and each one only if its object is assigned; both
    /// warning return buttons share one handler.
    /// </summary>
    void Awake()
    {
        if (this.SortButton != null)
        {
            this.RegistUIButton(this.SortButton, "OnSortButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (this.AllReceiveButton != null)
        {
            this.RegistUIButton(this.AllReceiveButton, "OnAllReceiveButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (this.AllExceptUnitButton != null)
        {
            this.RegistUIButton(this.AllExceptUnitButton, "OnAllExceptUnitButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (this.ReceiveOKButton != null)
        {
            this.RegistUIButton(this.ReceiveOKButton, "OnReceiveOKButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (this.DeleteReturnButton != null)
        {
            this.RegistUIButton(this.DeleteReturnButton, "OnDeleteReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (this.WarningReturnButton != null)
        {
            this.RegistUIButton(this.WarningReturnButton, "OnWarningReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (this.WarningReturnMiddleButton != null)
        {
            this.RegistUIButton(this.WarningReturnMiddleButton, "OnWarningReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (this.ToShopButton != null)
        {
            this.RegistUIButton(this.ToShopButton, "OnToShopButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (this.ToMateriaButton != null)
        {
            this.RegistUIButton(this.ToMateriaButton, "OnToMateriaButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (this.LimitBreakOKButton != null)
        {
            this.RegistUIButton(this.LimitBreakOKButton, "OnLimitBreakOKButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (this.SellOKButton != null)
        {
            this.RegistUIButton(this.SellOKButton, "OnSellOKButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        //スクロールのイベントを登録
        if (this.ListScrollBar != null)
        {
            EventDelegate.Add(this.ListScrollBar.onChange, this.OnScrollBarChange);
        }

        // initBanner may replace BannerButton with a newly created instance, so it has to run
        // before BannerButton's click handler is registered.
        initBanner();
        if (this.BannerButton != null)
        {
            this.RegistUIButton(this.BannerButton, "OnBannerButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
    }
    void Start()
    {

    }
    /// <summary>
    /// Every activation throws away the grid and rebuilds it from the cached box model, starting
    /// again from the first present.
    /// </summary>
    void OnEnable()
    {

        clear();
        init();

        SetAtlasTexture(false);
        SetLabelText(false);

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }
    void OnDisable()
    {
    }
    /// <summary>
    /// Builds the type-7 banner under the top-right anchor. An external image is used only when
    /// both its domain and its file name are set; otherwise the regular banner image is used. With
    /// no banner model or no texture, BannerButton keeps its inspector value.
    /// </summary>
    private void initBanner()
    {
        BannerInfoModel bannerInfo = Singleton<DataBase>.Instance.FindModel<BannerInfoModel>(model => model.type == 7);
        if (bannerInfo == null)
        {
            return;
        }

        TextureModel tware;
        if (!string.IsNullOrEmpty(bannerInfo.externalImgDomain) &&
            !string.IsNullOrEmpty(bannerInfo.externalImg))
        {
            tware = TextureListModel.GetTextureModel("banner/external", bannerInfo.externalImg, true);
        }
        else {
            tware = TextureListModel.GetTextureModel("banner", bannerInfo.img, true);
        }
        

        if (tware == null)
        {
            return;
        }

        GameObject parent = NGUICamera.transform.FindChild("Anchor_TopRight/Panel").gameObject;
        BannerButton = GameObjectUtility.AddChild(parent, BannerBase);
        BannerButton.transform.localPosition = new Vector3(-284, -60, 0);
        BannerButton.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().mainTexture = tware.Texture;
        BannerButton.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().alpha = 1;

        this.SetBannerButtonName(BannerButton, bannerInfo);
    }
    /// <summary>
    /// アイテム用のプレファブを生成、親をUIGridに設定
    /// </summary>
    /// <returns>アイテム用のGameObject</returns>
    public GameObject CreateScrollItem()
    {
        GameObject ins = NGUITools.AddChild(UIGrid, PresentBase);
        return ins;
    }

    public void OnBannerButtonClicked(GameObject sender)
    {
        this.SwitchToSummonPage(sender);
    }

    /// <summary>
    /// A scroll bar value of 1 means the list is scrolled to its end; a new batch is requested only
    /// when no single-item claim is in progress and no load is already pending.
    /// </summary>
    public void OnScrollBarChange()
    {
        if (!_triggeredClick)
        {
            if (!_isGettingList)
            {
                if(ListScrollBar.value == 1)
                {
                    addPresentElement();
                }
            }
        }
    }

    /// <summary>
    /// Loads the next batch of up to 20 items after 0.5 s behind the loading overlay. When every
    /// present is already in the grid, nothing is added, but _isGettingList is still set and is
    /// cleared by the second timer.
    /// </summary>
    private void addPresentElement()
    {
        _isGettingList = true;
        resetLoopcount();

        if (loopcount >= 0 && loopcount < this.presentBoxModel.presentList.Length)
        {
            NetUICon = GameObject.FindObjectOfType<NetUIController>();
            NetUICon.LoadingUI.SetActive(true);
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.5f, () =>
            {
                loopPresentBase(loopcount, 20, this.presentBoxModel.presentList);
            });
        }
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.5f, () =>
        {
            _isGettingList = false;
        });
    }

    /// <summary>
    /// 相対伝令変数をリセット
    /// </summary>
    private void resetLoopcount()
    {
        // Recovers each child's presentDataId from its name (Substring(6) drops "PBase_") and
        // keeps the smallest one. For example, children named PBase_99999877 and PBase_99999890
        // give ids 123 and 110, so 110 is kept.
        double max_index = NameMakerConst;
        foreach (Transform child in this.UIGrid.transform)
        {
            string pBaseName = child.gameObject.name.Substring(6);
            double tempPresentIndex = NameMakerConst - System.Convert.ToDouble(pBaseName);
            if (tempPresentIndex < max_index)
            {
                max_index = tempPresentIndex;
            }
        }
        // With an empty grid, max_index stays at NameMakerConst, next_index stays -1, and loading
        // restarts at 0. Otherwise it resumes right after that present's position in presentList:
        // if id 110 is at index 19, loopcount becomes 20.
        int next_index = -1;
        if (max_index != NameMakerConst)
        {
            next_index = this.presentBoxModel.getPresentIndexByDataId((int)max_index);
        }
        loopcount = next_index + 1;
    }

    /// <summary>
    /// Input is cut off (mask LAYER_NONE) until a result window sets the popup layer. Claiming a
    /// unit drops the cached UnitListModel so that it is loaded again later.
    /// </summary>
    public void OnPresentClicked(GameObject sender)
    {
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        if (sender != null)
        {
            this._triggeredClick = true;

            var model = sender.GetComponent<PresentBaseController>().model;
            int presentDataId = model.presentDataId;
            if (model.IsUnit())
            {
                Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
            }
            tempName = sender.GetComponent<PresentBaseController>().Name.text;
            // The reply is handled by OnReceiveInfo; OnFinishReceiveFunc, which fetches the box
            // again, is passed in the same call.
            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<PresentReceiveRes>("/present/receive_select_ids?present_data_ids=" + presentDataId, this.OnReceiveInfo);
            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, this.OnFinishReceiveFunc);
            oneUnitFlag = true;
            allReceiveFlag = false;
        }
    }

    /// <summary>
    /// The empty check uses the grid's children, not presentList, so only rows that are currently
    /// shown count.
    /// </summary>
    public void OnAllReceiveButtonClicked()
    {
        if (this.UIGrid.transform.childCount == 0)
        {
            this.ReceiveWindow.SetActive(true);
            if (this.NGUICamera != null)
            {
                this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
            }
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

            this.ReceiveLabel.text = Localization.getText("msg_no_present");
            this.RegistNativeButton(this.ReceiveWindow, NativeButtonUtility.buttonType.Escape, OnReceiveOKButtonClicked);
        }
        else
        {
            oneUnitFlag = false;
            allReceiveFlag = true;
            tempName = null;
            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<PresentReceiveRes>("/present/receive_all", this.OnReceiveInfo);
            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, this.OnFinishReceiveFunc);

            // Clears the cached unit list when the box holds any unit, as a single unit claim
            // does, so the units received in bulk are loaded again.
            if (PresentBoxTopModel.HasUnit())
            {
                Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
            }

            if (this.NGUICamera != null)
            {
                this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
            }
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
    }

    /// <summary>
    /// Claims every present except categories 1 and 8 by sending their ids as a comma list. For
    /// example, ids 5 and 7 build "5,7,", and the trailing comma is then removed to give "5,7".
    /// </summary>
    public void OnAllExceptUnitButtonClicked()
    {
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

        string presentDataIds = string.Empty;

        foreach (PresentDataModel model in this.presentBoxModel.presentList)
        {
            if (model.categoryId != 1 && model.categoryId != 8)
            {
                presentDataIds += model.presentDataId + ",";
            }
        }

        // Any collected id leaves at least "n," (length 2), so a length of 1 or less means nothing
        // could be claimed; the info window then explains this.
        if (presentDataIds.Length > 1)
        {
            presentDataIds = presentDataIds.Remove(presentDataIds.Length - 1);
            tempName = null;
            allReceiveFlag = false;
            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<PresentReceiveRes>("/present/receive_select_ids?present_data_ids=" + presentDataIds, this.OnReceiveInfo);
            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, this.OnFinishReceiveFunc);
        }
        else
        {
            this.ReceiveWindow.SetActive(true);
            if (this.NGUICamera != null)
            {
                this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
            }
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

            this.ReceiveLabel.text = Localization.getText("text_15_1737");
            this.RegistNativeButton(this.ReceiveWindow, NativeButtonUtility.buttonType.Escape, OnReceiveOKButtonClicked);
        }
    }

    /// <summary>
    /// The receive list is stored on success, even when a warning message comes back; refreshData
    /// later uses it to remove the claimed rows.
    /// </summary>
    public void OnReceiveInfo(PresentReceiveRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<PresentReceiveListModel>(res.presentReceive);
        }

        //if api has returned success and errorMessage is the empty string, that means nothing has gone wrong
        if (res.header.IsSuccess() && res.presentReceive.errorMessage == string.Empty)
        {
            //CheckUnitAndResetListData
            foreach (var model in res.presentReceive.receivedPresentList)
            {
                // Category 1 marks a unit: one received unit is enough to flag the cached unit
                // list, if one exists, as needing a new API fetch.
                if (model.categoryId == 1 && Singleton<DataBase>.Instance.GetModel<UnitListModel>() != null)
                {
                    UnitListModel unitModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
                    unitModel.needGetApi = true;
                    break;
                }
            }

            // Fills the popup queues before any window opens; they start to drain when the player
            // closes the receive window.
            SaveLimitBreakAndStory(res.presentReceive.receivedPresentList);

            if (oneUnitFlag && res.presentReceive.errorMessage != string.Empty && res.presentReceive.receivedPresentList.Length == 1 && res.presentReceive.receivedPresentList[0].categoryId == 1 && res.presentReceive.receivedPresentList[0].afterUnitDataId != 0)
            {
                this.CheckLimitBreakAndStory();
            }
            else
            {
                this.RegistNativeButton(this.ReceiveWindow, NativeButtonUtility.buttonType.Escape, OnReceiveOKButtonClicked);
                this.ReceiveWindow.SetActive(true);
                if (this.NGUICamera != null)
                {
                    this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
                }
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

                //一個以上受け取ったとき
                if (tempName == null)
                {
                    this.ReceiveLabel.text = string.Format(Localization.getText("msg_received_present"), res.presentReceive.receivedPresentList.Length);
                    if (res.presentReceive.receivedPresentList.Length >= 20)
                    {
                        this.ReceiveLabel.text = string.Format(Localization.getText("msg_received_present_20"), this.ReceiveLabel.text, System.Environment.NewLine, System.Environment.NewLine);
                    }
                    if (allReceiveFlag)
                    {
                        if ((this.UIGrid.transform.childCount >= 20 && res.presentReceive.receivedPresentList.Length < 20) || (this.UIGrid.transform.childCount < 20 && this.UIGrid.transform.childCount > res.presentReceive.receivedPresentList.Length))
                        {
                            this.ReceiveLabel.text = string.Format(Localization.getText("msg_err_unit_full"), this.ReceiveLabel.text, System.Environment.NewLine, System.Environment.NewLine);
                        }
                    }
                }
                else
                {
                    //一体受け取ったとき
                    this.ReceiveLabel.text = string.Format(Localization.getText("msg_receive_present_count"), tempName, System.Environment.NewLine);
                }
            }
        }
        //if api has returned success and errorMessage is NOT the empty string, that means there is a warning to tell the user
        else if (res.header.IsSuccess() && res.presentReceive.errorMessage != string.Empty)
        {
            this.ShowWarningWindow(res);
        }
        //if an actual API error has occurred
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" +
                              res.header.errorMessage);
        }
        // Runs after every reply, whether success, warning or error, and then the claim-mode flags
        // are reset.
        refreshData();
        oneUnitFlag = false;
        allReceiveFlag = false;
    }

    /// <summary>
    /// Fetches the whole present box again so that counts and the list match the server after a
    /// claim.
    /// </summary>
    public void OnFinishReceiveFunc()
    {
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<PresentBoxTopRes>("/present", this.OnReceivePresentBoxInfoAfterReceive);
        Singleton<APIManager>.Instance.StartConnection(api);
    }

    public void OnSortButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sort_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
    }

    /// <summary>
    /// Gives input back to the Default layer and the footer menu, then opens the first queued
    /// limit-break or story popup, if there is one.
    /// </summary>
    public void OnReceiveOKButtonClicked()
    {
        this.ReceiveWindow.SetActive(false);
        this._triggeredClick = false;
        this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        CheckLimitBreakAndStory();
    }

    public void OnLimitBreakOKButtonClicked()
    {
        this.LimitBreakWindow.SetActive(false);
        this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        this._triggeredClick = false;

        CheckLimitBreakAndStory();
    }

    public void OnSellOKButtonClicked()
    {
        this.SellWindow.SetActive(false);
        this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        CheckLimitBreakAndStory();
    }

    /// <summary>
    /// Shown from init when the server reports presents removed because the box was full;
    /// presentDeleteInfo.num fills the message.
    /// </summary>
    public void HaveDeletedPresent()
    {        
        this.DeleteWindow.SetActive(true);
        this.DeleteLabel.text = string.Format(Localization.getText("msg_presentbox_full_remove"), System.Environment.NewLine, presentBoxModel.presentDeleteInfo.num);
        this.RegistNativeButton(this.DeleteWindow, NativeButtonUtility.buttonType.Escape, OnDeleteReturnButtonClicked);
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    public void OnDeleteReturnButtonClicked()
    {
        this.DeleteWindow.SetActive(false);
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Does nothing when no PresentBoxTopModel is cached. The unit and materia labels use NGUI
    /// color markup, so "current/max" shows the current count in color.
    /// </summary>
    private void init()
    {
        this.presentBoxModel = Singleton<DataBase>.Instance.GetModel<PresentBoxTopModel>();

        if (this.presentBoxModel != null)
        {
            this.PresentNum.text = string.Empty + presentBoxModel.presentList.Length;
            this.SummonStone.text = string.Format(Localization.getText("msg_present_stone_count"), presentBoxModel.user.coin);
            this.SummonPoint.text = string.Format(Localization.getText("text_prefab_24"), presentBoxModel.user.gachaPoint);
            this.UnitNum.text = string.Format("[ffd11b]{0}[-]/{1}", presentBoxModel.unitCount, presentBoxModel.user.maxUnit);
            this.MateriaNum.text = string.Format("[ffd11b]{0}[-]/{1}", presentBoxModel.materiaCount, presentBoxModel.user.maxMateria);
            if (presentBoxModel.presentList.Length > 0)
            {
                this.NoPresent.enabled = false;
            }
            else
            {
                this.NoPresent.enabled = true;
            }

            if (presentBoxModel.presentDeleteInfo.num > 0)
            {                
                HaveDeletedPresent();
            }

            NetUICon = GameObject.FindObjectOfType<NetUIController>();
            NetUICon.LoadingUI.SetActive(true);
            // The first batch starts at loopcount, which OnEnable has just reset to 0 through
            // clear; the 0.5 s delay lets the loading overlay show first.
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.5f, () =>
            {
                loopPresentBase(loopcount, 20, this.presentBoxModel.presentList);
            });

        }
    }

    /// <summary>
    /// Adds presents from loopcount until fromIndex + limit or the end of the list, whichever comes
    /// first. Callers pass the current loopcount as fromIndex, so each call adds at most limit rows
    /// after those already shown.
    /// </summary>
    private void loopPresentBase(int fromIndex, int limit, PresentDataModel[] presentList)
    {
        while (loopcount < (fromIndex + limit))
        {
            if (loopcount >= presentList.Length)
            {
                break;
            }

            GameObject presentBase = CreateScrollItem();
            PresentBaseController controller = presentBase.GetComponent<PresentBaseController>();
            controller.model = presentList[loopcount];
            controller.Refresh();
            this.RegistUIButton(presentBase, "OnPresentClicked", UIButtonMessage.Trigger.OnClick);
            // The encoded name is the only link from a row back to its presentDataId that
            // resetLoopcount and refreshData use.
            presentBase.name = "PBase_" + (NameMakerConst - controller.model.presentDataId);
            loopcount++;
        }

        // Asks the NGUI grid to lay out its children again, including the rows just added.
        this.UIGrid.GetComponent<UIGrid>().repositionNow = true;

        NetUICon.LoadingUI.SetActive(false);
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so DetachChildren is needed to empty
    /// childCount at once; without it, childCount checks and resetLoopcount would still see the
    /// rows being removed.
    /// </summary>
    private void clear()
    {
        loopcount = 0;
        foreach (Transform child in this.UIGrid.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        this.UIGrid.transform.DetachChildren();
    }

    //maxUnit has been reached
    private bool IsUnitMax()
    {
        if (this.presentBoxModel != null)
        {
            return this.presentBoxModel.unitCount >= this.presentBoxModel.user.maxUnit ? true : false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Looks only at rows already added to the grid, not at presents that are not yet loaded.
    /// </summary>
    private bool HasUnitPresent()
    {
        foreach (Transform pBase in this.UIGrid.transform)
        {
            if (pBase.gameObject.GetComponent<PresentBaseController>().model.categoryId == 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes the row of each received present by its encoded name. After 1 s the grid is laid out
    /// again and, when more than one present was received, the list scrolls back to the top.
    /// </summary>
    private void refreshData()
    {
        var receiveList = Singleton<DataBase>.Instance.GetModel<PresentReceiveListModel>();
        if (receiveList != null)
        {
            foreach (var model in receiveList.receivedPresentList)
            {
                Transform pTrans = this.UIGrid.transform.FindChild("PBase_" + (NameMakerConst - (double)model.presentDataId));
                if (pTrans != null)
                {
                    GameObject.Destroy(pTrans.gameObject);
                }
            }
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, () =>
            {
                this.UIGrid.GetComponent<UIGrid>().repositionNow = true;
                if(receiveList.receivedPresentList.Length > 1)
                {
                    ListScrollBar.value = 0f;
                }
            });
        }
    }

    /// <summary>
    /// Stores the box model only on success, but rebuilds the grid from the cached model either
    /// way.
    /// </summary>
    private void OnReceivePresentBoxInfo(PresentBoxTopRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<PresentBoxTopModel>(res.presentIndex);
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" +
                              res.header.errorMessage);
        }

        clear();
        init();
    }

    /// <summary>
    /// Updates the cached model and the header labels without rebuilding the grid, since
    /// refreshData has already removed the claimed rows.
    /// </summary>
    private void OnReceivePresentBoxInfoAfterReceive(PresentBoxTopRes res)
    {
        if (res.header.IsSuccess())
        {
            // Update PresentBoxTopModel
            Singleton<DataBase>.Instance.SetModel<PresentBoxTopModel>(res.presentIndex);
            presentBoxModel = Singleton<DataBase>.Instance.GetModel<PresentBoxTopModel>();

            // Update display component
            this.PresentNum.text = string.Empty + res.presentIndex.presentList.Length;
            this.SummonStone.text = string.Format(Localization.getText("msg_present_stone_count"), res.presentIndex.user.coin);
            this.SummonPoint.text = string.Format(Localization.getText("text_prefab_24"), res.presentIndex.user.gachaPoint);
            this.UnitNum.text = string.Format("[ffd11b]{0}[-]/{1}", res.presentIndex.unitCount, res.presentIndex.user.maxUnit);
            this.MateriaNum.text = string.Format("[ffd11b]{0}[-]/{1}", res.presentIndex.materiaCount, res.presentIndex.user.maxMateria);
            if (res.presentIndex.presentList.Length > 0)
            {
                this.NoPresent.enabled = false;
            }
            else
            {
                this.NoPresent.enabled = true;
            }

            // Loads more rows when the whole list fits in view with no load pending, or when fewer
            // than 7 rows are left; resetLoopcount then continues after the last row still shown.
            if ((!_isGettingList && this.ListScrollBar.value == 0f && this.ListScrollBar.barSize == 1f) || this.UIGrid.transform.childCount < 7)
            {
                addPresentElement();
            }
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" +
                              res.header.errorMessage);
        }
    }

    /// <summary>
    /// Chooses the buttons by error type: a unit error alone shows the shop and return buttons, a
    /// materia error alone shows the materia and return buttons, and any other mix shows only the
    /// middle return button.
    /// </summary>
    private void ShowWarningWindow(PresentReceiveRes res)
    {
        WarningTextLabel.text = res.presentReceive.errorMessage;

        if (res.presentReceive.unitError && !res.presentReceive.materiaError && !res.presentReceive.evolutionMaterialError)
        {
            ToShopButton.SetActive(true);
            ToMateriaButton.SetActive(false);
            WarningReturnButton.SetActive(true);
            WarningReturnMiddleButton.SetActive(false);
        }
        else if (!res.presentReceive.unitError && res.presentReceive.materiaError && !res.presentReceive.evolutionMaterialError)
        {
            ToShopButton.SetActive(false);
            ToMateriaButton.SetActive(true);
            WarningReturnButton.SetActive(true);
            WarningReturnMiddleButton.SetActive(false);
        }
        else
        {
            ToShopButton.SetActive(false);
            ToMateriaButton.SetActive(false);
            WarningReturnButton.SetActive(false);
            WarningReturnMiddleButton.SetActive(true);
        }
        WarningWindow.SetActive(true);
        this.RegistNativeButton(this.WarningWindow, NativeButtonUtility.buttonType.Escape, OnWarningReturnButtonClicked);
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    private void OnWarningReturnButtonClicked()
    {
        WarningWindow.SetActive(false);
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Closes the warning first so that input and footer layers are restored before the page is
    /// loaded again.
    /// </summary>
    private void OnToShopButtonClicked()
    {
        OnWarningReturnButtonClicked();
        Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(1));
    }

    private void OnToMateriaButtonClicked()
    {
        OnWarningReturnButtonClicked();
        Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(1));
    }

    /// <summary>
    /// Battle type 4 shows the refill title, and every other type shows the attack title. Stat
    /// lines show after minus before; for example, beforeAttack 1200 and afterAttack 1350 display
    /// "+150".
    /// </summary>
    private void ShowLimitBreakWindow(PresentReceiveModel model)
    {
        if (LabelEvolutionStatusAttackHealTitle != null)
        {
            if (model.battleType == 4)
            {
                LabelEvolutionStatusAttackHealTitle.GetComponent<UILabel>().text = Localization.getText("text_refill_level"); // Refill status label
            }
            else
            {
                LabelEvolutionStatusAttackHealTitle.GetComponent<UILabel>().text = Localization.getText("text_attack_level"); // Attack status label
            }
        }

        // Status
        LimitBreakLevel.text = string.Empty + model.afterLimitBreakLevel + "/4";
        LimitBreakMaxLevel.text = "+" + model.afterAddLevel;
        LimitBreakATK.text = "+" + (model.afterAttack - model.beforeAttack);
        LimitBreakDEF.text = "+" + (model.afterDefense - model.beforeDefense);
        LimitBreakHP.text = "+" + (model.afterHp - model.beforeHp);
        LimitBreakGrowthPoint.text = string.Empty + model.afterUnitGrowthPoint;
        LimitBreakGold.text = string.Empty + model.afterVirtualMoney;
        LimitBreakMedal.text = string.Empty + model.afterMedal;

        // remove exist unit
        foreach (Transform pTrans in UnitPosition.transform)
        {
            GameObject.Destroy(pTrans.gameObject);
        }
        UnitPosition.transform.DetachChildren();

        // Add unit base object
        GameObject unitBase = NGUITools.AddChild(UnitPosition, UnitBase);
        UnitBaseController unitController = unitBase.GetComponent<UnitBaseController>();
        unitController.PresentReceiveModel = model;
        unitController.isLimitBreak = true;
        unitController.Init();

        // set register escape button
        LimitBreakWindow.SetActive(true);
        this.RegistNativeButton(this.LimitBreakWindow, NativeButtonUtility.buttonType.Escape, this.OnLimitBreakOKButtonClicked);

        this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        // Called after the window opens, as OnEnable does for the whole page.
        SetAtlasTexture(false);
    }

    /// <summary>
    /// Shows at most one popup per call, always taking limit-break entries first. Each popup's
    /// close handler calls this again, so the chain continues until both queues are empty.
    /// </summary>
    private void CheckLimitBreakAndStory()
    {
        if (this.LimitBreakQueue.Count > 0)
        {
            this.ShowLimitBreakWindow(this.LimitBreakQueue.Dequeue());
            return;
        }

        if (this.StoryReleaseQueue.Count > 0)
        {
            // Only the queued count matters here: each entry opens the story popup once.
            this.StoryReleaseQueue.Dequeue();
            this.ShowStoryPopup();
            return;
        }

        return;
    }

    /// <summary>
    /// Clears all queues on every reply, so entries left from an earlier claim are dropped. An
    /// entry with a new unit data id goes only to the limit-break queue, even when its story flag
    /// is also set.
    /// </summary>
    private void SaveLimitBreakAndStory(PresentReceiveModel[] pmodels)
    {
        this.LimitBreakQueue.Clear();
        this.SellInfoQueue.Clear();
        this.StoryReleaseQueue.Clear();

        foreach (var model in pmodels)
        {
            if (model.afterUnitDataId != 0)
            {
                this.LimitBreakQueue.Enqueue(model);
                continue;
            }

            if (model.isUnitStoryRelease != 0)
            {
                this.StoryReleaseQueue.Enqueue(model);
                continue;
            }
        }
    }

    /// <summary>
    /// Input is first set to LAYER_NONE and then to the popup layer, so only the story popup
    /// receives clicks while it is open.
    /// </summary>
    private void ShowStoryPopup()
    {
        this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        this.StoryPopup.SetActive(true);
        this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Restores input and the footer menu, then moves on to the next queued popup.
    /// </summary>
    public void OnStoryPopupCloseButtonClicked()
    {
        this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        this.StoryPopup.SetActive(false);
        this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        CheckLimitBreakAndStory();
    }
}
