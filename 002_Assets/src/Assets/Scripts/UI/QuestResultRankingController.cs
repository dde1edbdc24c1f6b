/*
 * Fetches the quest's realtime ranking from the server and lists it in three tabs (all, friends,
 * border), with a page-number pager under the list. Awake chooses the server query names from the
 * battle type, then opens the border tab. Each tab switch or page change blocks input and starts a
 * connection. OnReceiveRealtimeRanking stores the response in DataBase and rebuilds the pager.
 * CreateRankingBase and OnTextureSownloadFinished then load the unit icons, fill the current grid
 * and unblock input. IsWork lets OnClick advance only after a list has been built, and IsSkip
 * always returns true.
 */
using UnityEngine;

/// <summary>
/// クエスト完了リザルト画面でのランキング演出を制御する.
/// </summary>
public class QuestResultRankingController : QuestResultStepController
{
    /// <summary>
    /// 全体タブ.
    /// </summary>
    public GameObject TabButtonAll;
    /// <summary>
    /// ランキング対象境界タブ.
    /// </summary>
    public GameObject TabButtonBorder;
    /// <summary>
    /// フレンドタブ.
    /// </summary>
    public GameObject TabButtonFriend;
    /// <summary>
    /// スクロールパネル.
    /// </summary>
    public GameObject ScrollPanel;
    /// <summary>
    /// 表示用全体Grid.
    /// </summary>
    public GameObject GridAll;
    /// <summary>
    /// 表示用フレンドGrid.
    /// </summary>
    public GameObject GridFriend;
    /// <summary>
    /// 表示用境界Grid.
    /// </summary>
    public GameObject GridBorder;

    /// <summary>
    /// ベース.
    /// </summary>
    public GameObject RankingBase;

    /// <summary>
    /// ページャ用の前ページボタン
    /// </summary>
    public GameObject pagerPrevBtn;

    /// <summary>
    /// ページャ用の次ページボタン
    /// </summary>
   public GameObject pagerNextBtn;

   /// <summary>
   /// ページャ用のスクロールパネル
   /// </summary>
   public GameObject pagerScrollPanel;
   /// <summary>
   /// The UIPanel whose clip width SetPager resizes to fit the page buttons, up to 400.
   /// </summary>
   public UIPanel    PagerScrollPanel;

   /// <summary>
    /// ページャ用のGrid
    /// </summary>
   public GameObject pageNumBaseGrid;

   /// <summary>
    /// ページャ
    /// </summary>
   public GameObject pageNumBase;

   /// <summary>
   /// Query name of the active tab. GetRankingPath combines it with the battle's quest parameters,
   /// so paging keeps requesting the same tab.
   /// </summary>
   private string _currentPagePath;

    /// <summary>
    /// Grid that receives the rows of the current request. It is set by the tab handlers and read
    /// after the download completes.
    /// </summary>
    private GameObject _currentGrid;
    private UserDataModel ownUserData;

    private string _rankingTotalPath;
    private string _rankingFriendPath;
    private string _rankingBorderPath;
    private BattleSelectedModel _battleData;

    /// <summary>
    /// Page count from the last SetPager call. It is the upper bound for OnPageNextBtnClicked.
    /// </summary>
    private int _totalPage = 1;
    private int _currentPage = 1;

    public string enablePagerBtnSpriteName = "btn_sub_on";

    /// <summary>
    /// Starts true in Awake and becomes false only when a list has been built. OnClick can
    /// therefore call GoNext at most once per built list.
    /// </summary>
    private bool IsWork;

    public override void OnClick()
    {
        // Setting IsWork before GoNext ignores repeated clicks until another list finishes
        // building.
        if (!IsWork)
        {
            IsWork = true;
            // 次へ進む
            GoNext();
        }
    }

    /// <summary>
    /// このリザルトをスキップするか.
    /// </summary>
    /// <returns>常にtrue.</returns>
    public override bool IsSkip()
    {
        return true;
    }

