/*
 * Plays the event, tower and arena pages through a PlayerSession and checks the screen text, the
 * requests sent and the models left behind. Most tests start at home through QuestTests.AtHome,
 * often by way of AtEventTop, and dispose the session when done. The battle tests step the battle
 * with BattleTests.PlayUntil, PassTime or Host.Step until a named object or field appears. One
 * arena test rewrites the default data into a temporary directory that it deletes afterwards.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests
{
    /// <summary>
    /// The caller owns the returned session and must dispose it.
    /// </summary>
    static PlayerSession AtEventTop()
    {
        PlayerSession session = QuestTests.AtHome();
        session.Tap("EventButton");
        return session;
    }

    [Fact]
    public void ArenaListsSkipEmptyPlayerSlots()
    {
        // A uid of 0 marks the empty slot that the visible-item lookup skips.
        PvpBattleDataModel[] list = new[] { 100003, 0, 100004 }.Select(uid =>
        {
            var row = ScriptableObject.CreateInstance<PvpBattleDataModel>();
            row.userData = ScriptableObject.CreateInstance<UserDataModel>();
            row.userData.uid = uid;
            return row;
        }).ToArray();

        // Visible index 1 maps to the third row because the uid-0 row is skipped; index 2 runs
        // past the two visible rows and -1 comes before the first, so both give null.
        Assert.Equal(100003, PvpRivalListModel.GetVisibleItem(list, 0).userData.uid);
        Assert.Equal(100004, PvpRivalListModel.GetVisibleItem(list, 1).userData.uid);
        Assert.Null(PvpRivalListModel.GetVisibleItem(list, 2));
        Assert.Null(PvpRivalListModel.GetVisibleItem(list, -1));
    }

    [Fact]
    public void EventTopShowsDailyCompetitionAndJointBanners()
    {
        using (var session = AtEventTop())
        {
            // Screen lists pages as "page <path>" and labels as quoted text, so these checks match
            // substrings.
            Assert.Contains("page main_scene/events/event_quest_top_page", session.Screen);
            Assert.Contains("\"Gold Cave\"", session.Screen);
            Assert.Contains("\"Endless Road\"", session.Screen);
            Assert.Contains("\"Titan Hunt\"", session.Screen);
            Assert.Contains("\"Next reward at 2000m\"", session.Screen);
            // The joint quest data is requested as soon as the event top opens.
            Assert.Contains("/joint/get_joint_quest", session.Requests());
        }
    }

    [Fact]
    public void DailyQuestDetailGoesToHelpersOrAsksForApAndAWinShowsTheClearReward()
    {
        using (var session = AtEventTop())
        {
            session.Tap("DailyBannerInfo(Clone)");
            Assert.Contains("page main_scene/events/daily_quest_detail_page", session.Screen);
            Assert.Contains("\"Level 3\"", session.Screen);

            // Banner 2 needs more AP than the player has, so it shows a prompt that is dismissed
            // with No before banner 1 is tried.
            session.TapAt("BannerInfo(Clone)", 2);
            Assert.Contains("\"Not enough AP\"", session.Screen);
            session.Tap("EnergyWindow/NoButton");

            session.TapAt("BannerInfo(Clone)", 1);
            Assert.Contains("page main_scene/friend_select_page", session.Screen);
            // TapAt index 1 chose the quest with step 2, and that choice is recorded for the
            // battle.
            BattleSelectedModel selected = BattleSelectedModel.Get();
            Assert.Equal(BattleType.Daily, selected.battleType);
            Assert.Equal(2, selected.questStepId);
            Assert.Contains("/day_quest/search_partners", session.Requests());

            // Winning the daily battle shows its clear reward back on the event top.
            session.Tap("FriendSelectBase(Clone)");
            session.Tap("StartButton");
            // Plays to the wave break, waits a second before tapping it, then plays on to the
            // result page.
            BattleTests.PlayUntil(session, "wave_interval(Clone)");
            session.PassTime(1f);
            session.Tap("wave_interval(Clone)");
            BattleTests.PlayUntil(session, "quest_result_page");
            // Taps through the result screens, confirming any OK dialog, until the back button
            // appears; the cap of 30 rounds stops a stuck result page from looping forever.
            for (int i = 0; i < 30 && session.Player.Find("Result/BackButton") == null; i++)
            {
                session.Player.Tap(session.Player.Find("Confirm/OKButton") != null ? "Confirm/OKButton" : "quest_result_page");
                session.Wait(1.2f);
            }
            session.Tap("Result/BackButton");
            session.Tap("DailyQuestDetailPageController/BackBtn");
            // The expected text carries its full object path, so the check also pins the popup
            // where the reward message is shown.
            Assert.Contains("\"You cleared Gold Cave! Reward: Gold x1000\"  (main_scene/events/event_quest_top_page/EventQuestTopPageController/Popup/Message)", session.Screen);
        }
    }

    [Fact]
    public void CompetitionDetailShowsTheRankingChargesAGateKeyAndGoes()
    {
        using (var session = AtEventTop())
        {
            session.Tap("CompetitionBannerInfo(Clone)");
            Assert.Contains("page main_scene/events/event_quest_detail_page", session.Screen);
            Assert.Contains("\"5000m\"", session.Screen);
            Assert.Contains("\"14 place\"", session.Screen);
            Assert.Contains("\"Kai\"  (main_scene/events/event_quest_detail_page/EventQuestCompetitionDetailPageController/RankingBase/Row3/Name)", session.Screen);

            // The ranking page opens over the detail page; returning must close it and set the
            // detail camera's event mask to the default layer alone, so taps reach the detail page
            // again.
            session.Tap("RankingBtn");
            Assert.Contains("\"Mira\"  (main_scene/events/event_quest_ranking_page/EventQuestFriendRankingPageController/RankingGrid/event_quest_ranking_row(Clone)/Name)", session.Screen);
            Assert.Contains("\"Fire Stone x 3\"", session.Screen);
            session.Tap("ReturnButton");
            Assert.DoesNotContain("event_quest_ranking_page", session.Screen);
            Assert.Equal(1 << Config.LAYER_DEFAULT, session.Player.Find("EventQuestCompetitionDetailPageController/NGUICamera").GetComponent<UICamera>().eventReceiverMask.value);

            // Charging goes through a confirm popup (Btns1) and then a result popup (Btns2).
            session.Tap("ChargeGateKeyBtn");
            session.Tap("ConfirmPopup/Btns1/OkBtn");
            Assert.Contains("\"Gate keys charged\"", session.Screen);
            session.Tap("ConfirmPopup/Btns2/ReturnBtn");

            session.Tap("GoBtn");
            Assert.Contains("page main_scene/friend_select_page", session.Screen);
            Assert.Equal(BattleType.Competition, BattleSelectedModel.Get().battleType);
            // Both the charge and the partner search must have reached the server before the
            // friend select page.
            Assert.Contains("/competition/charge_gate_key", session.Requests());
            Assert.Contains("/competition/search_partners", session.Requests());
        }
    }

    [Fact]
    public void ACompetitionRunGoesOnUntilThePartyFallsThenSendsTheDistanceAndShowsTheRanking()
    {
        using (var session = AtEventTop())
        {
            // Taps the banner, Go, a helper and Start in that order to enter the run.
            foreach (string button in new[] { "CompetitionBannerInfo(Clone)", "GoBtn", "FriendSelectBase(Clone)", "StartButton" })
                session.Tap(button);
            Assert.Contains("\"NEXT 1 place\"  (battle_scene/battle_page/UI/NextFriendUserInfo/rankingLabel)", session.Screen);
            // Plays with a limit of 300 until the continue prompt shows that the party has fallen.
            BattleTests.PlayUntil(session, "ContinueButton", 300);
            // The label ends in "m"; e.g. "1250m" gives "1250", which must then appear as
            // "competitionDistance":1250, in the result body.
            string distance = UnitPlay.Label(session, "UI/spModeCountLabel").TrimEnd('m');
            Assert.True(int.Parse(distance) > 0);

            session.Tap("GiveUpButton");
            // The trailing comma makes the number match exactly, so 125 would not pass for 1250.
            Assert.Contains("\"competitionDistance\":" + distance + ",", session.LastBody("/competition/battle_result"));
            // Taps the result page up to 10 times until the ranking rows are built.
            for (int i = 0; i < 10 && session.Player.Find("Ranking/rankingGrid/result_ranking_base(Clone)") == null; i++)
            {
                session.Player.Tap("quest_result_page");
                session.Wait(1.2f);
            }
            Assert.Contains("\"Distance [ffd11b]1250[-]m\"", session.Screen);
            Assert.Contains("\"Mira\"", session.Screen);
            // "#2" picks the second clone of the same name; that row shows rank 14 and must carry
            // the own-rank icon.
            Assert.Contains("\"14\"  (battle_scene/battle_scene_pages/quest_result_page/Ranking/rankingGrid/result_ranking_base(Clone)#2/RankNum)", session.Screen);
            Assert.NotNull(session.Player.Find("result_ranking_base(Clone)#2/OwnRankIcon"));
        }
    }

    [Fact]
    public void JointDetailAndPartnerSelectTakeTwoPartiesIntoBattle()
    {
        using (var session = AtEventTop())
        {
            session.Tap("JointBannerInfo(Clone)");
            Assert.Contains("page main_scene/events/event_quest_joint_detail_page", session.Screen);
            Assert.Contains("\"Titan Hunt\"", session.Screen);
            Assert.Contains("\"Mira\"  (main_scene/events/event_quest_joint_detail_page/EventQuestJointDetailPageController/RankingBase/Row1/Name)", session.Screen);

            session.Tap("GoBtn");
            Assert.Contains("page main_scene/events/event_quest_partner_select_page", session.Screen);
            // Each partner choice is confirmed in its own popup; after two choices a confirm popup
            // lists both parties.
            session.TapAt("PartnerSelectBase(Clone)", 0);
            Assert.Contains("\"Sera the Knight\"", session.Screen);
            session.Tap("SelectPartyPopup/OkBtn");
            session.TapAt("PartnerSelectBase(Clone)", 1);
            session.Tap("SelectPartyPopup/OkBtn");
            Assert.Contains("\"Kai\"  (main_scene/events/event_quest_partner_select_page/EventQuestPartnerSelectPageController/ConfirmPartyPopup/Party2Name)", session.Screen);

            session.Tap("ConfirmPartyPopup/OkBtn");
            Assert.Contains("/joint/get_battle_data", session.Requests());
            BattleSelectedModel selected = BattleSelectedModel.Get();
            // Partner index 0 becomes joint party 1 and index 1 becomes party 2.
            Assert.Equal(100002, selected.jointPartnerParty1.userData.uid);
            Assert.Equal(100003, selected.jointPartnerParty2.userData.uid);
            // After 2 seconds the battle holds three own units plus one from each partner party;
            // sorting the friend types makes the check independent of unit order.
            session.PassTime(2);
            Assert.Equal(new[] { FriendType.None, FriendType.None, FriendType.None, FriendType.FromParty1, FriendType.FromParty2 },
                BattleTests.Battle.players.Select(u => u.unitContext.initialParameter.friendType).OrderBy(t => t));
        }
    }

    [Fact]
    public void TowerChoosesTowerAndStageThenStartsTheBattle()
    {
        using (var session = QuestTests.AtHome())
        {
            session.Tap("TowerButton");
            Assert.Contains("\"Tower of Embers\"  (", session.Screen);
            session.Tap("TowerBase(Clone)/TowerRewardButton");
            Assert.Contains("\"Tower of Embers (Hard)\"", session.Screen);
            session.Tap("RewardBase(Clone)/RewardCloseButton");

            // Starting a tower asks for confirmation before the stage panel opens.
            session.Tap("TowerBase(Clone)/TowerStartButton");
            session.Tap("SelectPopupWindow/YesButton");
            Assert.Contains("\"3\"  (main_scene/tower_pages/tower_page/TowerPageController/StagePanel/Stage3/icon_lock/Label)", session.Screen);
            session.Tap("RankingButton");
            Assert.Contains("\"Mira\"", session.Screen);
            session.Tap("RankingWindow/CloseButton");

            session.Tap("Stage3");
            Assert.Contains("\"Stage 3\"", session.Screen);
            session.Tap("BattleWindow/StartButton");
            Assert.Contains("page main_scene/party_select_page", session.Screen);
            session.Wait(2);
            session.Tap("PartySelectPageController/StartButton");
            // The party select start loads the battle scene and sends the chosen tower id when the
            // tower is selected.
            Assert.Equal("battle_scene", Application.loadedLevelName);
            Assert.Contains("tower_mst_id=1", session.LastQuery("/tower/set_tower_selection"));
            Assert.Contains("/tower/get_battle_data", session.Requests());
        }
    }

    [Fact]
    public void TowerHardStageAsksForAp()
    {
        using (var session = QuestTests.AtHome())
        {
            session.Tap("TowerButton");
            session.Tap("TowerBase(Clone)/TowerStartButton");
            session.Tap("SelectPopupWindow/YesButton");
            // The difficulty button switches to Hard, whose stage 1 needs AP the player lacks, so
            // the AP prompt appears and the tower page stays.
            session.Tap("DifficultyButton");
            Assert.Contains("\"Hard\"", session.Screen);
            session.Tap("Stage1");
            session.Tap("BattleWindow/StartButton");
            Assert.Contains("\"Not enough AP\"", session.Screen);
            Assert.Contains("page main_scene/tower_pages/tower_page", session.Screen);
        }
    }

    // A player without arena keys: battling an opponent offers to charge the keys instead.
    private static string NoKeys(string file)
    {
        // Rewrites every pvpKey field, whatever the spacing after its colon and whatever its
        // value, to 0 in the default data text.
        return System.Text.RegularExpressions.Regex.Replace(PlayerSession.DefaultDataText(file), "\"pvpKey\": *\\d+", "\"pvpKey\": 0");
    }

    [Fact]
    public void ArenaListsOpponentsRankingRewardsChargesKeysAndRematches()
    {
        // Both the user data and the arena page data get zero keys so that they agree; DataWith
        // returns a data directory that the test deletes at the end.
        string data = PlayerSession.DataWith(("user.json", NoKeys("user.json")), ("pvp/get_all_pages.json", NoKeys("pvp/get_all_pages.json")));
        using (var session = new PlayerSession(data))
        {
            // This session starts at the login screen rather than at home.
            session.Tap("LoginButton");
            session.Tap("ArenaButton");
            Assert.Contains("page main_scene/pvp_pages/pvp_pages_match", session.Screen);
            Assert.Contains("\"Rook\"", session.Screen);

            // With no keys, battle start opens the refill window instead of the versus page, and
            // no charge request is sent until the player agrees.
            session.Tap("PvpBattleList(Clone)/BattleStartButton");
            Assert.Contains("\"Refill your keys for 10 stones? You have 12000 stones.\"  (main_scene/pvp_pages/pvp_pages_match/PvpMainPageController/RefillWindow/Body)", session.Screen);
            Assert.DoesNotContain("/pvp/charge_pvp_key", session.Requests());
            session.Tap("RefillWindow/RightOkButton");
            Assert.Contains("\"Keys charged\"  (main_scene/pvp_pages/pvp_pages_match/PvpMainPageController/RefillWindow/Title)", session.Screen);
            Assert.Contains("/pvp/charge_pvp_key", session.Requests());
            Assert.Contains("\"Keys full\"  (main_scene/pvp_pages/pvp_pages_match/PvpMainPageController/GateKey/TimeCount)", session.Screen);
            // Charging keys does not start the battle by itself.
            Assert.DoesNotContain("pvp_pages_versus", session.Screen);
            session.Tap("RefillWindow/CenterReturnButton");
            Assert.DoesNotContain("RefillWindow", session.Screen);

            session.Tap("RankingButton");
            Assert.Contains("\"Ranking\"", session.Screen);
            Assert.Contains("\"Mira\"", session.Screen);
            session.Tap("RewardButton");
            Assert.Contains("\"Summon Stone x 50\"", session.Screen);
            session.Tap("TopRightButton");
            Assert.Contains("\"Achievements\"", session.Screen);

            // The rematch is confirmed in the reload window and brings a new opponent list.
            session.Tap("BattleButton");
            session.Tap("TopRightButton");
            session.Tap("ReloadWindow/RightOkButton");
            Assert.Contains("\"Vale\"", session.Screen);
            Assert.Contains("/pvp/rematch", session.Requests());
        }
        System.IO.Directory.Delete(data, true);
    }

    [Fact]
    public void ArenaVersusShowsBothPartiesAndStartsTheBattle()
    {
        using (var session = QuestTests.AtHome())
        {
            session.Tap("ArenaButton");
            session.Tap("PvpBattleList(Clone)/BattleStartButton");
            Assert.Contains("page main_scene/pvp_pages/pvp_pages_versus", session.Screen);
            Assert.Contains("\"Kai\"  (main_scene/pvp_pages/pvp_pages_versus/PvpVersusPageController/EnemyName)", session.Screen);
            // The enemy party is laid out in the same Party_Grid/Unit_n slot paths the party edit
            // page uses.
            Assert.Contains("/Enemy/Party_Grid/Unit_3/Unit_Sprite_BG/Status/Name)", session.Screen);

            session.Wait(2);
            session.Tap("PvpVersusPageController/StartButton");
            Assert.Equal("battle_scene", Application.loadedLevelName);
            // The chosen opponent's uid is kept for the battle.
            Assert.Equal(100003, BattleSelectedModel.Get().enemyUid);
            Assert.Contains("/pvp/get_battle_data", session.Requests());

            // the rival Mira's ultra skill poisons everyone, Gale's then weighs the rivals down until the next field takes its place
            BattleTests.PlayUntil(session, "0104_Healer_Mira(Clone)");
            BattleUnit gale = BattleTests.Unit("Gale"), mira = BattleTests.Unit("Mira");
            mira.gameObject.AddComponent<UnrivaledStatus>();   // the rival outlasts the fields
            // Keeps the rival's starting mass to compare with the gravity field's doubling and
            // with its undoing later.
            float mass = mira.rigidbody2D.mass;
            // Steps the host one frame at a time for up to 30 seconds of battle time until the
            // stage's active field has the wanted type, then asserts it, so the test fails if that
            // field never comes.
            void Lay(BattleUnit unit, System.Type field)
            {
                // ultra skills play one at a time, so the unit may wait for others' first
                for (float t = 0; t < 30f && BattleTests.Battle.stage.field?.GetType() != field; t += Player.FrameTime)
                {
                    if (unit.brain.mode != BattleUnitMode.UltraSkill)
                        unit.unitContext.parameter.ultraSkillPower = 1f;    // the gauge full (till its ultra skill starts, else AUTO plays it again)
                    Host.Step(Player.FrameTime);
                }
                Assert.IsType(field, BattleTests.Battle.stage.field);
            }
            Lay(mira, typeof(PoisonField));
            int hp = gale.unitContext.parameter.hp;
            session.PassTime(1.1f);
            Assert.True(gale.unitContext.parameter.hp <= hp - 33);     // 3% of 1100 a second
            // The own unit's gravity field replaces the poison and doubles the rival's mass.
            Lay(gale, typeof(GravityForceField));
            Assert.Equal(2 * mass, mira.rigidbody2D.mass);
            // A new poison field replaces gravity and the rival's mass returns to its start value,
            // so a replaced field undoes its effect.
            Lay(mira, typeof(PoisonField));
            Assert.Equal(mass, mira.rigidbody2D.mass);
            // both sides' AUTO with every gauge full: one ultra skill at a time, and the battle runs to its result
            foreach (BattleUnit unit in BattleTests.Battle.all)
                unit.unitContext.parameter.ultraSkillPower = 1f;
            // Reaching the result page within a limit of 120 shows that the battle still ends with
            // every gauge full.
            BattleTests.PlayUntil(session, "quest_result_page", 120f);
        }
    }

    [Fact]
    public void ArenaShowsARivalsPartiesAndChangesAUnitOfOwnParties()
    {
        using (var session = QuestTests.AtHome())
        {
            session.Tap("ArenaButton");
            // Tapping the list row itself, not its battle button, opens the rival's party detail.
            session.Tap("PvpBattleList(Clone)");
            Assert.Contains("page main_scene/pvp_pages/pvp_party_detail_page", session.Screen);
            Assert.Contains("\"Kai\"  (main_scene/pvp_pages/pvp_party_detail_page/PvpPartyDetailPageController/EnemyName)", session.Screen);
            Assert.Contains("/Attack/Units/Unit_Sprite_BG_2/Status/Name)", session.Screen);

            session.Tap("PvpPartyDetailPageController/ReturnButton");
            session.Tap("FormationButton");
            Assert.Contains("page main_scene/pvp_pages/pvp_party_edit_page", session.Screen);
            Assert.Contains("/Defense/Party_Grid/Unit_1/Unit_Sprite_BG/Status/Name)", session.Screen);
            // The change button of attack slot 2 opens the unit list; picking Unit4 returns to the
            // edit page with that unit shown in slot 2.
            session.Tap("Attack/Party_Grid/Unit_2/Unit_Sprite_BG/Change/ChangeButton");
            Assert.Contains("page main_scene/unit_top_page", session.Screen);
            session.Tap("Grid/Unit4");
            Assert.Contains("\"[8CCE15]Mira[-]\"  (main_scene/pvp_pages/pvp_party_edit_page/PvpPartyEditPageController/Panel/Grid/Attack/Party_Grid/Unit_2/Unit_Sprite_BG/Status/Name)", session.Screen);
            // After the slot tap both parties are saved; the attack query lists the new unit id in
            // the second position.
            session.Tap("Attack/Party_Grid/Unit_1/Unit_Sprite_BG");
            Assert.Equal("party_data_id=101&unit_data_ids=10001,10004,10003,10005", session.LastQuery("/pvp/save_attack_party"));
            Assert.Contains("/pvp/save_defense_party", session.Requests());
            Assert.False(PvpPartyEditPageController.needSaveParty);    // saved: a later footer exit saves the normal parties again
        }
    }
}
