/*
 * Joint-quest version of the event detail page. Each time the object is enabled, it rebuilds the
 * screen from the stored JointQuestDataModel array, reading only its first element for title,
 * gate-key cost, reward rows, best distance, rank, next reward and gate keys. While keys are below
 * their maximum, it arms the base class countdown. It then requests the friend ranking for the
 * selected joint quest, and the response callback fills the ranking rows and clears isWorking. The
 * base charge hook becomes a gate-key charge request, and the help hooks show or hide the
 * description window.
 */
using UnityEngine;
using Daldatra;

public class EventQuestJointDetailPageController : EventQuestDetailPageController {

    // インスペクタから取る
    public GameObject DiscriptionWindow;
    public GameObject DiscriptionCloseBtn;

    /// <summary>
    /// Filled in OnEnable. Index 0 is the quest this page shows, and OnGateKeyRemainAction updates
    /// it in place.
    /// </summary>
    private JointQuestDataModel[] _jointDataList;
    /// <summary>
    /// While true, the Go button does nothing.
    /// </summary>
    private bool _eventEnd = false;
    private RealtimeRankingModel _topRankData;
    /// <summary>
    /// Starts true and is cleared after the first countdown target is computed. Later enables of
    /// the same component keep that first target instead of recomputing it from the stored string.
    /// </summary>
    private bool _isGateKeyRemainTimeSet = true;

    void OnEnable () {
        SetAtlasTexture(false);
        timerReady = false;
		// Blocks the ranking button until the ranking response below has been handled.
		isWorking = true;

        //ボタンを登録
        RegistBtns();

        //初期化
        UnsetEventsAction();
        SetEventsAction();

        //ユーザーデータの取得
        ShowUserStatus();

        //ボスの最大到達距離にリンクするやーつを削除
        DeleteRewardListObj();

        //共闘クエストのデータを取ってくる
        _jointDataList = DataBase.Instance.GetModel<JointQuestDataModel[]>();
        // The description window's close button uses the base handler, which runs the help-close
        // hook and returns input to the default layer.
        RegistUIButton(DiscriptionCloseBtn, "OnHelpCloseBtnClicked");

        //クエスト内容/////////////
        questEndDate = System.DateTime.Parse( _jointDataList[0].endDate );
        QuestTitleLabel.text = _jointDataList[0].jointQuestName;
        UseStaminaLabel.text = _jointDataList[0].useGateKey.ToString();

        //共闘用
        SetObtainedRewardItemCnt(_jointDataList[0].targetDistance);
        JointCreateRewardListItem();

        CreateMaxDistance(_jointDataList[0].userDistance);
        CreateRanking(_jointDataList[0].userRanking);

        //共闘用
        JointCreateNextRewardItem();

        //探索回数/////////////
        DispGateKey(_jointDataList[0].userGateKey);
        // Shows the stored string first; once timerReady is set below, Update replaces it each
        // frame.
        GateKeyRemainTime.text = _jointDataList[0].gateKeyRemainingTime;

        // At the key maximum no countdown starts, and the label keeps the stored string.
        if(_jointDataList[0].userGateKey < _jointDataList[0].gateKeyMax)
        {
            if(_isGateKeyRemainTimeSet)
            {
                gateKeyRemainTime = TimerUtility.Instance.GetLimitDateTime(_jointDataList[0].gateKeyRemainingTime);
                _isGateKeyRemainTimeSet = false;
            }
            timerReady = true;
        }

        //ランキング/////////////
        BattleSelectedModel battleModel = DataBase.Instance.GetModel<BattleSelectedModel>();
        // The joint quest id comes from BattleSelectedModel, so that model must be set before this
        // page is enabled.
        var realtimeRankingApi = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>("/realtime_ranking/get_ranking_friend_joint_quest?joint_quest_id=" + battleModel.jointQuestId, (res)=>
        {
            if (res.header.IsSuccess())
            {
                DataBase.Instance.SetModel<RealtimeRankingModel>(res.realtimeRanking);
            }

            // Runs on failure too. The rows then show whatever RealtimeRankingModel was stored
            // before, or none, and isWorking is still cleared.
            SetFriendRankingDisp();
        });
        APIManager.Instance.StartConnection (realtimeRankingApi);
    }

    private void SetEventsAction() {
        OnChargeGateKeyEvent = OnChargeGatekeyAction;
        OnHelpBtnClickEvent = OnHelpBtnClickedAction;
        OnHelpCloseEvent = OnHelpCloseBtnClickedAction;
    }
		
