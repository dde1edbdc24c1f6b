/*
 * Runs the PvP main page, where the battle, rival, ranking, own-rank, reward and achievement tabs
 * all reuse one scroll Grid. Each tab handler sets the tab buttons and the static returnPage, then
 * its show method loads a model from DataBase and its refresh method clears the Grid and fills it
 * with clones of a row template. OnEnable reloads the models and reopens the tab stored in
 * returnPage, so leaving for another page and coming back restores the same tab. Update drives the
 * challenge-key countdown, and when it runs out the page asks the server for fresh data. The
 * rematch and key-refill popups move NGUICamera input to a popup layer while they are open and
 * move it back to the default layer when closed.
 */
using UnityEngine;
using Dest.Math;
using System;
using Daldatra;

public class PvpMainPageController : UIControllerBase
{
	//
	// 変数定義
	//
	
    public GameObject PvpBattleList;
    public GameObject PvpRivalList;
    /// <summary>
    /// PvpRankList, PvpRewardList and PvpAchieveList, together with PvpBattleList just above, are
    /// the row templates cloned into Grid. Every clearing loop compares children against these four
    /// by identity and skips them, so a template that sits under Grid is not destroyed when the
    /// list is rebuilt.
    /// </summary>
    public GameObject PvpRankList;
    public GameObject PvpRewardList;
    public GameObject PvpAchieveList;
    /// <summary>
    /// Each tab handler turns off the UIButton of its own tab and turns on the other three, so the
    /// current tab reads as selected. It also activates only its own *OffButton object.
    /// </summary>
    public GameObject BattleButton;
    public GameObject RivalsButton;
    public GameObject RankingButton;
    public GameObject RewardButton;
    public GameObject FormationButton;
    public GameObject BattleOffButton;
    public GameObject RivalsOffButton;
    public GameObject RankingOffButton;
    public GameObject RewardOffButton;
    public UIGradientLabel TitleLabel;
    public UILabel RankLabel;
    public UILabel PointLabel;
    public GameObject SelectButton;
    /// <summary>
    /// TopLeftButton and TopRightButton are shared by several tabs. Each show method registers a
    /// different handler on them: rematch on the battle tab, my-rank or top-rank on the ranking
    /// tabs, and reward or achievement on the reward tabs.
    /// </summary>
    public GameObject TopLeftButton;
    public GameObject TopRightButton;
    public UILabel TopLeftLabel;
    public UILabel TopRightLabel;
    public UILabel LabelFriendNoticeBubble;
    public GameObject SortButton;
    public GameObject LoadingPanel;
    private PvpBattleListModel battleData;
    private PvpRivalListModel rivalData;
    private PvpBattleDataModel userData;
    private PvpRankingListModel rankingData;
    private PvpRewardListModel rewardData;
    private PvpAchievementListModel achieveData;
    /// <summary>
    /// Holds whichever ranking array was shown last: topUserList or selfUserList.
    /// onInitializeScrollRankItem reads rows straight from it by index.
    /// </summary>
    private PvpRankingDataModel[] rankList;
    /// <summary>
    /// The previous-week result array taken from the battle model. CheckRanking only opens the
    /// ranking popup when this array is non-empty.
    /// </summary>
    private PvpRankingDataModel[] weekRank;
    
    /// <summary>
    /// The eventReceiverMask of this camera's UICamera is moved to the 2dPOPUP layer while a popup
    /// is open and back to Config.LAYER_DEFAULT when it closes. This keeps taps on the popup and
    /// away from the list behind it.
    /// </summary>
    public Camera NGUICamera;
    /// <summary>
    /// Grid is the UIGrid component that rows are added to. UIGrid is the GameObject that carries
    /// the UIWrapContent whose counts and item callback each refresh method resets.
    /// </summary>
    public UIGrid Grid;
    public GameObject UIGrid;
    /// <summary>
    /// ScrollPanel carries the SpringPanel used by resetScrollPanel. scrollPanel is the UIPanel
    /// whose clipRange that spring's finish callback rewrites.
    /// </summary>
    public GameObject ScrollPanel;
    public UIPanel scrollPanel;

    public GameObject GoBattleButton;

    /// <summary>
    /// Shown by OnEnable when no PvpBattleListModel exists. OK then opens party edit and Cancel
    /// returns to the home page.
    /// </summary>
    public GameObject ConfirmWindow;
    public GameObject OKButton;
    public GameObject CancelButton;

    public GameObject OptionPopup;
    public GameObject InfoPopup;
    public UILabel InfoHint;
    public UILabel FriendNumLabel;
    public GameObject FinishInfoButton;
    private GameObject selectedUser;
    
    /// <summary>
    /// The key cap. UpdateStamina shows the full-keys text only when pvpKey equals this value, and
    /// OnGateKeyCharged writes it back after a charge reply. UpdateKey draws one sprite per key for
    /// counts 0 to 4.
    /// </summary>
    public const int GATE_KEY_MAX = 4;
    
    /// <summary>
    /// 挑戦権コンテンツ管理クラス
    /// </summary>
    [Serializable]
    public class GateKeyContents{
        /// <summary>
        /// Key01 to Key04 are switched on left to right by UpdateKey, one for each key held.
        /// </summary>
        public UISprite Key01;                      //挑戦権のx個目
        public UISprite Key02;                      //挑戦権のx個目
        public UISprite Key03;                      //挑戦権のx個目
        public UISprite Key04;                      //挑戦権のx個目
        /// <summary>
        /// UpdateStamina reads a UILabel component from this object each tick to write the
        /// countdown.
        /// </summary>
        public GameObject TimeCount;                //挑戦権の回復までの時間
        /// <summary>
        /// UpdateKey enables this button's BoxCollider only when the key count is 0.
        /// </summary>
        public GameObject ChargeButton;             //挑戦権の購入ボタン
    }
    
    public GateKeyContents GateKey;
    
    /// <summary>
    /// StaminaTimer throttles UpdateStamina to runs of just over 0.5 s and is reset after each run.
    /// StaminaUpdateTimer keeps growing and is compared against pvpKeyRecoverSecond; it is reset
    /// only when the countdown reaches zero.
    /// </summary>
    private float StaminaTimer;
    private float StaminaUpdateTimer;
    private float StaminaIntervalSecond;
    private float StaminaUpdateInterval = 0.5f;

    /// <summary>
    /// 挑戦権購入ポップコンテンツ管理クラス
    /// </summary>
    [Serializable]
    public class RefillContents{
        public UILabel TileLabel;                   //挑戦権購入ポップアップのタイトル文言
        public UILabel BodyLabel;                   //挑戦権購入ポップアップの本文言
        public GameObject CenterReturnButton;       //挑戦権購入ポップアップの閉じるボタン
        public GameObject LeftReturnButton;         //挑戦権購入ポップアップのキャンセルボタン
        public GameObject RightOkButton;            //挑戦権購入ポップアップの購入ボタン
        public GameObject ShopButton;               //挑戦権購入ポップアップのショップへボタン
    }
    
    /// <summary>
    /// RefillWindow and Refill form the key-purchase popup. The right OK button sends the charge
    /// request, and the same window then shows the server's reply with only the centre button.
    /// </summary>
    public GameObject RefillWindow;
    public RefillContents Refill;
    
    /// <summary>
    /// 再配布ポップコンテンツ管理クラス
    /// </summary>
    [Serializable]
    public class ReloadContents{
        public UILabel TileLabel;                   //再配布ポップアップのタイトル文言
        public UILabel BodyLabel;                   //再配布ポップアップの本文言
        public GameObject CenterReturnButton;       //再配布ポップアップ購入の閉じるボタン
        public GameObject LeftReturnButton;         //再配布ポップアップのキャンセルボタン
        public GameObject RightOkButton;            //再配布ポップアップの購入ボタン
        public GameObject ShopButton;               //再配布ポップアップのショップへボタン
    }
    
    /// <summary>
    /// ReloadWindow and Reload form the rematch popup. The right OK button asks /pvp/rematch for a
    /// new opponent list.
    /// </summary>
    public GameObject ReloadWindow;
    public ReloadContents Reload;
    
