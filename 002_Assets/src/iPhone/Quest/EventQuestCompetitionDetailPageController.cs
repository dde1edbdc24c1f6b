/*
 * Competition version of the event quest detail page: it fills the inherited labels, reward list
 * and gate key display from the first CompetitionQuestDataModel in the DataBase. OnEnable
 * re-registers buttons and inherited event delegates, builds the reward rows and the next-reward
 * icon, and shows distance, ranking and gate key count. When keys are below maximum it also
 * computes the gate key limit time once and marks the timer ready. Friend ranking is fetched
 * asynchronously and drawn when the response arrives. The gate key countdown is driven through
 * OnGateKeyRemainAction, which adds a key at zero and restarts the countdown coroutine until the
 * maximum is reached.
 */
using System;
using UnityEngine;
using Daldatra;

public class EventQuestCompetitionDetailPageController : EventQuestDetailPageController {
    public GameObject DiscriptionWindow;
    public GameObject DiscriptionCloseBtn;
    public GameObject UIRoot;

    private bool _eventEnd;
    private CompetitionQuestDataModel[] _competitionDataList;
    /// <summary>
    /// True until the first enable below the key maximum computes gateKeyRemainTime; later enables
    /// keep that stored limit time.
    /// </summary>
    private bool _isGateKeyRemainTimeSet = true;
    /// <summary>
    /// Found once with FindObjectOfType and cached, then used only to open the help webview.
    /// </summary>
    private NetUIController NetUI;

    void Awake() {
        UIRoot.SetActive(false);
        UIRoot.SetActive(true);
    }

    void OnEnable() {
        SetAtlasTexture(false);
        // The timer stays off unless the gate key check below turns it on.
        timerReady                              = false;
        isWorking                               = true;
        this.RegistBtns();

        // Clears the inherited event delegates, then reassigns them with this class's handlers.
        this.UnsetEventsAction();
        this.SetEventsAction();
        this.ShowUserStatus();
        this.DeleteRewardListObj();

        if(NetUI == null) {
            NetUI                               = FindObjectOfType <NetUIController>();
        }
        _competitionDataList                    = Singleton<DataBase>.Instance.GetModel<CompetitionQuestDataModel[]>();
        RegistUIButton(DiscriptionCloseBtn, "OnHelpCloseBtnClicked");

        // Only the first list entry is used throughout; DateTime.Parse throws if endDate cannot be
        // parsed.
        questEndDate                            = DateTime.Parse(_competitionDataList[0].endDate);
        QuestTitleLabel.text                    = _competitionDataList[0].competitionQuestName;
        UseStaminaLabel.text                    = _competitionDataList[0].useGateKey.ToString();
        this.SetObtainedRewardItemCnt(_competitionDataList[0].targetDistance);
        CompetitionCreateRewardListItem();
        this.CreateMaxDistance(_competitionDataList[0].userDistance);
        this.CreateRanking(_competitionDataList[0].userRanking);
        CompetitionCreateNextRewardItem();
        this.DispGateKey(_competitionDataList[0].userGateKey);
        GateKeyRemainTime.text                  = _competitionDataList[0].gateKeyRemainingTime;
        // The gate key countdown runs only while keys are below maximum; at maximum timerReady
        // stays false.
        if (_competitionDataList[0].userGateKey < _competitionDataList[0].gateKeyMax) {
            if (this._isGateKeyRemainTimeSet) {
                this.gateKeyRemainTime          = Singleton<TimerUtility>.Instance.GetLimitDateTime(_competitionDataList[0].gateKeyRemainingTime);
                this._isGateKeyRemainTimeSet    = false;
            }
            timerReady                          = true;
        }

        //友達ランキング
        BattleSelectedModel f_SelectedModel     = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
        // The query uses the questId already stored in BattleSelectedModel.
        var apiGetRealtimeRanking               = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>("/realtime_ranking/get_ranking_friend_competition_quest?competition_quest_id=" + f_SelectedModel.questId, 
            delegate(RealtimeRankingRes res) {
                if(res.header.IsSuccess()) {
                    // The ranking model is replaced only on success, but SetFriendRankingDisp runs
                    // on failure too and then shows whatever ranking was stored earlier.
                    Singleton<DataBase>.Instance.SetModel<RealtimeRankingModel>(res.realtimeRanking);
                }
                SetFriendRankingDisp();
            }
        );
        Singleton<APIManager>.Instance.StartConnection(apiGetRealtimeRanking);
    }