    void Awake()
    {
        IsWork = true;
        ownUserData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

        // _battleData is what GetRankingPath reads. The local battleData fetched below comes from
        // the same model and is used only for the switch.
        if(_battleData == null)
        {
            _battleData = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
        }

        RegistUIButton(TabButtonAll, "OnTabAllButtonClicked", UIButtonMessage.Trigger.OnClick);
        RegistUIButton(TabButtonFriend, "OnTabFriendButtonClicked", UIButtonMessage.Trigger.OnClick);
        RegistUIButton(TabButtonBorder, "OnTabBorderButtonClicked", UIButtonMessage.Trigger.OnClick);
        RegistUIButton(pagerPrevBtn, "OnPagePrevBtnClicked", UIButtonMessage.Trigger.OnClick);
        RegistUIButton(pagerNextBtn, "OnPageNextBtnClicked", UIButtonMessage.Trigger.OnClick);
        RegistUIButton(pageNumBase, "OnPageNumBtnClicked", UIButtonMessage.Trigger.OnClick);

        BattleSelectedModel battleData = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();

        // Daily and Competition battles use their own query names. Every other battle type uses
        // the generic ones.
        switch (battleData.battleType)
        {
            case BattleType.Daily:
                // デイリーの場合はそれぞれのクエリを変更する
                _rankingTotalPath     = "get_ranking_total_day_quest";
                _rankingFriendPath    = "get_ranking_friend_day_quest";
                _rankingBorderPath    = "get_ranking_border_day_quest";
                break;
            case BattleType.Competition:
                // 闘技場の場合はそれぞれのクエリを変更する
                _rankingTotalPath     = "get_ranking_total_competition_quest";
                _rankingFriendPath    = "get_ranking_friend_competition_quest";
                _rankingBorderPath    = "get_ranking_border_competition_quest";
                break;
            default:
                _rankingTotalPath     = "get_ranking_total";
                _rankingFriendPath    = "get_ranking_friend";
                _rankingBorderPath    = "get_ranking_border";
                break;

        }

        // The border tab is the one shown first.
        OnTabBorderButtonClicked();
    }

    private void OnTabAllButtonClicked()
    {
        // Blocks all UI input while the request and icon download run. OnTextureSownloadFinished
        // restores it.
        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

        _currentGrid = GridAll;
        _currentPage = 1;
        _currentPagePath = _rankingTotalPath;

        // The loading label stays visible until OnReceiveRealtimeRanking hides it.
        ScrollPanel.transform.FindChild("LabelLoading").gameObject.SetActive(true);
        string path = GetRankingPath();

        // The all and friend tabs ask for page 1 explicitly. The border tab sends the path without
        // a page parameter.
        MsgPackDataAPI data = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(
            path + "&page=1",
            OnReceiveRealtimeRanking );

        // OnReceiveRealtimeRanking handles the response. CreateRankingBase is the completion step
        // that reads the model it stored.
        Singleton<BasicConnectionUtility>.Instance.StartConnection( data, CreateRankingBase, PageSwitchManager.Effect.None );

        // Only the selected grid is shown. CreateRankingBase activates _currentGrid once the data
        // arrives.
        GridFriend.SetActive(false);
        GridBorder.SetActive(false);

        // 表示位置をTOPへ戻す.
        SpringPanel.Begin(ScrollPanel, new Vector3(0, 0, 0), 100f);
    }

    private void OnTabFriendButtonClicked()
    {
        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

        _currentGrid = GridFriend;
        _currentPage = 1;
        _currentPagePath = _rankingFriendPath;

        ScrollPanel.transform.FindChild("LabelLoading").gameObject.SetActive(true);
        string path = GetRankingPath();

        MsgPackDataAPI data = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(
            path + "&page=1",
            OnReceiveRealtimeRanking );

        Singleton<BasicConnectionUtility>.Instance.StartConnection( data, CreateRankingBase, PageSwitchManager.Effect.None );

        GridAll.SetActive(false);
        GridBorder.SetActive(false);

        // 表示位置をTOPへ戻す.
        SpringPanel.Begin(ScrollPanel, new Vector3(0, 0, 0), 100f);
    }

    private void OnTabBorderButtonClicked()
    {
        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

        _currentGrid = GridBorder;
        _currentPage = 1;
        _currentPagePath = _rankingBorderPath;

        ScrollPanel.transform.FindChild("LabelLoading").gameObject.SetActive(true);
        string path = GetRankingPath();

        MsgPackDataAPI data = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(
            path,
            OnReceiveRealtimeRanking );

        Singleton<BasicConnectionUtility>.Instance.StartConnection( data, CreateRankingBase, PageSwitchManager.Effect.None );

        GridAll.SetActive(false);
        GridFriend.SetActive(false);

        // 表示位置をTOPへ戻す.
        SpringPanel.Begin(ScrollPanel, new Vector3(0, 0, 0), 100f);
    }