    /// <summary>
    /// ランキングポップコンテンツ管理クラス
    /// </summary>
    [Serializable]
    public class RankingContents{
        public UIGradientLabel title;                   //ランキングポップアップのタイトル文言
        public GameObject rankBase;                     //ランキングポップアップの項目のベース
        public UIGrid rankGrid;                         //ランキングポップアップの項目のグリッド
        public GameObject closeButton;                  //ランキングポップアップの閉じるボタン
    }
    
    /// <summary>
    /// RankingWindow and Ranking form the previous-week popup. Ranking.rankBase is the template
    /// cloned into rankGrid once per entry.
    /// </summary>
    public GameObject RankingWindow;
    public RankingContents Ranking;
    
    /// <summary>
    /// Set by the rivals, ranking and reward tab handlers. The achievement tab sets it to Reward as
    /// well.
    /// </summary>
    private RequestType requestType = RequestType.Battle;		//どのリクエストか
	/// <summary>
	/// Static so it survives page switches. It is passed to the party edit, versus and shop pages,
	/// and OnEnable maps it back to a tab; BACK or any unknown value opens the battle tab.
	/// </summary>
	public static int returnPage;
	/// <summary>
	/// Stored as an int in returnPage, so comparisons cast these members to int.
	/// </summary>
	public enum ReturnPage { BACK, BATTLE, RIVAL, RANK, MYRANK, REWARD, ACHIEVE }
	 
    /// <summary>
    /// Only cleared, by OnEscapeCallback.
    /// </summary>
    private bool sortPopup = false;
    private UnitSortPageController unitSortController;

