/*
 * Starts sessions at the login page and checks each branch of startup: terms, version up,
 * maintenance, the error overlay, the login bonus, home and the footer. Most tests change a single
 * server reply through DataWith. The later tests use small helper types to check the rules those
 * flows rest on: page loading and its history, registered buttons ignoring repeated presses and
 * presses during a page switch, and connection tasks that store models, chain requests and retry.
 * Tests that change shared state, such as the tutorial flag, the resource folders or data files,
 * set it back in a finally block or with RestoreData.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start: login, terms, version up and maintenance, the net error overlay, home, login bonus, footer menu.
public class StartTests
{
    /// <summary>
    /// Matches a whole page line of the screen dump. The trailing newline stops home_page from
    /// matching a line like page main_scene/home_page_x, and the main_scene prefix keeps other
    /// mentions of the name from counting.
    /// </summary>
    static bool Shown(PlayerSession s, string page) => s.Screen.Contains("page main_scene/" + page + "\n");

    // Steps the game (as the player does) until the condition holds.
    static void Until(Func<bool> done)
    {
        // Stops after 900 frames. Each round waits on pending requests with a limit of 5000 and
        // then steps one frame, so a condition that never holds fails at the final assert instead
        // of looping forever.
        for (int i = 0; i < 900 && !done(); i++)
        {
            Host.WaitForRequests(5000);
            Host.Step(Player.FrameTime);
        }
        Assert.True(done());
    }

    /// <summary>
    /// Before any tap, the session has already fetched the user, the English dictionary and texture
    /// atlases, and the login page shows the player's id.
    /// </summary>
    [Fact]
    public void LoginPageOpensAfterLoginAndDownloads()
    {
        using (var session = new PlayerSession())
        {
            Assert.Contains("page main_scene/login_page", session.Screen);
            Assert.Contains("[main_scene/login_page/LoginButton]", session.Screen);
            Assert.Contains("\"5550001\"", session.Screen);
            string[] requests = session.Requests();
            Assert.Contains("/user", requests);
            Assert.Contains("/assets/dictionary/en.json", requests);
            Assert.Contains(requests, r => r.StartsWith("/assets/texture/atlas/"));
        }
    }

    /// <summary>
    /// Logging in switches to home with the footer's quest tab present, and it requests /home.
    /// </summary>
    [Fact]
    public void LoginButtonOpensHomeUnderTheFooter()
    {
        using (var s = new PlayerSession())
        {
            s.Tap("LoginButton");
            Assert.True(Shown(s, "home_page"));
            Assert.False(Shown(s, "login_page"));
            Assert.Contains("FooterButtonGroup/FooterQuest]", s.Screen);
            Assert.Contains("/home", s.Requests());
        }
    }

    [Fact]
    public void NewPlayerGoesToTheTutorialInsteadOfHome()
    {
        // Changing tutorialStep from 79 to 1 in the user reply makes the player a new one. The
        // Replace must match the default file text exactly, or the test runs with the default
        // value.
        string user = PlayerSession.DefaultDataText("user.json").Replace("\"tutorialStep\": 79", "\"tutorialStep\": 1");
        using (var s = new PlayerSession(PlayerSession.DataWith(("user.json", user))))
        {
            try
            {
                s.Tap("LoginButton");
                Assert.True(TutorialManager.inTutorial);
                Assert.False(Shown(s, "home_page"));
            }
            finally
            {
                // inTutorial is static, so it is reset in finally to keep later sessions from
                // starting in the tutorial.
                TutorialManager.inTutorial = false;
            }
        }
    }

    /// <summary>
    /// Runs the same pending-battle reply in two fresh sessions, one for each answer.
    /// </summary>
    [Fact]
    public void PendingBattleAsksToContinueAndContinuingGoesToTheBattleAndDenyingGoesHome()
    {
        string pending = "{\"header\": {\"status\": 0, \"errorMessage\": \"\"}, \"pendingBattle\": {\"pendingBattleId\": 7, \"finishTime\": \"21:00\", \"remainCount\": 2}}";
        string data = PlayerSession.DataWith(("battle/inquire_pending_battle.json", pending));
        using (var s = new PlayerSession(data))
        {
            s.Tap("LoginButton");
            s.Tap("PendingBattlePopupWindow/YesButton");
            // Continuing sends the battle id to can_start_pending_battle before the battle page
            // opens.
            Assert.Equal("pending_battle_id=7", s.LastQuery("/battle/can_start_pending_battle"));
            Assert.Contains("page battle_scene/battle_page", s.Screen);
        }
        using (var s = new PlayerSession(data))
        {
            s.Tap("LoginButton");
            // The prompt is filled from the reply's finish time and remaining count.
            Assert.Contains("\"A battle was left unfinished (until 21:00, 2 left). Continue it?\"", s.Screen);
            s.Tap("PendingBattlePopupWindow/NoButton");
            // Saying no brings a second question, and only a yes to that one sends
            // deny_pending_battle and goes home.
            Assert.Contains("\"Give up the battle?\"", s.Screen);
            s.Tap("PendingBattlePopupWindow/YesButton");
            Assert.Contains("/battle/deny_pending_battle", s.Requests());
            Assert.True(Shown(s, "home_page"));
        }
    }

    [Fact]
    public void SettingsButtonOpensTheSettingsPage()
    {
        using (var s = new PlayerSession())
        {
            s.Tap("SettingsButton");
            Assert.True(Shown(s, "menu_setting_page"));
        }
    }

    [Fact]
    public void TermsAtFirstLaunchRefuseStaysAndAcceptGoesToLoginFromThenOn()
    {
        // With termsAccepted false the session starts as on a first launch, showing the agreement
        // page instead of login.
        using (var s = new PlayerSession(termsAccepted: false))
        {
            Assert.True(Shown(s, "user_agreement_page"));
            Assert.False(Shown(s, "login_page"));
            s.Tap("RefuseButton");
            Assert.Contains("\"You must agree to the terms of use to play.\"", s.Screen);
            s.Tap("PopupReturnButton");
            // Returning from the refusal popup closes it and leaves the agreement page in place.
            Assert.DoesNotContain("AgreementWindow", s.Screen);
            Assert.True(Shown(s, "user_agreement_page"));

            s.Tap("AcceptButton");
            s.Tap("PopupYesButton");
            Assert.True(Shown(s, "login_page"));

            // Restart begins again in the same session; the acceptance is kept, so the agreement
            // page is skipped.
            s.Restart();
            Assert.True(Shown(s, "login_page"));
            Assert.False(Shown(s, "user_agreement_page"));
        }
    }

    [Fact]
    public void NewerAppVersionOpensVersionUpAndOkGoesToTheStore()
    {
        // Turning isNeedUpdate on with a store address shows the version up page instead of login,
        // and OK opens that address.
        string user = PlayerSession.DefaultDataText("user.json").Replace("\"isNeedUpdate\": false, \"storeUrl\": \"\"", "\"isNeedUpdate\": true, \"storeUrl\": \"https://store.example/app\"");
        using (var s = new PlayerSession(PlayerSession.DataWith(("user.json", user))))
        {
            Assert.True(Shown(s, "version_up_page"));
            Assert.False(Shown(s, "login_page"));
            s.Tap("OKButton");
            Assert.Equal("https://store.example/app", Host.LastOpenedUrl);
        }
    }

    [Fact]
    public void MaintenanceAnswerOpensMaintenanceAndReloadLogsInAgain()
    {
        // Swaps the reply header for status 503 and adds a maintenance block, whose message the
        // maintenance page shows.
        string user = PlayerSession.DefaultDataText("user.json").Replace("{\"header\": {\"status\": 0, \"errorMessage\": \"\"},",
            "{\"header\": {\"status\": 503, \"errorMessage\": \"maintenance\"}, \"maintenance\": {\"message\": \"Servers are being updated.\", \"dispStartTime\": \"10:00\", \"dispEndTime\": \"12:30\", \"daldatraApps\": []},");
        string data = PlayerSession.DataWith(("user.json", user));
        using (var s = new PlayerSession(data))
        {
            Assert.True(Shown(s, "maintenance_page"));
            Assert.Contains("\"Servers are being updated.\"", s.Screen);
            // RestoreData puts the default user.json back into this data directory, so the reload
            // that follows logs in normally.
            PlayerSession.RestoreData(data, "user.json");
            s.Tap("ReloadButton");
            Assert.True(Shown(s, "login_page"));
            Assert.False(Shown(s, "maintenance_page"));
        }
    }

    [Fact]
    public void NetErrorOverlayRetriesAndLogsInAgain()
    {
        // A user reply with status 401 makes login fail and shows the error overlay with the
        // login-failure number.
        string data = PlayerSession.DataWith(("user.json", "{\"header\": {\"status\": 401, \"errorMessage\": \"no such user\"}}"));
        using (var s = new PlayerSession(data))
        {
            NetUIErrorController error = s.Player.Find("net_ui/ErrorUI").GetComponent<NetUIErrorController>();
            Assert.Equal(NetUIErrorController.ERROR_LOGIN_FAILURE, error.ErrorNo);
            PlayerSession.RestoreData(data, "user.json");
            s.Tap("ErrorUI/LeftReloginButton");
            Assert.True(Shown(s, "login_page"));
            Assert.Null(s.Player.Find("net_ui/ErrorUI"));

            // With the server stopped, the login request cannot connect, which gives the retry
            // error instead.
            s.Player.Server.Stop();
            s.Tap("LoginButton");
            error = s.Player.Find("net_ui/ErrorUI").GetComponent<NetUIErrorController>();
            Assert.Equal(NetUIErrorController.ERROR_RETRY, error.ErrorNo);
            // the player prints the dialog though the page switch waits on it
            string printed = null;
            // Steps up to 60 frames until NewScreen returns a dump. The page switch is still
            // running at that point, so the dialog is printed while the switch waits on it.
            for (int i = 0; i < 60 && printed == null; i++)
            {
                Host.Step(Player.FrameTime);
                printed = s.Player.NewScreen();
            }
            Assert.True(Singleton<PageSwitchManager>.Instance.IsPageSwitching());
            Assert.Contains("Connection refused", printed);
            Assert.Contains("ErrorUI/LeftRetryButton]", printed);
            // The server restarts on the same port with the same data so that the retry reaches
            // it.
            s.Player.Server.Start(s.Player.Server.Port, data);
            s.Tap("ErrorUI/LeftRetryButton");
            Assert.True(Shown(s, "home_page"));
        }
    }

    [Fact]
    public void HomeShowsUserBannersFieldsAndSerifAndItsShortcutsSwitch()
    {
        using (var s = new PlayerSession())
        {
            s.Tap("LoginButton");
            // The labels keep the color markup around the rank and stamina numbers, so they are
            // matched as written.
            foreach (string text in new[] { "Welcome back, Alto!", "Alto", "Rank:[FFD426]12[-]", ":[FFD426]18[-]/30", "2 new quests" })
                Assert.Contains("\"" + text + "\"", s.Screen);
            // Looks for any playing AudioSource whose clip is the home music.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name == "bgm_home");
            Assert.Contains("BannerGrid/Banner_Button_1]", s.Screen);
            Assert.Contains("BannerGrid/Banner_Button_2]", s.Screen);
            // The home reply leaves two field summaries in the DataBase.
            Assert.Equal(2, Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>().Length);

            s.Tap("home_page/GoQuestButton");
            Assert.True(Shown(s, "area_page"));
            Assert.False(Shown(s, "home_page"));
        }
    }

    [Fact]
    public void HomeShowsTwoExternalBannersFromOneDomain()
    {
        // Both banners are turned into external images on one domain, and both buttons must still
        // appear.
        string banners = PlayerSession.DefaultDataText("info/get_home_banners.json")
            .Replace("\"img\": \"banner_event_1.png\"", "\"externalImgDomain\": \"cdn.example\", \"externalImg\": \"event_1.png\"")
            .Replace("\"img\": \"banner_tower_1.png\"", "\"externalImgDomain\": \"cdn.example\", \"externalImg\": \"tower_1.png\"");
        using (var s = new PlayerSession(PlayerSession.DataWith(("info/get_home_banners.json", banners))))
        {
            s.Tap("LoginButton");
            Assert.Contains("BannerGrid/Banner_Button_1]", s.Screen);
            Assert.Contains("BannerGrid/Banner_Button_2]", s.Screen);
        }
    }

    [Fact]
    public void FrenchDeviceShowsHomeInFrench()
    {
        // With French as the device language, fr.json is loaded and the fixed labels are
        // translated, while the greeting is checked in English.
        using (var s = new PlayerSession(language: SystemLanguage.French))
        {
            s.Tap("LoginButton");
            Assert.Contains("\"Actualités\"  (main_scene/home_page/LabelInfo)", s.Screen);
            Assert.Contains("\"2 nouvelles quêtes\"", s.Screen);
            Assert.Contains("\"Welcome back, Alto!\"", s.Screen);
            Assert.Contains("/assets/dictionary/fr.json", s.Requests());
        }
    }

    [Fact]
    public void LoginBonusShowsTheDaysStampAndOkClosesItThenTheNewsOpen()
    {
        // Today is step 3 of five, with a next bonus at step 4.
        string bonus = "{\"header\": {\"status\": 0, \"errorMessage\": \"\"}, \"loginBonusResult\": {\"processed\": false, " +
            "\"loginBonusToday\": {\"mstId\": 103, \"sheet\": 1, \"step\": 3, \"rewardType\": 4, \"rewardName\": \"Gold\", \"rewardNum\": 500}, " +
            "\"loginBonusNext\": {\"mstId\": 104, \"sheet\": 1, \"step\": 4, \"rewardType\": 3, \"rewardName\": \"Summon stone\", \"rewardNum\": 1}, " +
            "\"loginBonusList\": [{\"mstId\": 101, \"step\": 1, \"rewardType\": 4, \"rewardNum\": 300}, {\"mstId\": 102, \"step\": 2, \"rewardType\": 5, \"rewardNum\": 50}, " +
            "{\"mstId\": 103, \"step\": 3, \"rewardType\": 4, \"rewardNum\": 500}, {\"mstId\": 104, \"step\": 4, \"rewardType\": 3, \"rewardNum\": 1}, " +
            "{\"mstId\": 105, \"step\": 5, \"rewardType\": 6, \"rewardNum\": 2}]}}";
        using (var s = new PlayerSession(PlayerSession.DataWith(("loginbonus/check.json", bonus))))
        {
            s.Tap("LoginButton");
            Assert.True(Shown(s, "login_bonus_list_page"));
            Assert.Contains("\"Today's bonus: Gold x500\"", s.Screen);
            // Today's item has the animated stamp, and the day before has a still one.
            Assert.NotNull(s.Player.Find("Sprite_3_Item/Sprite_Stamp"));
            Assert.NotNull(s.Player.Find("Sprite_2_Item/Sprite_Stamp_nonanim"));

            // Closing the bonus takes two taps: first the screen, then OK.
            s.Tap("TouchScreenButton");
            s.Tap("TouchOKButton");
            Assert.False(Shown(s, "login_bonus_list_page"));
            // Closing marks the model processed and opens the news web view, whose Link2 leads to
            // the gift box page.
            Assert.True(Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>().processed);
            Assert.EndsWith("/info/top/", WebviewLoader.Url);
            s.Tap("Link2");
            Assert.True(Shown(s, "present_box_page"));
        }
    }

    [Fact]
    public void TheLastDaysLoginBonusWithNoNextBonusShowsItsSpecialReward()
    {
        // The reply has no loginBonusNext and adds loginSpecialRewardToday for the last step.
        string bonus = "{\"header\": {\"status\": 0, \"errorMessage\": \"\"}, \"loginBonusResult\": {\"processed\": false, " +
            "\"loginBonusToday\": {\"mstId\": 105, \"sheet\": 1, \"step\": 5, \"rewardType\": 6, \"rewardName\": \"Medal\", \"rewardNum\": 2}, " +
            "\"loginBonusList\": [{\"mstId\": 104, \"step\": 4, \"rewardType\": 3, \"rewardNum\": 1}, {\"mstId\": 105, \"step\": 5, \"rewardType\": 6, \"rewardNum\": 2}], " +
            "\"loginSpecialRewardToday\": [{\"mstId\": 9, \"title\": \"Sheet complete\", \"rewardType\": 3, \"rewardName\": \"Summon stone\", \"rewardNum\": 5}]}}";
        using (var s = new PlayerSession(PlayerSession.DataWith(("loginbonus/check.json", bonus))))
        {
            s.Tap("LoginButton");
            Assert.True(Shown(s, "login_bonus_list_page"));
            // The special label begins with the reward's title and a colon, and the page's
            // animation is running.
            Assert.StartsWith("Sheet complete:", s.Player.Find("Detail/SpecialLabel").GetComponent<UILabel>().text);
            Assert.True(s.Player.Find("login_bonus_list_page").GetComponent<Animation>().isPlaying);
        }
    }

    [Fact]
    public void ABannerLinkingHomeLeavesHomeTappable()
    {
        string banners = "{\"header\": {\"status\": 0, \"errorMessage\": \"\"}, \"homeBanners\": [" +
            "{\"bannerId\": 1, \"img\": \"banner_event_1.png\", \"link\": \"home_page\", \"text\": \"\", \"priority\": 1, \"type\": 0, \"shadow\": 0}]}";
        using (var s = new PlayerSession(PlayerSession.DataWith(("info/get_home_banners.json", banners))))
        {
            s.Tap("LoginButton");
            s.Tap("BannerGrid/Banner_Button_1");
            Assert.True(Shown(s, "home_page"));
            // Tapping a banner that links to home while on home must leave the home camera
            // receiving events on the default layer only, 1 << LAYER_DEFAULT, so home stays
            // tappable.
            Assert.Equal(1 << Config.LAYER_DEFAULT, s.Player.Find("home_page/Camera").GetComponent<UICamera>().eventReceiverMask.value);
        }
    }

    [Fact]
    public void FooterTabsAndSubMenusSwitchToTheirPagesAndTheBackKeyAsksToQuit()
    {
        using (var s = new PlayerSession())
        {
            s.Tap("LoginButton");
            // Escape on home opens the quit window, and Cancel closes it.
            Host.KeyDown(KeyCode.Escape);
            s.Player.Run();
            Assert.Contains("ExitWindow/CancelButton]", s.Screen);
            s.Tap("ExitWindow/CancelButton");
            Assert.DoesNotContain("ExitWindow", s.Screen);

            // Each route lists the footer tab, then the sub-menu button (or null when the tab
            // itself opens the page), then the page expected.
            var routes = new[]
            {
                new[] { "FooterOther", "OtherSound", "menu_setting_page" },
                new[] { "FooterUnit", "UnitList", "unit_top_page" },
                new[] { "FooterHome", null, "home_page" },
            };
            foreach (string[] route in routes)
            {
                // Away from the home page, the footer is opened with OpenButton first.
                if (!Shown(s, "home_page"))
                    s.Tap("OpenButton");
                s.Tap(route[0]);
                // The opened footer menus must not list UnitUnion or OtherItem entries.
                Assert.DoesNotMatch("UnitUnion|OtherItem", s.Screen);
                if (route[1] != null)
                    s.Tap(route[1]);
                Assert.True(Shown(s, route[2]), route[2] + " not shown:\n" + s.Screen);
                // Switching pages from the footer leaves nothing in the page history.
                Assert.Null(PageRoot.PeekHistory());
            }
        }
    }

    // ---- the rules the jobs rest on ----

    class Counter : UIControllerBase
    {
        /// <summary>
        /// Counts calls to Hit, which RegistUIButton binds to the button by method name.
        /// </summary>
        public int hits;
        public void Regist(GameObject button) { RegistUIButton(button, "Hit"); }
        void Hit() { hits++; }
    }

    class FetchTask : ConnectionTask
    {
        /// <summary>
        /// Both fields are filled by callbacks. Home is requested only inside the user callback, so
        /// it stays unset until the user reply has arrived.
        /// </summary>
        public UserDataModel user;
        public HomeDataModel home;

        public override void OnStartConnection()
        {
            GetData<UserRequest, UserDataModel>(m => { user = m; GetData<HomeRequest, HomeDataModel>(h => home = h, true); }, true);
        }
    }

    class MenuTask : ConnectionTask
    {
        public override void OnStartConnection()
        {
            // Passes a null callback; the failing-header test only needs the request to be made.
            GetData<MenuRequest, MenuDataModel>(null, true);
        }
    }

    [Fact]
    public void PageLoaderLoadTypesKeepPersistentPagesAndKeepTheHistory()
    {
        // Writes four minimal page resources into a fresh temp folder and adds it to
        // Host.ResourcesFolders, which gets it removed again in finally.
        string dir = Path.Combine(Path.GetTempPath(), "start-pages-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        foreach (string name in new[] { "t_a", "t_b", "t_c", "t_p" })
            File.WriteAllText(Path.Combine(dir, name + ".txt"), "view " + name + "\n:PageRoot\n");
        Host.ResourcesFolders.Add(dir);
        try
        {
            using (var s = new PlayerSession())
            {
                PageLoader loader = Singleton<PageLoader>.Instance;
                // A page counts as open only when it is loaded and its object is active.
                Func<string, bool> open = page => loader.GetPage(page) != null && loader.GetPage(page).gameObject.activeSelf;
                // History is cleared first so that the later pops see only this test's loads.
                PageRoot.ClearHistory();

                // Load replaces the pages shown, AddLoad shows one beside them, and Reload shows a
                // page again while hiding the rest.
                loader.Load("t_a");
                Assert.True(open("t_a"));
                Assert.False(open("login_page"));
                loader.AddLoad("t_b");
                Assert.True(open("t_a") && open("t_b"));
                loader.Load("t_c");
                Assert.False(open("t_a") || open("t_b"));
                loader.Reload("t_a");
                Assert.True(open("t_a"));
                Assert.False(open("t_c"));

                // After Load t_a, AddLoad t_b, Load t_c and Reload t_a, a pop yields t_c and
                // leaves t_b on top, while PopHistory(true) returns null.
                Assert.Equal("t_c", PageRoot.PopHistory());
                Assert.Equal("t_b", PageRoot.PeekHistory());
                Assert.Null(PageRoot.PopHistory(true));
                loader.Load("t_b");
                Assert.Equal("t_b", PageRoot.PeekHistory());

                // A persistent page survives CleanLoad, kept but hidden, while MustCleanLoad
                // removes it along with the other pages.
                loader.AddPersistentPage("t_p");
                loader.AddLoad("t_p");
                loader.CleanLoad("t_c");
                Assert.Null(loader.GetPage("t_a"));
                Assert.NotNull(loader.GetPage("t_p"));
                Assert.False(open("t_p"));
                loader.MustCleanLoad("t_a");
                Assert.Null(loader.GetPage("t_p"));
                Assert.Null(loader.GetPage("t_c"));

                // After ClearHistory(true), the first Load leaves the history empty, and only the
                // next Load puts t_b on top.
                PageRoot.ClearHistory(true);
                loader.Load("t_b");
                Assert.Null(PageRoot.PeekHistory());
                loader.Load("t_c");
                Assert.Equal("t_b", PageRoot.PeekHistory());
            }
        }
        finally
        {
            Host.ResourcesFolders.Remove(dir);
        }
    }

    [Fact]
    public void RegisteredButtonsIgnoreRepeatedPressesAndPressesDuringAPageSwitch()
    {
        using (var s = new PlayerSession())
        {
            // A Counter with a child button under it is enough for the player to tap
            // counter/button.
            Counter counter = new GameObject("counter").AddComponent<Counter>();
            GameObject button = new GameObject("button");
            button.transform.parent = counter.transform;
            counter.Regist(button);

            // Two taps in a row count once, and after 16 frames a further tap counts again.
            s.Player.Tap("counter/button");
            s.Player.Tap("counter/button");
            Assert.Equal(1, counter.hits);
            for (int i = 0; i < 16; i++)
                Host.Step(Player.FrameTime);
            s.Player.Tap("counter/button");
            Assert.Equal(2, counter.hits);

            // An additional load with the loading effect is still switching one frame later, and
            // taps made during the switch are dropped.
            Singleton<PageSwitchManager>.Instance.SwitchPage("user_agreement_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Additional);
            Host.Step(Player.FrameTime);
            Assert.True(Singleton<PageSwitchManager>.Instance.IsPageSwitching());
            s.Player.Tap("counter/button");
            Assert.Equal(2, counter.hits);
            // Run lets the switch finish, after which taps count again.
            s.Player.Run();
            s.Player.Tap("counter/button");
            Assert.Equal(3, counter.hits);
        }
    }

    [Fact]
    public void PretaskStoresModelsRunsCallbacksAndRetriesADroppedConnection()
    {
        using (var s = new PlayerSession())
        {
            ConnectionTaskManager manager = Singleton<ConnectionTaskManager>.Instance;
            var task = new FetchTask();
            task.OnStartConnection();
            manager.StartConnection(task);
            // Until steps frames until CheckFinish reports Success. The user model the callback
            // received is the same instance the DataBase holds.
            Until(() => manager.CheckFinish() == ConnectionTaskManager.Res.Success);
            Assert.Equal("Alto", task.user.name);
            Assert.Same(task.user, Singleton<DataBase>.Instance.GetModel<UserDataModel>());
            Assert.Equal(12, task.home.rank);

            // With the server stopped, a fresh task ends in the Retry state with a refused message
            // and no user model. After the server restarts, StartRetry runs the task to success.
            s.Player.Server.Stop();
            task = new FetchTask();
            task.OnStartConnection();
            manager.StartConnection(task);
            Until(() => manager.GetState() == ConnectionTaskManager.State.Retry);
            Assert.Contains("refused", manager.GetLastErrorMessage());
            Assert.Null(task.user);
            s.Player.Server.Start(s.Player.Server.Port, PlayerSession.DefaultData);
            manager.StartRetry();
            Until(() => manager.CheckFinish() == ConnectionTaskManager.Res.Success);
            Assert.Equal(12, task.home.rank);
        }
    }

    [Fact]
    public void FailingHeaderOfAPretaskShowsTheErrorAndGoesHome()
    {
        // A menu reply with a nonzero status and a message makes the pretask show the API status
        // error with that message. Once the data is restored, its home button goes home.
        string menu = "{\"header\": {\"status\": 1203, \"errorMessage\": \"Menu closed for now\"}}";
        string data = PlayerSession.DataWith(("menu.json", menu));
        using (var s = new PlayerSession(data))
        {
            Singleton<PageSwitchManager>.Instance.RunPreTask(new MenuTask());
            s.Player.Run();
            NetUIErrorController error = s.Player.Find("net_ui/ErrorUI").GetComponent<NetUIErrorController>();
            Assert.Equal(NetUIErrorController.ERROR_API_STATUS, error.ErrorNo);
            Assert.Contains("\"Menu closed for now\"", s.Screen);
            PlayerSession.RestoreData(data, "menu.json");
            s.Tap("ErrorUI/CenterHomeButton");
            Assert.True(Shown(s, "home_page"));
        }
    }
}
