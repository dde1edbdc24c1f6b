/*
 * Drives a mission list screen with three tabs (daily, normal and event) built from the
 * MissionListModel held in the DataBase singleton. Init picks the starting tab, fills all three
 * scrolling grids with MissionBaseController rows and sets the tab bubbles, the complete-reward
 * panel and the empty-list marker. Tab clicks only toggle which grid is visible and update the
 * headers. Per-row and bulk reward requests lock input, post to the server and show the shared
 * popup on reply. OnOkButtonClicked then refetches the mission data when a level-up or completion
 * was reported. Update scrolls a present box limit notice continuously.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Relies on UIControllerBase for RegistUIButton, RegistNativeButton, SetAtlasTexture and
/// SetLabelText, which are called here but defined there.
/// </summary>
public class MissionTopPageController : UIControllerBase
{
    /// <summary>
    /// Local x at which the limit marquee label restarts, tuned for a screen WidhtReference wide;
    /// PresentBoxMaxText shifts it right by any extra screen width.
    /// </summary>
    const int LabelStartPositionRef = 480;
    /// <summary>
    /// Local x at which the marquee wraps back to the start, shifted left by the same extra width
    /// so the travel distance grows with the screen.
    /// </summary>
    const int LabelEndPositionRef = -1550;
    /// <summary>
    /// Screen width the two marquee positions were tuned for; the difference Screen.width minus
    /// this value offsets both ends.
    /// </summary>
    const int WidhtReference = 704;

    /// <summary>
    /// Its eventReceiverMask is rewritten throughout to block input or limit it to the popup layer
    /// while requests and popups are active.
    /// </summary>
    public UICamera NGUICamera;
    public UITexture BG;
    public GameObject AllReceiveButton;
    public UIGradientLabel AllReceiveButtonLabel;
    public GameObject ReceiveHistoryButton;
    public UIGradientLabel ReceiveHistoryButtonLabel;
    /// <summary>
    /// Shown when the selected tab has no current missions, hidden otherwise; set by
    /// CheckDisplayCompleteBackground and each tab click handler.
    /// </summary>
    public GameObject Mahoujin;
    /// <summary>
    /// Tab indicator tweened to a local y per tab: 125 for daily, 50 for normal, -25 for event
    /// clicks, and 25 when Init opens on the event tab.
    /// </summary>
    public GameObject ArrowBg;

    /// <summary>
    /// Level-up effect object; OnOkButtonClicked activates it and waits on the animation of its
    /// child named "LVup" before hiding it.
    /// </summary>
    public GameObject LevelUp;
    
    /// <summary>
    /// Present box limit notice; activated only by PresentBoxMaxText, but TextMarquee moves
    /// LimitLabel every frame whether or not this is active.
    /// </summary>
    public GameObject Limit;
    public UILabel LimitLabel;
    /// <summary>
    /// Marquee speed in local units per second; at speed 120 and 60 frames per second the label
    /// moves 2 units per frame.
    /// </summary>
    public float speed;
    /// <summary>
    /// Captured by PresentBoxMaxText and used by TextMarquee as the position the label jumps back
    /// to after wrapping.
    /// </summary>
    private Vector3 labelStartPosition;
    /// <summary>
    /// Wrap threshold for the marquee; until PresentBoxMaxText runs it keeps the int default of 0.
    /// </summary>
    private int labelEndPosition;
    
    /// <summary>
    /// Shows a mission level for the selected tab, or "-" for daily and for event when no event
    /// exists.
    /// </summary>
    public UILabel DifficultyNumLabel;
    public UIGradientLabel TitleLabel;
    public UILabel SubTitleLabel;


    /////////////////////////////////////////////////////////////////////////
    [System.Serializable]
    public class LeftButtonContents
    {
        public GameObject DailyButton;
        public GameObject NormalButton;
        public GameObject EventButton;
        public UIGradientLabel DailyButtonLabel;
        public UIGradientLabel NormalButtonLabel;
        public UIGradientLabel EventButtonLabel;
        public GameObject DailyButtonBubble;
        public GameObject NormalButtonBubble;
        public GameObject EventButtonBubble;
        public UILabel DailyButtonBubbleLabel;
        public UILabel NormalButtonBubbleLabel;
        public UILabel EventButtonBubbleLabel;
    }
    /// <summary>
    /// Tab buttons, their labels and count bubbles; the bubble labels hold the number of status 1
    /// missions and are also parsed back as integers when a reward is received.
    /// </summary>
    public LeftButtonContents LeftButton;

    /// <summary>
    /// Field groups are marked serializable so Unity shows them as nested blocks in the inspector
    /// and wires the scene objects into them.
    /// </summary>
    [System.Serializable]
    public class MissionListDailyContents
    {
        /// <summary>
        /// Contents is toggled per tab; MissionBase is the prefab cloned once per row into Grid;
        /// ScrollBar visibility follows the row count.
        /// </summary>
        public GameObject Contents;
        public GameObject MissionBase;
        public GameObject ScrollBar;
        public GameObject Grid;
    }
    /// <summary>
    /// Daily list group; each of the three list groups has the same four members.
    /// </summary>
    public MissionListNormalContents MissionListDaily;

    [System.Serializable]
    public class MissionListNormalContents
    {
        public GameObject Contents;
        public GameObject MissionBase;
        public GameObject ScrollBar;
        public GameObject Grid;
    }
    public MissionListNormalContents MissionListNormal;

    [System.Serializable]
    public class MissionListventContents
    {
        public GameObject Contents;
        public GameObject MissionBase;
        public GameObject ScrollBar;
        public GameObject Grid;
    }
    public MissionListventContents MissionListEvent;

    /// <summary>
    /// Complete-reward panel filled by createCompleteRewardContents from the first reward of the
    /// selected tab's first MissionInfoModel.
    /// </summary>
    [System.Serializable]
    public class CompleteRewardContents
    {
        public GameObject Contents;
        public UILabel ClearNum;
        public UILabel DifficultyNum;
        public GameObject itemIcon;
        public UILabel TitleLabel;
        public UILabel ItemNameLabel;
        public UILabel ItemNumLabel;
        public UILabel RewardGetLabel;
        public ConditionsContents Conditions;
        [System.Serializable]
        public class ConditionsContents
        {
            public GameObject Contents;
            public UILabel DifficultyNumLabel;
            public UILabel Label_Clear_Num;
        }
    }
    /// <summary>
    /// Hidden whenever the selected tab's first MissionInfoModel is missing or has no complete
    /// rewards.
    /// </summary>
    public CompleteRewardContents CompleteReward;

    /// <summary>
    /// One popup shared by detail views, reward results and error messages; each caller switches
    /// between the OK button alone and the Return and PresentBox pair.
    /// </summary>
    [System.Serializable]
    public class PopupWindowContents
    {
        public GameObject Contents;
        public GameObject OkButton;
        public GameObject ReturnButton;
        public GameObject PresentBoxButton;
        public UILabel Title;
        public UILabel ExplainLabel;
    }
    public PopupWindowContents PopupWindow;
    /////////////////////////////////////////////////////////////////////////



	private bool _init = false;
    /// <summary>
    /// Cached on first use by setCallBackWhenNetUIErrorClosed, which looks it up from the
    /// PageSwitchManager error UI.
    /// </summary>
    private NetUIErrorController netUIErrController;
    
	/// <summary>
	/// Buttons are wired once in Awake because the object is reused across enables, while Init runs
	/// again on each enable; every button registration is skipped when its object is not assigned.
	/// </summary>
	void Awake()
	{
        ////////////////////////////////////////////////////////
        if (ReceiveHistoryButton != null)
        {
            RegistUIButton(ReceiveHistoryButton, "OnReceiveHistoryButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if (AllReceiveButton != null)
        {
            RegistUIButton(AllReceiveButton, "OnAllReceiveButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (LeftButton.DailyButton != null)
        {
            RegistUIButton(LeftButton.DailyButton, "OnDailyButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if (LeftButton.NormalButton != null)
        {
            RegistUIButton(LeftButton.NormalButton, "OnNormalButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if (LeftButton.EventButton != null)
        {
            RegistUIButton(LeftButton.EventButton, "OnEventButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (PopupWindow.OkButton != null)
        {
            RegistUIButton(PopupWindow.OkButton, "OnOkButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if (PopupWindow.ReturnButton != null)
        {
            RegistUIButton(PopupWindow.ReturnButton, "OnPopupReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if (PopupWindow.PresentBoxButton != null)
        {
            RegistUIButton(PopupWindow.PresentBoxButton, "OnPopupPresentBoxButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        ///////////////////////////////////////////////////////
    }
	
	void Start()
	{
		
	}
	

	
	/// <summary>
	/// Init runs only when _init is false; OnDisable clears it, so every re-enable rebuilds the
	/// screen from the current DataBase model.
	/// </summary>
	void OnEnable()
	{
		if (!_init) {
			Init();
		}
	}
	
	/// <summary>
	/// Clearing the flag here is what makes the next OnEnable call Init again.
	/// </summary>
	void OnDisable()
	{
		_init = false;
	}

    /// <summary>
    /// Selected tab; the three list builders read it to decide which one writes DifficultyNumLabel
    /// and the complete-reward panel.
    /// </summary>
    private enum tabType {
        DailyMission,
        NormalMission,
        EventMission
    }
    /// <summary>
    /// Starts on daily; Init overwrites it before building lists, and each tab click sets it.
    /// </summary>
    private tabType tabSelected = tabType.DailyMission;


    ///////////////////////////////////////////////////////////////////
    void Update()
    {
        // Runs the marquee each frame; TextMarquee moves LimitLabel unconditionally.
        TextMarquee();
    }
    ///////////////////////////////////////////////////////////////////

    private MissionDataModel[] MissionDataList;
    /// <summary>
    /// Shared with MissionDataList: both hold whatever arrays the last list builder or tab click
    /// assigned, so their contents depend on which of those ran most recently.
    /// </summary>
    private MissionDataModel[] MissionNextDataList;
    /// <summary>
    /// Re-read from the DataBase singleton at the start of each list builder, so it tracks any
    /// model stored via SetModel.
    /// </summary>
    private MissionListModel missionListModel;
	
	/// <summary>
	/// Sets tabSelected first and then builds all three lists, because each builder checks
	/// tabSelected to decide whether it fills DifficultyNumLabel and the complete-reward panel.
	/// CheckDisplayCompleteBackground runs after the builders so the empty marker matches the
	/// chosen tab. The error callback is set last, and _init is raised so OnEnable does not repeat
	/// the work.
	/// </summary>
	public void Init()
	{
		//画像設定
        SetAtlasTexture(false);
		
		//テキスト取得
        SetLabelText(false);
		
		// tempロード・設定
		TextureModel tm = TextureListModel.GetTextureModel("background", "bg_presentbox.png", true);
		// A missing texture model leaves BG with whatever texture it already had.
		if ( tm != null )
		{
			BG.mainTexture = tm.Texture;
		}
        
        //ミッションリストの取得
        missionListModel = Singleton<DataBase>.Instance.GetModel<MissionListModel>();
        
        //ミッションリストが上限に達していたら、上限メッセージを出す
        if (missionListModel.isPresentBoxMaxLimit)
        {
            // Starts the limit marquee only when the model reports the present box limit;
            // otherwise Limit keeps its scene state.
            PresentBoxMaxText();
        }

        // Event tab opens first only when an event exists and its first entry has at least one
        // mission; an event with an empty list falls back to the daily tab.
        if (missionListModel.eventMission.Length > 0 && missionListModel.eventMission[0].missionDataList.Length > 0)
        {
            //イベントミッションが開催されていたら、イベントミッションを表示要求
            tabSelected = tabType.EventMission;
            // Selected tab is drawn gray and the others white; the same pattern is repeated in
            // each tab click handler.
            LeftButton.EventButton.SetActive(true);
            LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.gray;
            LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
            
            LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.white;
            LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
            
            LeftButton.DailyButton.GetComponentInChildren<UISprite>().color = Color.white;
            LeftButton.DailyButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;

            // Reads normalMission[0] even on the event branch, so Init requires at least one
            // normal MissionInfoModel.
            DifficultyNumLabel.text = string.Format("{0}", missionListModel.normalMission[0].missionLevel);
            iTween.MoveTo(ArrowBg, iTween.Hash("y", 25, "islocal", true, "time", 0.5f));

            MissionListDaily.Contents.SetActive(false);
            MissionListNormal.Contents.SetActive(false);
            MissionListEvent.Contents.SetActive(true);

            SubTitleLabel.text = missionListModel.eventMission[0].dispDate;

            TitleLabel.text = string.Format(Daldatra.Localization.getText("text_daily_mission_53"));
        }
        else
        {
            // Daily branch hides the event button; tab click handlers later check
            // EventButton.activeSelf before recoloring it.
            tabSelected = tabType.DailyMission;
            //イベントミッションが開催されていなければデイリーミッション表示要求
            LeftButton.EventButton.SetActive(false);

            LeftButton.DailyButton.GetComponentInChildren<UISprite>().color = Color.gray;
            LeftButton.DailyButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;

            LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.white;
            LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;

            DifficultyNumLabel.text = string.Format("{0}", missionListModel.normalMission[0].missionLevel);

            MissionListDaily.Contents.SetActive(true);
            MissionListNormal.Contents.SetActive(false);
            MissionListEvent.Contents.SetActive(false);

            TitleLabel.text = string.Format(Daldatra.Localization.getText("text_daily_mission_54"));

        }


        // All three grids are built now even though only one is visible, so switching tabs later
        // only toggles Contents and never rebuilds rows.
        MissionDailyListCreate();
        MissionListNormalCreate();
        MissionEventListCreate();

        // Must follow the builders so the marker reflects the tab chosen above.
        CheckDisplayCompleteBackground();



        //NetUIErrコントローラの削除時のコールバックメソッドを更新する
        setCallBackWhenNetUIErrorClosed();

		this._init = true;
	}


    /// <summary>
    /// Last reward result from a receive request; OnOkButtonClicked reads its isLevelUp and
    /// isComplete flags to choose whether to refetch, then clears them.
    /// </summary>
    private MissionRewardReceiveModel MissionRewardReceive;
    /// <summary>
    /// Shows Mahoujin when the selected tab's first MissionInfoModel is absent or has no missions;
    /// the normal tab hits the default case and leaves Mahoujin as it was.
    /// </summary>
    private void CheckDisplayCompleteBackground()
    {
        switch (tabSelected)
        {
            case tabType.DailyMission:
                // Logging only; the visibility decision follows below.
                Debug.Log(missionListModel.dailyMission.Length);
                if (missionListModel.dailyMission.Length > 0 && missionListModel.dailyMission[0].missionDataList != null)
                {
                    Debug.Log(missionListModel.dailyMission[0].missionDataList);
                    Debug.Log(missionListModel.dailyMission[0].missionDataList.Length);
                }
                // Checks are short-circuited in order, so an empty dailyMission array never
                // reaches the [0] index, and a null list never reaches Length.
                if (missionListModel.dailyMission.Length == 0 || 
                    missionListModel.dailyMission[0].missionDataList == null || 
                    missionListModel.dailyMission[0].missionDataList.Length == 0)
                {
                    Mahoujin.SetActive(true);
                }
                else
                {
                    Mahoujin.SetActive(false);
                }
                break;
            case tabType.EventMission:
                // Unlike the daily case there is no null check on missionDataList here; only an
                // empty array or an empty event list shows the marker.
                if (missionListModel.eventMission.Length == 0 || 
                    missionListModel.eventMission[0].missionDataList.Length == 0)
                {
                    Mahoujin.SetActive(true);
                }
                else
                {
                    Mahoujin.SetActive(false);
                }
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Rebuilds the daily grid: clears old rows, recounts the bubble, fills the complete-reward
    /// panel if daily is selected, then adds one row per mission whose status is not 2. Rows get
    /// both the get-reward and detail handlers. MissionNextDataList is stored but no rows are made
    /// from it here. Ends by springing the scroll panel back to a fixed position and raising _init.
    /// </summary>
    public void MissionDailyListCreate()
    {
        // Grid初期化...
        foreach (Transform t in MissionListDaily.Grid.transform)
        {
            // Destroy is deferred to the end of the frame, so DetachChildren below removes the old
            // rows from the grid at once; without it UIGrid would still lay them out and
            // childCount would include them.
            GameObject.Destroy(t.gameObject);
        }
        MissionListDaily.Grid.transform.DetachChildren();


        //全ミッション一覧情報の取得
        missionListModel = Singleton<DataBase>.Instance.GetModel<MissionListModel>();

        // Bubble runs before the empty check so it is cleared even when there are no daily
        // missions.
        processDailyMissionBubble();
        if (missionListModel.dailyMission.Length == 0)
        {
            // Early return leaves the scroll bar, grid position and _init untouched when there is
            // no daily MissionInfoModel.
            return;
        }
        
        if (tabSelected == tabType.DailyMission)
        {
            createCompleteRewardContents(missionListModel.dailyMission);
            // Overrides any level text, so the daily tab always shows "-" here.
            DifficultyNumLabel.text = "-";
        }

        //ミッションデータが1つ以上あったら
        if (missionListModel.dailyMission[0].missionDataList.Length > 0)
        {
            MissionDataList = missionListModel.dailyMission[0].missionDataList;
            MissionNextDataList = missionListModel.dailyMission[0].nextMissionDataList;
     
            foreach (MissionDataModel item in MissionDataList)
            {
                // Rows with status 2 are not shown; the all-receive path sets received status 1
                // missions to 2 and rebuilds, which removes them from this grid.
                if (item.condition.status == 2)
                {
                    continue;
                }

                //親のGridにこのオブジェクトを子として登録する。
                GameObject MissionBaseObj = NGUITools.AddChild(MissionListDaily.Grid, MissionListDaily.MissionBase);

                //表示用データの設定
                MissionBaseController missionBaseController = MissionBaseObj.GetComponent<MissionBaseController>();
                
                //見受け取りミッションの仕分け
                missionBaseController.onGetButtonClicked += OnDailyItemGetClicked;

                //詳細ボタンクリック時の処理
                missionBaseController.onMissionBaseClicked += OnMissionDetailClicked;

                // CurrentLevel is set before Init so the row, and later OnMissionDetailClicked,
                // can compare it with the mission's own level.
                missionBaseController.CurrentLevel = missionListModel.dailyMission[0].missionLevel;
                missionBaseController.Init(item);
            }

            if (MissionListDaily.Grid != null && MissionListDaily.Grid.GetComponent<UIGrid>() != null)
            {
                // First reposition request; the same flag is set again below after the grid null
                // check, which is harmless since it is a request flag.
                MissionListDaily.Grid.GetComponent<UIGrid>().repositionNow = true;
            }

            //矢印のスクロールバーの表示判定
            if (MissionDataList.Length >= 4)
            {
                MissionListDaily.ScrollBar.SetActive(true);
            }
            else
            {
                MissionListDaily.ScrollBar.SetActive(false);
            }
        }
        else
        {
            MissionListDaily.ScrollBar.SetActive(false);
        }


        //中身を追加した後に、Gridの再配置。
        if (MissionListDaily.Grid != null)
        {
            MissionListDaily.Grid.GetComponent<UIGrid>().repositionNow = true;

            // The grid's parent carries the SpringPanel; springing it to local (40, 0) with its
            // current z scrolls the list back to its top after rebuilding.
            GameObject panelObj = MissionListDaily.Grid.transform.parent.gameObject;
            if(panelObj != null)
            {
                SpringPanel panel = panelObj.GetComponent<SpringPanel>();
               
                Vector3 defaultPos = panel.target;
                Vector3 returnPos = new Vector3(40, 0, defaultPos.z);
                SpringPanel.Begin(panelObj, returnPos, panel.strength);
            }
        }

        // Setting _init here too means a rebuild triggered outside Init also marks the screen as
        // initialised.
        _init = true;
    }

    /// <summary>
    /// Rebuilds the normal grid with current missions first, then next missions. Current rows get
    /// both handlers, next rows only the detail handler, so they cannot be claimed from this list.
    /// Indexes normalMission[0] without a length check, so at least one normal MissionInfoModel
    /// must exist.
    /// </summary>
    public void MissionListNormalCreate()
    {
        // Grid初期化...
        foreach (Transform t in MissionListNormal.Grid.transform)
        {
            GameObject.Destroy(t.gameObject);
        }
        MissionListNormal.Grid.transform.DetachChildren();


        //全ミッション一覧情報の取得
        missionListModel = Singleton<DataBase>.Instance.GetModel<MissionListModel>();

        processNormalMissionBubble();

        if (tabSelected == tabType.NormalMission)
        {
            // Level appears only when normal is the selected tab; otherwise the label keeps what
            // the other builder or click wrote.
            DifficultyNumLabel.text = missionListModel.normalMission[0].missionLevel.ToString();

            createCompleteRewardContents(missionListModel.normalMission);
        }

        //ミッションデータが1つ以上あったら
        if (missionListModel.normalMission[0].missionDataList.Length > 0)
        {
            MissionDataList = missionListModel.normalMission[0].missionDataList;
     
            foreach (MissionDataModel item in MissionDataList)
            {
                if (item.condition.status == 2)
                {
                    continue;
                }

                //親のGridにこのオブジェクトを子として登録する。
                GameObject MissionBaseObj = NGUITools.AddChild(MissionListNormal.Grid, MissionListNormal.MissionBase);

                //表示用データの設定
                MissionBaseController missionBaseController = MissionBaseObj.GetComponent<MissionBaseController>();
                
                //見受け取りミッションの仕分け
                missionBaseController.onGetButtonClicked += OnNormalItemGetClicked;

                //詳細ボタンクリック時の処理
                missionBaseController.onMissionBaseClicked += OnMissionDetailClicked;

                missionBaseController.CurrentLevel = missionListModel.normalMission[0].missionLevel;
                missionBaseController.Init(item);
            }

            if (MissionListNormal.Grid != null && MissionListNormal.Grid.GetComponent<UIGrid>() != null)
            {
                MissionListNormal.Grid.GetComponent<UIGrid>().repositionNow = true;
            }

            // Next missions are appended after the current ones in the same grid, so they appear
            // below them once UIGrid repositions.
            MissionNextDataList = missionListModel.normalMission[0].nextMissionDataList;
            foreach (MissionDataModel item in MissionNextDataList)
            {
                if (item.condition.status == 2)
                {
                    continue;
                }

                //親のGridにこのオブジェクトを子として登録する。
                GameObject MissionBaseObj = NGUITools.AddChild(MissionListNormal.Grid, MissionListNormal.MissionBase);

                //表示用データの設定
                MissionBaseController missionBaseController = MissionBaseObj.GetComponent<MissionBaseController>();

                // Next rows get CurrentLevel too, which lets OnMissionDetailClicked show the
                // locked text when the player's level is below the mission's.
                missionBaseController.CurrentLevel = missionListModel.normalMission[0].missionLevel;

                //詳細ボタンクリック時の処理
                missionBaseController.onMissionBaseClicked += OnMissionDetailClicked;

                missionBaseController.Init(item);
            }
            if (MissionListNormal.Grid != null)
            {
                MissionListNormal.Grid.GetComponent<UIGrid>().repositionNow = true;

                GameObject panelObj = MissionListNormal.Grid.transform.parent.gameObject;
                if(panelObj != null)
                {
                    SpringPanel panel = panelObj.GetComponent<SpringPanel>();
                   
                    Vector3 defaultPos = panel.target;
                    Vector3 returnPos = new Vector3(40, 0, defaultPos.z);
                    SpringPanel.Begin(panelObj, returnPos, panel.strength);
                }
            }


            //矢印のスクロールバーの表示判定
            if (MissionDataList.Length + MissionNextDataList.Length >= 4)
            {
                MissionListNormal.ScrollBar.SetActive(true);
            }
            else
            {
                MissionListNormal.ScrollBar.SetActive(false);
            }
        }
        else
        {
            MissionListNormal.ScrollBar.SetActive(false);
        }

        _init = true;
    }

    /// <summary>
    /// Mirrors the normal builder for the event list, with an early return when no event exists.
    /// Current rows can be claimed through OnEventItemGetClicked; next rows only open details. The
    /// panel spring-back runs after the scroll bar check instead of inside the data branch.
    /// </summary>
    public void MissionEventListCreate()
    {
        // Grid初期化...
        foreach (Transform t in MissionListEvent.Grid.transform)
        {
            GameObject.Destroy(t.gameObject);
        }
        MissionListEvent.Grid.transform.DetachChildren();


        //全ミッション一覧情報の取得
        missionListModel = Singleton<DataBase>.Instance.GetModel<MissionListModel>();

        processEventMissionBubble();

        if (missionListModel.eventMission.Length == 0)
        {
            // Early return skips the scroll bar and grid reset, so with no event the event grid is
            // just emptied above.
            return;
        }

        if (tabSelected == tabType.EventMission)
        {
            DifficultyNumLabel.text = missionListModel.eventMission[0].missionLevel.ToString();

            createCompleteRewardContents(missionListModel.eventMission);
        }

        //ミッションデータが1つ以上あったら
        if (missionListModel.eventMission[0].missionDataList.Length > 0)
        {
            MissionDataList = missionListModel.eventMission[0].missionDataList;
            foreach (MissionDataModel item in MissionDataList)
            {
                if (item.condition.status == 2)
                {
                    continue;
                }

                //親のGridにこのオブジェクトを子として登録する。
                GameObject MissionBaseObj = NGUITools.AddChild(MissionListEvent.Grid, MissionListEvent.MissionBase);

                //表示用データの設定
                MissionBaseController missionBaseController = MissionBaseObj.GetComponent<MissionBaseController>();
                
                //見受け取りミッションの仕分け
                missionBaseController.onGetButtonClicked += OnEventItemGetClicked;

                //詳細ボタンクリック時の処理
                missionBaseController.onMissionBaseClicked += OnMissionDetailClicked;

                missionBaseController.CurrentLevel = missionListModel.eventMission[0].missionLevel;
                missionBaseController.Init(item);
            }


            if (MissionListEvent.Grid != null && MissionListEvent.Grid.GetComponent<UIGrid>() != null)
            {
                MissionListEvent.Grid.GetComponent<UIGrid>().repositionNow = true;
            }

            MissionNextDataList = missionListModel.eventMission[0].nextMissionDataList;
            foreach (MissionDataModel item in MissionNextDataList)
            {
                if (item.condition.status == 2)
                {
                    continue;
                }

                //親のGridにこのオブジェクトを子として登録する。
                GameObject MissionBaseObj = NGUITools.AddChild(MissionListEvent.Grid, MissionListEvent.MissionBase);

                //表示用データの設定
                MissionBaseController missionBaseController = MissionBaseObj.GetComponent<MissionBaseController>();

                missionBaseController.CurrentLevel = missionListModel.eventMission[0].missionLevel;

                //詳細ボタンクリック時の処理
                missionBaseController.onMissionBaseClicked += OnMissionDetailClicked;

                missionBaseController.Init(item);
            }


            //矢印のスクロールバーの表示判定
            if (MissionDataList.Length + MissionNextDataList.Length >= 4)
            {
                MissionListEvent.ScrollBar.SetActive(true);
            }
            else
            {
                MissionListEvent.ScrollBar.SetActive(false);
            }
        }
        else
        {
            MissionListEvent.ScrollBar.SetActive(false);
        }


        //ミッションの作成が終了したのでGridを更新
        if (MissionListEvent.Grid != null)
        {
            MissionListEvent.Grid.GetComponent<UIGrid>().repositionNow = true;


            GameObject panelObj = MissionListEvent.Grid.transform.parent.gameObject;
            if(panelObj != null)
            {
                SpringPanel panel = panelObj.GetComponent<SpringPanel>();
               
                Vector3 defaultPos = panel.target;
                Vector3 returnPos = new Vector3(40, 0, defaultPos.z);
                SpringPanel.Begin(panelObj, returnPos, panel.strength);
            }
        }

        _init = true;
    }

    /// <summary>
    /// Uses only element [0] of the info array and of its compRewardList. The panel is hidden when
    /// the array is null or empty or has no rewards.
    /// </summary>
    private void createCompleteRewardContents(MissionInfoModel[] missionInfoDataList)
    {
        if (missionInfoDataList != null && missionInfoDataList.Length > 0 && missionInfoDataList[0].compRewardList.Length > 0)
        {
            var missionInfoData = missionInfoDataList[0];

            //コンプリート報酬アイテムの取得
            var compRewardItem = missionInfoData.compRewardList[0];
            CompleteReward.ItemNameLabel.text = compRewardItem.itemName;
            // Reward count is inserted as a string into the localized format.
            CompleteReward.ItemNumLabel.text = string.Format(Daldatra.Localization.getText("text_mission_104"), compRewardItem.num.ToString());

            //難易度 0 か 他

            if (missionInfoData.missionLevel == 0)
            {
                CompleteReward.DifficultyNum.gameObject.SetActive(false);
            }
            else
            {
                CompleteReward.DifficultyNum.text = string.Format(Daldatra.Localization.getText("text_mission_105"), missionInfoData.missionLevel.ToString());
                CompleteReward.DifficultyNum.gameObject.SetActive(true);
            }



            //クリア総数
            int clearCount = 0;
            foreach(var item in missionInfoData.missionDataList)
            {
                if (item.condition.status == 0)
                {
                    clearCount++;
                }
            }
            CompleteReward.ClearNum.text = string.Format(Daldatra.Localization.getText("text_mission_clear_num"), clearCount.ToString());



            // Icon fields are all set before Init, which uses them to load the reward image.
            ItemIconController icon = CompleteReward.itemIcon.GetComponent<ItemIconController>();
            icon.CategoryId = compRewardItem.rewardType;
            icon.ObjectId = compRewardItem.dataId;
            icon.CardImg = compRewardItem.img;
            icon.Init();

            // Activated only when inactive; the else branch hides the panel when there is nothing
            // to show.
            if (!CompleteReward.Contents.activeSelf)
            {
                CompleteReward.Contents.SetActive(true);
            }
        }
        else
        {
            CompleteReward.Contents.SetActive(false);
        }
    }

    /// <summary>
    /// Leaves this page for the history page with a loading effect; nothing on this screen is reset
    /// first.
    /// </summary>
    private void OnReceiveHistoryButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage("mission_history_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new MissionHistoryPagePretask(), null);
    }
    /// <summary>
    /// Switches to daily without rebuilding rows; it recolors the tabs, moves the arrow, toggles
    /// grids, reloads the shared data arrays and refreshes the empty marker and reward panel.
    /// Recoloring the event tab is skipped when it is hidden.
    /// </summary>
    private void OnDailyButtonClicked()
    {
        LeftButton.DailyButton.GetComponentInChildren<UISprite>().color = Color.gray;
        LeftButton.DailyButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
        
        LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.white;
        LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
        if (LeftButton.EventButton.activeSelf)
        {
            LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.white;
            LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
        }

        tabSelected = tabType.DailyMission;

        iTween.MoveTo(ArrowBg, iTween.Hash("y", 125, "islocal", true, "time", 0.5f));

        SubTitleLabel.text = string.Format(Daldatra.Localization.getText("text_daily_mission_55"));
        DifficultyNumLabel.text = "-";
        MissionListDaily.Contents.SetActive(true);
        MissionListNormal.Contents.SetActive(false);
        MissionListEvent.Contents.SetActive(false);

        // Cleared first so a missing daily MissionInfoModel leaves it null and the check below
        // shows the empty marker.
        MissionDataList = null;
        if (missionListModel.dailyMission.Length > 0)
        {
            MissionDataList = missionListModel.dailyMission[0].missionDataList;
            MissionNextDataList = missionListModel.dailyMission[0].nextMissionDataList;
        }
        TitleLabel.text = string.Format(Daldatra.Localization.getText("text_daily_mission_56"));
        // Marker depends on the array length, including rows hidden for status 2, so a list of
        // only received missions still hides the marker.
        if (MissionDataList != null && MissionDataList.Length > 0)
        {
            Mahoujin.SetActive(false);
        }
        else
        {
            Mahoujin.SetActive(true);
        }

        createCompleteRewardContents(missionListModel.dailyMission);
    }
    /// <summary>
    /// Switches to the normal tab; indexes normalMission[0] directly, so at least one normal
    /// MissionInfoModel is required here as in the builder.
    /// </summary>
    private void OnNormalButtonClicked()
    {
        LeftButton.DailyButton.GetComponentInChildren<UISprite>().color = Color.white;
        LeftButton.DailyButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
        
        LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.gray;
        LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
        if (LeftButton.EventButton.activeSelf)
        {
            LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.white;
            LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
        }

        tabSelected = tabType.NormalMission;

        iTween.MoveTo(ArrowBg, iTween.Hash("y", 50, "islocal", true, "time", 0.5f));

        SubTitleLabel.text = string.Format(Daldatra.Localization.getText("text_mission_106"));
        MissionListDaily.Contents.SetActive(false);
        MissionListNormal.Contents.SetActive(true);
        MissionListEvent.Contents.SetActive(false);

        DifficultyNumLabel.text = string.Format("{0}", missionListModel.normalMission[0].missionLevel);
        MissionDataList = missionListModel.normalMission[0].missionDataList;
        MissionNextDataList = missionListModel.normalMission[0].nextMissionDataList;

        TitleLabel.text = string.Format(Daldatra.Localization.getText("text_daily_mission_57"));
        // MissionDataList is assumed non-null here, unlike the daily and event handlers which
        // check for null.
        if (MissionDataList.Length > 0)
        {
            Mahoujin.SetActive(false);
        }
        else
        {
            Mahoujin.SetActive(true);
        }

        createCompleteRewardContents(missionListModel.normalMission);
    }
    /// <summary>
    /// Switches to the event tab. Title, subtitle and level start from empty or "-" defaults and
    /// are replaced only when an event exists, so a missing event leaves those defaults and shows
    /// the empty marker.
    /// </summary>
    private void OnEventButtonClicked()
    {
        LeftButton.DailyButton.GetComponentInChildren<UISprite>().color = Color.white;
        LeftButton.DailyButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
        
        LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.gray;
        LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
        
        LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.white;
        LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;

        tabSelected = tabType.EventMission;

        iTween.MoveTo(ArrowBg, iTween.Hash("y", -25, "islocal", true, "time", 0.5f));

        MissionListDaily.Contents.SetActive(false);
        MissionListNormal.Contents.SetActive(false);
        MissionListEvent.Contents.SetActive(true);

        MissionDataList = null;

        TitleLabel.text = string.Format(Daldatra.Localization.getText("text_daily_mission_58"));
        SubTitleLabel.text = string.Empty;

        DifficultyNumLabel.text = "-";
        if (missionListModel.eventMission.Length > 0)
        {
            // Formatted with endDate and then immediately replaced by dispDate on the following
            // assignment, so only dispDate is shown.
            SubTitleLabel.text = string.Format(Daldatra.Localization.getText("text_mission_109"), missionListModel.eventMission[0].endDate);
            DifficultyNumLabel.text = string.Format("{0}", missionListModel.eventMission[0].missionLevel);

            // ミッションリストはdispDateを優先して使って良いとのこと
            SubTitleLabel.text = missionListModel.eventMission[0].dispDate;
            MissionDataList = missionListModel.eventMission[0].missionDataList;
            MissionNextDataList = missionListModel.eventMission[0].nextMissionDataList;
        }


        if (MissionDataList != null && MissionDataList.Length > 0)
        {
            Mahoujin.SetActive(false);
        }
        else
        {
            Mahoujin.SetActive(true);
        }

        createCompleteRewardContents(missionListModel.eventMission);
    }

    /// <summary>
    /// Opens the popup for a tapped row with only the OK button. When the player's level is below
    /// the mission's level it shows a locked message naming the first reward; otherwise the
    /// description with line-break tags turned into newlines. An empty description leaves
    /// ExplainLabel with its previous text. Input is then limited to the popup layer.
    /// </summary>
    public void OnMissionDetailClicked(GameObject sender)
    {
        MissionBaseController mb = sender.GetComponent<MissionBaseController>();
        MissionDataModel MissionData = mb.Model;

        //PopupWindow.Contents の呼び出し
        PopupWindow.Contents.SetActive(true);

        PopupWindow.OkButton.SetActive(true);
        PopupWindow.PresentBoxButton.SetActive(false);
        PopupWindow.ReturnButton.SetActive(false);

        PopupWindow.Title.text = string.Format("{0}", MissionData.missionMst.missionName);

        string DescriptionText = MissionData.missionMst.missionName;
        if (!string.IsNullOrEmpty(MissionData.missionMst.description))
        {
            if (mb.CurrentLevel < MissionData.missionMst.missionLevel)
            {
                // Reads rewardList[0], so this path needs at least one reward on the mission.
                PopupWindow.ExplainLabel.text = string.Format(Daldatra.Localization.getText("text_mission_110"), mb.CurrentLevel, MissionData.rewardList[0].itemName, MissionData.rewardList[0].num);
            }
            else
            {
                DescriptionText = MissionData.missionMst.description;
                // Three tag spellings are replaced in turn; "a<br/>b" becomes "a", a newline and
                // "b".
                DescriptionText = DescriptionText.Replace("<br>", System.Environment.NewLine).Replace("<br/>", System.Environment.NewLine).Replace("<br />", System.Environment.NewLine);
                PopupWindow.ExplainLabel.text = DescriptionText;
            }
        }

        #region native button system
        // Registers the device back key to behave like OK while the popup is open.
        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnOkButtonClicked);
        #endregion

        //ボタン操作禁止にする
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;

        //フッターメニューにタッチイベントが入らないように
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Claims one daily reward. Input is locked before the request, and the response callback shows
    /// the result popup, removes the row and lowers the bubble count. Status 101 shows the server
    /// message with Return and PresentBox buttons. Any reply then limits input to the popup layer;
    /// other failure statuses get no popup from this code.
    /// </summary>
    public void OnDailyItemGetClicked(GameObject sender)
    {
        //ボタン操作禁止にする
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Nothing");
        //フッターメニューにタッチイベントが入らないように
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);


        MissionBaseController mb = sender.GetComponent<MissionBaseController>();
        MissionDataModel MissionData = mb.Model;

        int MissionId = MissionData.missionMst.missionId;
        // Mission id is appended as a query parameter; the daily endpoint differs from the normal
        // and event ones.
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MissionDataRes>(
            "/mission/receive_daily_reward?mission_id=" + MissionId,
            delegate(MissionDataRes res) {

                //NetUIErrコントローラの削除時のコールバックメソッドを更新する
                setCallBackWhenNetUIErrorClosed();



                if (res.header.IsSuccess())
                {
                    // Counted before the tapped row is destroyed below, so the row just claimed is
                    // still included; 5 children keeps the bar, 4 hides it.
                    if (MissionListDaily.Grid.transform.childCount > 4)
                    {
                        MissionListDaily.ScrollBar.SetActive(true);
                    }
                    else
                    {
                        MissionListDaily.ScrollBar.SetActive(false);
                    }

                    // Stored so OnOkButtonClicked can react to isLevelUp or isComplete when the
                    // popup closes.
                    MissionRewardReceive = res.rewardReceiveData;

                    //PopupWindow.Contents の呼び出し
                    PopupWindow.Contents.SetActive(true);

                    PopupWindow.OkButton.SetActive(true);
                    PopupWindow.PresentBoxButton.SetActive(false);
                    PopupWindow.ReturnButton.SetActive(false);

                    PopupWindow.Title.text = string.Format("{0}", MissionData.missionMst.missionName);

                    string ExplainString = string.Empty;
                    // isComplete picks a different text; both read missionRewardReceivedList[0],
                    // so the server must return at least one received item.
                    if (MissionRewardReceive.isComplete)
                    {
                        ExplainString = string.Format(Daldatra.Localization.getText("text_daily_mission_59") ,
                                             MissionRewardReceive.missionRewardReceivedList[0].itemName,
                                             MissionRewardReceive.missionRewardReceivedList[0].num );
                    }
                    else
                    {
                        ExplainString = string.Format(Daldatra.Localization.getText("text_daily_mission_60") ,
                                             MissionRewardReceive.missionRewardReceivedList[0].itemName,
                                             MissionRewardReceive.missionRewardReceivedList[0].num );
                    }
                    PopupWindow.ExplainLabel.text = ExplainString;

                    // Only the tapped row is removed; the model is not changed here, so the next
                    // rebuild shows it again unless the data was refetched.
                    GameObject.Destroy(sender);

                    GameObject panelObj = MissionListDaily.Grid.transform.parent.gameObject;
                    if(panelObj != null)
                    {
                        SpringPanel panel = panelObj.GetComponent<SpringPanel>();
                       
                        Vector3 defaultPos = panel.target;
                        Vector3 returnPos = new Vector3(40, 0, defaultPos.z);
                        SpringPanel.Begin(panelObj, returnPos, panel.strength);
                    }




                    // Bubble count is parsed from the label itself; "3" becomes "2" and the bubble
                    // hides at "0". A label clamped to "99" keeps counting down from 99.
                    LeftButton.DailyButtonBubbleLabel.text = (Convert.ToInt32(LeftButton.DailyButtonBubbleLabel.text) - 1).ToString();
                    if (LeftButton.DailyButtonBubbleLabel.text == "0")
                    {
                        LeftButton.DailyButtonBubble.SetActive(false);
                    }
                }
                else if (res.header.status == 101)
                {
                    //PopupWindow.Contents の呼び出し
                    PopupWindow.Contents.SetActive(true);

                    PopupWindow.OkButton.SetActive(false);
                    PopupWindow.PresentBoxButton.SetActive(true);
                    PopupWindow.ReturnButton.SetActive(true);

                    PopupWindow.Title.text = string.Format(Daldatra.Localization.getText("text_daily_mission_61"));

                    PopupWindow.ExplainLabel.text = res.header.errorMessage;
                }
                //ボタン操作禁止を取り消す
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            });

        Singleton<BasicConnectionUtility>.Instance.StartConnection(api,null,PageSwitchManager.Effect.None);
    }
    
    /// <summary>
    /// Same flow as the daily claim against the normal endpoint, with a level-based result text. It
    /// also registers the back key to OK after any reply, including failures with no popup.
    /// </summary>
    public void OnNormalItemGetClicked(GameObject sender)
    {
        //ボタン操作禁止にする
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Nothing");
        //フッターメニューにタッチイベントが入らないように
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);


        MissionBaseController mb = sender.GetComponent<MissionBaseController>();
        MissionDataModel MissionData = mb.Model;

        int MissionId = MissionData.missionMst.missionId;
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MissionDataRes>(
            "/mission/receive_reward?mission_id=" + MissionId,
            delegate(MissionDataRes res) {

                //NetUIErrコントローラの削除時のコールバックメソッドを更新する
                setCallBackWhenNetUIErrorClosed();



                if (res.header.IsSuccess())
                {
                    // Same pre-destroy child count check as the daily claim, applied to the normal
                    // grid.
                    if (MissionListNormal.Grid.transform.childCount > 4)
                    {
                        MissionListNormal.ScrollBar.SetActive(true);
                    }
                    else
                    {
                        MissionListNormal.ScrollBar.SetActive(false);
                    }

                    MissionRewardReceive = res.rewardReceiveData;

                    //PopupWindow.Contents の呼び出し
                    PopupWindow.Contents.SetActive(true);

                    PopupWindow.OkButton.SetActive(true);
                    PopupWindow.PresentBoxButton.SetActive(false);
                    PopupWindow.ReturnButton.SetActive(false);

                    PopupWindow.Title.text = string.Format("{0}", MissionData.missionMst.missionName);
                    // Shows the mission's own level, the first received item's name and its count.
                    PopupWindow.ExplainLabel.text = string.Format(Daldatra.Localization.getText("text_mission_111"), 
                        MissionData.missionMst.missionLevel, 
                        MissionRewardReceive.missionRewardReceivedList[0].itemName,
                        MissionRewardReceive.missionRewardReceivedList[0].num );

                    GameObject.Destroy(sender);

                    GameObject panelObj = MissionListNormal.Grid.transform.parent.gameObject;
                    if(panelObj != null)
                    {
                        SpringPanel panel = panelObj.GetComponent<SpringPanel>();
                       
                        Vector3 defaultPos = panel.target;
                        Vector3 returnPos = new Vector3(40, 0, defaultPos.z);
                        SpringPanel.Begin(panelObj, returnPos, panel.strength);
                    }




                    // Same parse-and-decrement on the normal bubble; "1" becomes "0" and hides it.
                    LeftButton.NormalButtonBubbleLabel.text = (Convert.ToInt32(LeftButton.NormalButtonBubbleLabel.text) - 1).ToString();
                    if (LeftButton.NormalButtonBubbleLabel.text == "0")
                    {
                        LeftButton.NormalButtonBubble.SetActive(false);
                    }
                }
                else if (res.header.status == 101)
                {
                    //PopupWindow.Contents の呼び出し
                    PopupWindow.Contents.SetActive(true);

                    PopupWindow.OkButton.SetActive(false);
                    PopupWindow.PresentBoxButton.SetActive(true);
                    PopupWindow.ReturnButton.SetActive(true);

                    PopupWindow.Title.text = string.Format(Daldatra.Localization.getText("text_mission_112"));

                    PopupWindow.ExplainLabel.text = res.header.errorMessage;
                }

                #region native button system
                // Registered on every reply, so the back key calls OnOkButtonClicked even when no
                // popup was opened.
                RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnOkButtonClicked);
                #endregion

                //ボタン操作禁止を取り消す
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            });

        Singleton<BasicConnectionUtility>.Instance.StartConnection(api,null,PageSwitchManager.Effect.None);


    }

    /// <summary>
    /// Event variant of the single claim; its URL carries both the event id and the mission id
    /// taken from the tapped row's master data.
    /// </summary>
    public void OnEventItemGetClicked(GameObject sender)
    {
        //ボタン操作禁止にする
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Nothing");
        //フッターメニューにタッチイベントが入らないように
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);


        MissionBaseController mb = sender.GetComponent<MissionBaseController>();
        MissionDataModel MissionData = mb.Model;

        // Event id comes from the mission master, not from eventMission[0], so each row claims
        // against its own event.
        int EventId = MissionData.missionMst.eventId;
        int MissionId = MissionData.missionMst.missionId;
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MissionDataRes>(
            "/mission/receive_event_reward?event_id=" + EventId + "&mission_id=" + MissionId,
            delegate(MissionDataRes res) {

                //NetUIErrコントローラの削除時のコールバックメソッドを更新する
                setCallBackWhenNetUIErrorClosed();



                if (res.header.IsSuccess())
                {
                    if (MissionListEvent.Grid.transform.childCount > 4)
                    {
                        MissionListEvent.ScrollBar.SetActive(true);
                    }
                    else
                    {
                        MissionListEvent.ScrollBar.SetActive(false);
                    }

                    MissionRewardReceive = res.rewardReceiveData;

                    //PopupWindow.Contents の呼び出し
                    PopupWindow.Contents.SetActive(true);

                    PopupWindow.OkButton.SetActive(true);
                    PopupWindow.PresentBoxButton.SetActive(false);
                    PopupWindow.ReturnButton.SetActive(false);

                    PopupWindow.Title.text = string.Format("{0}", MissionData.missionMst.missionName);
                    PopupWindow.ExplainLabel.text = string.Format(Daldatra.Localization.getText("text_mission_113"),
                                                                        MissionData.missionMst.missionLevel,
                                                                        MissionRewardReceive.missionRewardReceivedList[0].itemName,
                                                                        MissionRewardReceive.missionRewardReceivedList[0].num );

                    GameObject.Destroy(sender);

                    GameObject panelObj = MissionListEvent.Grid.transform.parent.gameObject;
                    if(panelObj != null)
                    {
                        SpringPanel panel = panelObj.GetComponent<SpringPanel>();
                       
                        Vector3 defaultPos = panel.target;
                        Vector3 returnPos = new Vector3(40, 0, defaultPos.z);
                        SpringPanel.Begin(panelObj, returnPos, panel.strength);
                    }



                    // Same bubble decrement as the other tabs, applied to the event bubble.
                    LeftButton.EventButtonBubbleLabel.text = (Convert.ToInt32(LeftButton.EventButtonBubbleLabel.text) - 1).ToString();
                    if (LeftButton.EventButtonBubbleLabel.text == "0")
                    {
                        LeftButton.EventButtonBubble.SetActive(false);
                    }
                }
                else if (res.header.status == 101)
                {
                    //PopupWindow.Contents の呼び出し
                    PopupWindow.Contents.SetActive(true);

                    PopupWindow.OkButton.SetActive(false);
                    PopupWindow.PresentBoxButton.SetActive(true);
                    PopupWindow.ReturnButton.SetActive(true);

                    PopupWindow.Title.text = string.Format(Daldatra.Localization.getText("text_mission_114"));

                    PopupWindow.ExplainLabel.text = res.header.errorMessage;
                }
                #region native button system
                RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnOkButtonClicked);
                #endregion

                //ボタン操作禁止を取り消す
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            });

        Singleton<BasicConnectionUtility>.Instance.StartConnection(api,null,PageSwitchManager.Effect.None);
    }



    //一括受け取りボタンがクリックされたときのコールバックメソッド
    public void OnAllReceiveButtonClicked()
    {
        //ボタン操作禁止にする
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Nothing");
        //フッターメニューにタッチイベントが入らないように
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);


        // Picks the bulk endpoint from tabSelected; the daily and normal URLs carry no parameters,
        // and the event URL carries the first event's id.
        string url = string.Empty;
        
        if (tabSelected == tabType.EventMission)
        {
            // With no event data nothing is sent; a local popup explains it and only the popup
            // layer is left receiving input before returning.
            if (missionListModel.eventMission.Length == 0)
            {
                //PopupWindow.Contents の呼び出し
                PopupWindow.Contents.SetActive(true);

                PopupWindow.OkButton.SetActive(true);
                PopupWindow.PresentBoxButton.SetActive(false);
                PopupWindow.ReturnButton.SetActive(false);

                PopupWindow.Title.text = string.Format(Daldatra.Localization.getText("text_mission_115"));
                PopupWindow.ExplainLabel.text = Daldatra.Localization.getText("text_mission_116");

                //ボタン操作禁止を取り消す
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;

                return;
            }
            int EventId = missionListModel.eventMission[0].eventId;
            url = "/mission/receive_event_reward?event_id=" + EventId;
        }
        else if (tabSelected == tabType.NormalMission)
        {
            url = "/mission/receive_reward";
        }
        else if (tabSelected == tabType.DailyMission)
        {
            url = "/mission/receive_daily_reward";
        }

        // Success shows a summary popup. If the server reports a lump receive without a level-up,
        // the selected tab's status 1 missions are set to 2 locally, the model is stored back and
        // that tab's grid is rebuilt, which drops the received rows. Level-up and complete results
        // are left for OnOkButtonClicked to handle by refetching.
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MissionDataRes>(
            url,
            delegate(MissionDataRes res) {

                //NetUIErrコントローラの削除時のコールバックメソッドを更新する
                setCallBackWhenNetUIErrorClosed();
                
                if (res.header.IsSuccess())
                {
                    MissionRewardReceive = res.rewardReceiveData;

                    //PopupWindow.Contents の呼び出し
                    PopupWindow.Contents.SetActive(true);

                    PopupWindow.OkButton.SetActive(true);
                    PopupWindow.PresentBoxButton.SetActive(false);
                    PopupWindow.ReturnButton.SetActive(false);

                    PopupWindow.Title.text = Daldatra.Localization.getText("text_mission_117");

                    string ExplainString = string.Empty;
                    if (MissionRewardReceive.isComplete)
                    {
                        // Complete result shows a fixed text without listing items, so
                        // missionRewardReceivedList is not read on this branch.
                        ExplainString = Daldatra.Localization.getText("text_mission_118");
                    }
                    else
                    {
                        ExplainString = string.Format(Daldatra.Localization.getText("text_mission_119"), 
                                          MissionRewardReceive.missionRewardReceivedList[0].itemName,
                                          MissionRewardReceive.missionRewardReceivedList[0].num );

                        // Level-up is excluded because OnOkButtonClicked refetches the whole model
                        // in that case, replacing any local edit.
                        if (MissionRewardReceive.isLumpGet && !MissionRewardReceive.isLevelUp)
                        {
                            MissionDataModel[] tempMissionData = null;
                            if (tabSelected == tabType.EventMission)
                            {
                                tempMissionData = missionListModel.eventMission[0].missionDataList;
                            }
                            else if (tabSelected == tabType.NormalMission)
                            {
                                tempMissionData = missionListModel.normalMission[0].missionDataList;
                            }
                            else if (tabSelected == tabType.DailyMission)
                            {
                                tempMissionData = missionListModel.dailyMission[0].missionDataList;
                            }

                            if (tempMissionData != null)
                            {
                                foreach (var then in tempMissionData)
                                {
                                    // Only status 1 becomes 2; statuses 0 and 2 are left as they
                                    // are, so the clear count in the reward panel is unaffected.
                                    if (then.condition.status == 1)
                                    {
                                        then.condition.status = 2;
                                    }
                                }

                                if (tabSelected == tabType.EventMission)
                                {
                                    missionListModel.eventMission[0].missionDataList = tempMissionData;
                                    // Stored before rebuilding because each builder re-reads the
                                    // model from the DataBase singleton.
                                    Singleton<DataBase>.Instance.SetModel(missionListModel);
                                    MissionEventListCreate();
                                }
                                else if (tabSelected == tabType.NormalMission)
                                {
                                    missionListModel.normalMission[0].missionDataList = tempMissionData;
                                    Singleton<DataBase>.Instance.SetModel(missionListModel);
                                    MissionListNormalCreate();
                                }
                                else if (tabSelected == tabType.DailyMission)
                                {
                                    missionListModel.dailyMission[0].missionDataList = tempMissionData;
                                    Singleton<DataBase>.Instance.SetModel(missionListModel);
                                    MissionDailyListCreate();
                                }
                            }
                        }
                    }
                    PopupWindow.ExplainLabel.text = ExplainString;
                }
                else if (res.header.status == 101)
                {
                    //PopupWindow.Contents の呼び出し
                    PopupWindow.Contents.SetActive(true);

                    PopupWindow.OkButton.SetActive(false);
                    PopupWindow.PresentBoxButton.SetActive(true);
                    PopupWindow.ReturnButton.SetActive(true);

                    PopupWindow.Title.text = string.Format(Daldatra.Localization.getText("text_mission_120"));

                    PopupWindow.ExplainLabel.text = res.header.errorMessage;
                }

                #region native button system
                RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnOkButtonClicked);
                #endregion

                // Input stays limited to the popup layer until a popup button restores the default
                // layer.
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            });

        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
    }

    //NetUIErrコントローラの削除時のコールバックメソッドを変更するメソッド
    private void setCallBackWhenNetUIErrorClosed() {

        // Lookup is done once and cached in netUIErrController for later calls.
        if (null == netUIErrController) {
            netUIErrController = Singleton<PageSwitchManager>.Instance.ErrorUI.GetComponent<NetUIErrorController>();
        }

        // Replaces any previous return callback so closing a network error dialog restores the
        // default input layer and the footer menu, which the request handlers had blocked.
        netUIErrController.SetOnReturn(delegate(){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
        });
    }









    //POPWindowのOKボタンがクリックされたときのコールバックメソッド
    private void OnOkButtonClicked()
    {
        //PopupWindow.Contents の入らなくする
        PopupWindow.Contents.SetActive(false);
        
        //ミッション情報が変更されているので、Gridを再配置要求
        if (MissionListNormal.Grid != null && MissionListNormal.Contents.activeSelf)
        {
            // Closes the popup and repositions whichever grid is visible, since a claim may have
            // destroyed a row. Then one of three paths runs: level-up refetches data and plays the
            // effect, completion refetches data, anything else restores input at once. Both flags
            // on MissionRewardReceive are cleared after use because the field stays set; without
            // that a later detail popup's OK would refetch again.
            MissionListNormal.Grid.GetComponent<UIGrid>().repositionNow = true;
        }
        if (MissionListEvent.Grid != null && MissionListEvent.Contents.activeSelf)
        {
            MissionListEvent.Grid.GetComponent<UIGrid>().repositionNow = true;
        }

        if (MissionListDaily.Grid != null && MissionListDaily.Contents.activeSelf)
        {
            MissionListDaily.Grid.GetComponent<UIGrid>().repositionNow = true;
        }


        //レベルアップしたときは、レベルアップ処理を実行させる
        if (MissionRewardReceive != null && MissionRewardReceive.isLevelUp)
        {
            // Footer stays blocked until the level-up animation ends and the coroutine callback
            // restores it.
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

            LevelUp.SetActive(true);

            // Refetches the full mission top data, stores it and rebuilds only the selected tab's
            // grid; the other grids keep their old rows until the next Init.
            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MissionDataRes>(
                                     "/mission/top",
                                     delegate(MissionDataRes res) {
                
                Singleton<DataBase>.Instance.SetModel(res.topData);

                                 if (tabSelected == tabType.EventMission)
                                 {
                                     MissionEventListCreate();
                                 }
                                 else if (tabSelected == tabType.NormalMission)
                                 {
                                     MissionListNormalCreate();
                                 }
                                 else if (tabSelected == tabType.DailyMission)
                                 {
                                     MissionDailyListCreate();
                                 }

                                 CheckDisplayCompleteBackground();
                                 
                             });

            Singleton<BasicConnectionUtility>.Instance.StartConnection(api,null,PageSwitchManager.Effect.None);
            
            // Coroutine and request run side by side; the animation end, not the reply, decides
            // when input returns.
            StartCoroutine(
                LevelUpPlayCheack(LevelUp.transform.FindChild("LVup").animation, 
                                  () => {
                                        LevelUp.SetActive(false);

                                        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                                        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
                                        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
                                  }
                                 )
                          );

            // Reset so another OK press, or a detail popup's OK, does not run this path again for
            // the same reward.
            MissionRewardReceive.isComplete = false;
            MissionRewardReceive.isLevelUp = false;
        }
        else if (MissionRewardReceive != null && !MissionRewardReceive.isLevelUp && MissionRewardReceive.isComplete)
        {
            // Completion without level-up also refetches; input is restored inside the reply, so
            // the screen stays locked until the data arrives.
            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MissionDataRes>(
                                     "/mission/top",
                                     delegate(MissionDataRes res) {
                
                Singleton<DataBase>.Instance.SetModel(res.topData);
                                 if (tabSelected == tabType.EventMission)
                                 {
                                     MissionEventListCreate();
                                 }
                                 else if (tabSelected == tabType.NormalMission)
                                 {
                                     MissionListNormalCreate();
                                 }
                                 else if (tabSelected == tabType.DailyMission)
                                 {
                                     MissionDailyListCreate();
                                 }
                                 CheckDisplayCompleteBackground();
                                 FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                                 FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
                                 NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
                             });

            Singleton<BasicConnectionUtility>.Instance.StartConnection(api,null,PageSwitchManager.Effect.None);

            MissionRewardReceive.isLevelUp = false;
        }
        else
        {
            // Plain close: no refetch, input and footer restored immediately.
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
    }


    //POPWindowのRETURNボタンがクリックされたときのコールバックメソッド
    private void OnPopupReturnButtonClicked()
    {
        //PopupWindow.Contents の入らなくする
        PopupWindow.Contents.SetActive(false);
        // Return closes the popup and restores default input without any refetch, even after a
        // status 101 reply.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
    }


    //POPWindowのPresentBoxボタン処理がクリックされたときのコールバックメソッド
    private void OnPopupPresentBoxButtonClicked()
    {
        // Restores input before switching, then opens the present box page with a clean load.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);

        Singleton<PageSwitchManager>.Instance.SwitchPage("present_box_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PresentBoxPagePretask(), null);
    }




	// レベルアップ演出再生中チェック。
	private IEnumerator LevelUpPlayCheack(Animation anim, Action action)
	{
		// Checks once per frame; if the animation is not playing at the start, the action runs on
		// the coroutine's first step with no wait.
		while( anim.isPlaying )
		{
			yield return null;
		}
		
		action();
	}
	
	// 画面下部にプレゼントボックスの受け取り上限到達について表示する。
    private void PresentBoxMaxText()
    {
        // Positions the marquee for the current screen width; with Screen.width 1024 the start x
        // is 480 + 320 = 800 and the end x is -1550 - 320 = -1870.
        Limit.SetActive(true);
        
        var pos = new Vector3(LabelStartPositionRef + (Screen.width - WidhtReference), 0, 0);
        LimitLabel.transform.localPosition = pos;
        labelStartPosition = pos;
        labelEndPosition = LabelEndPositionRef - (Screen.width - WidhtReference);
    }
	
    /// <summary>
    /// Moves the label left by speed times frame time and snaps it back to the start once its local
    /// x reaches the end, giving an endless loop.
    /// </summary>
    private void TextMarquee ()
    {
        LimitLabel.transform.Translate(Vector3.left * Time.deltaTime * speed);
        if (LimitLabel.transform.localPosition.x <= labelEndPosition)
        {
            // Jumps straight back instead of tweening, so the wrap is instant.
            LimitLabel.transform.localPosition = labelStartPosition;
        }
    }






    /// <summary>
    /// Counts status 1 missions across every daily MissionInfoModel, not just the first, and shows
    /// the bubble only when the count is above zero.
    /// </summary>
    private void processDailyMissionBubble()
    {
        int MissionBubbleCount = 0;
        if (missionListModel.dailyMission.Length > 0)
        {
            foreach (MissionInfoModel then in missionListModel.dailyMission)
            {
                foreach (MissionDataModel then2 in then.missionDataList)
                {
                    if (then2.condition.status == 1)
                    {
                        MissionBubbleCount++;
                    }
                }
            }
        }
        if (MissionBubbleCount > 0)
        {
            // Clamped to 1..99 for display, so 150 waiting missions show "99"; later decrements
            // parse this clamped text.
            LeftButton.DailyButtonBubbleLabel.text = Mathf.Clamp(MissionBubbleCount, 1, 99).ToString();
            LeftButton.DailyButtonBubble.SetActive(true);
        }
        else
        {
            LeftButton.DailyButtonBubble.SetActive(false);
        }
    }

    /// <summary>
    /// Same count for normal missions; each MissionInfoModel's missionDataList must be non-null for
    /// the inner loop.
    /// </summary>
    private void processNormalMissionBubble()
    {
        int MissionBubbleCount = 0;
        if (missionListModel.normalMission.Length > 0)
        {
            foreach (MissionInfoModel then in missionListModel.normalMission)
            {
                foreach (MissionDataModel then2 in then.missionDataList)
                {
                    if (then2.condition.status == 1)
                    {
                        MissionBubbleCount++;
                    }
                }
            }
        }
        if (MissionBubbleCount > 0)
        {
            LeftButton.NormalButtonBubbleLabel.text = Mathf.Clamp(MissionBubbleCount, 1, 99).ToString();
            LeftButton.NormalButtonBubble.SetActive(true);
        }
        else
        {
            LeftButton.NormalButtonBubble.SetActive(false);
        }
    }

    /// <summary>
    /// Same count for event missions; with no event the bubble is hidden.
    /// </summary>
    private void processEventMissionBubble()
    {
        int MissionBubbleCount = 0;
        if (missionListModel.eventMission.Length > 0)
        {
            foreach (MissionInfoModel then in missionListModel.eventMission)
            {
                foreach (MissionDataModel then2 in then.missionDataList)
                {
                    if (then2.condition.status == 1)
                    {
                        MissionBubbleCount++;
                    }
                }
            }
        }
        if (MissionBubbleCount > 0)
        {
            LeftButton.EventButtonBubbleLabel.text = Mathf.Clamp(MissionBubbleCount, 1, 99).ToString();
            LeftButton.EventButtonBubble.SetActive(true);
        }
        else
        {
            LeftButton.EventButtonBubble.SetActive(false);
        }
    }
}
