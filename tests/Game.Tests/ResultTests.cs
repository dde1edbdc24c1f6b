using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class ResultTests
{
    // The default server data, with the battle of the quest step being the Wolf Den's (a battle the party loses)
    // and the player holding the given summon stones.
    static string LosingData(int stones)
    {
        // Copies quest 10203's battle data over the generic battle file, and sets the user's coin
        // field, which holds the stones.
        JsonNode user = JsonNode.Parse(PlayerSession.DefaultDataText("user.json"));
        user["user"]["coin"] = stones;
        return PlayerSession.DataWith(
            ("battle/get_battle_data.json", PlayerSession.DefaultDataText("battle/get_battle_data/quest_id=10203.json")),
            ("user.json", user.ToJsonString()));
    }

    [Fact]
    public void AWonBattleIsSentAndItsResultShowsStepByStepUpToTheFriendRequest()
    {
        // the result of a battle won with no one hurt and finished by an ultra skill
        string result = PlayerSession.DefaultDataText("battle/battle_result.json")
            .Replace("\"noInjury\": false, \"isFinishedByEsoteric\": false", "\"noInjury\": true, \"isFinishedByEsoteric\": true");
        // The Replace needs the default file's exact text, spacing included; if it differs, the
        // file is copied unchanged.
        string data = PlayerSession.DataWith(("battle/battle_result.json", result));
        using (var session = BattleTests.ToBattle(data))
        {
            BattleTests.PlayUntil(session, "wave_interval(Clone)");
            session.PassTime(1f);   // the next wave is taken a moment after the interval shows
            session.Tap("wave_interval(Clone)");
            BattleTests.PlayUntil(session, "quest_result_page");
            Assert.Equal("1", Object.FindObjectOfType<BattleUI>().itemCountLabel.text);    // the drop reached the HUD's box
            Assert.Contains("\"Into the Woods\"", session.Screen);
            // LastBody turns the MessagePack body of the last /battle/battle_result request into
            // JSON, so plain text checks work on it.
            string json = session.LastBody("/battle/battle_result");
            Assert.Contains("\"win\":true", json);
            Assert.Contains("\"itemId\":3001", json);

            // Each result step replaces the one before, so screens are collected as they pass. At
            // most 30 taps are made while waiting for the friend request's OK button.
            string seen = "";
            for (int i = 0; i < 30 && session.Player.Find("Confirm/OKButton") == null; i++)
            {
                // When the score shows but its rank does not yet, four seconds pass with no tap,
                // to prove the rank comes on its own.
                if (session.Player.Find("Score") != null && session.Player.Find("Score/Rank") == null)
                {
                    session.PassTime(4f);
                    Assert.NotNull(session.Player.Find("Score/Rank"));  // both stamps play on to the rank untapped
                    seen += session.Screen;
                }
                session.Player.Tap("quest_result_page");
                session.Wait(1.2f);
                seen += session.Screen;
            }
            Assert.Contains("\"1120\"", seen);          // score
            Assert.Contains("\"Fire Stone\"", seen);    // drop
            Assert.Contains("\"13\"  (battle_scene/battle_scene_pages/quest_result_page/RankUp/rankNewLabel)", seen);
            Assert.Contains("\"Mira\"", session.Screen);

            session.Tap("Confirm/OKButton");
            Assert.Contains("\"Request sent\"", session.Screen);
            // The query may start with '?', so that is trimmed before comparing.
            Assert.Equal("friend_uid=100002", session.LastQuery("/friend/apply_friend").TrimStart('?'));
            session.Tap("Result/BackButton");
            Assert.Contains("page main_scene/quest_selection_page", session.Screen);
        }
        Directory.Delete(data, true);
    }

    [Fact]
    public void ALostBattleOffersAContinueThatBringsThePartyBackForAStone()
    {
        // Five stones are enough for one continue.
        string data = LosingData(5);
        using (var session = BattleTests.ToBattle(data))
        {
            BattleTests.PlayUntil(session, "battle_result_continue_page/ContinueButton");
            Assert.Contains("\"Dire Wolf\"", session.Screen);
            Assert.Contains("/battle/get_battle_continue_data", session.Requests());

            session.Tap("ContinueButton");
            Assert.Contains("/battle/continue_by_summon_stone", session.Requests());
            // All four party members come back at their initial hp, and one stone is spent,
            // leaving 4 of 5.
            Assert.Equal(4, BattleTests.Battle.players.Count);
            Assert.All(BattleTests.Battle.players, u => Assert.Equal(u.unitContext.initialParameter.hp, u.unitContext.parameter.hp));
            Assert.Equal(4, Singleton<DataBase>.Instance.GetModel<UserDataModel>().coin);
            Assert.True(BattleRuntimeModel.Get().useSummonstoneContinued);
        }
        Directory.Delete(data, true);
    }

    [Fact]
    public void WithoutStonesTheContinueShowsTheShopMessageAndGivingUpSendsTheLoss()
    {
        // With no stones the continue shows a shortage message, and no continue request is sent.
        string data = LosingData(0);
        using (var session = BattleTests.ToBattle(data))
        {
            BattleTests.PlayUntil(session, "battle_result_continue_page/ContinueButton");
            session.Tap("ContinueButton");
            Assert.Contains("\"Not enough stones\"", session.Screen);
            Assert.DoesNotContain("/battle/continue_by_summon_stone", session.Requests());

            session.Tap("ShortageWindow/CloseButton");
            Assert.DoesNotContain("\"Not enough stones\"", session.Screen);
            session.Tap("GiveUpButton");
            Assert.Contains("page main_scene/home_page", session.Screen);
            // Giving up still reports the battle to the server, as a loss.
            Assert.Contains("\"win\":false", session.LastBody("/battle/battle_result"));
        }
        Directory.Delete(data, true);
    }
}
