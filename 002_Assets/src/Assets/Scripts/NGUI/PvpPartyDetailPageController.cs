/*
 * Shows a PvP party detail page: the player's attack party and the rival's defense party as two
 * panels of a SelectorPanel, with points, rank, gate keys and a key refill popup. Awake wires the
 * buttons and jumps to the first panel. OnEnable loads PvpPartyModel[] and PvpAttackDefenseModel
 * from the DataBase singleton, binds unit models into the slot objects, and then sets up skills,
 * background, long press and the status labels, in that order. Update calls UpdateStamina about
 * twice a second; when the key countdown runs out it asks the server for fresh attack/defense
 * data, and OnReloadStatus stores it and redraws. The refill popup blocks the page cameras while
 * open, and its return buttons restore them; static fields carry the rival id and return context
 * to other pages and the shop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PvpPartyDetailPageController : UIControllerBase
{
    /// <summary>
    /// Key count at which UpdateStamina shows the fixed "full" text instead of a countdown;
    /// UpdateKey has sprites for counts 0 to 4.
    /// </summary>
    public const int GATE_KEY_MAX = 4;
    public const int DEFAULT_SETTINGS = 0;
    /// <summary>
    /// Selector index that Awake passes to GoIndex; it is set to 0 there, the panel that OnEnable
    /// fills with the attack party.
    /// </summary>
    public int DefaultIndex { set; get; }

    public GameObject ReturnButton;
    /// <summary>
    /// OnEnable fills Parties[0] from the attack party and Parties[1] from the defense party. Each
    /// entry's first child must hold children Unit_Sprite_BG_2 to Unit_Sprite_BG_5, and each of
    /// those needs a PvpPartyDetailBaseController.
    /// </summary>
    public GameObject[] Parties;
    public GameObject Panel;

    public UICamera Front2DCamera;
    public UICamera PopupCamera;

    public GameObject PanelFront;

    public GameObject LoadingPanel;

    /// <summary>
    /// Its eventReceiverMask is set to LAYER_NONE to block page input during popups and
    /// transitions, and is set back to LAYER_DEFAULT when they end.
    /// </summary>
    public UICamera NGUICamera;
    public GameObject GridCamera;

    public GameObject SkillButton;
    public GameObject SkillPopup;
    public GameObject SkillPopupReturnButton;
    public UILabel LeaderSkillName;
    public UILabel LeaderSkillStatement;
    public UILabel FriendSkillName;
    public UILabel FriendSkillStatement;

    public UILabel RankLabel;
    public UILabel PointLabel;

    public UILabel EnemyPointLabel;

    public UIGradientLabel EnemyName;

    public UIGradientLabel EnemyRank;

    public GameObject LeftButton;
    public GameObject RightButton;
    /// <summary>
    /// Awake wires TopRightButton to OnLeftButtonClicked and TopLeftButton to OnRightButtonClicked.
    /// Each handler then shows one of these tabs and the opposite "Off" variant.
    /// </summary>
    public GameObject TopLeftButton;
    public GameObject TopRightButton;
    public GameObject TopLeftButtonOff;
    public GameObject TopRightButtonOff;

    [System.Serializable]
    public class GateKeyContents
    {
        /// <summary>
        /// UpdateKey enables the first N of these four sprites when the player holds N keys.
        /// </summary>
        public UISprite Key01;
        public UISprite Key02;
        public UISprite Key03;
        public UISprite Key04;
        /// <summary>
        /// Must carry a UILabel; UpdateStamina writes either the full-key text or the minutes and
        /// seconds left.
        /// </summary>
        public GameObject TimeCount;
        /// <summary>
        /// Its collider is enabled only when the key count is 0, so a refill can start only with no
        /// keys left.
        /// </summary>
        public GameObject ChargeButton;
    }

    public GateKeyContents GateKey;

    /// <summary>
    /// Reset after each UpdateStamina call, so it throttles that call to once per
    /// StaminaUpdateInterval.
    /// </summary>
    private float StaminaTimer = 0;
    /// <summary>
    /// Grows every frame and is compared with the model's pvpKeyRecoverSecond. It returns to zero
    /// only when a countdown completes.
    /// </summary>
    private float StaminaUpdateTimer = 0;
    private float StaminaUpdateInterval = 0.5f;
    private float StaminaIntervalSecond = 0f;

    [System.Serializable]
    public class RefillContents
    {
        public UILabel TileLabel;
        public UILabel BodyLabel;
        public GameObject CenterReturnButton;
        public GameObject LeftReturnButton;
        public GameObject RightOkButton;
        public GameObject ShopButton;
    }

    public GameObject RefillWindow;
    public RefillContents Refill;

    /// <summary>
    /// Reloaded on each OnEnable. It must hold at least Parties.Length entries, and
    /// UpdateSkillStatus indexes it directly with the selector index.
    /// </summary>
    PvpPartyModel[] pvp_party_model;

    private int partyTransitionButtonPushedTimes = 0;

    UserDataModel user_data;
    PvpAttackDefenseModel pvpData = null;

    /// <summary>
    /// Maps the five party button names to indexes 0 to 4; Awake fills it.
    /// </summary>
    private Dictionary<string, int> partyDic = new Dictionary<string, int>();

    public static int PageSeggings = 0;
    QuestSelectionPageController qspc;

    /// <summary>
    /// Written by CreateUserStatus from the player's uid.
    /// </summary>
    public static int pvpMyId = 0;
    /// <summary>
    /// Rival uid. It is used in the reload query and handed to the shop so the shop can return to
    /// this rival's page.
    /// </summary>
    public static int pvpEnemyId = 0;
    /// <summary>
    /// Passed to PvpMainPagePretask when returning, and to the shop.
    /// </summary>
    public static int returnPage = 0;

    /// <summary>
    /// When 1, Start moves the selector left one frame after the page starts. The value is also
    /// handed to the shop.
    /// </summary>
    public static int IsSetDefense = 0;
    public enum PAGE_TYPE { RIVAL } // 遷移元(PvpPartyDetailPagePretask の from)

    private bool IsQuestStartButtonPressed;

    #region skill group
    public PartySkillGroup SkillGroup;
    #endregion

    #region background group
    [System.Serializable]
    public class PartyBackgroudGroup
    {
        // transit from quest selection and area page
        public GameObject[] BackItems;
        /// <summary>
        /// Shown instead of BackItems when the page is opened while a quest selection or area page
        /// is active.
        /// </summary>
        public GameObject TransBack;
    }

    public PartyBackgroudGroup BackgroupGroup;
    #endregion

    /// <summary>
    /// Registers each assigned button with its handler. The last numeric argument is 0.5 for all
    /// buttons except SkillButton, which passes 0.0. After that it fills partyDic, jumps the
    /// selector to DefaultIndex and adjusts the neighbouring pages.
    /// </summary>
    void Awake()
    {
        if (ReturnButton != null)
        {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (SkillButton != null)
        {
            RegistUIButton(SkillButton, "OnSkillButtonClicked", UIButtonMessage.Trigger.OnClick, 0.0f);
        }

        if (SkillPopupReturnButton != null)
        {
            RegistUIButton(SkillPopupReturnButton, "OnSkillPopupReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }

        // GateKey and Refill are serializable nested classes, so Unity creates them and only their
        // members need the null checks.
        if (GateKey.ChargeButton != null)
        {
            RegistUIButton(GateKey.ChargeButton, "OnGateKeyChargeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (Refill.RightOkButton != null)
        {
            RegistUIButton(Refill.RightOkButton, "OnRefillRightOkButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (Refill.LeftReturnButton != null)
        {
            RegistUIButton(Refill.LeftReturnButton, "OnRefillLeftReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (Refill.ShopButton != null)
        {
            RegistUIButton(Refill.ShopButton, "OnShopButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (Refill.CenterReturnButton != null)
        {
            RegistUIButton(Refill.CenterReturnButton, "OnRefillCenterReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (LeftButton != null)
        {
            RegistUIButton(LeftButton, "OnLeftButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (RightButton != null)
        {
            RegistUIButton(RightButton, "OnRightButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        // The top tabs are wired crosswise. The visible top-right tab moves the selector left, and
        // the visible top-left tab moves it right.
        if (TopRightButton != null)
        {
            RegistUIButton(TopRightButton, "OnLeftButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (TopLeftButton != null)
        {
            RegistUIButton(TopLeftButton, "OnRightButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        partyDic.Add("Button_Party_1", 0);
        partyDic.Add("Button_Party_2", 1);
        partyDic.Add("Button_Party_3", 2);
        partyDic.Add("Button_Party_4", 3);
        partyDic.Add("Button_Party_5", 4);

        DefaultIndex = 0;
        // The second argument is true in this call to GoIndex.
        Panel.GetComponent<SelectorPanel>().GoIndex(DefaultIndex, true);

        // 編成ページいたら削除
        PageRoot party = Singleton<PageLoader>.Instance.GetPage("party_edit_page");
        if (party != null)
        {
            Singleton<PageLoader>.Instance.DestroyPage("party_edit_page");
        }

        // Reactivating the quest selection page also lets InitBackgroundGroup find it later,
        // because FindObjectsOfType returns only active objects.
        PageRoot questSelect = Singleton<PageLoader>.Instance.GetPage("quest_selection_page");
        if (questSelect != null)
        {
            questSelect.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Runs on every activation. Label and atlas setup come first, then model binding, and only
    /// then the steps that read the bound models (CheckIndex, enableUnitLongPress,
    /// CreateUserStatus).
    /// </summary>
    void OnEnable()
    {
        SetAtlasTexture(false);
        SetLabelText(false);

        RefillWindow.SetActive(false);

        pvp_party_model = Singleton<DataBase>.Instance.GetModel<PvpPartyModel[]>();

        // i is the party index, j the unit slot, and k the slot used in the leader search. j and k
        // are reset by hand after their loops because the for headers do not set them.
        int i = 0;
        int j = 0;
        int k = 0;
        int leaderUnitLevel;
        foreach (GameObject party in Parties)
        {
            leaderUnitLevel = 0;
            // Scans the first four units of party i for the leader and stops at the first match.
            // This reads pvp_party_model[i] for every entry in Parties.
            for (; k < 4; k++)
            {
                if (pvp_party_model[i].partyUnit[k].isLeaderUnit == (int)PartyUtility.IsLeaderUnit.YES)
                {
                    leaderUnitLevel = pvp_party_model[i].partyUnit[k].unitLevel;
                    break;
                }
            }
            k = 0;
            // Slot mapping. Attack unit j goes to Unit_Sprite_BG_(j+2), so units 0..3 land in
            // BG_2..BG_5. Defense unit j goes to BG_(5-j), a mirrored order where unit 0 lands in
            // BG_5 and unit 3 in BG_2. Both sides read PvpAttackDefenseModel, not pvp_party_model.
            for (; j < 4; j++)
            {
                if (i == 0)
                {
                    // 攻撃
                    Transform unit_sprite;
                    unit_sprite = Parties[0].transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (j + 2));
                    unit_sprite.GetComponent<PvpPartyDetailBaseController>().model = Singleton<DataBase>.Instance.GetModel<PvpAttackDefenseModel>().attackParty.partyUnit[j];
                }
                else
                {
                    // 守備
                    Transform unit_sprite;
                    unit_sprite = Parties[1].transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (5 - j));
                    unit_sprite.GetComponent<PvpPartyDetailBaseController>().model = Singleton<DataBase>.Instance.GetModel<PvpAttackDefenseModel>().defenseParty.partyUnit[j];
                }
            }
            i++;
            j = 0;
        }

        // Restores input after pages that set the masks to LAYER_NONE. Back input goes to the
        // default layer, and the Front2D camera accepts only LAYER_FRONT2D.
        LayerManager.EnableBackInput(Config.LAYER_DEFAULT);
        Front2DCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;

        // Must follow the pvp_party_model load, because CheckIndex calls UpdateSkillStatus, which
        // indexes that array.
        CheckIndex();

        // 戻るボタン表示ON
        ReturnButton.SetActive(true);

        //===========================================================
        // Skill Begin
        //==========================================================
        SkillGroup.CachedPageSettings = PartyEditPageController.PageSettings;
        // Runs after CachedPageSettings is copied from PartyEditPageController.PageSettings.
        InitPartySkillGroup();
        //==========================================================
        // Skill End
        //==========================================================

        //===========================================================
        // Background Begin
        //==========================================================
        InitBackgroundGroup();
        //==========================================================
        // Background End
        //==========================================================

        enableUnitLongPress();

        partyTransitionButtonPushedTimes = 0;

        // Fills points, rank and the rival labels, then the key sprites, from
        // PvpAttackDefenseModel.
        CreateUserStatus();
    }

    void OnDisable()
    {

    }

    /// <summary>
    /// With StaminaUpdateInterval 0.5 and 60 fps, StaminaTimer first exceeds 0.5 on the 31st frame,
    /// so the countdown label refreshes about twice a second.
    /// </summary>
    void Update()
    {
        StaminaUpdateTimer += Time.deltaTime;
        StaminaTimer += Time.deltaTime;
        if (StaminaTimer > StaminaUpdateInterval)
        {
            UpdateStamina();
            StaminaTimer = 0.0f;
        }
    }

    void Start()
    {
        // The call is deferred one frame through CoroutineUtility and is skipped if that singleton
        // is missing.
        if (IsSetDefense == 1 && Singleton<CoroutineUtility>.Instance != null)
        {
            Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
                {
                    OnLeftButtonClicked();
                });
        }

        // Turning GridCamera off and on again runs its OnDisable and OnEnable callbacks once more.
        if (GridCamera != null)
        {
            GridCamera.gameObject.SetActive(false);
            GridCamera.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// For each party, looks at slots BG_2 to BG_5. It points the LongPressTrigger targets at this
    /// page's GameObject, where OnLongPressWithSender is defined, but only for occupied slots
    /// (unitMstId &gt; 0). Empty slots keep whatever targets they already had.
    /// </summary>
    private void enableUnitLongPress()
    {
        int parIdx = 0;
        foreach (GameObject party in Parties)
        {
            for (parIdx = 0; parIdx < 4; parIdx++)
            {
                Transform targetPartInfoTransform = party.transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (parIdx + 2));
                PartyUnitModel model = targetPartInfoTransform.gameObject.GetComponent<PvpPartyDetailBaseController>().model;
                LongPressTrigger longPressTrigger = targetPartInfoTransform.gameObject.GetComponent<LongPressTrigger>();
                if (model.unitMstId > 0)
                {
                    longPressTrigger.targets = new GameObject[] { gameObject };
                }
            }
        }
    }

    /// <summary>
    /// Resolves the pressed unit through the PvpPartySelectBaseController on the sender's parent.
    /// It does nothing if the unit list, that controller or the unit is missing. A null model gives
    /// id 0. Before switching to unit_detail_page it stores the chosen unit and the page to come
    /// back to.
    /// </summary>
    public void OnLongPressWithSender( GameObject sender )
    {
        UnitListModel list = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
        PartyEditRuntimeModel droppedUnit = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();

        if (list != null)
        {
            PvpPartySelectBaseController partySelectBaseController = sender.transform.parent.GetComponent<PvpPartySelectBaseController>();
            if (partySelectBaseController != null )
            {
                int id = partySelectBaseController.model ? partySelectBaseController.model.unitDataId : 0;

                UnitSimpleModel selected = list.GetUnitByUnitDataId(id);

                if (selected != null)
                {
                    // 選択したユニットを覚える
                    UnitSelectedModel selectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
                    selectedModel.unitModel = selected;
                    Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(selectedModel);

                    // ユニット詳細画面に遷移
                    UnitDetailPretask pretask = new UnitDetailPretask();
                    pretask.SetUnloadAssetBundleAll(false);

                    // 戻るボタン用Model
                    PageHistoryRuntimeModel runtimeModel = ScriptableObject.CreateInstance<PageHistoryRuntimeModel>();
                    runtimeModel.fromPage = "pvp_pages/pvp_party_detail_page";
                    Singleton<DataBase>.Instance.SetModel<PageHistoryRuntimeModel>(runtimeModel);

                    // 見た目用
                    int selectorIndex = Panel.GetComponent<SelectorPanel>().Index;
                    // Turns the NGUI camera off before the switch, so no further taps reach this
                    // page during loading.
                    NGUICamera.gameObject.SetActive(false);

                    Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask);
                }
            }
        }
    }

    /// <summary>
    /// Reads the top history entry with PopHistory(false) only to log it. It then switches to the
    /// PvP match page using returnPage, and calls PopHistory(true) afterwards.
    /// </summary>
    public void OnReturnButtonClicked()
    {
        string chkpg = PageRoot.PopHistory(false);
        Debug.Log("Return Button" + chkpg);
        Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_pages_match", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PvpMainPagePretask(returnPage));
        PageRoot.PopHistory(true);
    }

    /// <summary>
    /// Blocks input on both page cameras before the battle scene loads.
    /// </summary>
    void OnReceiveEmptyResponse()
    {
        // 編成変更レスポンス用
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

        PageSwitchUtility.GotoBattleScene();
    }

    /// <summary>
    /// Sets each party's BoxCollider.enabled to the argument exactly as given, so the default true
    /// turns the colliders on.
    /// </summary>
    public void DisableAllUnit(bool disable = true)
    {
        foreach (GameObject party in Parties)
        {
            party.GetComponent<BoxCollider>().enabled = disable;
        }
    }

    /// <summary>
    /// Blocks NGUI input for the given number of seconds. It then sets the mask to LAYER_DEFAULT,
    /// whatever the mask was before.
    /// </summary>
    IEnumerator DisableNguiCameraTemporary(float time)
    {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        yield return new WaitForSeconds(time);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
    }

    /// <summary>
    /// Clamps the selector index to 0..4 and compares it with the PartyType Attacck and Defense
    /// values. On Attacck only the left arrow is enabled; on Defense only the right. Other indexes
    /// leave the arrows as they were. The leader skill text is refreshed afterwards.
    /// </summary>
    public void CheckIndex()
    {
        // 目次用
        int selectorIndex = Mathf.Clamp(Panel.GetComponent<SelectorPanel>().Index, 0, 4);
        if (selectorIndex == (int)PartyEditPageController.PartyType.Attacck)
        {
            LeftButton.GetComponent<UIButton>().isEnabled = true;
            RightButton.GetComponent<UIButton>().isEnabled = false;
            RightButton.GetComponent<UIButton>().UpdateColor(false, true);
        }
        else if (selectorIndex == (int)PartyEditPageController.PartyType.Defense)
        {
            LeftButton.GetComponent<UIButton>().isEnabled = false;
            RightButton.GetComponent<UIButton>().isEnabled = true;
            LeftButton.GetComponent<UIButton>().UpdateColor(false, true);
        }

        UpdateSkillStatus();
    }

    /// <summary>
    /// CheckIndex runs after GoLeft, so it reads the index the selector has just moved to.
    /// </summary>
    public void OnLeftButtonClicked()
    {
        TopLeftButton.SetActive(true);
        TopRightButton.SetActive(false);
        TopLeftButtonOff.SetActive(false);
        TopRightButtonOff.SetActive(true);
        TopLeftButton.GetComponent<UIButton>().isEnabled = true;
        TopRightButton.GetComponent<UIButton>().isEnabled = false;
        Panel.GetComponent<SelectorPanel>().GoLeft(null);
        CheckIndex();
    }

    public void OnRightButtonClicked()
    {
        TopLeftButton.SetActive(false);
        TopRightButton.SetActive(true);
        TopLeftButtonOff.SetActive(true);
        TopRightButtonOff.SetActive(false);
        TopLeftButton.GetComponent<UIButton>().isEnabled = false;
        TopRightButton.GetComponent<UIButton>().isEnabled = true;
        Panel.GetComponent<SelectorPanel>().GoRight(null);
        CheckIndex();
    }

    //===========================================================
    // Skill Begin
    //==========================================================
    
    public void UpdateSkillStatus()
    {
        int selectorIndex = Mathf.Clamp(Panel.GetComponent<SelectorPanel>().Index, 0, 4);
        LeaderSkillStatement.text = string.Empty;
        SkillGroup.LeaderSkillTitleString = string.Empty;
        SkillGroup.LeaderSkillStatementString = string.Empty;

        foreach (PartyUnitModel unit in pvp_party_model[selectorIndex].partyUnit)
        {
            if (unit.isLeaderUnit == (int)PartyUtility.IsLeaderUnit.YES)
            {
                SkillGroup.LeaderSkillTitleString = unit.leaderSkillName;
                LeaderSkillStatement.text = UILabelUtility.ReplaceNewLine(unit.leaderSkillStatement, "nl");
                SkillGroup.LeaderSkillStatementString = LeaderSkillStatement.text.Replace(System.Environment.NewLine, string.Empty);
            }
        }
    }
    //==========================================================
    // Skill End
    //==========================================================

    public void SaveParty()
    {
        CheckIndex();

        // フレンドは入らない
        int partyIndex = 0;
        int unitIndex = 0;
        int changedUnit = 0;

        PvpPartyModel savePartyData = ScriptableObject.CreateInstance<PvpPartyModel>();
        savePartyData.partyDataId = pvp_party_model[(int)PartyEditPageController.PartyType.Defense].partyDataId;
        savePartyData.partyUnit = new PartyUnitModel[4];

        foreach (GameObject party in Parties)
        {
            // フレンドを含まない
            for (; unitIndex < 4; unitIndex++)
            {
                savePartyData.partyUnit[unitIndex] = ScriptableObject.CreateInstance<PartyUnitModel>();
                Transform unit_sprite = party.transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (unitIndex + 2));
                // Stores the slot's bound model reference, not a copy, so the unitOrder set next
                // changes the model the slot object holds.
                savePartyData.partyUnit[unitIndex] = unit_sprite.GetComponent<PvpPartyDetailBaseController>().model;
                savePartyData.partyUnit[unitIndex].unitOrder = unitIndex;

                if (Singleton<DataBase>.Instance.GetModel<PvpPartyModel[]>()[(int)PartyEditPageController.PartyType.Defense].partyUnit[unitIndex].unitDataId != savePartyData.partyUnit[unitIndex].unitDataId
                    || pvp_party_model[(int)PartyEditPageController.PartyType.Defense].leaderChanged == (int)PartyEditPageController.isLeaderChanged.CHANGED)
                {
                    changedUnit++;
                    savePartyData.partyChanged = (int)PartyUtility.isPartyChanged.CHANGED;
                    savePartyData.saveBattle = (int)PartyUtility.isPartSaveBattle.SAVED;
                    Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi = true;
                }
            }

            // If nothing has changed after a party, the array is replaced with four empty entries
            // before the next party. Once partyChanged is set it stays set, so later parties write
            // into the same array.
            if (savePartyData.partyChanged != (int)PartyUtility.isPartyChanged.CHANGED)
            {
                savePartyData.partyUnit = new PartyUnitModel[4];
            }

            partyIndex++;
            unitIndex = 0;
        }

    }

    /// <summary>
    /// Checks the party at the selector index clamped to 0..1, but only slots BG_2 to BG_4 (i+1 for
    /// i = 1..3). A slot that is empty or holds a partner unit does not count, so a party with only
    /// those is reported as empty.
    /// </summary>
    public bool IsPartyEmpty()
    {
        int selectorIndex = Mathf.Clamp(Panel.GetComponent<SelectorPanel>().Index, 0, 1);

        for (int i = 1; i < 4; i++)
        {
            Transform unit_sprite = Parties[selectorIndex].transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (i + 1));
            PartyUnitModel model = unit_sprite.GetComponent<PvpPartyDetailBaseController>().model;
            if (model.unitMstId > 0 && model.isPartnerUnit == (int)PartyUtility.IsPartnerUnit.No )
            {
                // 1体でも入ってたら空じゃない
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Gives input back to the default layer as the popup closes.
    /// </summary>
    public void OnSkillPopupReturnButtonClicked()
    {
        NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        SkillPopup.SetActive(false);
    }

    public void OnSkillButtonClicked()
    {
        // FindObjectsOfType returns every active UnitStatusBaseController in the loaded scenes, on
        // this page and elsewhere.
        UnitStatusBaseController[] unitStatusControllers = FindObjectsOfType<UnitStatusBaseController>();

        foreach (UnitStatusBaseController unitStatusController in unitStatusControllers)
        {
            unitStatusController.RefreshNameType();
        }
    }

    //===========================================================
    // Skill Begin
    //==========================================================
    public void InitPartySkillGroup()
    {
        SkillGroup.LeaderSkill.value = true;
        SkillGroup.FriendSkill.value = false;
        SkillGroup.LeaderState = true;
        EventDelegate.Set(SkillGroup.LeaderSkill.onChange, () =>
        {
            SkillGroup.LeaderState = SkillGroup.LeaderSkill.value;
        });
        EventDelegate.Set(SkillGroup.FriendSkill.onChange, () =>
            {
                SkillGroup.LeaderState = !SkillGroup.FriendSkill.value;
            });

        SkillGroup.LeaderSkill.collider.enabled = true;
        SkillGroup.FriendSkill.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits 0.5 s, longer than the 0.3 s collapse tween, so clicks come back only after the frame
    /// has closed.
    /// </summary>
    IEnumerator ReEnableSkillGroupClick()
    {
        yield return new WaitForSeconds(0.5f);
        SkillGroup.EnableSkillGroupClick(true);
    }

    public void OnSkillGroupCloseButtonClicked()
    {
        SkillGroup.EnableSkillGroupClick(false);
        StartCoroutine(ReEnableSkillGroupClick());

        SkillGroup.SetAlphaAnimation(false);
        // Collapses the frame's x scale to 0 over 0.3 s. The one-shot onFinished handler turns
        // both toggles off only after the collapse ends.
        TweenScale motion = TweenScale.Begin(SkillGroup.Frame, 0.3f, new Vector3(0.0f, 1.0f, 1.0f));
        EventDelegate.Add(motion.onFinished, () =>
        {
            SkillGroup.LeaderSkill.value = false;
            SkillGroup.FriendSkill.value = false;
        }, true);
    }

    /// <summary>
    /// Hides the title and statement labels only when both toggles are off. Each skill sprite is
    /// hidden when its own toggle is off.
    /// </summary>
    public void OnSetAlphaAnimationFinished()
    {
        if (!SkillGroup.FriendSkill.value && !SkillGroup.LeaderSkill.value)
        {
            SkillGroup.SkillTitleLabel.enabled = false;
            SkillGroup.SkillStatementLabel.enabled = false;
        }

        if (!SkillGroup.FriendSkill.value)
        {
            SkillGroup.FriendSkillSprite.enabled = false;
        }
        if (!SkillGroup.LeaderSkill.value)
        {
            SkillGroup.LeaderSkillSprite.enabled = false;
        }
    }
    //===========================================================
    // Skill End
    //==========================================================
    
    public void InitBackgroundGroup()
    {
        bool isFromQuestSelection = false;
        PageRoot[] pageArray = FindObjectsOfType<PageRoot>();
        foreach (PageRoot page in pageArray)
        {
            if (page.gameObject.name.Equals("quest_selection_page") ||
                page.gameObject.name.StartsWith("area_page"))
            {
                isFromQuestSelection = true;
                break;
            }
        }
        
        if (isFromQuestSelection)
        {
            foreach (GameObject backObj in BackgroupGroup.BackItems)
            {
                backObj.SetActive(false);
            }
            BackgroupGroup.TransBack.SetActive(true);
            Singleton<PageLoader>.Instance.SetPageActive("friend_select_page", false);

            AreaPageController areaPageController = UnityEngine.GameObject.FindObjectOfType<AreaPageController>();
            if (areaPageController != null)
            {
                // キャラ絵
                areaPageController.charaIcon.SetActive(false);

                // 召喚石
                areaPageController.SummonStoneLabel.transform.parent.gameObject.SetActive(false);

                // イベントバナー
                areaPageController.EventBanners.SetActive(false);

                // 右下のアイコン
                areaPageController.NextArrow.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reads the model on each call. This local pvpData shadows the field of the same name.
    /// </summary>
    private void UpdateStamina()
    {
        PvpAttackDefenseModel pvpData = Singleton<DataBase>.Instance.GetModel<PvpAttackDefenseModel>();
        UserDataModel user_data = pvpData.userData;
        string remandTimeFormat = Daldatra.Localization.getText("text_15_1764");

        if (user_data.pvpKey == PvpPartyDetailPageController.GATE_KEY_MAX)
        {
            GateKey.TimeCount.GetComponent<UILabel>().text = Daldatra.Localization.getText("text_15_1765");
        }
        else
        {
            StaminaIntervalSecond = pvpData.pvpKeyRecoverSecond;
            // The remaining time is truncated to whole seconds before any reset. For example,
            // pvpKeyRecoverSecond 1800 with a timer of 75.4 gives 1724 s, shown as 28 and 44.
            int remainIntervalSecond = (int)(StaminaIntervalSecond - StaminaUpdateTimer);
            // On expiry the timer restarts and a reload for pvpEnemyId is sent. The next tick
            // reads pvpKeyRecoverSecond from the model again, which may still be the old model
            // until OnReloadStatus replaces it.
            if ((StaminaIntervalSecond - StaminaUpdateTimer) <= 0.0f)
            {
                // 回復
                StaminaUpdateTimer = 0;
                StaminaIntervalSecond = 30 * 60;
                MsgPackDataAPI api2 = MsgPackDataAPI.CreateConnection<PvpAttackDefenseRes>("/pvp/get_attack_defense_party?uid=" + pvpEnemyId, OnReloadStatus);
                Singleton<BasicConnectionUtility>.Instance.StartConnection(api2, null, PageSwitchManager.Effect.None);
            }
            System.TimeSpan remand = new System.TimeSpan(0, 0, remainIntervalSecond);
            // TimeSpan.Minutes is only the minutes component. A value of 3700 s would show as 1
            // and 40.
            GateKey.TimeCount.GetComponent<UILabel>().text = string.Format(Daldatra.Localization.getText("text_15_1766"), remand.Minutes, remand.Seconds);
        }
    }

    /// <summary>
    /// On success it replaces the stored PvpAttackDefenseModel and redraws the labels and keys. On
    /// failure the NGUI camera accepts only the 2dPOPUP layer.
    /// </summary>
    public void OnReloadStatus(PvpAttackDefenseRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.DeleteModel<PvpAttackDefenseModel>();
            Singleton<DataBase>.Instance.SetModel<PvpAttackDefenseModel>(res.attackDefenseParty);

            CreateUserStatus();
        }
        else
        {
            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP");
            }
        }
    }

    /// <summary>
    /// The rival's level, not a rank, is written into EnemyRank. UpdateKey reads the pvpData field
    /// set here, so this must run before it.
    /// </summary>
    private void CreateUserStatus()
    {
        pvpData = Singleton<DataBase>.Instance.GetModel<PvpAttackDefenseModel>();
        UserDataModel myUserData = pvpData.userData;
        UserDataModel enemyUserData = pvpData.targetUserData;

        if (pvpData != null)
        {
            pvpMyId = pvpData.userData.uid;    
            // UIに反映する
            PointLabel.text = pvpData.point.ToString();
            RankLabel.text = pvpData.rank.ToString();

            EnemyName.text = enemyUserData.name.ToString();
            EnemyPointLabel.text = pvpData.targetPoint.ToString();
            EnemyRank.text = enemyUserData.level.ToString();

            //GateKey
            UpdateKey();
        }
    }

    /// <summary>
    /// The charge collider is disabled first and re-enabled only for 0 keys. For example, 2 keys
    /// shows Key01 and Key02. A value outside 0..4 leaves the sprites unchanged and the charge
    /// button disabled.
    /// </summary>
    private void UpdateKey()
    {
        GateKey.ChargeButton.GetComponent<BoxCollider>().enabled = false;

        switch (pvpData.userData.pvpKey)
        {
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
            default:
                break;
        }
    }

    /// <summary>
    /// Opens the refill popup. The OK button appears only when coin is strictly greater than the
    /// cost; otherwise the shop button appears. For example, coin 5 with cost 5 takes the shop
    /// branch. Page cameras and the footer are then moved off input so only the popup layer
    /// receives taps.
    /// </summary>
    private void OnGateKeyChargeButtonClicked()
    {
        pvpData = Singleton<DataBase>.Instance.GetModel<PvpAttackDefenseModel>();
        user_data = pvpData.userData;

        RefillWindow.SetActive(true);
        Refill.TileLabel.text = Daldatra.Localization.getText("text_15_1767");

        if (user_data.coin > pvpData.refillPvpKeyCoinCost)
        {
            Refill.BodyLabel.text = string.Format(Daldatra.Localization.getText("text_15_1768"), System.Environment.NewLine, pvpData.refillPvpKeyCoinCost, user_data.coin);
            Refill.RightOkButton.SetActive(true);
        }
        else
        {
            Refill.BodyLabel.text = string.Format(Daldatra.Localization.getText("text_15_1769"), System.Environment.NewLine, pvpData.refillPvpKeyCoinCost);
            Refill.ShopButton.SetActive(true);
        }

        Refill.LeftReturnButton.SetActive(true);
        // The device escape button maps to the same cancel path as LeftReturnButton.
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnRefillLeftReturnButtonClicked);

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        PopupCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Hides the popup and the page panels and shows the loading panel while the charge request
    /// runs. The camera masks stay blocked until a return handler runs.
    /// </summary>
    private void OnRefillRightOkButtonClicked()
    {
        //ポップアップを消して
        RefillWindow.SetActive(false);
        Refill.LeftReturnButton.SetActive(false);
        Refill.RightOkButton.SetActive(false);
        Refill.CenterReturnButton.SetActive(false);

        Panel.SetActive(false);
        PanelFront.SetActive(false);
        LoadingPanel.SetActive(true);

        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<EmptyRes>("/pvp/charge_pvp_key", OnGateKeyCharged);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
    }

    /// <summary>
    /// Reopens the popup with a result title and the server's message. On success it adjusts the
    /// cached user data and reloads from the server, and OnReloadStatus then replaces the model.
    /// The page panels come back either way, with only the center return button and escape mapped
    /// to close.
    /// </summary>
    private void OnGateKeyCharged(EmptyRes res)
    {
        RefillWindow.SetActive(true);
        Debug.Log(res.header.status);

        // ポップアップ
        if (res.header.status == (int)HttpResponseHeader.Status.Success)
        {
            Refill.TileLabel.text = Daldatra.Localization.getText("text_15_1770");
            Refill.BodyLabel.text = res.header.errorMessage;
            
            // コインゲージ
            pvpData.userData.gateKey = PvpPartyDetailPageController.GATE_KEY_MAX;
            pvpData.userData.coin--;
            
            // データをリロード
            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<PvpAttackDefenseRes>("/pvp/get_attack_defense_party?uid=" + pvpEnemyId, OnReloadStatus);
            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
        }
        else
        {
            Refill.TileLabel.text = Daldatra.Localization.getText("text_15_1771");
            Refill.BodyLabel.text = res.header.errorMessage;
        }
        LoadingPanel.SetActive(false);
        Panel.SetActive(true);
        PanelFront.SetActive(true);
        Refill.CenterReturnButton.SetActive(true);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnRefillCenterReturnButtonClicked);
    }

    /// <summary>
    /// Cancel path before any request. It hides every popup button and restores the default,
    /// Front2D and footer layers that were changed when the popup opened.
    /// </summary>
    private void OnRefillLeftReturnButtonClicked()
    {
        RefillWindow.SetActive(false);
        Refill.LeftReturnButton.SetActive(false);
        Refill.RightOkButton.SetActive(false);
        Refill.CenterReturnButton.SetActive(false);
        Refill.ShopButton.SetActive(false);

        //ボタンを元に戻す
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_FRONT2D;

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Closes the popup after a charge result and restores the same layers as the cancel path.
    /// </summary>
    private void OnRefillCenterReturnButtonClicked()
    {
        RefillWindow.SetActive(false);
        Refill.LeftReturnButton.SetActive(false);
        Refill.RightOkButton.SetActive(false);
        Refill.CenterReturnButton.SetActive(false);
        Refill.ShopButton.SetActive(false);

        //ボタンを元に戻す
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_FRONT2D;

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Stores returnPage, the rival uid and IsSetDefense in ShopPageController statics, so the shop
    /// can return to this rival's detail page.
    /// </summary>
    private void OnShopButtonClicked()
    {
        ShopPageController.PvpReturnPage = returnPage;
        ShopPageController.PvpReturnPartyDetailUid = pvpEnemyId;
        ShopPageController.PvpReturnPartyDetailIsDefense = IsSetDefense;

        Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(1));
    }
}