    private void SetEventsAction() {
        OnChargeGateKeyEvent                    = new Action(OnChargeGatekeyAction);
        OnHelpBtnClickEvent                     = new Action(OnHelpBtnClickedAction);
        OnHelpCloseEvent                        = new Action(OnHelpCloseBtnClickedAction);
    }
    private void OnGoBtnClicked() {
        if (_eventEnd) {
            return;
        }

        // Switches with no effect and an Additional load type, unlike the daily page's
        // Loading/Clean switch.
        Singleton<PageSwitchManager>.Instance.SwitchPage("friend_select_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new FriendSelectPretask(false));
    }

    private void CompetitionCreateRewardListItem() {
        float f_totalWidth                      = 0f;
        float f_itemWidth                       = RewardListContainer.GetComponent<UIGrid>().cellWidth;
        // One row per target distance, each showing only its first reward item.
        foreach (CompetitionQuestTargetDistanceModel rewardlistitem in this._competitionDataList[0].targetDistance) {
            GameObject f_RewardListItem         = NGUITools.AddChild(RewardListContainer, RewardListItemBase);
            Transform f_Container               = f_RewardListItem.transform.FindChild("ItemIconContainer");
            UILabel f_LabelTarget               = f_RewardListItem.transform.FindChild("RangeText").GetComponent<UILabel>();

            GameObject f_RewardItem             = NGUITools.AddChild(f_Container.gameObject, IconBase);
            ItemIconController f_Controller     = f_RewardItem.GetComponent <ItemIconController>();

            f_Controller.CategoryId             = rewardlistitem.distanceItem[0].itemType;
            f_Controller.ObjectId               = rewardlistitem.distanceItem[0].itemId;
            f_Controller.CardImg                = rewardlistitem.distanceItem[0].unitImg;
            f_Controller.Init();

            // The obtained mark is turned on only for rewards already collected.
            if (rewardlistitem.distanceItem[0].wasObtained) {
                GameObject f_obtainBaseObj      = f_RewardListItem.transform.FindChild("GetIcon").gameObject;
                f_obtainBaseObj.SetActive(true);
            }
            f_LabelTarget.text                  = rewardlistitem.distance.ToString() + "m";

            f_RewardListItem.SetActive(true);

            // The bar width is the sum of cell widths; for example 4 rows at cellWidth 120 give
            // 480.
            f_totalWidth += f_itemWidth;
        }
        RewardListContainer.GetComponent<UIGrid>().repositionNow = true;
        RewardListBar.width			= (int)f_totalWidth;

    }

    private void CompetitionCreateNextRewardItem() {
        CompetitionQuestDistanceItemModel f_RewardItem  = this._competitionDataList[0].mainDisplayItem;
        GameObject f_RewardIconObj                      = NGUITools.AddChild(NextRewardIconContainer, IconBase);
        ItemIconController f_RewardIconController       = f_RewardIconObj.GetComponent<ItemIconController>();

        // itemType 0 is treated as "no next reward", which shows a dummy icon and the no-reward
        // message in place of the distance.
        if (f_RewardItem.itemType != 0) {
            f_RewardIconController.CategoryId           = f_RewardItem.itemType;
            f_RewardIconController.ObjectId             = f_RewardItem.itemId;
            f_RewardIconController.CardImg              = f_RewardItem.unitImg;
            this.RemainingDistanceLabel.text            = string.Empty;
        }
        else {
            f_RewardIconController.CategoryId           = (int)EventQuestItemCategoryId.Dummy;
            this.RemainingDistanceLabel.text            = Localization.getText("text_13_578");//報酬アイテムはありません。
        }

        f_RewardIconController.Init();

        NextRewardItemLabel.text                        = string.Empty;
    }

    // ゲートキーの残り時間
    private void OnGateKeyRemainAction(string time) {
        // When the countdown reaches zero, one key is added and the timer restarts from the fixed
        // "00:00:10" value; for example 2 keys with a maximum of 5 become 3.
        if (time == "00:00:00") {
            _competitionDataList[0].gateKeyRemainingTime  = "00:00:10";

            int f_gateKeyCount                          = _competitionDataList[0].userGateKey + 1;
            _competitionDataList[0].userGateKey          = f_gateKeyCount;
            DispGateKey(f_gateKeyCount);
        }
        else {
            _competitionDataList[0].gateKeyRemainingTime  = time;
        }

        // At or above the maximum, the count is clamped and the timer shows zero, and returning
        // here skips the coroutine so the countdown stops.
        if (_competitionDataList[0].userGateKey >= _competitionDataList[0].gateKeyMax) {
            _competitionDataList[0].userGateKey           = _competitionDataList[0].gateKeyMax;
            _competitionDataList[0].gateKeyRemainingTime  = "00:00:00";
            GateKeyRemainTime.text                      = "00:00:00";
            return;
        }
        // Otherwise the countdown continues from the stored remaining time.
        StartCoroutine(CountDownGateKeyRemainingTime(_competitionDataList[0].gateKeyRemainingTime));
    }

    private void OnChargeGatekeyAction() {
        MsgPackDataAPI f_chargeTaskForceAPI = MsgPackDataAPI.CreateConnection<EmptyRes>
            ("/competition/charge_gate_key", this.OnGateKeyCharged);
        Singleton<APIManager>.Instance.StartConnection(f_chargeTaskForceAPI);
    }

    private void OnGateKeyCharged(EmptyRes res) {
        // The confirm popup switches to its second button set whatever the response says.
        this.ConfirmBtns1.SetActive(false);
        this.ConfirmBtns2.SetActive(true);
        // Status 6 is handled as "already full": the local key count is set to the maximum and the
        // timer to zero; any other status shows the recovery-complete title.
        if (res.header.status == 6) {
            ConfirmPopupTitle.text      = Localization.getText("text_13_579");//既に満タンです。
            ConfirmPopupBody.text       = res.header.errorMessage;
            this.GateKeyRemainTime.text = "00:00:00";
            int f_maxCount              = 0;
            f_maxCount                  = this._competitionDataList[0].gateKeyMax;
            this._competitionDataList[0].userGateKey = f_maxCount;
            this.DispGateKey(f_maxCount);
        }
        else {
            ConfirmPopupTitle.text      = Localization.getText("text_13_580");//回復完了！
            ConfirmPopupBody.text       = res.header.errorMessage;
        }
    }

    private void OnHelpBtnClickedAction() {
        this.DiscriptionWindow.SetActive(true);
    }

    private void OnHelpCloseBtnClickedAction() {
        this.DiscriptionWindow.SetActive(false);
    }

    /// <summary>
    /// Nothing happens when no NetUIController was found in OnEnable.
    /// </summary>
    private void OnEnableWebView() {
        if(NetUI != null) {
            var UI                      = NetUI.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            var WebviewUI               = UI.GetComponent<WebviewUIController>();
            WebviewUI.SetTitleLabel(Localization.getText("text_15_1698"));//挑戦条件について
            WebviewLoader.LoadURL(APIConfig.API_SERVER_URL + "/help");
        }
    }
}
