/*
 * Drives the quest selection page. It builds a centred, scrollable list of quests from the
 * QuestDataModel array in the DataBase, filtered by the selected quest type, the difficulty level
 * and a toggle for cleared quests, and below it a list of steps for whichever quest is centred.
 * Tapping a step stores the choice in BattleSelectedModel, then either opens the friend select
 * page or one of the stamina popups. OnEnable also restores focus when the player returns from a
 * battle or a banner, runs the second-quest tutorial, and shows a pending unlocked skill or clear
 * reward. Popups work by moving the NGUI camera's culling and event masks between the Default and
 * 2dPOPUP layers and by moving the footer menu's layer, so each close handler puts both back.
 */
using UnityEngine;
using System.Collections;
using System;
using Daldatra;

public class QuestSelectionPageController : UIControllerBase
{
    // ポップアップ表示
    public GameObject ReturnButton;

    public GameObject RewardWindow;

    /// <summary>
    /// Each language has its own reward animation and background: ShowRewardWindow turns one on by
    /// language code, and OnTreasureGetAnimBgClicked hides all three.
    /// </summary>
    public GameObject treasureGetAnim;
    public GameObject treasureGetAnimBg;
    public GameObject treasureGetAnimDe;
    public GameObject treasureGetAnimBgDe;
    public GameObject treasureGetAnimFr;
    public GameObject treasureGetAnimBgFr;
    public GameObject RewardOKButton;
    public GameObject PresentBoxButton;
    public GameObject itemIconRoot;
    public GameObject itemIconPrefab;
    public UILabel titleLabel;
    public UILabel messageLabel;
    public UILabel messageLabel2;
    public UIGradientLabel questClearLabel;

    /// <summary>
    /// Input is blocked by setting this camera's UICamera eventReceiverMask to 1 &lt;&lt;
    /// Config.LAYER_NONE during transitions; coroutines such as EnableCamera restore it after a
    /// delay.
    /// </summary>
    public GameObject NGUICamera;
    public GameObject FrontCamera;
    public GameObject Front2DCamera;
    public GameObject EnergyWindow;
    public UILabel EnergyTitleLabel;
    public UILabel EnergyLabel;
    public GameObject EnergyYesButton;
    public GameObject EnergyNoButton;
    public GameObject EnergyOKButton;
    public GameObject YesToShopButton;
    public GameObject NoToShopButton;
    public GameObject MaxEnergyOKButton;

    public GameObject SkillWindow;
    public UILabel SkillLabel;

    public GameObject SkillOKButton;

    public GameObject KakuseiWindow;
    public GameObject KakuseiOkButton;
    public UILabel KakuseiLabel;

    public GameObject BossInfoPopup;
    public GameObject BossZokuseiPopup;
    public GameObject BossTypePopup;
    public GameObject BossStatePopup;
    public GameObject BossInfoOkButton;

    public GameObject BossZokuseiButton;
    public GameObject BossTypeButton;
    public GameObject BossStateButton;

    public GameObject BossZokuseiReturnButton;
    public GameObject BossTypeReturnButton;
    public GameObject BossStateReturnButton;

    public UILabel BossInfoAttributeText;
    public UILabel BossInfoWeakJobTypeText;
    public UILabel BossInfoUseBadConditionText;

    public UISprite BossInfoAttributeIcon;
    public UISprite BossInfoUseBadConditionIcon;

    /// <summary>
    /// Slider shows stamina divided by staminaMax: 20 of 50 gives 0.4.
    /// </summary>
    public UISlider Slider;
    public UILabel RankLabel;
    public UILabel APLabel;
    public UILabel LabelApTime;

    public UILabel AreaName;

    /// <summary>
    /// Quest children are named "&lt;index&gt;_&lt;prefab name&gt;" so that OnQuestClicked and
    /// OnSubQuestClicked can parse the index back with Split('_')[0]; the sub grid holds the step
    /// rows of the centred quest.
    /// </summary>
    public UIGrid QuestUIGrid;
    public UIGrid SubQuestUIGrid;

    public GameObject MainStoryBase;
    public GameObject FreeQuestBase;
    public GameObject FreeEventQuestBase;
    public GameObject SubQuestBase;

    public GameObject AnchorTopRight;

    /// <summary>
    /// CustomUICenterOnChild on the quest grid; OnEnable finds it if unassigned and sets its
    /// onFinished to OnQuestSelected.
    /// </summary>
    public CustomUICenterOnChild UICOC;
    /// <summary>
    /// The quest whose steps are listed; CreateSubQuest and OnSubQuestClicked pick the controller
    /// type to read from its name.
    /// </summary>
    GameObject currentCenter;

    /// <summary>
    /// Guards CreateQuestGrid so it rebuilds the steps once per change of centre; OnQuestSelected
    /// clears it before calling.
    /// </summary>
    private bool afterCreateGrid = false;
    private bool menu_on = false;
    /// <summary>
    /// When false, CreateQuest skips quests in the Cleared state and CreateSubQuest skips steps
    /// whose status is 3.
    /// </summary>
    private bool show_clear_quest = true;

    QuestDataModel[] questDataModel;
    UserDataModel userData;
    BattleEffectModel battleEffectData;
    BattleDataModel battleData;
    
    /// <summary>
    /// StaminaTimer limits the label refresh to one every 0.5 s; StaminaUpdateTimer counts seconds
    /// toward the next local stamina recovery.
    /// </summary>
    private float StaminaTimer = 0f;
    private float StaminaUpdateInterval = 0.5f;

    private float StaminaUpdateTimer = 0f;
    private float StaminaIntervalSecond;

    /// <summary>
    /// Set by CreateSubQuest when the centred quest has canPlay false; Update keeps checking
    /// currentQuest and builds the steps once canPlay turns true.
    /// </summary>
    private bool noSubQuest = false;
    private QuestDataModel currentQuest;

    /// <summary>
    /// Starts as MainStory and is compared after transQuestType, so FreeEventQuest quests count as
    /// FreeQuest.
    /// </summary>
    EquestType selectedQuestType = EquestType.MainStory; 

    /// <summary>
    /// Containers for the single level selector and sort selector instances that OnEnable creates
    /// from the prefabs below. questLv carries a SubQuestUIGridController and questSort a
    /// QuestUIGridController.
    /// </summary>
    public GameObject questSortContent;
    public GameObject questLvContent;

    public GameObject questLvPrefab;
    public GameObject questSortPrefab;

    GameObject questLv;
    GameObject questSort;

    /// <summary>
    /// Starts at the enum's zero value; checkQuestDifficultyLevel filters only when this is Normal,
    /// Hard or Hell.
    /// </summary>
    EquestDifficultyLevel selectedDifficultyLevel;

    public GameObject scrollPanel;
    public GameObject subScrollPanel;

    /// <summary>
    /// Suffixes appended to the quest name by step index j in CreateSubQuest; there are four
    /// entries, so indexes 0 to 3. They are read from Localization when the component instance is
    /// created.
    /// </summary>
    String[] subquest_num = {
        Localization.getText("text_num1"),
        Localization.getText("text_1640"),
        Localization.getText("text_1641"),
        Localization.getText("text_1642")
    };