	//出発出来たらいいな///////
	void OnGoBtnClicked() {
        if (_eventEnd) return;

        PageSwitchManager.Instance.SwitchPage("events/event_quest_partner_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new EventQuestPartnerSelectPagePretask());
	}

    ////////////////////////////////////////////////////////////////
    // ゲートキー関連
    ////////////////////////////////////////////////////////////////
    private void OnChargeGatekeyAction()
    {
        // Reached through the base OnChargeGatekey only when the user has coins; the reply goes to
        // OnGateKeyCharged.
        var joinEvntMstChargeApi = MsgPackDataAPI.CreateConnection<EmptyRes>("/competition/charge_gate_key", OnGateKeyCharged);
        APIManager.Instance.StartConnection(joinEvntMstChargeApi);
    }

    private void OnGateKeyCharged( EmptyRes res )
    {
        // The result is shown with the second button set, whose return button resets the popup.
        ConfirmBtns1.SetActive(false);
        ConfirmBtns2.SetActive(true);

        // A status of 6 sets the local key count to its maximum, zeroes the label and lights every
        // key icon. Any other status shows a different title with the server's message.
        if( res.header.status == 6 ) {
            ConfirmPopupTitle.text = Localization.getText("text_13_592");
            ConfirmPopupBody.text = res.header.errorMessage;

            int maxKeys     = 0;
            maxKeys         = _jointDataList[0].gateKeyMax;
            _jointDataList[0].userGateKey = maxKeys;
            GateKeyRemainTime.text = "00:00:00";
            DispGateKey(maxKeys);
        } else {
            ConfirmPopupTitle.text = Localization.getText("text_13_593");
            ConfirmPopupBody.text = res.header.errorMessage;
        }
    }
    ////////////////////////////////////////////////////////////////
    // リストアイテム作成
    ////////////////////////////////////////////////////////////////
    void JointCreateRewardListItem()
    {
        // Clones the template row once per target distance and shows only the first item of each,
        // so every target needs at least one distance item. The template must contain children
        // named ItemIconContainer, RangeText and GetIcon.
        float itemWidth = 0;
        float cellWidth = RewardListContainer.GetComponent<UIGrid>().cellWidth;
        foreach (CompetitionQuestTargetDistanceModel targetDistance in _jointDataList[0].targetDistance)
        {
            GameObject rewardListItem = NGUITools.AddChild(RewardListContainer, RewardListItemBase);
            // This local shadows the IconBase field, which is why the icon prefab below is written
            // as this.IconBase.
            Transform IconBase = rewardListItem.transform.FindChild("ItemIconContainer");
            UILabel rangeLabel = rewardListItem.transform.FindChild("RangeText").GetComponent<UILabel>();
            GameObject itemIcon = NGUITools.AddChild(IconBase.gameObject, this.IconBase);
            ItemIconController iconController = itemIcon.GetComponent<ItemIconController>();
            iconController.CategoryId = targetDistance.distanceItem[0].itemType;
            iconController.ObjectId = targetDistance.distanceItem[0].itemId;
            iconController.CardImg = targetDistance.distanceItem[0].unitImg;
            iconController.Init();
            if (targetDistance.distanceItem[0].wasObtained)
            {
                GameObject obtainedBtn = rewardListItem.transform.FindChild("GetIcon").gameObject;
                obtainedBtn.SetActive(true);
            }
            rangeLabel.text = targetDistance.distance.ToString() + "m";
            // Clones start from the template's inactive state, so each row is switched on only
            // after it is filled.
            rewardListItem.SetActive(true);
            itemWidth += cellWidth;

        }
        RewardListContainer.GetComponent<UIGrid>().repositionNow = true;
        // The bar grows by one cell per row: four targets with a cellWidth of 120 give a width of
        // 480.
        RewardListBar.width = (int)itemWidth;
    }

    /**
     * 次報酬アイコン/文言表示
     */
    void JointCreateNextRewardItem()
    {
        // Adds one icon to NextRewardIconContainer. A nonzero itemType shows that item and blanks
        // the distance text. An itemType of 0 shows category 99 with a localized text instead. The
        // item label is cleared in both cases.
        CompetitionQuestDistanceItemModel mainDisplayItem = _jointDataList[0].mainDisplayItem;

        GameObject iconObj = NGUITools.AddChild(NextRewardIconContainer, IconBase);
        ItemIconController iconController = iconObj.GetComponent<ItemIconController>();

        if(mainDisplayItem.itemType != 0)
        { 
            iconController.CategoryId = mainDisplayItem.itemType;
            iconController.ObjectId = mainDisplayItem.itemId;
            RemainingDistanceLabel.text = string.Empty;
        }
        else
        {
            //ホワイトナプキン
            iconController.CategoryId = 99;
            RemainingDistanceLabel.text = Localization.getText("text_13_594");
        }

        iconController.Init();
        NextRewardItemLabel.text = string.Empty;
    }

    /// <summary>
    /// ゲートキーの残回数
    /// </summary>
    /// <param name="time"></param>
    private void OnGateKeyRemainAction( string time ) {
        // Handles each countdown tick. At 00:00:00 one key is added and the next wait becomes ten
        // seconds; otherwise the new time is stored. At or above the maximum, the count is clamped
        // and the countdown stops; below it, a new tick starts from the stored time. With 1 of 3
        // keys, reaching zero gives 2 keys and a restart from 00:00:10; with 2 of 3, it gives 3
        // and stops.
        if(time == "00:00:00") {

            // 0になったら10秒後に再設定
            _jointDataList[0].gateKeyRemainingTime = "00:00:10";
            int key = _jointDataList[0].userGateKey + 1;
            _jointDataList[0].userGateKey = key;
            DispGateKey(key);
        }else{
            _jointDataList[0].gateKeyRemainingTime = time;
        }

        if (_jointDataList[0].userGateKey >= _jointDataList[0].gateKeyMax)
        {
            _jointDataList[0].userGateKey = _jointDataList[0].gateKeyMax;
            _jointDataList[0].gateKeyRemainingTime = "00:00:00";
            GateKeyRemainTime.text = "00:00:00";
        }
        else
        {
            StartCoroutine( CountDownGateKeyRemainingTime(_jointDataList[0].gateKeyRemainingTime) );
        }
    }

    ////////////////////////////////////////////////////////////////
    //ヘルプ関連
    ////////////////////////////////////////////////////////////////

        void OnHelpBtnClickedAction()
    {
        // The help hooks only toggle DiscriptionWindow; the base handlers around them switch the
        // input layer.
        DiscriptionWindow.SetActive(true);
    }

    void OnHelpCloseBtnClickedAction()
    {
        DiscriptionWindow.SetActive(false);
    }

} // class