    //マッチングさせるユーザのリスト数
    private int listLength = 0;
    /// <summary>
    /// Static copy of the player's uid, set by CreateUserStatus each time status labels are
    /// redrawn.
    /// </summary>
    public static int myId;
    /// <summary>
    /// Counts icon loads finished after a rematch. OnReloadMatch resets it to zero before queuing
    /// the loads, and checkImg compares it with listLength.
    /// </summary>
    private int imageCount = 0;
    /// <summary>
    /// resetScrollPanel clears every subscriber whenever a tab is shown.
    /// </summary>
    private event System.Action<string> GoSwitchContainer;
    /// <summary>
    /// Wires button clicks to methods by name, each with the same 0.5f argument. Buttons that may
    /// be unassigned are null-checked; TopLeftButton, OKButton, CancelButton and LoadingPanel are
    /// used without a check. Both popups' shop buttons lead to OnShopButtonClicked. LoadingPanel
    /// starts visible and is hidden again at the end of each list refresh.
    /// </summary>
    void Awake () {
		
        // ボタン登録
        if (BattleButton != null) {
            RegistUIButton(BattleButton, "OnBattleButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (RivalsButton != null) {
            RegistUIButton(RivalsButton, "OnRivalsButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (RankingButton != null) {
            RegistUIButton(RankingButton, "OnRankingButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (RewardButton != null) {
            RegistUIButton(RewardButton, "OnRewardButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (FormationButton != null) {
            RegistUIButton(FormationButton, "OnFormationButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (SelectButton != null) {
            RegistUIButton(SelectButton, "OnSelectButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        // This is the battle tab's rematch handler. Other tabs register different handlers on the
        // same button, and showPvpBattleList registers this one again.
        if (TopRightButton != null) {
            RegistUIButton(TopRightButton, "OnUpdateMatchingClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (Reload.RightOkButton != null) {
            RegistUIButton(Reload.RightOkButton, "OnReloadRightOkButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (Reload.LeftReturnButton != null) {
            RegistUIButton(Reload.LeftReturnButton, "OnReloadLeftReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (Reload.ShopButton != null) {
            RegistUIButton(Reload.ShopButton, "OnShopButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (Reload.CenterReturnButton != null) {
            RegistUIButton(Reload.CenterReturnButton, "OnReloadCenterReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (GateKey.ChargeButton != null) {
            RegistUIButton(GateKey.ChargeButton, "OnGateKeyChargeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (Refill.RightOkButton != null) {
            RegistUIButton(Refill.RightOkButton, "OnRefillRightOkButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (Refill.LeftReturnButton != null) {
            RegistUIButton(Refill.LeftReturnButton, "OnRefillLeftReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (Refill.ShopButton != null) {
            RegistUIButton(Refill.ShopButton, "OnShopButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (Refill.CenterReturnButton != null) {
            RegistUIButton(Refill.CenterReturnButton, "OnRefillCenterReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (Ranking.closeButton != null) {
            RegistUIButton(Ranking.closeButton, "OnRankPopupCloseBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        
        // Hidden at start; only the two ranking tabs show it.
        TopLeftButton.SetActive(false);
		
        RegistUIButton(OKButton, "OnOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        RegistUIButton(CancelButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        LoadingPanel.SetActive(true);
    }
    
    /// <summary>
    /// Runs each time the page is enabled, and is also called directly after a friend sort. It
    /// hides the three popups, then reloads all five models. The tab is restored only when a battle
    /// model exists; otherwise the confirm dialog is shown instead.
    /// </summary>
    void OnEnable()
    {
        ConfirmWindow.SetActive(false);
        RefillWindow.SetActive(false);
        ReloadWindow.SetActive(false);
        battleData = DataBase.Instance.GetModel<PvpBattleListModel>();
        rivalData = DataBase.Instance.GetModel<PvpRivalListModel>();
        rankingData = DataBase.Instance.GetModel<PvpRankingListModel>();
        rewardData = DataBase.Instance.GetModel<PvpRewardListModel>();
        achieveData = DataBase.Instance.GetModel<PvpAchievementListModel>();
        // With a battle model, the stored tab is reopened, the previous-week popup is checked, and
        // the status labels and key sprites are drawn. Tab handlers run before CheckRanking, so
        // the ranking popup opens over a tab that is already filled.
        if (battleData != null)
        {
            switch(returnPage)
            {
                case (int)ReturnPage.BATTLE:
    		        OnBattleButtonClicked();
                    break;
                case (int)ReturnPage.RIVAL:
                    OnRivalsButtonClicked();
                    break;
                case (int)ReturnPage.RANK:
                    OnRankingButtonClicked();
                    break;
                case (int)ReturnPage.MYRANK:
                    OnMyRankButtonClicked();
                    break;
                case (int)ReturnPage.REWARD:
                    OnRewardButtonClicked();
                    break;
                case (int)ReturnPage.ACHIEVE:
                    OnAchieveButtonClicked();
                    break;
                
                // Covers ReturnPage.BACK (0) and any value outside the enum.
                default:
    		        OnBattleButtonClicked();
                    break;
            }
            CheckRanking();
            setData();
        }
        else
        {
            // No battle model: the confirm dialog is shown, input is limited to the 2dPOPUP layer,
            // the footer menu is moved to the default layer, and the Escape key is bound to the
            // Cancel handler, which goes to the home page.
            if (ConfirmWindow != null)
            {
                ConfirmWindow.SetActive(true);
            }
            if (NGUICamera != null)
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape,OnCancelButtonClicked);
        }
        
        SetAtlasTexture(false);
        SetLabelText(false);
    }
    
    /// <summary>
    /// Called from OnEnable, OnReloadMatch and OnReloadStatus after battleData is refreshed. With
    /// no model, rank and point read "0" and the key sprites are left as they are.
    /// </summary>
    private void setData()
    {
        Debug.Log("Enter Set Data");
        if(battleData == null)
        {
            RankLabel.text = "0";
            PointLabel.text = "0";
            return;
        }
        CreateUserStatus();
    }
    
    /// <summary>
    /// Only ticks while a battle model exists. At 60 fps each frame adds about 0.0167 s, so
    /// StaminaTimer passes 0.5 after about 31 frames and UpdateStamina runs roughly twice a second.
    /// StaminaUpdateTimer keeps accumulating between runs.
    /// </summary>
    void Update()
    {
        if (battleData != null)
        {
            StaminaUpdateTimer += Time.deltaTime;
            StaminaTimer += Time.deltaTime;
            if (StaminaTimer > StaminaUpdateInterval)
            {
                UpdateStamina();
                StaminaTimer = 0;
            }
        }
    }

    private void Init(){
        switch(requestType){
            case RequestType.Battle:
                break;
            case RequestType.Rivals:
                break;
        }
    }

    /// <summary>
    /// Restores the battle tab. Unlike the other tab handlers, it does not change requestType or
    /// show LoadingPanel.
    /// </summary>
    private void OnBattleButtonClicked()
    {
        BattleButton.GetComponent<UIButton>().isEnabled = false;
        RivalsButton.GetComponent<UIButton>().isEnabled = true;
        RankingButton.GetComponent<UIButton>().isEnabled = true;
        RewardButton.GetComponent<UIButton>().isEnabled = true;
        BattleOffButton.SetActive(true);
        RankingOffButton.SetActive(false);
        RivalsOffButton.SetActive(false);
        RewardOffButton.SetActive(false);
        TopLeftButton.SetActive(false);
        // The battle tab uses only the right-hand top button, for rematch.
        TopRightButton.SetActive(true);
        returnPage = (int)ReturnPage.BATTLE;
        showPvpBattleList();
    }

    /// <summary>
    /// Registers the rematch handler on TopRightButton again because the ranking and reward tabs
    /// replace it. checkImg also calls this method once all rematch icons have loaded. If userList
    /// is null, it returns before refreshList, so the Grid keeps its current rows and LoadingPanel
    /// stays as it is.
    /// </summary>
    private void showPvpBattleList(){
        TitleLabel.text = Daldatra.Localization.getText("text_15_1738");
        TopRightLabel.text = Daldatra.Localization.getText("text_15_1739");
        RegistUIButton(TopRightButton, "OnUpdateMatchingClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        TopRightButton.GetComponent<UIButton>().isEnabled = true;
        TopRightLabel.GetComponent<UILabel>().color = Color.white;
        resetScrollPanel();
        Debug.Log(battleData.userList);
        if (battleData.userList == null) {
            return;
        }
        refreshList();
    }

    /// <summary>
    /// Hides both top buttons because the rival tab has no sub-view. LoadingPanel stays visible
    /// until refreshRivalList hides it.
    /// </summary>
    private void OnRivalsButtonClicked()
    {
        requestType = RequestType.Rivals;
        BattleButton.GetComponent<UIButton>().isEnabled = true;
        RivalsButton.GetComponent<UIButton>().isEnabled = false;
        RankingButton.GetComponent<UIButton>().isEnabled = true;
        RewardButton.GetComponent<UIButton>().isEnabled = true;
        BattleOffButton.SetActive(false);
        RankingOffButton.SetActive(false);
        RivalsOffButton.SetActive(true);
        RewardOffButton.SetActive(false);
        TopLeftButton.SetActive(false);
        TopRightButton.SetActive(false);
        LoadingPanel.SetActive(true);
        returnPage = (int)ReturnPage.RIVAL;
        showPvpRivalsList();
    }

    /// <summary>
    /// Reads the rival model from DataBase again on each visit, so the list reflects the latest
    /// stored model.
    /// </summary>
    private void showPvpRivalsList(){
        TitleLabel.text = Daldatra.Localization.getText("text_15_1740");
        resetScrollPanel();
        rivalData = DataBase.Instance.GetModel<PvpRivalListModel>();
        Debug.Log(rivalData.userList);
        refreshRivalList();
    }

    /// <summary>
    /// Opens the top-ranking sub-view. The matching button setup is done in showPvpRankingList.
    /// </summary>
    private void OnRankingButtonClicked(){
            requestType = RequestType.Ranking;
            BattleButton.GetComponent<UIButton>().isEnabled = true;
            RivalsButton.GetComponent<UIButton>().isEnabled = true;
            RankingButton.GetComponent<UIButton>().isEnabled = false;
            RewardButton.GetComponent<UIButton>().isEnabled = true;
            BattleOffButton.SetActive(false);
            RankingOffButton.SetActive(true);
            RivalsOffButton.SetActive(false);
            RewardOffButton.SetActive(false);
            LoadingPanel.SetActive(true);
            returnPage = (int)ReturnPage.RANK;
            showPvpRankingList();
    }

    /// <summary>
    /// TopLeftButton is turned off here to mark top ranking as current, and TopRightButton is bound
    /// to the own-rank view. showMyRankList does the reverse, so the two buttons switch between the
    /// two rankings.
    /// </summary>
    private void showPvpRankingList(){
        TopLeftButton.SetActive(true);
        TopRightButton.SetActive(true);
        TitleLabel.text = Daldatra.Localization.getText("text_15_1741");
        TopLeftLabel.text = Daldatra.Localization.getText("text_15_1742");
        TopRightLabel.text = Daldatra.Localization.getText("text_15_1743");
        RegistUIButton(TopRightButton, "OnMyRankButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);	
        TopRightLabel.GetComponent<UILabel>().color = Color.white;
        TopLeftButton.GetComponent<UIButton>().isEnabled = false;
        TopRightButton.GetComponent<UIButton>().isEnabled = true;
        TopLeftButton.GetComponent<UIButton>().UpdateColor(false, true);
        resetScrollPanel();
        // Loaded into the rankList field because onInitializeScrollRankItem indexes rankList
        // rather than the model.
        rankList = DataBase.Instance.GetModel<PvpRankingListModel>().topUserList;
        Debug.Log(rankList);
        refreshRankList(1);
    }

    /// <summary>
    /// Keeps the ranking tab selected and sets returnPage to MYRANK, so a return from another page
    /// reopens the own-rank view.
    /// </summary>
    private void OnMyRankButtonClicked()
    {
        requestType = RequestType.Ranking;
        BattleButton.GetComponent<UIButton>().isEnabled = true;
        RivalsButton.GetComponent<UIButton>().isEnabled = true;
        RankingButton.GetComponent<UIButton>().isEnabled = false;
        RewardButton.GetComponent<UIButton>().isEnabled = true;
        BattleOffButton.SetActive(false);
        RankingOffButton.SetActive(true);
        RivalsOffButton.SetActive(false);
        RewardOffButton.SetActive(false);
        TopLeftLabel.GetComponent<UILabel>().color = Color.white;
        LoadingPanel.SetActive(true);
        returnPage = (int)ReturnPage.MYRANK;
        showMyRankList();
        
    }

    /// <summary>
    /// TopLeftButton gets OnRankingButtonClicked and is enabled, and TopRightButton is disabled to
    /// mark own rank as current. rankList is replaced with selfUserList.
    /// </summary>
    private void showMyRankList(){
        TopLeftButton.SetActive(true);
        TopRightButton.SetActive(true);
        TitleLabel.text = Daldatra.Localization.getText("text_15_1744");
        TopLeftLabel.text = Daldatra.Localization.getText("text_15_1745");
        TopRightLabel.text = Daldatra.Localization.getText("text_15_1746");
        RegistUIButton(TopLeftButton, "OnRankingButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        TopLeftButton.GetComponent<UIButton>().isEnabled = true;
        TopRightButton.GetComponent<UIButton>().isEnabled = false;
        
        resetScrollPanel();
        rankList = DataBase.Instance.GetModel<PvpRankingListModel>().selfUserList;
        Debug.Log(rankList);
        refreshRankList(2);
    }
    
    /// <summary>
    /// Reward and achievement views share this tab. TopRightButton stays visible and enabled so the
    /// user can switch between the two views.
    /// </summary>
    private void OnRewardButtonClicked()
    {
            requestType = RequestType.Reward;
            BattleOffButton.SetActive(false);
            RankingOffButton.SetActive(false);
            RivalsOffButton.SetActive(false);
            RewardOffButton.SetActive(true);
            BattleButton.GetComponent<UIButton>().isEnabled = true;
            RivalsButton.GetComponent<UIButton>().isEnabled = true;
            RankingButton.GetComponent<UIButton>().isEnabled = true;
            RewardButton.GetComponent<UIButton>().isEnabled = false;
            LoadingPanel.SetActive(true);
            TopLeftButton.SetActive(false);
            TopRightButton.SetActive(true);
            TopRightButton.GetComponent<UIButton>().isEnabled = true;
            TopRightLabel.GetComponent<UILabel>().color = Color.white;
            returnPage = (int)ReturnPage.REWARD;
            showPvpRewardList();
    }

    /// <summary>
    /// TopRightButton is bound to the achievement view. OnAchieveButtonClicked binds it back to
    /// this view, so the button toggles between the two.
    /// </summary>
    private void showPvpRewardList(){
        resetScrollPanel();
        TitleLabel.text = Daldatra.Localization.getText("text_15_1747");
        TopRightLabel.text = Daldatra.Localization.getText("text_15_1748");
        RegistUIButton(TopRightButton, "OnAchieveButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        rewardData = DataBase.Instance.GetModel<PvpRewardListModel>();
        Debug.Log(rewardData.rankingRewardList.Length);
        refreshRewardList();
    }

    /// <summary>
    /// Keeps RewardButton disabled, because achievements are shown under the reward tab. returnPage
    /// is set after the list is built; showPvpAchieveList does not read it, so this order does not
    /// change the result.
    /// </summary>
    private void OnAchieveButtonClicked(){
        requestType = RequestType.Reward;
        requestType = RequestType.Reward;
        BattleOffButton.SetActive(false);
        RankingOffButton.SetActive(false);
        RivalsOffButton.SetActive(false);
        RewardOffButton.SetActive(true);
        LoadingPanel.SetActive(true);
        BattleButton.GetComponent<UIButton>().isEnabled = true;
        RivalsButton.GetComponent<UIButton>().isEnabled = true;
        RankingButton.GetComponent<UIButton>().isEnabled = true;
        RewardButton.GetComponent<UIButton>().isEnabled = false;
        TopLeftButton.SetActive(false);
        TopRightButton.SetActive(true);
        TopRightButton.GetComponent<UIButton>().isEnabled = true;
        TopRightLabel.GetComponent<UILabel>().color = Color.white;
        TitleLabel.text = Daldatra.Localization.getText("text_15_1749");
        TopRightLabel.text = Daldatra.Localization.getText("text_15_1750");
        RegistUIButton(TopRightButton, "OnRewardButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        showPvpAchieveList();
        returnPage = (int)ReturnPage.ACHIEVE;
    }

    private void showPvpAchieveList(){
        resetScrollPanel();
        achieveData = DataBase.Instance.GetModel<PvpAchievementListModel>();
        refreshAchieveList();
    }

    /// <summary>
    /// 対戦相手リスト更新
    /// </summary>
    private void refreshList() 
    {

        // Clears Grid of all rows except the four templates. SetActive(false) hides each row at
        // once, while Destroy only takes effect at the end of the frame.
        Grid.Reposition();

        ((Grid.transform.parent) as Transform).gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
        foreach (Transform child in Grid.gameObject.transform)
        {
            if(child.gameObject != PvpRewardList &&
               child.gameObject != PvpRankList &&
               child.gameObject != PvpBattleList &&
               child.gameObject != PvpAchieveList){
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
        }
        // Points the wrap content at the battle list. Both counts equal userList.Length, and
        // scrolled items are refilled through onInitializeScrollItem.
        UIWrapContent WrapContent = UIGrid.GetComponent<UIWrapContent>();
        WrapContent.maxVisibleCount = battleData.userList.Length;
        WrapContent.maxCount = battleData.userList.Length;
        WrapContent.onInitializeItem = onInitializeScrollItem;
        // idx counts only the rows actually created. A uid 0 entry gets no row, and idx does not
        // advance. Example: with 5 users, one of them uid 0, 4 rows are built with idx 0 to 3, and
        // each row is filled through GetVisibleItem(idx) rather than from the loop element.
        int idx = 0;
        foreach (PvpBattleDataModel userData in battleData.userList)
        {
            if (idx >= WrapContent.maxVisibleCount)
                break;
            if (userData.userData.uid == 0)
                continue;
            GameObject go = CreateScrollItem();
            onInitializeScrollItem(go, -1, idx);
            idx += 1;
        }
        
        Grid.repositionNow = true;
        // Restart is deferred one frame so the Destroy calls above have finished before the wrap
        // content lays out its children again.
        Singleton<CoroutineUtility>.Instance.WaitOneFrame(()=>{ WrapContent.Restart(); });
        LoadingPanel.SetActive(false);
        SetAtlasTexture(false);
    }

    /// <summary>
    /// 対戦相手リスト生成
    /// </summary>
    public GameObject CreateScrollItem()
    {
        GameObject go = NGUITools.AddChild(Grid.gameObject, PvpBattleList);
        PvpBattleListBaseController controller = go.GetComponent<PvpBattleListBaseController>();
        controller.onBattleStartCb += onBattleButtonClicked;
        controller.isShowTexture = true ;
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Serves both the first fill and the wrap content's onInitializeItem callback. The index
    /// argument is not read; nextIndex selects the item through GetVisibleItem. The model is
    /// fetched from DataBase again, so this reads whatever model is stored, not the battleData
    /// field.
    /// </summary>
    private void onInitializeScrollItem(GameObject go, int index, int nextIndex)
    {
        PvpBattleListModel battleData = DataBase.Instance.GetModel<PvpBattleListModel>();
        if (battleData == null || go == null)
        {
            return;
        }
        PvpBattleListBaseController controller = go.GetComponent<PvpBattleListBaseController>();
        if (controller != null)
        {
            controller.UserData = battleData.GetVisibleItem(nextIndex);
            controller.Init();
        }
    }

    /// <summary>
    /// ライバルリスト更新
    /// </summary>
    private void refreshRivalList() 
    {

        Grid.Reposition();
        ((Grid.transform.parent) as Transform).gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
        foreach (Transform child in Grid.gameObject.transform)
        {
            if(child.gameObject != PvpRewardList &&
               child.gameObject != PvpRankList &&
               child.gameObject != PvpBattleList &&
               child.gameObject != PvpAchieveList){
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
        }
        UIWrapContent WrapContent = UIGrid.GetComponent<UIWrapContent>();
        WrapContent.maxVisibleCount = rivalData.userList.Length;
        WrapContent.maxCount = rivalData.userList.Length;
        WrapContent.onInitializeItem = onInitializeScrollRivalItem;
        int idx = 0;
        foreach (PvpBattleDataModel userData in rivalData.userList)
        {
            if (idx >= WrapContent.maxVisibleCount)
                break;
            // Like the battle list, uid 0 rivals get no row, and idx counts only the rows created.
            if (userData.userData.uid == 0)
                continue;
            GameObject go = CreateScrollRivalItem();
            onInitializeScrollRivalItem(go, -1, idx);
            idx += 1;
        }
        
        Grid.repositionNow = true;
        Singleton<CoroutineUtility>.Instance.WaitOneFrame(()=>{ WrapContent.Restart(); });
        LoadingPanel.SetActive(false);
        SetAtlasTexture(false);
    }

    /// <summary>
    /// ライバルリスト生成
    /// </summary>
    public GameObject CreateScrollRivalItem()
    {
        GameObject go = NGUITools.AddChild(Grid.gameObject, PvpBattleList);
        
        PvpBattleListBaseController controller = go.GetComponent<PvpBattleListBaseController>();
        controller.onBattleStartCb += onBattleButtonClicked;
        controller.isShowTexture = true ;
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Reads the rival model from DataBase on each call and fills the row through
    /// GetVisibleItem(nextIndex).
    /// </summary>
    private void onInitializeScrollRivalItem(GameObject go, int index, int nextIndex)
    {
        PvpRivalListModel rivalData = DataBase.Instance.GetModel<PvpRivalListModel>();
        if (rivalData == null || go == null)
        {
            return;
        }
        PvpBattleListBaseController controller = go.GetComponent<PvpBattleListBaseController>();
        if (controller != null)
        {
            controller.UserData = rivalData.GetVisibleItem(nextIndex);
            controller.Init();
        }
    }

    /// <summary>
    /// ランキング更新
    /// <param name="type">リストタイプ。1=トップ、2=マイ　</param>
    /// </summary>
    private void refreshRankList(int type) 
    {
        Grid.Reposition();

        ((Grid.transform.parent) as Transform).gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
        foreach (Transform child in Grid.gameObject.transform)
        {
            if(child.gameObject != PvpRewardList &&
               child.gameObject != PvpRankList &&
               child.gameObject != PvpBattleList &&
               child.gameObject != PvpAchieveList){
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
        }
        UIWrapContent WrapContent = UIGrid.GetComponent<UIWrapContent>();
        WrapContent.maxVisibleCount = rankList.Length;
        WrapContent.maxCount = rankList.Length;
        WrapContent.onInitializeItem = onInitializeScrollRankItem;
        int idx = 0;
        foreach (PvpRankingDataModel userData in rankList)
        {
            if (idx >= WrapContent.maxVisibleCount)
                break;
            if (userData.userData.uid == 0)
                continue;
            GameObject go = CreateScrollRankItem();
            onInitializeScrollRankItem(go, -1, idx);
            idx += 1;
        }
        
        Grid.repositionNow = true;
        Singleton<CoroutineUtility>.Instance.WaitOneFrame(()=>{ WrapContent.Restart(); });
        LoadingPanel.SetActive(false);
        SetAtlasTexture(false);
    }

    /// <summary>
    /// ランキングリスト生成
    /// </summary>
    public GameObject CreateScrollRankItem()
    {
        // Ranking rows subscribe no battle callback, so they cannot start a match.
        GameObject go = NGUITools.AddChild(Grid.gameObject, PvpRankList);
        PvpRankingListBaseController controller = go.GetComponent<PvpRankingListBaseController>();
        controller.isShowTexture = true ;
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// The model fetched here serves only as a null check; the row is filled from
    /// rankList[nextIndex]. The row built at idx therefore gets the array element at that position.
    /// </summary>
    private void onInitializeScrollRankItem(GameObject go, int index, int nextIndex)
    {
        PvpRankingListModel rankData = DataBase.Instance.GetModel<PvpRankingListModel>();
        if (rankData == null || go == null)
        {
            return;
        }
        PvpRankingListBaseController controller = go.GetComponent<PvpRankingListBaseController>();
        if (controller != null)
        {
            controller.isShowTexture = true ;
            controller.UserData = rankList[nextIndex];
            controller.Init();
        }
    }

    /// <summary>
    /// 報酬リスト更新
    /// </summary>
    private void refreshRewardList() 
    {
        Grid.Reposition();
        
        ((Grid.transform.parent) as Transform).gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
        foreach (Transform child in Grid.gameObject.transform)
        {
            if(child.gameObject != PvpRewardList &&
               child.gameObject != PvpRankList &&
               child.gameObject != PvpBattleList &&
               child.gameObject != PvpAchieveList){
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
        }
        UIWrapContent WrapContent = UIGrid.GetComponent<UIWrapContent>();
        WrapContent.maxVisibleCount = rewardData.rankingRewardList.Length;
        WrapContent.maxCount = rewardData.rankingRewardList.Length;
        WrapContent.onInitializeItem = onInitializeScrollRewardItem;
        int idx = 0;
        foreach (PvpRewardDataModel userData in rewardData.rankingRewardList)
        {
            if (idx >= WrapContent.maxVisibleCount)
                break;
            GameObject go = CreateScrollRewardItem();
            onInitializeScrollRewardItem(go, -1, idx);
            idx += 1;
        }
        
        Grid.repositionNow = true;
        Singleton<CoroutineUtility>.Instance.WaitOneFrame(()=>{ WrapContent.Restart(); });
        LoadingPanel.SetActive(false);
        SetAtlasTexture(false);
    }

    /// <summary>
    /// 報酬リスト生成
    /// </summary>
    public GameObject CreateScrollRewardItem()
    {
        GameObject go = NGUITools.AddChild(Grid.gameObject, PvpRewardList);
        PvpRewardListBaseController controller = go.GetComponent<PvpRewardListBaseController>();
        controller.isShowTexture = true ;
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// The null check uses the model fetched from DataBase, but the row is filled from the
    /// rewardData field, which showPvpRewardList has just refreshed.
    /// </summary>
    private void onInitializeScrollRewardItem(GameObject go, int index, int nextIndex)
    {
        PvpRewardListModel rewardModel = DataBase.Instance.GetModel<PvpRewardListModel>();
        if (rewardModel == null || go == null)
        {
            return;
        }
        PvpRewardListBaseController controller = go.GetComponent<PvpRewardListBaseController>();
        if (controller != null)
        {
            controller.isShowTexture = true ;
            controller.RewardList = rewardData.rankingRewardList[nextIndex];
            controller.Init();
        }
    }

    /// <summary>
    /// 実績リスト更新
    /// </summary>
    private void refreshAchieveList() 
    {
        Grid.Reposition();
        
        ((Grid.transform.parent) as Transform).gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
        foreach (Transform child in Grid.gameObject.transform)
        {
            if(child.gameObject != PvpRewardList &&
               child.gameObject != PvpRankList &&
               child.gameObject != PvpBattleList &&
               child.gameObject != PvpAchieveList){
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
        }
        
        UIWrapContent WrapContent = UIGrid.GetComponent<UIWrapContent>();
        WrapContent.maxVisibleCount = achieveData.pointAchievement.Length;
        WrapContent.maxCount = achieveData.pointAchievement.Length;
        WrapContent.onInitializeItem = onInitializeScrollAchieveItem;
        int idx = 0;
        foreach (PvpAchievementDataModel userData in achieveData.pointAchievement)
        {
            if (idx >= WrapContent.maxVisibleCount)
                break;
            GameObject go = CreateScrollAchieveItem();
            onInitializeScrollAchieveItem(go, -1, idx);
            idx += 1;
        }
        
        Grid.repositionNow = true;
        Singleton<CoroutineUtility>.Instance.WaitOneFrame(()=>{ WrapContent.Restart(); });
        LoadingPanel.SetActive(false);
        SetAtlasTexture(false);
    }

    /// <summary>
    /// 実績リスト生成
    /// </summary>
    public GameObject CreateScrollAchieveItem()
    {
        GameObject go = NGUITools.AddChild(Grid.gameObject, PvpAchieveList);
        PvpAchieveListBaseController controller = go.GetComponent<PvpAchieveListBaseController>();
        controller.isShowTexture = true ;
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// The null check uses the fetched model; the row data comes from the achieveData field, which
    /// showPvpAchieveList sets just before.
    /// </summary>
    private void onInitializeScrollAchieveItem(GameObject go, int index, int nextIndex)
    {
        PvpAchievementListModel achieveModel = DataBase.Instance.GetModel<PvpAchievementListModel>();
        if (achieveModel == null || go == null)
        {
            return;
        }
        PvpAchieveListBaseController controller = go.GetComponent<PvpAchieveListBaseController>();
        if (controller != null)
        {
            controller.isShowTexture = true ;
            controller.AchieveList = achieveData.pointAchievement[nextIndex];
            controller.Init();
        }
    }

    
    /// <summary>
    /// 編成ボタンが押された
    /// </summary>
    public void OnFormationButtonClicked(){
        // Passes returnPage so the party edit page can return to the current tab.
        Singleton<PageSwitchManager>.Instance.SwitchPage(
						"pvp_pages/pvp_party_edit_page",
		                PageSwitchManager.Effect.Loading, 
		                PageSwitchManager.LoadType.Clean, 
		                new PvpPartyEditPagePretask(
		                    1,
		                    returnPage
		                    )
		                );
    }

    /// <summary>
    /// 選択ボタンが押された
    /// </summary>
    public void OnSelectButtonClicked(){
        // Opens the same page with the same arguments as the formation button.
        Singleton<PageSwitchManager>.Instance.SwitchPage(
						"pvp_pages/pvp_party_edit_page",
		                PageSwitchManager.Effect.Loading, 
		                PageSwitchManager.LoadType.Clean, 
		                new PvpPartyEditPagePretask(
		                    1,
		                    returnPage
		                    )
		                );
    }
    
    /// <summary>
	/// ショップが押された
	/// </summary>
	void OnShopButtonClicked() {
        // Shared by the rematch and refill popups. returnPage is stored on ShopPageController
        // before switching, so the shop can send the user back to this tab.
        ShopPageController.PvpReturnPage = returnPage;
        Singleton<PageSwitchManager>.Instance.SwitchPage(
						"shop_top_page",
		                PageSwitchManager.Effect.Loading, 
		                PageSwitchManager.LoadType.Clean, 
		                new ShopTopPagePretask(
		                    1
		                    )
		                );
    }
    
    /// <summary>
    /// 対戦するボタンが押された
    /// </summary>
    private void onBattleButtonClicked(GameObject sender){
        // Runs when a row's battle control is tapped. With at least one key, it turns off every
        // active collider in Grid so no second row can be tapped while the page switches. With no
        // keys, it opens the key refill popup instead.
        selectedUser = sender;
        UserDataModel me = battleData.userData;
        if(me.pvpKey > 0){
            disableAllListElements();
            if(Grid != null && selectedUser != null)
            {
                var battleController = selectedUser.GetComponent<PvpBattleListBaseController>();
                int uid = 0;
                string uname = string.Empty;
                if (battleController != null)
                {
                    uid = battleController.UserData.userData.uid;
                    uname = battleController.UserData.userData.name;
                }
                // Only a positive uid goes on to the versus page. The opponent is stored twice
                // before switching: as a new PvpSelectRuntimeModel with name and uid, and on the
                // shared BattleSelectedModel with battle type Pvp.
                if(uid > 0){
                    Debug.Log("User ID:" + uid);
                    // 選択した対戦相手情報を保持する
                    PvpSelectRuntimeModel runtimeData = ScriptableObject.CreateInstance<PvpSelectRuntimeModel>();
                    runtimeData.enemyName = uname;
                    runtimeData.enemyUid = uid;
                    DataBase.Instance.SetModel<PvpSelectRuntimeModel>(runtimeData);
                    
                    BattleSelectedModel model = BattleSelectedModel.Get();
                    model.battleType = BattleType.Pvp;
                    model.enemyUid = uid;
                    DataBase.Instance.SetModel<BattleSelectedModel>(model);
                    
                    Singleton<PageSwitchManager>.Instance.SwitchPage(
									"pvp_pages/pvp_pages_versus",
					                PageSwitchManager.Effect.Loading, 
					                PageSwitchManager.LoadType.Clean, 
					                new PvpVersusPagePretask(
					                    uid,
					                    model.partyDataId,
					                    returnPage
					                    )
					                );
                }
            }
        }else{
            OnGateKeyChargeButtonClicked();
        }
    }

    /// <summary>
    /// Shows the confirm dialog and limits input to the 2dPOPUP layer.
    /// </summary>
    public void OnReleaseButtonClicked(){
        if(ConfirmWindow != null){
            ConfirmWindow.SetActive(true);
        }
        if (NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
    }

    /// <summary>
    /// Acts only when ConfirmWindow is assigned, and opens the party edit page with returnPage.
    /// </summary>
    public void OnOKButtonClicked(){
        if(ConfirmWindow != null){
        Singleton<PageSwitchManager>.Instance.SwitchPage(
						"pvp_pages/pvp_party_edit_page",
		                PageSwitchManager.Effect.Loading, 
		                PageSwitchManager.LoadType.Clean, 
		                new PvpPartyEditPagePretask(
		                    6,
		                    returnPage
		                    )
		                );
        }
    }

    /// <summary>
    /// Also bound to Escape when OnEnable finds no battle model. It hides the dialog and returns to
    /// the home page.
    /// </summary>
    public void OnCancelButtonClicked(){
        if(ConfirmWindow != null){
            ConfirmWindow.SetActive(false);
            Singleton<PageSwitchManager>.Instance.SwitchPage(
						        "home_page",
                                PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Clean,
                                new HomePagePretask(true));
        }
    }

    /// <summary>
    /// Builds the rematch popup. If virtualMoney is at least rematchGoldCost, the body shows cost
    /// and balance and the OK button is enabled; otherwise the shop button is shown. Example: cost
    /// 100 with 80 in hand shows the shop button. Escape is bound to the cancel handler, and input
    /// is limited to the popup layer.
    /// </summary>
    private void OnUpdateMatchingClicked(){
        UserDataModel me = battleData.userData;
        ReloadWindow.SetActive(true);
        Reload.TileLabel.text = Daldatra.Localization.getText("text_15_1751");
        if(me.virtualMoney >= battleData.rematchGoldCost){
            Reload.BodyLabel.text = string.Format(Daldatra.Localization.getText("text_15_1752"), System.Environment.NewLine, battleData.rematchGoldCost, me.virtualMoney);
            Reload.RightOkButton.SetActive(true);
        }else{
            Reload.BodyLabel.text = string.Format(Daldatra.Localization.getText("text_15_1753"), System.Environment.NewLine, battleData.rematchGoldCost);
            Reload.ShopButton.SetActive(true);
        }
        Reload.LeftReturnButton.SetActive(true);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape,OnReloadLeftReturnButtonClicked);

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Closes the popup, clears the Grid rows and shows LoadingPanel, then requests /pvp/rematch.
    /// The input mask stays on the popup layer until OnReloadMatch succeeds.
    /// </summary>
    private void OnReloadRightOkButtonClicked(){
        ReloadWindow.SetActive(false);
        Reload.LeftReturnButton.SetActive(false);
        Reload.RightOkButton.SetActive(false);
        Reload.CenterReturnButton.SetActive(false);
        Grid.Reposition();
        ((Grid.transform.parent) as Transform).gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
        foreach (Transform child in Grid.gameObject.transform)
        {
            if(child.gameObject != PvpRewardList &&
               child.gameObject != PvpRankList &&
               child.gameObject != PvpBattleList &&
               child.gameObject != PvpAchieveList){
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
        }
        LoadingPanel.SetActive(true);
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<PvpBattlePageListRes>("/pvp/rematch", OnReloadMatch);
		BasicConnectionUtility.Instance.StartConnection(api);
    } 

    /// <summary>
    /// 再マッチング時のコールバック
    /// </summary>
    void OnReloadMatch(PvpBattlePageListRes res){
        // On success the reply is stored as the battle model and battleData is read back. One
        // leader icon load is then queued per user, with imageCount reset to 0 so checkImg can
        // count them. setData redraws the labels now, while the list waits for every icon. An
        // empty userList queues no loads, so checkImg never rebuilds the list.
        if (res.header.IsSuccess()) {
            //データを更新してスクロールバーを作る
            DataBase.Instance.SetModel<PvpBattleListModel>(res.battlePageData);
            battleData = DataBase.Instance.GetModel<PvpBattleListModel>();
            listLength = res.battlePageData.userList.Length;
            imageCount = 0;
            for (int i = 0; i < res.battlePageData.userList.Length; i++) {
                BackgroundLoader.AddTexture("unit/icon", res.battlePageData.userList[i].leaderUnit.img + ".png", checkImg, true);
            }
            setData();
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        }else{
            // On failure, input stays limited to the 2dPOPUP layer.
            if(NGUICamera != null)
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
        }
    }

    /// <summary>
    /// 画像が読み込まれたか判断する
    /// </summary>
    void checkImg(TextureModel m) {
        // Counts finished icon loads. The equality test fires once, on the load that brings the
        // count to listLength. Example: 6 users rebuild the list on the sixth load.
        imageCount++;
        if (imageCount == listLength) {
            showPvpBattleList();
        }
    }

    /// <summary>
    /// Closes the rematch popup from the cancel button or Escape, and returns input and the footer
    /// menu to their default layers.
    /// </summary>
    private void OnReloadLeftReturnButtonClicked(){
        ReloadWindow.SetActive(false);
        Reload.LeftReturnButton.SetActive(false);
        Reload.RightOkButton.SetActive(false);
        Reload.CenterReturnButton.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    private void OnReloadCenterReturnButtonClicked(){
        ReloadWindow.SetActive(false);
        Reload.LeftReturnButton.SetActive(false);
        Reload.RightOkButton.SetActive(false);
        Reload.CenterReturnButton.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Called about twice a second from Update. With pvpKey at GATE_KEY_MAX, it shows only the
    /// full-keys text. Otherwise the seconds left are pvpKeyRecoverSecond minus the time
    /// accumulated since the timer was last reset, truncated to an int.
    /// </summary>
    private void UpdateStamina(){
        UserDataModel me = battleData.userData;
        string notChargeable = Daldatra.Localization.getText("text_15_1754");

        if (me.pvpKey == GATE_KEY_MAX)
        {
            GateKey.TimeCount.GetComponent<UILabel>().text = Daldatra.Localization.getText("text_15_1755");
        }
        else
        {
            StaminaIntervalSecond = battleData.pvpKeyRecoverSecond;
            int Difference = (int)(StaminaIntervalSecond - StaminaUpdateTimer);
            // When the countdown reaches zero, the timer restarts and /pvp/get_battle_page is
            // requested. The reply is handled by OnReloadStatus, which stores the new model and
            // redraws status and keys.
            if (StaminaIntervalSecond - StaminaUpdateTimer <= 0) 
            {
                StaminaUpdateTimer = 0f;
                StaminaIntervalSecond = 30 * 60;  // 現時点では30分フィックス

                MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<PvpBattlePageListRes>("/pvp/get_battle_page", OnReloadStatus);
                BasicConnectionUtility.Instance.StartConnection(api);

            }

            // Difference is computed before the timer resets, so a remaining time of -0.3 s
            // truncates to 0 and shows 0:00. Example: 600 s minus 125.7 s gives 474, which is 7
            // min 54 s. From 3600 s upward only the minutes beyond whole hours show: 3700 gives 1
            // and 40.
            TimeSpan timeSpan = new TimeSpan(0, 0, Difference);
            GateKey.TimeCount.GetComponent<UILabel>().text = 
                string.Format(Daldatra.Localization.getText("text_15_1756"), timeSpan.Minutes, timeSpan.Seconds);
        }
    }

    /// <summary>
    /// Redraws the point and rank labels and the key sprites from battleData. It also sets the
    /// static myId to the player's uid.
    /// </summary>
    private void CreateUserStatus(){
        UserDataModel me = battleData.userData;
        myId = me.uid;
        if (battleData != null)
        {
            PointLabel.text = battleData.point.ToString();
            RankLabel.text = battleData.rank.ToString();
        }
        UpdateKey();
    }

    private void UpdateKey(){
        // The charge collider is turned off first and turned on again only in case 0, so the
        // charge button reacts only with zero keys. Any value outside 0 to 4 leaves the sprites as
        // they were.
        GateKey.ChargeButton.GetComponent<BoxCollider>().enabled = false;
        switch(battleData.userData.pvpKey){
            case 0: 
                GateKey.Key01.GetComponent<UISprite>().enabled = false;
                GateKey.Key02.GetComponent<UISprite>().enabled = false;
                GateKey.Key03.GetComponent<UISprite>().enabled = false;
                GateKey.Key04.GetComponent<UISprite>().enabled = false;
                GateKey.ChargeButton.GetComponent<BoxCollider>().enabled = true;
                break;
            case 1: 
                GateKey.Key01.GetComponent<UISprite>().enabled = true;
                GateKey.Key02.GetComponent<UISprite>().enabled = false;
                GateKey.Key03.GetComponent<UISprite>().enabled = false;
                GateKey.Key04.GetComponent<UISprite>().enabled = false;
                break;
            case 2: 
                GateKey.Key01.GetComponent<UISprite>().enabled = true;
                GateKey.Key02.GetComponent<UISprite>().enabled = true;
                GateKey.Key03.GetComponent<UISprite>().enabled = false;
                GateKey.Key04.GetComponent<UISprite>().enabled = false;
                break;
            case 3: 
                GateKey.Key01.GetComponent<UISprite>().enabled = true;
                GateKey.Key02.GetComponent<UISprite>().enabled = true;
                GateKey.Key03.GetComponent<UISprite>().enabled = true;
                GateKey.Key04.GetComponent<UISprite>().enabled = false;
                break;
            case 4: 
                GateKey.Key01.GetComponent<UISprite>().enabled = true;
                GateKey.Key02.GetComponent<UISprite>().enabled = true;
                GateKey.Key03.GetComponent<UISprite>().enabled = true;
                GateKey.Key04.GetComponent<UISprite>().enabled = true;
                break;
        }
    }

    /// <summary>
    /// Builds the refill popup; this is also reached from onBattleButtonClicked when keys are 0. If
    /// coin is at least refillPvpKeyCoinCost, the body shows cost and balance and OK is enabled;
    /// otherwise the shop button is shown. Escape is bound to the cancel handler.
    /// </summary>
    private void OnGateKeyChargeButtonClicked(){
        UserDataModel me = battleData.userData;

        RefillWindow.SetActive(true);
        Refill.TileLabel.text = Daldatra.Localization.getText("text_15_1757");
        if(me.coin >= battleData.refillPvpKeyCoinCost){
            Refill.BodyLabel.text = string.Format(Daldatra.Localization.getText("text_15_1758"), System.Environment.NewLine, battleData.refillPvpKeyCoinCost, me.coin);
            Refill.RightOkButton.SetActive(true);
        }else{
            Refill.BodyLabel.text = string.Format(Daldatra.Localization.getText("text_15_1759"), System.Environment.NewLine, battleData.refillPvpKeyCoinCost);
            Refill.ShopButton.SetActive(true);
        }
        Refill.LeftReturnButton.SetActive(true);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape,OnRefillLeftReturnButtonClicked);

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Hides the list rows without destroying them, so OnGateKeyCharged can show them again. It
    /// then requests /pvp/charge_pvp_key with an empty response type.
    /// </summary>
    private void OnRefillRightOkButtonClicked(){
        RefillWindow.SetActive(false);
        Refill.LeftReturnButton.SetActive(false);
        Refill.RightOkButton.SetActive(false);
        Refill.CenterReturnButton.SetActive(false);
        Grid.Reposition();
        ((Grid.transform.parent) as Transform).gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
        foreach (Transform child in Grid.gameObject.transform)
        {
            if(child.gameObject != PvpRewardList &&
               child.gameObject != PvpRankList &&
               child.gameObject != PvpBattleList &&
               child.gameObject != PvpAchieveList){
                child.gameObject.SetActive(false);
            }
        }
        LoadingPanel.SetActive(true);
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<EmptyRes>("/pvp/charge_pvp_key", OnGateKeyCharged);
		BasicConnectionUtility.Instance.StartConnection(api);
    }

    /// <summary>
    /// Shows the rows hidden by the request step again, then reopens RefillWindow to display the
    /// server's message with only the centre close button.
    /// </summary>
    private void OnGateKeyCharged(EmptyRes res){
        Grid.Reposition();
        ((Grid.transform.parent) as Transform).gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
        foreach (Transform child in Grid.gameObject.transform)
        {
            if(child.gameObject != PvpRewardList &&
               child.gameObject != PvpRankList &&
               child.gameObject != PvpBattleList &&
               child.gameObject != PvpAchieveList){
                child.gameObject.SetActive(true);
            }
        }
        LoadingPanel.SetActive(false);
        RefillWindow.SetActive(true);

        // The status 12 branch changes two local fields, gateKey to the cap and coin down by 1,
        // and returns input and footer to their defaults. The key sprites are not redrawn in this
        // branch.
        if(res.header.status == 12)
        {
            Refill.TileLabel.text = Daldatra.Localization.getText("text_15_1760");
            Refill.BodyLabel.text = res.header.errorMessage;
            battleData.userData.gateKey = GATE_KEY_MAX;
            battleData.userData.coin -= 1;
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        }
        else if (res.header.status == 15)
        {
            battleData.userData.pvpKey = GATE_KEY_MAX;
            UpdateKey();
            Refill.TileLabel.text = Daldatra.Localization.getText("text_15_1761");
            Refill.BodyLabel.text = res.header.errorMessage;
        }
        else
        {
            Refill.TileLabel.text = Daldatra.Localization.getText("text_15_1761");
            Refill.BodyLabel.text = res.header.errorMessage;
        }
        Refill.CenterReturnButton.SetActive(true);
        // Escape now maps to the centre close handler, replacing the cancel binding set when the
        // popup opened.
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape,OnRefillCenterReturnButtonClicked);
    }
   
    /// <summary>
    /// Closes the refill popup without purchasing. The last mask assignment sets input back to the
    /// default layer, and the footer menu is restored.
    /// </summary>
    private void OnRefillLeftReturnButtonClicked(){
        RefillWindow.SetActive(false);
        Refill.LeftReturnButton.SetActive(false);
        Refill.RightOkButton.SetActive(false);
        Refill.CenterReturnButton.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Closes the popup after a charge reply and returns input and the footer menu to their default
    /// layers.
    /// </summary>
    private void OnRefillCenterReturnButtonClicked(){
        RefillWindow.SetActive(false);
        Refill.LeftReturnButton.SetActive(false);
        Refill.RightOkButton.SetActive(false);
        Refill.CenterReturnButton.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Handles the reply to the countdown-triggered refresh. On success, only the status labels and
    /// key sprites are redrawn; the list rows are not rebuilt.
    /// </summary>
    public void OnReloadStatus(PvpBattlePageListRes res){
        if (res.header.IsSuccess()) {
            DataBase.Instance.SetModel<PvpBattleListModel>(res.battlePageData);
            battleData = DataBase.Instance.GetModel<PvpBattleListModel>();
            setData();
        }
        else{
            if(NGUICamera != null)
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
        }
    }

    /// <summary>
    /// ランキング確認ポップアップ
    /// </summary>
    private void CheckRanking(){
        // A null or empty previous-week result opens nothing.
        weekRank = battleData.previousWeekResult;
        if(weekRank != null && weekRank.Length > 0){
            DispRanking(weekRank);
        }
    }

    /// <summary>
    /// Shows the previous-week popup, limits input to the 2dPOPUP layer, and destroys every child
    /// of rankGrid except the rankBase template. It then adds one filled clone per entry,
    /// repositioning the grid after each one.
    /// </summary>
    private void DispRanking(PvpRankingDataModel[] rankData){
        Ranking.title.text = Daldatra.Localization.getText("text_15_1762");
        RankingWindow.SetActive(true);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
        foreach (Transform child in Ranking.rankGrid.transform)
        {
            if(child.gameObject == Ranking.rankBase){
                continue;
            }
            Destroy(child.gameObject);
        }
        foreach (PvpRankingDataModel data in rankData)
        {
            GameObject rankClone = GameObjectUtility.AddChild(Ranking.rankGrid.gameObject, Ranking.rankBase);
            SetRankContents(rankClone, data);
            rankClone.SetActive(true);
            Ranking.rankGrid.Reposition();
        }
        SetAtlasTexture(false);
    }

    /// <summary>
    /// Looks up the children RankingIcon, RankingLabel, User_Name, Range_Label and UnitBase by
    /// name. The rankBase template must contain all five.
    /// </summary>
    private void SetRankContents(GameObject rankClone, PvpRankingDataModel data){
        UISprite sprites = rankClone.transform.FindChild("RankingIcon").GetComponent<UISprite>();
        UILabel rank = rankClone.transform.FindChild("RankingLabel").GetComponent<UILabel>();

        // The clone is named with its rank padded to six digits: rank 7 becomes
        // RankContainer000007. Alphabetical order of the names then follows rank order, and rank 0
        // gets a leading z so that it comes after them.
        rankClone.name = "RankContainer" + data.rank.ToString("000000") ;
        switch(data.rank){
            // Rank 0 shows a dash and hides the icon. Ranks 1 to 3 only change the icon sprite and
            // leave the label in whatever active state the template has.
            case 0:
                rankClone.name = "zRankContainer" + data.rank.ToString("000000") ;
                rank.text = "-";
                sprites.gameObject.SetActive(false);
                rank.gameObject.SetActive(true);
                break;
            case 1:
                sprites.spriteName = "img_rank01";
                break;
            case 2:
                sprites.spriteName = "img_rank02";
                break;
            case 3:
                sprites.spriteName = "img_rank03";
                break;
            // Ranks of 4 and above, and any negative rank, show the shared sprite with the number
            // on top. Above 99 the sprite is faded: rank 150 shows "150" over an icon at alpha
            // 0.3.
            default:
                sprites.spriteName = "rank_4";
                rank.text = data.rank.ToString();
                if(data.rank > 99){
                    sprites.alpha = 0.3f;
                }
                rank.gameObject.SetActive(true);
                break;
        }

        rankClone.transform.FindChild("User_Name").GetComponent<UILabel>().text = data.userData.name;
        rankClone.transform.FindChild("Range_Label").GetComponent<UILabel>().text = string.Format(Daldatra.Localization.getText("text_15_1763"), data.point);
        GameObject unitBase = rankClone.transform.FindChild("UnitBase").gameObject;
        //  ユニットベース
        UnitBaseController unitBaseController = unitBase.GetComponent<UnitBaseController>();
        if (unitBaseController != null)
        {
            // The entry's leader unit goes to the clone's UnitBaseController, when one is present,
            // before Init draws it.
            unitBaseController.PartyModel = data.leaderUnit;
            unitBaseController.Init();
        }
    }

    /// <summary>
    /// Returns input to the default layer. The footer menu layer is left alone because DispRanking
    /// does not change it.
    /// </summary>
    private void OnRankPopupCloseBtnClicked(){
        RankingWindow.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
    }
    
    /// <summary>
    /// Acts only when ConfirmWindow, OptionPopup and InfoPopup are all assigned. It then hides the
    /// confirm and info popups, shows the option popup, and restores default input.
    /// </summary>
    private void CloseInfoPopupWindow()
	{
		if(ConfirmWindow != null && OptionPopup != null && InfoPopup != null)
		{
			ConfirmWindow.SetActive(false);
			OptionPopup.SetActive(true);
			InfoPopup.SetActive(false); 
            if (NGUICamera != null)
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		}
	}
	
	private void OnEscapeCallback()
    { 
        sortPopup = false;
    }
    
    /// <summary>
    /// フレンド 並べ替え実行
    /// </summary>
    public void ExecuteFriendSortMessage(object param)
    {
        int[] idx = (int[])param;
        UIFriendSortUtility.SortFriends(idx[0], idx[1]);
        OnEnable();
    }

    /// <summary>
    /// Runs at the start of every tab's show method. It drops all GoSwitchContainer subscribers
    /// and, when the scroll panel has a SpringPanel, springs it back to y 110.
    /// </summary>
    private void resetScrollPanel()
	{
        GoSwitchContainer = null;
		SpringPanel springPanel = ScrollPanel.GetComponent<SpringPanel>();
		if (springPanel != null)
		{
			springPanel.target.y = 110f;
			springPanel.strength = 50f; 
            // Once the spring settles, the panel's clip center is set to (324, -120).
            springPanel.onFinished = delegate()
                                    {
                                        Vector4 clip = scrollPanel.clipRange;
                                        clip.y = -120.0f;
                                        clip.x = 324.0f;
                                        scrollPanel.clipRange = clip;
                                    };
			springPanel.enabled = true;
		}
	} 
    
    /// <summary>
    /// Without includeInactive, GetComponentsInChildren returns only active colliders, so templates
    /// that are switched off keep theirs. Disabled colliders come back only when the rows are
    /// rebuilt or the page switches away.
    /// </summary>
    private void disableAllListElements()
    {
        foreach(Collider c in Grid.GetComponentsInChildren<Collider>()){
            c.enabled = false;
        }
    }
    
    /// <summary>
    /// Values used by requestType; the achievement view sets Reward rather than Achieve.
    /// </summary>
    private enum RequestType{
        Battle,
        Rivals,
        Ranking,
        Reward,
        Achieve
    }
}