    void Awake()
    {
        // In the second-quest tutorial, input is blocked from the start; the tutorial branch in
        // OnEnable restores it through EnableCamera once the overlay page is loaded.
        if (TutorialManager.IsSecondQuest()) {
            if (NGUICamera != null) {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
            }
        }
        // The return button gets its handler only when
        // checkReturnButtonEnbaledWithTutorialCollision allows it. Otherwise its collider is
        // turned off and its background and label are greyed. The FindChild paths must match the
        // prefab's child names.
        if (ReturnButton != null) {
            if (checkReturnButtonEnbaledWithTutorialCollision()) {
                RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
            }
            else {
                ReturnButton.GetComponent<BoxCollider>().enabled = false;
                ReturnButton.transform.FindChild("Background_Clear_Show").GetComponent<UISprite>().color = Color.gray;
                ReturnButton.transform.FindChild("Background_Clear_Show/Label").GetComponent<UIGradientLabel>().color = Color.gray;
            }
        }
        // Handlers are bound by method-name strings, each on OnClick with the same 0.5f argument,
        // so renaming a handler method also means changing its string here.
        if (PresentBoxButton != null)
        {
            RegistUIButton(PresentBoxButton, "OnPresentBoxButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (EnergyYesButton != null)
        {
            RegistUIButton(EnergyYesButton, "OnEnergyYesButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (EnergyNoButton != null)
        {
            RegistUIButton(EnergyNoButton, "OnEnergyNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (EnergyOKButton != null)
        {
            RegistUIButton(EnergyOKButton, "OnEnergyOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (YesToShopButton != null)
        {
            RegistUIButton(YesToShopButton, "OnYesToShopButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (NoToShopButton != null)
        {
            RegistUIButton(NoToShopButton, "OnNoToShopButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (SkillOKButton != null)
        {
            RegistUIButton(SkillOKButton, "OnSkillOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (RewardOKButton != null)
        {
            RegistUIButton(RewardOKButton, "OnRewardOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (KakuseiOkButton != null)
        {
            RegistUIButton(KakuseiOkButton, "OnKakuseiOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (BossInfoOkButton != null)
        {
            RegistUIButton(BossInfoOkButton, "OnBossInfoOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (BossZokuseiButton != null)
        {
            RegistUIButton(BossZokuseiButton, "OnBossZokuseiButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (BossTypeButton != null)
        {
            RegistUIButton(BossTypeButton, "OnBossTypeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (BossStateButton != null)
        {
            RegistUIButton(BossStateButton, "OnBossStateButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (BossZokuseiReturnButton != null)
        {
            RegistUIButton(BossZokuseiReturnButton, "OnBossZokuseiReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (BossTypeReturnButton != null)
        {
            RegistUIButton(BossTypeReturnButton, "OnBossTypeReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (BossStateReturnButton != null)
        {
            RegistUIButton(BossStateReturnButton, "OnBossStateReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        // The background of every language variant routes to one handler, which hides all three
        // animations whichever one was shown.
        if (treasureGetAnimBg != null)
        {
            RegistUIButton(treasureGetAnimBg, "OnTreasureGetAnimBgClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (treasureGetAnimBgDe != null)
        {
            RegistUIButton(treasureGetAnimBgDe, "OnTreasureGetAnimBgClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (treasureGetAnimBgFr != null)
        {
            RegistUIButton(treasureGetAnimBgFr, "OnTreasureGetAnimBgClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (MaxEnergyOKButton != null)
        {
            // The handler string starts with a lowercase "on" to match the method
            // onMaxEnergyOKButtonClicked.
            RegistUIButton(MaxEnergyOKButton, "onMaxEnergyOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
    }

    void OnEnable()
    {
        // The native Escape button goes back to the map only when the tutorial allows the map to
        // be opened.
        if (TutorialManager.CanOpenMap())
        {
            RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnMapButtonClicked);
        }

		// The selector instances are created on the first enable only; on later enables the
		// children already exist and the questLv and questSort fields are reused. Both fields must
		// be set before setTargetQuestStateforFrame and the empty-grid branch below use them.
		if (questSortContent.transform.childCount == 0 && questLvContent.transform.childCount == 0)
		{
			SetQuestLvPrefab(questLvPrefab);
			SetQuestSortPrefab(questSortPrefab);
		}

        // Loads userData, which the return path, the stamina checks and Update all read later.
        ShowUserStatus();

        BattleSelectedModel bsm = BattleSelectedModel.Get ();
        // A banner tap or a stored selectedIndex means a quest must be refocused.
        // setTargetQuestStateforFrame restores the type and difficulty filters from the stored
        // questId and rebuilds the list. Otherwise the list is built with the current filters.
        if (bsm.IsBanner || bsm.selectedIndex >= 0) {
            if (NGUICamera != null) {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            setTargetQuestStateforFrame(bsm);
        }
        else {
            CreateQuest ();
        }

        if (UICOC == null)
        {
            UICOC = QuestUIGrid.gameObject.GetComponent<CustomUICenterOnChild>();
        }
        UICOC.onFinished = OnQuestSelected;

		// With no quest in the grid, control passes to the level selector's Unit button handler or
		// its Free button handler, depending on the tutorial state.
		if (QuestUIGrid.transform.childCount == 0)
		{
            if(TutorialManager.IsReleaseFirstMapEnd()){
				questLv.GetComponent<SubQuestUIGridController>().OnUnitButtonClick();

            }else{
				questLv.GetComponent<SubQuestUIGridController>().OnFreeButtonClick();
            }
		}
        else {
            // A stored selection becomes the centre by child index. This relies on the restored
            // filters rebuilding the same list order that produced selectedIndex in
            // OnSubQuestClicked.
            if (bsm.IsBanner || bsm.selectedIndex >= 0) {
                currentCenter = QuestUIGrid.transform.GetChild (bsm.selectedIndex).gameObject;
            } else {
                currentCenter = QuestUIGrid.transform.GetChild (0).gameObject;
            }
            CreateSubQuest ();
        }
        // CheckSkill falls through to CheckReward only when no skill is pending, so at most one of
        // these popups opens here.
        CheckSkill();

        // クエスト選択時チュートリアル表示
        if (TutorialManager.IsSecondQuest()) {
            // During the second-quest tutorial, scrolling and the quest colliders are disabled.
            // After 1 s the tutorial status is sent to the server; when that succeeds, the overlay
            // page is loaded additively and EnableCamera restores input one second later.
            QuestUIGrid.transform.parent.GetComponent<UIDraggablePanel> ().enabled = false;
            // クエスト内からクエスト周回へ遷移できないように回避
            foreach (Transform iter in QuestUIGrid.gameObject.transform) {
                iter.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(1f, () => {
                TutorialManager.SetTutorialStatus(
                    TutorialManager.TutorialStatus.SecondQuestStart,
                    (api) => {
                    Singleton<BasicConnectionUtility>.Instance.StartConnection(
                        api,
                        () => {
                        Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
                        StartCoroutine (EnableCamera());
                        }
                    , PageSwitchManager.Effect.None); 
                    }
                );
            });
        }
        
        // 最終クエストから遷移してきた場合
        // UIを操作不能にした上で、正しいクエスト、サブクエストにフォーカスを当てる
        if (bsm.IsReturn) {
            // Returning from the last quest: ButtonUtility.IsWorking stays true and events are
            // masked. The quest is refocused after 5 frames, and after 30 more frames the stored
            // step in stapData goes through the same stamina checks as OnSubQuestClicked, with
            // isLocalPush true.
            Singleton<ButtonUtility>.Instance.IsWorking = true;
            if (NGUICamera != null) {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(5, () => {
                // クエスト選択のフォーカス
                setTargetQuestStateforFrame(bsm);
                // サブクエスト選択のフォーカス
                Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(30, () => {
                    Singleton<ButtonUtility>.Instance.IsWorking = false;
                    bsm.battleType = BattleType.Normal;
                    bsm.questStepId = bsm.stapData.questStepId;
                    bsm.questStepStatus = (int) bsm.stapData.stepStatus;
                    // The step cost is tested against the maximum before the current stamina,
                    // because a cost above the maximum can never be paid; see the example in
                    // OnSubQuestClicked.
                    if (bsm.stapData.useStamina > userData.staminaMax) {
                        ShowMaxStaminaNotEnough();
                    } else if (bsm.stapData.useStamina > userData.stamina) {
                        ShowBuyEnergyWindow ();
                    } else {
                        Singleton<PageSwitchManager>.Instance.SwitchPage("friend_select_page", 
                        PageSwitchManager.Effect.InPageLoading, 
                        PageSwitchManager.LoadType.Additional,
                        new FriendSelectPretask(isLocalPush: true)
                        );
                    }
                    // IsReturn is cleared and the model is saved, so the next enable does not
                    // repeat this sequence.
                    bsm.IsReturn = false;
                    Singleton <DataBase>.Instance.SetModel <BattleSelectedModel>(bsm);
                });
            });
        }
        // バトルのバナーをタッチして遷移してきた場合
        // UIを操作不能にした上で、正しいクエスト、サブクエストにフォーカスを当てる
        if (bsm.IsBanner || bsm.selectedIndex >= 0) {
            // Banner path: recentres on selectedIndex after 5 frames and clears IsBanner.
            // EnableDefaultCamera reopens input after 1 s, to the popup layer only if the skill
            // window is open.
            Singleton<ButtonUtility>.Instance.IsWorking = true;
            if (NGUICamera != null) {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(5, () => {
                // クエスト選択のフォーカス
                UICOC.Recenter(bsm.selectedIndex);
                Singleton<ButtonUtility>.Instance.IsWorking = false;
                bsm.IsBanner = false;
            });
            StartCoroutine (EnableDefaultCamera ());
        }

        // The countdown continues from server-side values: with a 300 s interval and elapsedSecond
        // 120, the first local recovery in UpdateStamina comes about 180 s later.
        StaminaIntervalSecond = userData.staminaRecoveryIntervalSec;
        StaminaUpdateTimer = userData.elapsedSecond;
        //【クエスト選択】チュートリアル番号333【対象画面】フリークエスト選択画面

        if (TutorialManager.CanShowMapTutorial() && TutorialManager.ppt_id == 333)
        {
            // Tutorial screen 333: input is blocked and the tutorial overlay page is loaded
            // additively on top of this page.
            if (NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
            Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
        }
        AreaName.text = bsm.areaName;

        SetAtlasTexture(false);
        SetLabelText(false);
        // Draggability is recomputed after the grids above have been rebuilt, because it depends
        // on their child counts.
        SetScrollDraggable();
        SetSubScrollDraggable();
    }

    void Start() {
        // Drag end is taken from the draggable panel that parents the centring grid, not from
        // UICOC itself.
        UICOC.transform.parent.gameObject.GetComponent<UIDraggablePanel>().onDragFinished = OnDragFinished;
    }

    public void NotifyDragging()
    {
        // Step colliders are disabled during a drag so that releasing over a step does not count
        // as a tap. A lone quest cannot scroll, so the colliders stay on.
        // EnableSetSubQuestCollider turns them back on 1 s after the drag ends.
        if (QuestUIGrid.transform.childCount != 1)
        {
            SetSubQuestCollider(false);
        }
    }

    void OnDragFinished() {
        // UICOC snaps to a child first, so that OnQuestSelected then compares the new
        // centeredObject with currentCenter.
        UICOC.OnDragFinished ();
        OnQuestSelected ();
        StartCoroutine (EnableSetSubQuestCollider ());
        SetSubScrollDraggable();
    }

    IEnumerator EnableSetSubQuestCollider ()
    {
        yield return new WaitForSeconds(1.0f);
        SetSubQuestCollider (true);
    }

    void Update() {
        // The recovery timer advances every frame, but the label refresh runs only when
        // StaminaTimer passes 0.5 s.
        StaminaUpdateTimer += Time.deltaTime;
        StaminaTimer += Time.deltaTime;
        if (StaminaTimer > StaminaUpdateInterval) {
            UpdateStamina();
            StaminaTimer = 0f;
        }
        // Deferred step building for a quest that was centred while it could not be played;
        // noSubQuest is cleared so the build happens once.
        if (noSubQuest && currentQuest != null && currentQuest.canPlay) {
            CreateSubQuest();
            noSubQuest = false;
        }
    }

    private void UpdateStamina() {
        // Below maximum, one recovery of staminaRecoveryVal is added each time the timer passes
        // the interval, and the timer then restarts from 0. The countdown is the remaining seconds
        // truncated to an int: interval 300 and timer 125.7 give 174, shown as 2 minutes 54
        // seconds. At full stamina the countdown label is hidden.
        if (userData.stamina < userData.staminaMax) {
            LabelApTime.gameObject.SetActive(true);
        
            if (StaminaUpdateTimer > StaminaIntervalSecond) {
                userData.stamina += userData.staminaRecoveryVal;
            
                StaminaUpdateTimer = 0;
            }
            int totalsec = (int)(StaminaIntervalSecond - StaminaUpdateTimer);
            System.TimeSpan ts = new System.TimeSpan(0,0,totalsec);
            
            LabelApTime.text = String.Format(Localization.getText("text_stamina_time"), ts.Minutes, ts.Seconds);
        } else {
            LabelApTime.gameObject.SetActive(false);
        }
        
        APLabel.text = String.Format(Localization.getText("text_stamina_gauge"), userData.stamina, userData.staminaMax);
        Slider.value = (float)userData.stamina / (float)userData.staminaMax;
    }

    /// <summary>
    /// Input is masked here and reopened by EnableCamera after 1 s. The label text is chosen from
    /// the flag's value before it is flipped.
    /// </summary>
    public void OnClearShowButtonClicked() {
        if (NGUICamera != null) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        if (show_clear_quest) questClearLabel.text = String.Format(Localization.getText("text_13_666"), System.Environment.NewLine);
        else                  questClearLabel.text = String.Format(Localization.getText("text_13_667"), System.Environment.NewLine);

        show_clear_quest = !show_clear_quest;

        // When cleared quests become visible again, the list is rebuilt and the first child is
        // made the centre. When they are hidden, currentCenter keeps the previous object, whose
        // controller data CreateSubQuest can still read this frame because Unity defers Destroy to
        // the end of the frame.
        if (show_clear_quest)
        {
            CreateQuest();
            if (UICOC == null)
            {
                UICOC = QuestUIGrid.gameObject.GetComponent<CustomUICenterOnChild>();
            }
            UICOC.onFinished = OnQuestSelected;
            currentCenter = QuestUIGrid.transform.GetChild(0).gameObject;
        }

        // Rebuilds in both cases, so the step list reflects the new show_clear_quest setting.
        CreateQuest ();
        CreateSubQuest();
        StartCoroutine (EnableCamera ());
    }

    public void OnMapButtonClicked() {
        if ( NGUICamera != null )
        {
            // Input and rendering of the NGUI and front cameras are cut before the clean page
            // switch, so nothing on this page reacts or shows during loading.
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
            NGUICamera.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
            FrontCamera.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
        }
        if (TutorialManager.ppt_id == 301) {
            // マップのエリアのバトル選択なしで遷移、というわけわからないことになってしまうので暫定対応
            TutorialManager.ppt_id = 331;
        }
        var data = BattleSelectedModel.Get();
        string pageName = "area_page";
        // The area page is opened with the field and world of the stored selection.
        Singleton<PageSwitchManager>.Instance.SwitchPage(pageName, 
                                                         PageSwitchManager.Effect.Loading, 
                                                         PageSwitchManager.LoadType.Clean,
                                                         new AreaPagePretask(data.fieldId, data.worldId)
                                                        );
    }

    public void OnSubQuestClicked(GameObject clicked) {
        if ( NGUICamera != null )
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        var data = BattleSelectedModel.Get();
        data.battleType = BattleType.Normal;
        // Names containing "MainStory" or "EventQuest" carry a MainStoryBaseController;
        // CreateQuest also uses that controller for the FreeEventQuest prefab.
        if (currentCenter.name.Contains("MainStory") || currentCenter.name.Contains("EventQuest")) {
            data.questId = currentCenter.GetComponent<MainStoryBaseController>().QuestData.questId;
        } else {
            data.questId = currentCenter.GetComponent<FreeQuestBaseController>().QuestData.questId;
        }
        var step = clicked.GetComponent<SubQuestBaseController>().StepData;
        data.stapData = step;
        data.questStepId = step.questStepId;
        data.questStepStatus = (int) step.stepStatus;
            int index = 0;
            // The index comes from the name prefix: a name such as "2_" followed by the prefab
            // name gives 2. If parsing fails, index stays 0. OnEnable uses the stored index to
            // refocus this quest later.
            int.TryParse(currentCenter.name.Split('_')[0], out index);
            data.selectedIndex = index;
        // The selection is saved before the stamina check, so that it survives the page switch or
        // a shop visit.
        Singleton<DataBase>.Instance.SetModel<BattleSelectedModel>(data);
        // Example with staminaMax 50 and stamina 20: a cost of 60 opens the max-stamina popup, 30
        // opens the buy window, and 15 goes to friend select.
        if (step.useStamina > userData.staminaMax) {
            ShowMaxStaminaNotEnough();
        } else if (step.useStamina > userData.stamina) {
            ShowBuyEnergyWindow ();
        } else {
            Singleton<PageSwitchManager>.Instance.SwitchPage("friend_select_page", 
            PageSwitchManager.Effect.InPageLoading, 
            PageSwitchManager.LoadType.Additional,
            new FriendSelectPretask(isLocalPush: false)
            );
        }
        
        
    }

    public void OnQuestSelected () {
        // Rebuilds only when the centred object has changed; clearing afterCreateGrid lets
        // CreateQuestGrid run again.
        if (currentCenter != UICOC.centeredObject) {
            currentCenter = UICOC.centeredObject;
            afterCreateGrid = false;
            CreateQuestGrid ();
        }
    }

    public void OnQuestClicked(GameObject sender) {
        // Tapping the quest already in the centre does nothing. Any other quest is recentred by
        // the index parsed from its name, with input blocked for 1 s.
        if (sender != currentCenter) {
            if ( NGUICamera != null )
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            int index = 0;
            Int32.TryParse(sender.name.Split('_')[0], out index);
            UICOC.Recenter(index);
            StartCoroutine (EnableCamera ());
        }
    }

    IEnumerator EnableCamera () {
        yield return new WaitForSeconds(1f);
        if ( NGUICamera != null )
        {
            // quest_page update時にバグるので、マスクを変更
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT) | (1 << Config.LAYER_2DPOPUP);
        }
    }
    /// <summary>
    /// Blocks the camera's events at once, waits 1 s, then ORs each requested layer into the mask.
    /// The NONE bit set first stays in the mask. If the object or its UICamera is missing, it waits
    /// one frame and ends without changing anything.
    /// </summary>
    IEnumerator EnableACameraWithLayers (GameObject camera, params int[] layers) {
        if ( camera == null )
        {
            yield return null;
            yield break;
        }
        UICamera NGUICamera = camera.GetComponent<UICamera>();
        if ( NGUICamera == null )
        {
            yield return null;
            yield break;
        }
        NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        yield return new WaitForSeconds(1f);
        for ( int i=0; i<layers.Length; i++ )
        {
            // Masking with 0b11111 keeps the shift count between 0 and 31, the same range that C#
            // applies to an int shift.
            NGUICamera.eventReceiverMask |= 1 << (layers[i] & 0b11111);
        }
    }

    /// <summary>
    /// Sets back to Layer_FRONT2D  in Camera layerMask.
    /// </summary>
    public void SetBackFront2DCamera() {
        if (Front2DCamera != null && Front2DCamera.GetComponent<UICamera>() != null) {
            Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_FRONT2D;
        }
    }

    /// <summary>
    /// Sets back to Layer_Default  in Camera layerMask.
    /// </summary>
    public void SetBackNGUICamera() {
        if ( NGUICamera != null )
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
    }

    /// <summary>
    /// Sets front2 dcamera NON.
    /// Sets back to Layer_NONE  in Camera layerMask.
    /// </summary>
    public void SetBlindnessFront2DCamera()
    {
        if (Front2DCamera != null && Front2DCamera.GetComponent<UICamera>() != null) {
            Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }
    }

    IEnumerator EnableDefaultCamera () {
        yield return new WaitForSeconds(1f);
        // After 1 s, both layers are accepted unless the skill window is open. In that case only
        // the popup layer is accepted, so the quest list behind the window stays untouchable.
        if (NGUICamera != null && !SkillWindow.activeSelf) {
            // quest_page update時にバグるので、マスクを変更
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT) | (1 << Config.LAYER_2DPOPUP);
        } else {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        }
    }

    public void CreateQuestGrid() {
        if (afterCreateGrid) return;
        afterCreateGrid = true;
        CreateSubQuest ();
    }

    public void ShowUserStatus() {
        // userData is shared with the stamina logic. If the model is missing, the labels keep
        // their old values.
        userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        if (userData != null) {
            // The countdown starts hidden; UpdateStamina shows it on its next tick if stamina is
            // below the maximum.
            LabelApTime.gameObject.SetActive(false);

            APLabel.text = String.Format(Localization.getText("text_stamina_gauge"), userData.stamina, userData.staminaMax);
            RankLabel.text = String.Format(Localization.getText("text_info_rank"), userData.level);
            Slider.value = (float)userData.stamina / (float)userData.staminaMax;
        }
    }

    public void CreateQuest() {
        // Unity runs Destroy at the end of the frame, so DetachChildren follows to make childCount
        // 0 at once. The empty-grid checks and the index lookups that follow depend on this.
        foreach (Transform child in QuestUIGrid.gameObject.transform) {
            UnityEngine.Object.Destroy(child.gameObject);
        }

        BattleSelectedModel bsm = BattleSelectedModel.Get ();

		QuestUIGrid.gameObject.transform.DetachChildren();
        questDataModel = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();
        if (questDataModel != null) {
            int i = 0;
            // A quest is skipped if it is hidden as cleared, has the wrong difficulty or has the
            // wrong type. i counts only the prefabs that were added, so the name prefixes match
            // the order of the grid's children.
            foreach(QuestDataModel quest in questDataModel) {
                if (!show_clear_quest && quest.eQuestState == EquestState.Cleared) { continue; }
				if (!checkQuestDifficultyLevel(quest)) { continue; }
				if (!checkQuestType(quest)) { continue; }
                GameObject QuestPrefab = null;
                switch (quest.eQuestType) {
                    case EquestType.MainStory:
                        QuestPrefab = NGUITools.AddChild(QuestUIGrid.gameObject, MainStoryBase);
                        MainStoryBaseController mainStoryInfo = QuestPrefab.GetComponent<MainStoryBaseController>();
                        mainStoryInfo.QuestData = quest;
                        QuestPrefab.name = i + "_" + QuestPrefab.name;
                        RegistUIButton(QuestPrefab, "OnQuestClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
                        mainStoryInfo.Init();
                        i++;
                        break;

                    case EquestType.UnitQuest:
                        if (!TutorialManager.CanOpenUnitAndFreeQuest()) break;
                        // Unit, Free and FreeEvent quests are also held back by tutorial gates;
                        // this gate tests the area of the first quest in the array, not of the
                        // current quest.
                        if (TutorialManager.IsReleaseFirstMap() && (questDataModel[0].areaId == 4)) break;
                        QuestPrefab = NGUITools.AddChild(QuestUIGrid.gameObject, MainStoryBase);
                        mainStoryInfo = QuestPrefab.GetComponent<MainStoryBaseController>();
                        mainStoryInfo.QuestData = quest;
                        QuestPrefab.name = i + "_" + QuestPrefab.name;
                        RegistUIButton(QuestPrefab, "OnQuestClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
                        mainStoryInfo.Init();
                        i++;
                        break;
                        
                    case EquestType.FreeQuest:
                        if (!TutorialManager.CanOpenUnitAndFreeQuest()) break;
                        if (TutorialManager.IsReleaseFirstMap() && (questDataModel[0].areaId == 4)) break;
                        QuestPrefab = NGUITools.AddChild(QuestUIGrid.gameObject, FreeQuestBase);
                        FreeQuestBaseController freeQuestInfo = QuestPrefab.GetComponent<FreeQuestBaseController>();
                        freeQuestInfo.QuestData = quest;
                        QuestPrefab.name = i + "_" + QuestPrefab.name;
                        RegistUIButton(QuestPrefab, "OnQuestClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
                        i++;
                        freeQuestInfo.Init();
                        break;

                    case EquestType.FreeEventQuest:
                        if (!TutorialManager.CanOpenUnitAndFreeQuest()) break;
                        if (TutorialManager.IsReleaseFirstMap() && (questDataModel[0].areaId == 4)) break;
                        QuestPrefab = NGUITools.AddChild(QuestUIGrid.gameObject, FreeEventQuestBase);
                        mainStoryInfo = QuestPrefab.GetComponent<MainStoryBaseController>();
                        mainStoryInfo.QuestData = quest;
                        QuestPrefab.name = i + "_" + QuestPrefab.name;
                        RegistUIButton(QuestPrefab, "OnQuestClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
                        mainStoryInfo.Init();
                        i++;
                        break;
                }
            }
        }
        // Requests a layout pass and centres the first quest whenever at least one exists.
        QuestUIGrid.repositionNow = true;
        if (UICOC != null && QuestUIGrid.gameObject.transform.childCount > 0) UICOC.Recenter(0);
    }

    void SetSubQuestCollider(bool enable) {
        foreach (Transform iter in SubQuestUIGrid.gameObject.transform) {
            BoxCollider iter_bc = iter.gameObject.GetComponent<BoxCollider>();
            if (iter_bc != null) iter_bc.enabled = enable;
        }
    }

    public void SetQuestCollider(bool enable) {
        foreach (Transform iter in QuestUIGrid.gameObject.transform) {
            BoxCollider iter_bc = iter.gameObject.GetComponent<BoxCollider>();
            if (iter_bc != null) iter_bc.enabled = enable;
        }
    }

    public void CreateSubQuest() {
        foreach (Transform child in SubQuestUIGrid.gameObject.transform) {
            UnityEngine.Object.Destroy(child.gameObject);
        }

		SubQuestUIGrid.gameObject.transform.DetachChildren();

        // With no quests, the step grid is left empty.
        if (QuestUIGrid.gameObject.transform.childCount == 0) return;

        QuestDataModel quest = null;
        if (currentCenter.name.Contains("MainStory") || currentCenter.name.Contains("EventQuest")) {
            quest = currentCenter.GetComponent<MainStoryBaseController>().QuestData;
        }
        else if (currentCenter.name.Contains("FreeQuest")) {
            quest = currentCenter.GetComponent<FreeQuestBaseController>().QuestData;
        }
        // A quest that cannot be played gets no steps now; Update builds them once canPlay becomes
        // true.
        if (!quest.canPlay) {
            noSubQuest = true;
            currentQuest = quest;
            return;
        }

        var steps = quest.steps;
        var baseQuestName = quest.questName;
        int j = 0;
        // Steps are added in order up to and including the first step whose status is not 3, and
        // the loop then stops. Statuses [3,3,1,0] show steps 0, 1 and 2. When cleared steps are
        // hidden, status-3 steps are skipped but j still advances, so only step 2 appears, with
        // suffix subquest_num[2].
        foreach (QuestStepDataModel step in steps) {
            if (!show_clear_quest && step.stepStatus == 3) {
                j++;
                continue;
            }
            var StepPrefab = NGUITools.AddChild(SubQuestUIGrid.gameObject, SubQuestBase);
            var subquestInfo = StepPrefab.GetComponent<SubQuestBaseController>();
            subquestInfo.StepData = (QuestStepDataModel) step;

            // The numbered suffix is used for every type except FreeQuest, and only when the quest
            // has more than one step; FreeEventQuest therefore gets it.
            if (quest.eQuestType != EquestType.FreeQuest && quest.steps.Length > 1)
            {
                subquestInfo.StoryName = baseQuestName + subquest_num[j];
            }else{
                subquestInfo.StoryName = baseQuestName;
            }

            subquestInfo.eQuestType = quest.eQuestType;
            // _init is reset before Init so that the freshly added row initialises from the data
            // just assigned.
            subquestInfo._init = false;
            subquestInfo.Init();
            StepPrefab.name = StepPrefab.name + j;
            j++;
            if ((int)step.stepStatus != 3) break;
        }
        // Buttons are registered after the loop, covering every row that was added.
        foreach (Transform trans in SubQuestUIGrid.transform) {
            RegistUIButton(trans.gameObject, "OnSubQuestClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        SubQuestUIGrid.gameObject.GetComponent<UIGrid>().repositionNow = true;
    }

    public void OnRewardOKButtonClicked() {
        // Restores the label states that OnTreasureGetAnimBgClicked changed for the reward window.
        titleLabel.enabled = true;
        messageLabel.enabled = true;
        messageLabel2.enabled = false;

        battleData = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();

        // ボスバトルクリア時のカエン加入演出（クエストID 10018, ステップ 3）
        if (battleData != null && battleData.questId == 10018 && battleData.questStepId == 3) {
            KakuseiPopup ();
        } else {
            RewardWindow.SetActive(false);

            QuestDataModel[] qaData = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();
            // Jumps straight to area 1 with tutorial screen 331 when the tutorial is over, the
            // first quest's area is 4, that quest's second step has status 3, and MainStory is
            // selected. This branch reads steps[1], so that quest must have at least two steps.
            if (TutorialManager.IsQuestTutorialEnd() && 
                (qaData[0].areaId == 4) && 
                (qaData[0].steps[1].stepStatus == 3) && 
                (selectedQuestType == EquestType.MainStory)
                ) {
                // 既にチュートリアルは終わっているので、NGUI > Front2D > FRESH の切り替えは必要ない
                TutorialManager.showingPpt = -1;
                TutorialManager.ppt_id = 331;
                Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1));
            } else {
                // In every other case, the NGUI camera and the footer menu go back to their normal
                // layers; tutorial step 41 also goes to the area page.
                NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);

			    if (TutorialManager.step == 41)
			    {
                    Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1));
			    }
            }


        }
    }

    public void KakuseiPopup() {
        RewardWindow.SetActive(false);

        userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        if (userData != null) {
            // Replaces the placeholder text in the label's current text with the player's name;
            // once replaced, the placeholder is gone, so later calls change nothing.
            KakuseiLabel.text = KakuseiLabel.text.Replace(Localization.getText("text_13_668"), userData.name);
        }

        KakuseiWindow.SetActive(true);
        // The footer is moved off its own layer while the window is open; OnKakuseiOKButtonClicked
        // moves it back.
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
    }

    public void OnKakuseiOKButtonClicked() {
        KakuseiWindow.SetActive(false);

        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);

        if(TutorialManager.step == 41)
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1));
        }
    }

    // ZOKUSEI

    public void OnBossZokuseiButtonClicked()
    {
        // Each switch between boss popups blocks NGUI input for 1 s and then accepts the popup
        // layer again. Escape is pointed at the matching back action, so the back key returns to
        // the boss info popup and, from there, closes it.
        StartCoroutine (EnableACameraWithLayers (NGUICamera, Config.LAYER_2DPOPUP));
        BossInfoPopup.SetActive(false);
        BossZokuseiPopup.SetActive(true);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnBossZokuseiReturnButtonClicked);
    }

    public void OnBossZokuseiReturnButtonClicked()
    {
        StartCoroutine (EnableACameraWithLayers (NGUICamera, Config.LAYER_2DPOPUP));
        BossZokuseiPopup.SetActive(false);
        BossInfoPopup.SetActive(true);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnBossInfoOKButtonClicked);
    }

    public void OnBossStateButtonClicked()
    {
        StartCoroutine (EnableACameraWithLayers (NGUICamera, Config.LAYER_2DPOPUP));
        BossInfoPopup.SetActive(false);
        BossStatePopup.SetActive(true);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnBossStateReturnButtonClicked);
    }

    public void OnBossStateReturnButtonClicked()
    {
        StartCoroutine (EnableACameraWithLayers (NGUICamera, Config.LAYER_2DPOPUP));
        BossStatePopup.SetActive(false);
        BossInfoPopup.SetActive(true);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnBossInfoOKButtonClicked);
    }

    public void OnBossTypeButtonClicked()
    {
        StartCoroutine (EnableACameraWithLayers (NGUICamera, Config.LAYER_2DPOPUP));
        BossInfoPopup.SetActive(false);
        BossTypePopup.SetActive(true);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnBossTypeReturnButtonClicked);
    }

    public void OnBossTypeReturnButtonClicked()
    {
        StartCoroutine (EnableACameraWithLayers (NGUICamera, Config.LAYER_2DPOPUP));
        BossTypePopup.SetActive(false);
        BossInfoPopup.SetActive(true);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnBossInfoOKButtonClicked);
    }

    public void ShowBossInfoPopup(QuestStepDataModel StepData) {
        // The front camera stops taking events, and the NGUI camera draws both the popup and
        // Default layers but, after 1 s, takes events on the popup layer only.
        FrontCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        StartCoroutine (EnableACameraWithLayers (NGUICamera, Config.LAYER_2DPOPUP));
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("2dPOPUP") | 1 << LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

        // ラベルに値を設定
        BossInfoAttributeText.text = StepData.bossInfo.attributeLabel;
        BossInfoAttributeIcon.spriteName = StepData.bossInfo.attributeIconLabel;
        BossInfoWeakJobTypeText.text = StepData.bossInfo.weakJobTypeLabel;
        BossInfoUseBadConditionText.text = StepData.bossInfo.useBadConditionLabel;
        BossInfoUseBadConditionIcon.spriteName = StepData.bossInfo.useBadConditionIconLabel;

        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnBossInfoOKButtonClicked);
        BossInfoPopup.SetActive(true);
    }
    
    public void OnBossInfoOKButtonClicked() {
        // Each camera is reopened to its own layer after 1 s by a separate coroutine; Escape goes
        // back to leaving for the map.
        StartCoroutine (EnableACameraWithLayers (NGUICamera, Config.LAYER_DEFAULT));
        StartCoroutine (EnableACameraWithLayers (FrontCamera, Config.LAYER_FRONT2D));
        BossInfoPopup.SetActive(false);
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnMapButtonClicked);
    }
    
    public void OnPresentBoxButtonClicked() {
        // Runs the reward close logic first, so the labels, the reward window and the tutorial
        // branch are handled before the present box page loads.
        OnRewardOKButtonClicked();
        Singleton<PageSwitchManager>.Instance.SwitchPage("present_box_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
    }
    
    public void SetMainCameraEnable(bool enable) {
        if (enable) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        else {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }
    }

    public void ShowMaxStaminaNotEnough() {
        // The NGUI camera keeps drawing the page behind, but only the popup layer takes events.
        // The footer moves to Default while the window is shown.
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("2dPOPUP") | 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

        EnergyTitleLabel.text = Localization.getText("text_13_669");
        EnergyLabel.text = String.Format(Localization.getText("text_13_670"), System.Environment.NewLine, System.Environment.NewLine);

        // Of the six buttons, only the max-stamina OK button is shown; Escape closes through
        // OnEnergyNoButtonClicked, which restores the same masks.
        EnergyYesButton.SetActive(false);
        EnergyNoButton.SetActive(false);
        EnergyOKButton.SetActive(false);
        YesToShopButton.SetActive(false);
        NoToShopButton.SetActive(false);
        MaxEnergyOKButton.SetActive(true);
        
        EnergyWindow.SetActive(true);
        RegistNativeButton(EnergyWindow, NativeButtonUtility.buttonType.Escape, OnEnergyNoButtonClicked);
    }

    public void ShowBuyEnergyWindow() {
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("2dPOPUP") | 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

        EnergyTitleLabel.text = Localization.getText("text_not_enough_stamina");
        // The message lists the recovery cost and the player's coin balance; only the Yes and No
        // buttons are shown.
        EnergyLabel.text = String.Format(Localization.getText("msg_stamina_refill_stone"), userData.staminaRecoveryCost, System.Environment.NewLine, System.Environment.NewLine, userData.coin);

        EnergyYesButton.SetActive(true);
        EnergyNoButton.SetActive(true);
        EnergyOKButton.SetActive(false);
        YesToShopButton.SetActive(false);
        NoToShopButton.SetActive(false);
        MaxEnergyOKButton.SetActive(false);
        
        EnergyWindow.SetActive(true);
        RegistNativeButton(EnergyWindow, NativeButtonUtility.buttonType.Escape, OnEnergyNoButtonClicked);
    }

    public void OnEnergyYesButtonClicked() {
        // Any positive coin balance sends the recovery request, whose response arrives in
        // OnReceiveStaminaRec. A zero or negative balance turns the same window into a prompt
        // offering the shop.
        if (userData.coin > 0) {
            MsgPackDataAPI StaminaRecRsltAPI = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>("/shop/recovery_stamina", OnReceiveStaminaRec);
            Singleton<APIManager>.Instance.StartConnection(StaminaRecRsltAPI);
        } else {
            EnergyTitleLabel.text = Localization.getText("text_buy_stone");
            EnergyLabel.text = String.Format(Localization.getText("msg_stone_shop_opt"), System.Environment.NewLine);
            
            EnergyYesButton.SetActive(false);
            EnergyNoButton.SetActive(false);
            EnergyOKButton.SetActive(false);
            YesToShopButton.SetActive(true);
            NoToShopButton.SetActive(true);
            MaxEnergyOKButton.SetActive(false);
            
            EnergyWindow.SetActive(true);
            RegistNativeButton(EnergyWindow, NativeButtonUtility.buttonType.Escape, OnEnergyNoButtonClicked);
        }
    }

    public void OnEnergyNoButtonClicked() {
        // Puts the camera masks and the footer back to normal, and points Escape at the map again.
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
        EnergyWindow.SetActive(false);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnMapButtonClicked);
    }

    public void OnEnergyOKButtonClicked() {
        EnergyWindow.SetActive(false);
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
    }

    public void OnYesToShopButtonClicked() {
        EnergyWindow.SetActive(false);
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
        // The shop page is opened with pretask argument 1.
        Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(1));
    }
    
    public void OnNoToShopButtonClicked() {
        EnergyWindow.SetActive(false);
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
    }

    public void CheckReward() {
        battleEffectData = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
        battleData = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();

        // Each early return leaves the page with no reward popup: no battle data, battle types 5,
        // 3 or 2, quest 90005, or a missing or empty reward.
        if (battleData == null) return;
        if (battleData.battleType == 5/*BattleType.Tutorial*/ ||
            battleData.battleType == 3/*BattleType.Material*/ ||
            battleData.battleType == 2/*BattleType.Event*/) return;
        if (battleData.questId == 90005/*ラスボス挑戦クエストは無視*/) return;
        if (battleEffectData == null) return; // どうもここに落ちてきて、ハマってしまう
        if (battleEffectData.clearCompReward == null) return;
        if (battleEffectData.rewardKind == 0) return;
        if (battleEffectData.clearCompReward.itemType == 0) return;
        if (battleEffectData.clearCompReward.itemId == 0) return;

        string messageFormat;
        // Reward kind 1 uses one set of title and message texts; every other non-zero kind uses
        // the completion set.
        if(battleEffectData.rewardKind == 1){ // KING_GIFT = 1
            titleLabel.text = Localization.getText("text_quest_clear_item");
            messageLabel2.text = String.Format(Localization.getText("text_15_1800"),System.Environment.NewLine);
            messageFormat = Localization.getText("text_15_1801");
        }else{
            titleLabel.text = Localization.getText("text_15_1802");
            messageLabel2.text = String.Format(Localization.getText("text_15_1803"),System.Environment.NewLine);
            messageFormat = Localization.getText("msg_completion_item_get");
        }

        string item;
        // For type 4, the literal "Gold" and itemId fill the text_item_count format. Types 3, 5, 6
        // and 7 use the reward's name with itemId, and any other type shows the name alone.
        switch (battleEffectData.clearCompReward.itemType) {
            case 4: // GOLD
                item = String.Format (Localization.getText("text_item_count"), "Gold", battleEffectData.clearCompReward.itemId);
                break;
            case 3: // Equip
            case 5: // Item
            case 6: // Chara
            case 7: // Egg
                item = String.Format (Localization.getText("text_item_count"), battleEffectData.clearCompReward.name, battleEffectData.clearCompReward.itemId);
                break;
            default:
                item = battleEffectData.clearCompReward.name;
                break;
        }
        
        // The format gets a newline, the quest name and the item text, in that order.
        messageLabel.text = String.Format(messageFormat, System.Environment.NewLine, battleData.questName, item);
        
        // The icon root is cleared first, so exactly one icon shows the current reward.
        GameObjectUtility.ClearChildren(itemIconRoot.gameObject);
        GameObject itemIconObject = GameObjectUtility.AddChild(itemIconRoot.gameObject, itemIconPrefab);
        var itemIconController = itemIconObject.GetComponent<ItemIconController>();
        itemIconController.CategoryId = battleEffectData.clearCompReward.itemType;
        itemIconController.ObjectId = battleEffectData.clearCompReward.itemId;
        itemIconController.CardImg = battleEffectData.clearCompReward.unitImg;
        itemIconController.Init();

        // The reward is removed from the stored model so that it is shown once; the next
        // CheckReward returns early at the null check.
        battleEffectData.clearCompReward = null;
        Singleton<DataBase>.Instance.SetModel<BattleEffectModel>(battleEffectData);

        ShowRewardWindow();
    }

    public void ShowRewardWindow() {
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("2dPOPUP") | 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");

        // Codes other than "de" and "fr", "en" included, fall to the default animation.
        switch (Localization.getLanguageCode())
        {
            case "en":
            default:
                treasureGetAnim.SetActive(true);
                break;

            case "de":
                treasureGetAnimDe.SetActive(true);
                break;

            case "fr":
                treasureGetAnimFr.SetActive(true);
                break;
        }

        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
    }

    public void CheckSkill() {
        battleEffectData = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
        // A pending skill unlock takes priority. In that case CheckReward is not called, and any
        // reward stays in the model until the next CheckSkill call.
        if (battleEffectData != null && battleEffectData.unlockSkill != null && battleEffectData.unlockSkill.skillMstId != 0) {
            SkillLabel.text = String.Format(Localization.getText ("text_unit_skill_get"), battleEffectData.unlockSkill.unitName, System.Environment.NewLine, battleEffectData.unlockSkill.name, System.Environment.NewLine);
            ShowSkillWindow();
            
            // Clearing the skill and saving the model keeps the popup from showing again on the
            // next enable.
            battleEffectData.unlockSkill = null;
            Singleton<DataBase>.Instance.SetModel<BattleEffectModel>(battleEffectData);
        } else {
            CheckReward();
        }
    }
    
    public void ShowSkillWindow() {
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("2dPOPUP") | 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
        SkillWindow.SetActive(true);
    }

    public void OnSkillOKButtonClicked() {
        SkillWindow.SetActive(false);
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
    }

    public void OnTreasureGetAnimBgClicked () {
        treasureGetAnim.SetActive(false);
        treasureGetAnimDe.SetActive(false);
        treasureGetAnimFr.SetActive(false);

        // The animation layer is swapped for the reward window: the title and message are turned
        // off and the second message on, then the title is turned back on. The window therefore
        // opens showing the title and messageLabel2.
        titleLabel.enabled = false;
        messageLabel.enabled = false;
        messageLabel2.enabled = true;

        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("2dPOPUP") | 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

        titleLabel.enabled = true;
        RewardWindow.SetActive(true);
    }

    public void OnReceiveStaminaRec(StaminaRecRsltRes res) {
        // On success, the stamina, gauge and slider take the server's afterStamina.
        if (res.header.IsSuccess()) {
            userData.stamina = res.staminaRecRslt.afterStamina;
            APLabel.text = String.Format(Localization.getText("text_stamina_gauge"), userData.stamina, userData.staminaMax);
            Slider.value = (float)userData.stamina / (float)userData.staminaMax;
            
            EnergyTitleLabel.text = Localization.getText("text_stamina_refill");
            EnergyLabel.text = Localization.getText("text_stamina_refill_done");

            //スタミナが全回復していない状態ならローカルプッシュをセットする
            if (res.staminaRecRslt != null
                && res.staminaRecRslt.staminaMax > res.staminaRecRslt.afterStamina) {
                // スタミナMAXまでに必要な時間は (最大スタミナ - 現在のスタミナ) に依存する
                LocalNotificationUtility.SetStaminaNotification(res.staminaRecRslt.staminaMax - res.staminaRecRslt.afterStamina);
            } else {
                LocalNotificationUtility.RemoveStaminaNotification();
            }
        } else {
            Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
            // On failure, the server's error message replaces the window text.
            EnergyLabel.text = res.header.errorMessage;
        }

        // In both cases only the OK button remains, and OnEnergyOKButtonClicked closes the window.
        EnergyYesButton.SetActive(false);
        EnergyNoButton.SetActive(false);
        EnergyOKButton.SetActive(true);
        YesToShopButton.SetActive(false);
        NoToShopButton.SetActive(false);
    }

    public void onMaxEnergyOKButtonClicked() {
        // Closes the max-stamina popup and puts the camera masks and the footer back to normal.
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
        EnergyWindow.SetActive(false);
    }

	void SetQuestLvPrefab(GameObject prefab)
	{
		// Instantiates the level selector under its container and keeps the instance in questLv
		// for later calls to setLv and OnUnitButtonClick or OnFreeButtonClick.
		questLv = NGUITools.AddChild(questLvContent.gameObject, questLvPrefab);
		questLv.transform.parent = questLvContent.transform;
	}

	void SetQuestSortPrefab(GameObject prefab)
	{
		// Keeps the sort selector instance in questSort for setSort and setLevelEnabled.
		questSort = NGUITools.AddChild(questSortContent.gameObject, questSortPrefab);
		questSort.transform.parent = questSortContent.transform;
	}

	/// <summary>
	/// Only stores the value; the quest list changes on the next CreateQuest.
	/// </summary>
	public void setSelectedQuestType(EquestType questType) {
		selectedQuestType = questType;
	}

	public void setSelectedDifficultyLevel(EquestDifficultyLevel difficultyLevel)
	{
		selectedDifficultyLevel = difficultyLevel;
	}

	bool checkQuestDifficultyLevel(QuestDataModel quest)
	{
		// For Normal, Hard and Hell this is an equality test; any other selected value lets every
		// quest through.
		if (selectedDifficultyLevel == EquestDifficultyLevel.Normal && quest.eQuestDifficultyLevel != EquestDifficultyLevel.Normal)
		{
			return false;
		}

		if (selectedDifficultyLevel == EquestDifficultyLevel.Hard && quest.eQuestDifficultyLevel != EquestDifficultyLevel.Hard)
		{
			return false;
		}

		if (selectedDifficultyLevel == EquestDifficultyLevel.Hell && quest.eQuestDifficultyLevel != EquestDifficultyLevel.Hell)
		{
			return false;
		}
		
		return true;
	}

	bool checkQuestType(QuestDataModel quest)
	{
		// FreeEventQuest maps to FreeQuest, so it passes the Free filter; for a selection other
		// than MainStory, FreeQuest or UnitQuest, every quest passes.
		EquestType transType = transQuestType(quest.eQuestType);
		
		if (selectedQuestType == EquestType.MainStory && transType != EquestType.MainStory)
		{
			return false;
		}
		
		if (selectedQuestType == EquestType.FreeQuest && transType != EquestType.FreeQuest)
		{
			return false;
		}
		
		if (selectedQuestType == EquestType.UnitQuest && transType != EquestType.UnitQuest)
		{
			return false;
		}
		
		return true;
	}

	public bool checkQuestLevelEnabled(EquestDifficultyLevel level)
	{
		// Reloads the shared questDataModel field and returns true as soon as one quest of the
		// selected type, after mapping, has the given level; no match returns false.
		questDataModel = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();

		foreach(QuestDataModel quest in questDataModel)
		{
			EquestType transType = transQuestType(quest.eQuestType);

			if (transType != selectedQuestType)
			{
				continue;
			}

			if (quest.eQuestDifficultyLevel == level)
			{
				return true;
			}

		}

		return false;
	}

	public bool checkQuestTypeEnabled(EquestType type)
	{
		// Returns true when at least one quest maps to the given type.
		questDataModel = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();
		
		foreach(QuestDataModel quest in questDataModel)
		{
			EquestType transType = transQuestType(quest.eQuestType);

			if (transType == type)
			{
				return true;
			}
		}
		
		return false;
	}

	private void setTargetQuestStateforFrame(BattleSelectedModel bsm)
	{
		// コンテンツのテーブル取得
		questDataModel = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();
		if(questDataModel == null) return;
		
		foreach(QuestDataModel quest in questDataModel)
		{
			// Restores the filters and selector states from the matching quest, then rebuilds the
			// list. If no quest matches, the filters are left unchanged and the list is not
			// rebuilt here.
			if (quest.questId == bsm.questId)
			{
				EquestType transType = transQuestType(quest.eQuestType);
				setSelectedQuestType (transType);
				setSelectedDifficultyLevel (quest.eQuestDifficultyLevel);
				
                // 情報ボタンの制御
                questLv.GetComponent<SubQuestUIGridController>().setLv(transType);
                questSort.GetComponent<QuestUIGridController>().setSort(quest.eQuestDifficultyLevel);
				CreateQuest();
			}
		}
		
		// Refreshes which difficulty buttons are active, whether or not a quest matched.
		questSort.GetComponent<QuestUIGridController>().setLevelEnabled();
	}

    public void OnReturnButtonClicked() {
        // Restores the normal camera masks and footer layer before returning to the area page of
        // the stored field and world.
        NGUICamera.GetComponent<Camera>().cullingMask = 1 << UnityEngine.LayerMask.NameToLayer("Default");
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << UnityEngine.LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);

        var data = BattleSelectedModel.Get();
        Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                                                         new AreaPagePretask(data.fieldId, data.worldId)
                                                        );
    }

    public void setSubFramePositon(EquestDifficultyLevel level) {
        // Updates the sort selector before storing the level; the quest list itself is not rebuilt
        // here.
        questSort.GetComponent<QuestUIGridController>().setLevelEnabled();
        questSort.GetComponent<QuestUIGridController>().setSort(level);
        setSelectedDifficultyLevel(level);
    }

    public void SetScrollDraggable()
    {
        GameObject questObjs = scrollPanel.transform.FindChild("Quest_UIGrid").gameObject;
        // With one quest or none, the panel cannot be dragged; otherwise soft clipping is turned
        // on and the scroll position is reset.
        if (questObjs.transform.childCount <= 1)
        {
            scrollPanel.GetComponent<UIDraggablePanel>().enabled = false;
        }
        else
        {
            scrollPanel.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
            scrollPanel.GetComponent<UIDraggablePanel>().enabled = true;
            scrollPanel.GetComponent<UIDraggablePanel>().ResetPosition();
        }
    }
    
    public void SetSubScrollDraggable()
    {
        GameObject subQuestObjs = subScrollPanel.transform.FindChild("SubQuest_UIGrid").gameObject;
        // Up to three step rows fit without scrolling; the position is reset in both cases, so a
        // rebuilt list starts at its top.
        if (subQuestObjs.transform.childCount <= 3)
        {
            subScrollPanel.GetComponent<UIDraggablePanel>().enabled = false;
        }
        else
        {
            subScrollPanel.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
            subScrollPanel.GetComponent<UIDraggablePanel>().enabled = true;
        }

        subScrollPanel.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    /// <summary>
    /// Treats FreeEventQuest as FreeQuest in every type filter and check; every other type is
    /// returned as is.
    /// </summary>
    EquestType transQuestType(EquestType questType) {
        if (questType == EquestType.FreeEventQuest) {
            return EquestType.FreeQuest;
        } else {
            return questType;
        }
    }
    private bool checkReturnButtonEnbaledWithTutorialCollision() {
        // Reloads questDataModel as a side effect. When the next step is not tutorial-controlled,
        // the button stays enabled.
        questDataModel = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();
        if (!TutorialManager.IsNextStepIsControledByTutorial()) return true;

        // Under tutorial control, the button is enabled only if the first quest's area is 4 and
        // quest 10001 is cleared. Reading questDataModel[0] needs a non-empty array here.
        if (questDataModel[0].areaId == 4) {
            foreach(QuestDataModel quest in questDataModel)
            {
                //万が一の対策
                if (quest.questId == 10001 && quest.eQuestState == EquestState.Cleared) return true;
            }
        }

        return false;
    }
}