    /// <summary>
    /// On failure the loading label is still hidden, but no model is stored and the pager is not
    /// rebuilt.
    /// </summary>
    private void OnReceiveRealtimeRanking( RealtimeRankingRes res )
    {
        ScrollPanel.transform.FindChild("LabelLoading").gameObject.SetActive(false);

        if( res.header.IsSuccess() )
        {
            // ランキングモデルをデータベースに格納
            Singleton<DataBase>.Instance.SetModel<RealtimeRankingModel>( res.realtimeRanking );

            // 表示位置をTOPへ戻す.
            SpringPanel.Begin(ScrollPanel, new Vector3(0, 0, 0), 100f);

            // ページャをセットする.
            SetPager(res.realtimeRanking.totalCount);
        }
    }

    /// <summary>
    /// ランキング取得通信完了後の処理
    /// </summary>
    private void CreateRankingBase()
    {
        // リストクリア
        if(_currentGrid.transform.childCount > 0) {
            foreach(Transform child in _currentGrid.transform) {
                Destroy(child.gameObject);
            }
        }
        _currentGrid.SetActive(true);

        RealtimeRankingModel realtimeRankingData = Singleton<DataBase>.Instance.GetModel<RealtimeRankingModel>();

        // 全体ランキング：リストの数だけベースを作成
        foreach( RankingListModel ranker in realtimeRankingData.rankingList )
        {
            // Icon file name is the ranker's unitImg plus ".png", loaded from the "unit/icon"
            // folder.
            string file_path = ranker.unitImg + ".png";
            BackgroundLoader.AddTexture("unit/icon", file_path, false);
        }
        BackgroundLoader.StartLoad(OnTextureSownloadFinished);
    }

