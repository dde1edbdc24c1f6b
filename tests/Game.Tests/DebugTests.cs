/*
 * Opens the player on debug and sample pages, presses their immediate-mode GUI buttons by caption
 * and checks which page shows, which requests go out and what a cheat component or a ticked field
 * does. TapGui presses through Host and then runs the player so the result is on Screen before the
 * next assertion. Program.AddComponent and Program.SetField do what the editor would, adding a
 * component to or setting a field on an object found by name, and each returns whether it managed
 * to.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Nothing in the game opens the debug screens: the player starts at one (--page), as the editor's test scene would.
public class DebugTests
{
    private static void TapGui(PlayerSession session, string caption)
    {
        Host.TapGui(caption);
        session.Player.Run();
    }

    [Fact]
    public void IndexJumpsToTheSamplesAndTheirButtonsComeBack()
    {
        using (var session = new PlayerSession(page: "index_page"))
        {
            Assert.Contains("gui button: jump to testngui_page", session.Screen);

            TapGui(session, "jump to test3d_page");
            Assert.Contains("page main_scene/test3d_page", session.Screen);
            TapGui(session, "back to index");
            Assert.Contains("page main_scene/index_page", session.Screen);

            TapGui(session, "jump to testngui_page");
            // The sample page's return is a tapped object rather than a GUI button, so Tap is used
            // here.
            session.Tap("testngui_page/ReturnButton");
            Assert.Contains("page main_scene/index_page", session.Screen);
            Assert.DoesNotContain("page main_scene/testngui_page", session.Screen);
        }
    }

    [Fact]
    public void NetSampleFetchesBattleDataBeforeOpeningTheAssetBundleSample()
    {
        using (var session = new PlayerSession(page: "index_page"))
        {
            TapGui(session, "jump to testNet_page");

            TapGui(session, "to asset bundle test");

            // The query must match exactly, quest, step and party ids included.
            Assert.Contains(session.Player.Server.Requests, r => r.Path == "/battle/get_battle_data" && r.Query == "quest_id=10001&quest_step_id=1&party_data_id=141");
            Assert.Contains("page main_scene/testAssetBundle_page", session.Screen);
            // The battle-test button belongs to the net sample, so its absence shows that page was
            // left.
            Assert.DoesNotContain("gui button: to battle test", session.Screen);
        }
    }

    [Fact]
    public void UnrivaledCheatKeepsThePartyFromHarm()
    {
        using (var session = new PlayerSession(page: "index_page"))
        {
            TapGui(session, "jump to testNet_page");
            TapGui(session, "to battle test");
            var units = Object.FindObjectsOfType<BattleUnitBase>();
            // Units are split by parameter type: Player is the party and every other unit counts
            // as an enemy.
            var party = units.Where(u => u.unitContext.parameter.type == BattleParameterType.Player).ToArray();
            var enemies = units.Except(party).ToArray();
            Assert.NotEmpty(party);
            Assert.NotEmpty(enemies);

            // the editor's part: the status is put on each party unit
            foreach (BattleUnitBase unit in party)
                Assert.True(Program.AddComponent(session.Player, unit.name, "UnrivaledStatus"));
            // HP is read a tenth of a second after the status is added; ten seconds later the
            // party's HP must be unchanged while the enemies' total has fallen, which shows the
            // battle really ran.
            session.PassTime(0.1f);
            int[] partyHp = party.Select(u => u.unitContext.parameter.hp).ToArray();
            int enemyHp = enemies.Sum(u => u.unitContext.parameter.hp);
            session.PassTime(10);

            Assert.Equal(partyHp, party.Select(u => u.unitContext.parameter.hp).ToArray());
            Assert.True(enemies.Sum(u => u.unitContext.parameter.hp) < enemyHp);
        }
    }

    [Fact]
    public void StubPagesGoBackHome()
    {
        // Each page gets its own session, disposed before the next one starts.
        foreach (string page in new[] { "menu_page", "normal_quest_page", "present_page", "unit_page" })
        {
            using (var session = new PlayerSession(page: page))
            {
                TapGui(session, "back to home");
                Assert.Contains("page main_scene/home_page", session.Screen);
                Assert.DoesNotContain("page main_scene/" + page, session.Screen);
            }
        }
    }

    [Fact]
    public void ProbeSendsItsRequestWhenTickedAndKeepsTheAnswer()
    {
        using (var session = new PlayerSession())
        {
            // The home model is deleted first, so the NotNull below can only pass if the probe's
            // request stored it again.
            Singleton<DataBase>.Instance.DeleteModel<HomeDataModel>();
            Assert.True(Program.AddComponent(session.Player, "probe", "TestHomeAPI"));
            session.Player.Run();
            TestHomeAPI probe = session.Player.Find("probe").GetComponent<TestHomeAPI>();
            // Requests to /home are counted before the tick, so exactly one more must follow it,
            // and the field must be back to false afterwards.
            int sent = session.Requests().Count(r => r == "/home");

            Assert.True(Program.SetField(session.Player, "probe", "getHomeData", "true"));
            session.Player.Run();

            Assert.Equal(sent + 1, session.Requests().Count(r => r == "/home"));
            Assert.NotNull(Singleton<DataBase>.Instance.GetModel<HomeDataModel>());
            Assert.False(probe.getHomeData);
        }
    }

    [Fact]
    public void TestServerPageShowsItsPartsOnceLoggedIn()
    {
        using (var session = new PlayerSession(page: "test_server_page"))
        {
            // Opening this page sends the /user request and builds its Panel.
            Assert.Contains("/user", session.Requests());
            Assert.NotNull(session.Player.Find("test_server_page/Panel"));
        }
    }
}
