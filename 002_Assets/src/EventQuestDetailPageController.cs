/*
 * Base controller for an event-quest detail screen. It shows the player's stamina and rank
 * progress, lights gate-key icons, counts obtained distance rewards, fills rows with nearby
 * players' rankings and runs the gate-key charge confirmation popup. Subclasses call RegistBtns,
 * UnsetEventsAction and the display helpers from their own setup. They plug page-specific
 * behaviour into the protected Action hooks, which the base button handlers call only when set.
 * Input focus moves by rewriting the NGUI camera's eventReceiverMask: opening a popup limits
 * events to the popup layer, and closing it restores the default layer. Update drives a gate-key
 * countdown label once timerReady is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Daldatra;

public class EventQuestDetailPageController : UIControllerBase {

    // インスペクタから取る
    public GameObject NGUICamera;
    public UILabel QuestTitleLabel;
    public GameObject PageBackBtn;
    public GameObject GoBtn;
    public UILabel UseStaminaLabel;
    public GameObject RewardListContainer;
    public GameObject RewardListItemBase;
    public UISprite RewardListBar;
    public UIAtlas EventQuestPartsAtlas;
    public UILabel MaxDistanceLabel;
    public UILabel RankingLabel;
    public GameObject RankingBtn;
    public GameObject NextRewardIconContainer;
    public GameObject IconBase;
    public UILabel NextRewardItemLabel;
    public UILabel RemainingDistanceLabel;
    public GameObject HelpBtn;
    public UILabel GateKeyRemainTime;
    public UILabel GetItemCnt;
    public GameObject RankingBase;
    public UIGrid GateKeyGrid;     //GateKeyBase

    public GameObject ConfirmPopup;
    public UILabel ConfirmPopupTitle;
    public UILabel ConfirmPopupBody;
    public GameObject ConfirmBtns1;
    public GameObject ConfirmBtns2;
    public GameObject GatekeyChargeOkBtn;
    public GameObject GateKeyChargeCancelBtn;
    public GameObject ShopBtn;
    public GameObject ConfirmBtns2ReturnBtn;

    public GameObject ChargeGateKeyBtn;
    public UILabel RankLabel;
    public UISlider RankSlider;
    public UILabel APLabel;
    public UISlider APSlider;
    public UILabel LabelRankDetail;
    public GameObject LeftArrow;
    public GameObject RightArrow;
    public GameObject ItemScroll;

    /// <summary>
    /// Hooks filled by a subclass. Each base handler checks for null before calling, so an unset
    /// hook just skips that step.
    /// </summary>
    protected System.Action OnChargeGateKeyEvent;
    protected System.Action OnHelpBtnClickEvent;
    protected System.Action OnHelpCloseEvent;
    protected System.Action<string> OnGateKeyRemainEvent;

    /// <summary>
    /// True while the page is still loading its ranking rows. OnRankingBtnClicked ignores clicks
    /// until SetFriendRankingDisp sets it back to false.
    /// </summary>
    public bool isWorking = false;
    /// <summary>
    /// Gate for Update: until it is true, the countdown label keeps whatever text was last written
    /// to it.
    /// </summary>
    protected bool timerReady = false;
    protected System.DateTime questEndDate;
    /// <summary>
    /// Target time that the countdown in Update runs toward; the label shows the time left until
    /// it.
    /// </summary>
    protected System.DateTime gateKeyRemainTime;

    void Update()
    {
        if( !timerReady ) return;

        // Reformats the remaining time each frame as HH:mm:ss via TimerUtility, so the label
        // follows the clock without a coroutine.
        GateKeyRemainTime.text = TimerUtility.Instance.GetRemainTimeByFormat("HH:mm:ss", gateKeyRemainTime);
    }

	/// <summary>
	/// Binds every assigned button to its handler by method name and skips unassigned inspector
	/// fields. The cancel button and the second popup's return button share OnChargeGateKeyReturn.
	/// </summary>
	protected void RegistBtns() {
		if(PageBackBtn != null) { RegistUIButton(PageBackBtn, "OnPageBackBtnClicked"); }
		if(GoBtn != null) { RegistUIButton(GoBtn, "OnGoBtnClicked"); }
		if(RankingBtn != null) { RegistUIButton(RankingBtn, "OnRankingBtnClicked"); }
		if(HelpBtn != null) { RegistUIButton(HelpBtn, "OnHelpBtnClicked"); }
        if(ChargeGateKeyBtn != null) { RegistUIButton( ChargeGateKeyBtn, "OnChargeGateKeyBtnClicked" ); }
        if(GatekeyChargeOkBtn != null) { RegistUIButton(GatekeyChargeOkBtn, "OnChargeGatekey"); }
        if(GateKeyChargeCancelBtn != null) { RegistUIButton(GateKeyChargeCancelBtn, "OnChargeGateKeyReturn"); }
        if(ConfirmBtns2ReturnBtn != null) { RegistUIButton(ConfirmBtns2ReturnBtn, "OnChargeGateKeyReturn"); }

        if(LeftArrow != null) { RegistUIButton(LeftArrow, "OnLeftArrowClicked"); }
        if(RightArrow != null) { RegistUIButton(RightArrow, "OnRightArrowClicked"); }
	}

    /// <summary>
    /// Clears all four hooks. The joint subclass calls this right before SetEventsAction, so each
    /// enable starts from a known set of hooks.
    /// </summary>
    protected void UnsetEventsAction() {
        OnChargeGateKeyEvent = null;
        OnHelpBtnClickEvent = null;
        OnHelpCloseEvent = null;
        OnGateKeyRemainEvent = null;
    }

    /// <summary>
    /// Fills the stamina and rank widgets from UserDataModel and does nothing if that model is
    /// absent. The float casts keep the ratios fractional: stamina 30 of 60 gives a slider value of
    /// 0.5.
    /// </summary>
    protected void ShowUserStatus()
    {
        UserDataModel userDataModel = DataBase.Instance.GetModel<UserDataModel>();
        if(userDataModel != null)
        {
            APLabel.text = string.Format(Localization.getText("text_13_581"), userDataModel.stamina, userDataModel.staminaMax);
            RankLabel.text = string.Format(Localization.getText("text_info_rank"), userDataModel.level);
            APSlider.value = (float)userDataModel.stamina/(float)userDataModel.staminaMax;
            // Rank progress counts only experience earned inside the current level. Exp 1250,
            // accumExp 1000 and nextExp 500 give (1250-1000)/500 = 0.5, and the text below reads
            // 250/500.
            RankSlider.value = (float)(userDataModel.exp - userDataModel.playerParameterMst.accumExp)/(float)userDataModel.playerParameterMst.nextExp;
            LabelRankDetail.text = string.Format("{0}/{1}", userDataModel.exp - userDataModel.playerParameterMst.accumExp,userDataModel.playerParameterMst.nextExp);
        }
    }

    /// <summary>
    /// Colors the grid's child sprites in child order: the first userGateKeyCnt stay white and the
    /// rest turn gray. With five children and a count of 3, icons one to three are white and four
    /// and five are gray. A count of 0 grays all, and a count above the child count whitens all.
    /// Every child must carry a UISprite.
    /// </summary>
    protected void DispGateKey(int userGateKeyCnt)
    {
        int cnt = 1;
        foreach (Transform trans in GateKeyGrid.transform)
        {
            UISprite sprite = trans.GetComponent<UISprite>();
            if (cnt <= userGateKeyCnt)
            {
                sprite.color = Color.white;
            }
            else
            {
                sprite.color = Color.gray;
            }
            cnt++;
        }
    }

    /// <summary>
    /// Removes every icon under NextRewardIconContainer and every reward row except
    /// RewardListItemBase. That template sits in the same container, rows are cloned from it, so it
    /// must survive. Unity's Destroy takes effect only at the end of the frame.
    /// </summary>
    protected void DeleteRewardListObj()
    {
        foreach(Transform child in NextRewardIconContainer.transform)
        {
            Destroy(child.gameObject);
        }
        foreach(Transform child in RewardListContainer.transform)
        {
            if(child.gameObject != RewardListItemBase)
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Counts every distance item across all targets and how many are marked obtained. Targets
    /// holding 2 and 3 items with one obtained give 1 and 5, joined by a localized separator inside
    /// an NGUI color tag that [-] closes.
    /// </summary>
    protected void SetObtainedRewardItemCnt(CompetitionQuestTargetDistanceModel[] targetDistance){
        int allCnt = 0;
        int obtainedCnt = 0;
        foreach (CompetitionQuestTargetDistanceModel targetDistanceModel in targetDistance)
        {
            allCnt += targetDistanceModel.distanceItem.Length;
            foreach(CompetitionQuestDistanceItemModel item in targetDistanceModel.distanceItem)
            {
                if(item.wasObtained)
                {
                    obtainedCnt++;
                }
            }
        }
        GetItemCnt.text = "[ffd11b]" + obtainedCnt.ToString() + Localization.getText("text_13_582") + allCnt.ToString() + "[-]";
    }

    /**
     * 最高到達距離表示
     */
    protected void CreateMaxDistance(int distance){
        // The trailing [-] closes an NGUI color tag opened earlier in the label text.
        MaxDistanceLabel.text = Localization.getText("text_13_583") + distance + "m[-]";
    }

    protected void CreateRanking(int ranking){
        RankingLabel.text = ranking + Localization.getText("text_13_584");
    }

	//ページを戻る/////////////
	void OnPageBackBtnClicked() {
        // Goes back to the event top page with a fade and a clean load.
        PageSwitchManager.Instance.SwitchPage("events/event_quest_top_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new EventQuestTopPagePretask());
	}

	//ランキングページへ
	void OnRankingBtnClicked() {
		// Ignored until the ranking rows have loaded.
		if( isWorking ) return;
        // After this, only objects on Config.LAYER_NONE receive NGUI events, so this page's
        // buttons stop responding while the ranking page is loaded additively on top.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		PageSwitchManager.Instance.SwitchPage("events/event_quest_ranking_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new EventQuestRankingPagePretask());
	}

	//ヘルプボタン
    void OnHelpBtnClicked()
    {
        if (OnHelpBtnClickEvent != null)
        {
            OnHelpBtnClickEvent();
        }
        // Input is then limited to the popup layer; OnHelpCloseBtnClicked restores the default
        // layer.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
    }

    //ヘルプを閉じる
    protected void OnHelpCloseBtnClicked()
    {
        if (OnHelpCloseEvent != null)
        {
            OnHelpCloseEvent();
        }
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
    }

    //周りのプレイヤーのランキング
    protected void SetFriendRankingDisp()
    {
        // Pairs each child row of RankingBase, in order, with the ranking entry at the same index.
        // With five rows and three entries, rows 0 to 2 are shown and initialised and rows 3 and 4
        // are hidden. With no RealtimeRankingModel stored, every row is hidden.
        RealtimeRankingModel ranking = DataBase.Instance.GetModel<RealtimeRankingModel>();
        int i = 0;
        foreach (Transform row in RankingBase.transform)
        {
            RankingUnitBaseController controller = row.GetComponent<RankingUnitBaseController>();
            controller.rankerData = (ranking != null && i < ranking.rankingList.Length) ? ranking.rankingList[i] : null;
            row.gameObject.SetActive(controller.rankerData != null);
            // Init runs only for rows that have data.
            if (controller.rankerData != null) controller.Init();
            i++;
        }
        // Loading is done, so the ranking button works again.
        isWorking = false;
    }

    /// <summary>
    /// Waits one second, parses the given clock string as a time of day, subtracts one second and
    /// writes the result with ToLongTimeString, whose format follows the current culture. Under an
    /// HH:mm:ss culture, "00:05:00" becomes "00:04:59", while "00:00:00" would roll back to
    /// 23:59:59 of the previous day. The new string goes to OnGateKeyRemainEvent, which can start
    /// the next tick.
    /// </summary>
    protected IEnumerator CountDownGateKeyRemainingTime( string remainTime )
    {
        yield return new WaitForSeconds(1);
        string time = System.DateTime.Parse(remainTime).AddSeconds(-1).ToLongTimeString();
        GateKeyRemainTime.text = time;
        if (OnGateKeyRemainEvent != null)
        {
            OnGateKeyRemainEvent(time);
        }
    }

    protected void OnChargeGateKeyBtnClicked()
    {
        UserDataModel userData = DataBase.Instance.GetModel<UserDataModel>();
        ConfirmPopup.SetActive(true);
        ConfirmPopupTitle.text = Localization.getText("text_13_587");
        // The user's coin count sits between two localized fragments. UserDataModel must already
        // be loaded, since it is read here without a null check.
        ConfirmPopupBody.text = Localization.getText("text_13_588") + userData.coin + Localization.getText("text_13_589");

        ConfirmBtns1.SetActive(true);
        // From here only popup-layer objects take input, until OnChargeGateKeyReturn.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
    }

    private void OnChargeGatekey()
    {
        UserDataModel userData = DataBase.Instance.GetModel<UserDataModel>();
        // With coins, the charge goes to the subclass hook. With none, the shop button replaces
        // the OK button, the popup text is swapped, and a line break goes in at {0} of the body
        // text.
        if (userData.coin > 0) {
            if (OnChargeGateKeyEvent != null)
            {
                OnChargeGateKeyEvent();
            }
        }else{
            GatekeyChargeOkBtn.SetActive(false);
            ShopBtn.SetActive(true);
            ConfirmPopupTitle.text = Localization.getText("text_13_590");
            ConfirmPopupBody.text = string.Format(Localization.getText("text_13_591"), System.Environment.NewLine);
        }
    }

    /// <summary>
    /// Resets the popup to its first state: closed, first button set shown, second set and shop
    /// button hidden, and input back on the default layer.
    /// </summary>
    private void OnChargeGateKeyReturn()
    {
        ConfirmPopup.SetActive(false);
        ConfirmBtns2.SetActive(false);
        ConfirmBtns1.SetActive(true);
        ShopBtn.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
    }

	/// <summary>
	/// Both arrow handlers only write a debug log.
	/// </summary>
	private void OnLeftArrowClicked() {
        Debug.Log("OnLeftArrowClicked");
	}

	private void OnRightArrowClicked() {
        Debug.Log("OnRightArrowClicked");
	}
}