    /// <summary>
    /// Builds one RankingBase row per ranker in the current grid. It marks the player's own row
    /// with the "bg_myscore" background, repositions the grid, then clears IsWork and reopens input
    /// on the 2D popup and default layers.
    /// </summary>
    private void OnTextureSownloadFinished()
    {
        RealtimeRankingModel realtimeRankingData = Singleton<DataBase>.Instance.GetModel<RealtimeRankingModel>();

        // 全体ランキング：リストの数だけベースを作成
        foreach( RankingListModel ranker in realtimeRankingData.rankingList )
        {
            GameObject tmp = NGUITools.AddChild(_currentGrid, RankingBase);
            RankingUnitBaseController tmp_controller = tmp.GetComponent<RankingUnitBaseController>();
            tmp_controller.rankerData = ranker;
            tmp_controller.Init();
            // The own row is matched by comparing uid with the UserDataModel cached in Awake.
            if (ownUserData.uid == tmp_controller.rankerData.uid)
            {
                // 自分のキャラがランキングにあった場合、背景を変えて分かりやすくする
                UISprite bg = tmp.transform.FindChild("SpriteBg").GetComponent<UISprite>();
                bg.spriteName = "bg_myscore";
            }
        }

        // repositionNow makes UIGrid lay the new children out again.
        _currentGrid.GetComponent<UIGrid>().repositionNow = true;

        // ワークフラグセット
        IsWork = false;

        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask =  (1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// ページボタンの初期化およびセット
    /// </summary>
    /// <param name="totalCount"></param>
    private void SetPager(int totalCount)
    {
        // 名前が Button の物以外破棄
       if(pageNumBaseGrid.transform.childCount > 0) {
           // Children named "Button" are kept. Every other child from an earlier call is destroyed
           // before new page buttons are added.
           foreach(Transform child in pageNumBaseGrid.transform) {
               if(child.name == "Button") {
                    continue;
               }
               GameObject.Destroy(child.gameObject);
           }
       }

       // pageBttonの生成
       int maxPage = Mathf.FloorToInt(totalCount / 20);
       maxPage = maxPage > 0 ? maxPage + 1 : 1;
       _totalPage = maxPage;

       for(int i = 0; i < maxPage; i++)
       {
           GameObject tmp         = NGUITools.AddChild(pageNumBaseGrid, pageNumBase);
           UILabel    numberLabel = tmp.transform.FindChild("Label").GetComponent<UILabel>();

           numberLabel.text = (i + 1).ToString();

           // Only the button for the current page gets enablePagerBtnSpriteName as its background.
           if(_currentPage == i + 1)
           {
               UISprite buttonBg = tmp.transform.FindChild("Background").GetComponent<UISprite>();
               buttonBg.spriteName = enablePagerBtnSpriteName;
           }

           tmp.SetActive(true);
       }

       var grid = pageNumBaseGrid.GetComponent<UIGrid>();
       // ページボタントータル幅の算出
       float cellWitdh = grid.cellWidth;
       // Visible pager width is the number of buttons times cellWidth, capped at 400. For example,
       // 3 pages at cellWidth 80 give 240, while 6 pages at 80 give 400.
       float totalPageNumScrollWidth = (maxPage * cellWitdh) >= 400 ? 400 : maxPage * cellWitdh;

       // スクロールパネルの領域を設定
       PagerScrollPanel.clipRange = new Vector4(
           PagerScrollPanel.clipRange.x,
           PagerScrollPanel.clipRange.y,
           totalPageNumScrollWidth,
           PagerScrollPanel.clipRange.w);

       // ボタン数が少ないものでもpagerNumが画面中央に位置するように調整する
       float buttonWidth = pageNumBase.GetComponent<BoxCollider>().size.x;
       // Below the cap, the grid starts half the visible width left of centre, shifted by half a
       // button. For example, width 240 gives x = -120 + buttonWidth/2. At the cap it starts at
       // -200, half of 400.
       if(totalPageNumScrollWidth < 400)
       {
           grid.transform.localPosition = new Vector3((-totalPageNumScrollWidth / 2) + (buttonWidth / 2), pageNumBaseGrid.transform.localPosition.y, pageNumBaseGrid.transform.localPosition.z);
       }
       else
       {
           grid.transform.localPosition = new Vector3((-200) + (buttonWidth / 2), pageNumBaseGrid.transform.localPosition.y, pageNumBaseGrid.transform.localPosition.z);
       }

        grid.repositionNow = true;
    }

    /// <summary>
    /// Stays on the current tab, moves back one page and starts the same request, response and
    /// build sequence as a tab switch. Nothing happens on page 1.
    /// </summary>
    private void OnPagePrevBtnClicked()
    {
        // 現在のページを -1
        if(_currentPage > 1)
        {
            int setPage = _currentPage - 1;
            _currentPage = setPage;
            string path = GetRankingPath() + "&page=" + setPage.ToString();

            resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

            MsgPackDataAPI data = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(
                path,
                OnReceiveRealtimeRanking );

            Singleton<BasicConnectionUtility>.Instance.StartConnection( data, CreateRankingBase, PageSwitchManager.Effect.None );
        }
    }

    private void OnPageNextBtnClicked()
    {
        // Moves forward only while below _totalPage, the count from the last SetPager.
        if(_currentPage < _totalPage)
        {
            int setPage = _currentPage + 1;
            _currentPage = setPage;
            string path = GetRankingPath() + "&page=" + setPage.ToString();

            resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

            MsgPackDataAPI data = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(
                path,
                OnReceiveRealtimeRanking );

            Singleton<BasicConnectionUtility>.Instance.StartConnection( data, CreateRankingBase, PageSwitchManager.Effect.None );
        }
    }

    /// <summary>
    /// The clicked button's label holds the page number SetPager wrote, so int.Parse reads back i +
    /// 1. Clicking the page already shown does nothing.
    /// </summary>
    private void OnPageNumBtnClicked(GameObject sender)
    {
        string pageLabel = sender.transform.FindChild("Label").GetComponent<UILabel>().text;
        int selectedPage = int.Parse(pageLabel);
        int setPage;

        if(_currentPage != selectedPage)
        {
            setPage = selectedPage;
            _currentPage = setPage;

            string path = GetRankingPath() + "&page=" + setPage.ToString();
            resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

            MsgPackDataAPI data = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(
                path,
                OnReceiveRealtimeRanking );
            Singleton<BasicConnectionUtility>.Instance.StartConnection( data, CreateRankingBase, PageSwitchManager.Effect.None );
        }

    }

    /// <summary>
    /// Builds the request path for the active tab from _currentPagePath and the battle's ids. Daily
    /// battles send day_quest_id and day_quest_difficulty, Competition battles send only
    /// competition_quest_id, and others send quest_id and quest_step_id. Callers append
    /// "&amp;page=N" as needed.
    /// </summary>
    private string GetRankingPath()
    {
        string path = string.Empty;
        switch( _battleData.battleType )
        {
            case BattleType.Daily:
                path = "/realtime_ranking/" + _currentPagePath + "?day_quest_id=" + _battleData.questId + "&day_quest_difficulty=" + _battleData.questStepId;
                break;
            case BattleType.Competition:
                path = "/realtime_ranking/" + _currentPagePath + "?competition_quest_id=" + _battleData.questId;
                break;
            default:
                path = "/realtime_ranking/" + _currentPagePath + "?quest_id=" + _battleData.questId +"&quest_step_id=" + + _battleData.questStepId;
                break;
        }

        return path;
    }
}
