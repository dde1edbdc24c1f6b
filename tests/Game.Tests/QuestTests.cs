using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class QuestTests
{
    // Logs in and taps the home page's quest button: the area map of field 1.
    internal static PlayerSession AtHome()
    {
        // Terms are accepted and the default server data is used, so the login page comes first
        // and one tap reaches the home page.
        var session = new PlayerSession();
        session.Tap("LoginButton");
        return session;
    }

    [Fact]
    public void AreaMapOpensFromHomeAndAnAreaOpensItsQuests()
    {
        using (var session = AtHome())
        {
            session.Tap("GoQuestButton");
            // Screen is read anew on each use, as a dump of the live scene; quoted texts are label
            // contents.
            Assert.Contains("page main_scene/area_page", session.Screen);
            Assert.Contains("\"Dark Woods\"", session.Screen);
            Assert.Contains("\"Wolf Den\"", session.Screen);

            session.Tap("City_1");
            Assert.Contains("page main_scene/quest_selection_page", session.Screen);
            Assert.Contains("\"Green Plains\"", session.Screen);
            Assert.Contains("\"Old Bridge\"", session.Screen);
            Assert.DoesNotContain("\"Into the Woods\"", session.Screen);
            // The tapped area's id is kept in the battle-selection model held by the DataBase
            // singleton.
            Assert.Equal(1, Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>().areaId);
            Assert.Contains("/quest/quest", session.Requests());
        }
    }

    [Fact]
    public void AreaMassesOpenTheBattlePopupAndTheReward()
    {
        using (var session = AtHome())
        {
            session.Tap("GoQuestButton");
            session.Tap("Mass_1");
            // In the screen dump, two spaces separate a label's quoted text from its object path;
            // here the label is the popup's stamina cost.
            Assert.Contains("\"5\"  (main_scene/area_page/area_mass_popup(Clone)/BattlePopup/Stamina)", session.Screen);

            session.Tap("BattlePopup/YesButton");
            Assert.Contains("page main_scene/friend_select_page", session.Screen);
            // Choosing a mass marks the selected battle as a mass battle before partners are
            // searched on /mass/search_partners.
            Assert.Equal(BattleType.Mass, BattleSelectedModel.Get().battleType);
            Assert.Contains("/mass/search_partners", session.Requests());

            // Going back to the area map lets the second mass be tapped in the same session.
            session.Tap("FriendSelectPageController/ReturnButton");
            session.Tap("Mass_2");
            // Mass_2 shows a reward popup instead of the battle popup, after a request to
            // /mass/get_mass_reward.
            Assert.Contains("[main_scene/area_page/area_mass_popup(Clone)/EventPopup/OKButton]", session.Screen);
            Assert.Contains("\"Summon Stone\"  (main_scene/area_page/area_mass_popup(Clone)/EventPopup/RewardName)", session.Screen);
            Assert.Contains("\"x3\"  (main_scene/area_page/area_mass_popup(Clone)/EventPopup/RewardCount)", session.Screen);
            Assert.Contains("/mass/get_mass_reward", session.Requests());
        }
    }

    [Fact]
    public void QuestSelectionChecksStaminaAndRefillsIt()
    {
        using (var session = AtHome())
        {
            session.Tap("GoQuestButton");
            session.Tap("City_2");
            session.Tap("FreeButton");
            Assert.Contains("\"Woods Patrol\"", session.Screen);

            // The first free quest of area 2 is refused for lack of AP, so a refill window is
            // offered.
            session.Tap("SubQuestBase(Clone)0");
            Assert.Contains("\"Not enough AP\"", session.Screen);
            session.Tap("EnergyWindow/YesButton");
            Assert.Contains("\"AP refilled\"", session.Screen);
            // The refill leaves 30 stamina in the live user model.
            Assert.Equal(30, Singleton<DataBase>.Instance.GetModel<UserDataModel>().stamina);
            session.Tap("EnergyWindow/OKButton");

            session.Tap("HardButton");
            // The first hard quest is refused with a different message, about the AP cap rather
            // than the current AP.
            session.Tap("SubQuestBase(Clone)0");
            Assert.Contains("\"Your max AP is too low\"", session.Screen);
        }
    }

    [Fact]
    public void TappingTheEleventhQuestCentersIt()
    {
        var list = JsonNode.Parse(PlayerSession.DefaultDataText("quest/quest/area_id=2.json"));
        var quests = list["questList"].AsArray();
        // eleven story quests in the Dark Woods
        for (int i = 0; i < 9; i++)
        {
            // DeepClone is needed because a JsonNode that already has a parent cannot be added to
            // another array. The clone keeps every other field of quests[1]. With i from 0 to 8,
            // the last quest added is Den 8, with id 10308.
            var quest = quests[1].DeepClone();
            quest["questId"] = 10300 + i;
            quest["questName"] = "Den " + i;
            quests.Add(quest);
        }
        using (var session = new PlayerSession(PlayerSession.DataWith(("quest/quest/area_id=2.json", list.ToJsonString()))))
        {
            session.Tap("LoginButton");
            session.Tap("GoQuestButton");
            session.Tap("City_2");
            // The eleventh story entry is tapped, and one second of game time lets the list move
            // before its first step's label is read.
            session.Tap("10_MainStoryBase(Clone)");
            session.Wait(1);
            // Den 8 is the last quest added; the " (1)" is part of the label text.
            Assert.Contains("\"Den 8 (1)\"  (main_scene/quest_selection_page/QuestSelectionPageController/SubScroll/SubQuest_UIGrid/SubQuestBase(Clone)0/StoryNameLabel)", session.Screen);
        }
    }

    [Fact]
    public void HelperSelectListsPartnersOfTheQuestStep()
    {
        using (var session = AtHome())
        {
            session.Tap("GoQuestButton");
            session.Tap("City_2");
            session.Tap("1_MainStoryBase(Clone)");
            // Two seconds of game time pass so the step list is shown before its first entry is
            // tapped.
            session.Wait(2);
            session.Tap("SubQuestBase(Clone)0");
            Assert.Contains("page main_scene/friend_select_page", session.Screen);
            Assert.Contains("\"Mira\"", session.Screen);
            Assert.Contains("\"Kai\"", session.Screen);
            BattleSelectedModel selected = BattleSelectedModel.Get();
            // Quest 10203 and its step 1 are stored before partners are requested on
            // /battle/search_partners.
            Assert.Equal(10203, selected.questId);
            Assert.Equal(1, selected.questStepId);
            Assert.Contains("/battle/search_partners", session.Requests());

            session.Tap("FriendSelectBase(Clone)#2");
            // The chosen helper's name shows on the party page wrapped in NGUI colour markup.
            Assert.Contains("\"[8CCE15]Lina[-]\"  (main_scene/party_select_page/PartySelectPageController/Panel/Grid/Party2/Units/Unit_Sprite_BG_5/Status/Name)", session.Screen);
        }
    }

    [Fact]
    public void PartySelectStartsTheStoryThenTheBattle()
    {
        using (var session = AtHome())
        {
            session.Tap("GoQuestButton");
            session.Tap("City_2");
            session.Tap("1_MainStoryBase(Clone)");
            session.Wait(2);
            session.Tap("SubQuestBase(Clone)0");
            session.Tap("FriendSelectBase(Clone)");
            Assert.Contains("page main_scene/party_select_page", session.Screen);
            Assert.Contains("\"Sera's Wall\"", session.Screen);

            session.Wait(2);
            UserDataModel user = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
            // deckCost is changed on the live user model, so the game sees a cost cap of 1 and
            // refuses the start. The saved value is put back before the second press; otherwise
            // that press would warn again.
            int deckCost = user.deckCost;
            user.deckCost = 1;
            session.Tap("PartySelectPageController/StartButton");
            Assert.Contains("\"Cost over\"  (main_scene/party_select_page/PartySelectPageController/WarningWindow/Title)", session.Screen);
            Assert.Contains("\"The party cost is over the limit.", session.Screen);
            user.deckCost = deckCost;
            session.Tap("WarningWindow/ReturnButton");
            session.Tap("PartySelectPageController/StartButton");
            // The start first shows the chapter title; four more seconds move past it to the first
            // line of dialogue.
            Assert.Contains("\"Chapter 2\"  (main_scene/conversation_page/StoryPanel/Chapter)", session.Screen);
            session.Wait(4);
            Assert.Contains("\"Wolves ahead. Get ready, Alto!\"", session.Screen);
            Assert.DoesNotContain("\"Chapter 2\"", session.Screen);
            Assert.Equal(1, BattleSelectedModel.Get().partyDataId);

            // Skipping the story loads the battle scene, which then asks the server for its battle
            // data.
            session.Tap("SkipButton");
            Assert.Equal("battle_scene", Application.loadedLevelName);
            Assert.Contains("/battle/get_battle_data", session.Requests());
        }
    }

    [Fact]
    public void StoryReplayPlaysAChapterSceneFrameByFrame()
    {
        using (var session = AtHome())
        {
            session.Tap("FooterOther");
            session.Tap("OtherStory");
            Assert.Contains("\"Prologue\"", session.Screen);
            // Right turns to the next page of the story menu, and one second lets chapter 1-1's
            // entries appear.
            session.Tap("menu_story_page/Right");
            session.Wait(1);
            Assert.Contains("\"1-1 Green Plains\"", session.Screen);

            session.Tap("10101");
            Assert.Contains("page main_scene/conversation_page", session.Screen);
            Assert.Contains("\"Mira\"", session.Screen);
            session.Wait(2);
            // Each FrameButton tap moves one frame and Wait(2) lets its text show. After the third
            // tap the scene is over and the replay returns to the story menu.
            session.Tap("FrameButton");
            session.Wait(2);
            Assert.Contains("\"Alto\"  (main_scene/conversation_page/LabelTitle)", session.Screen);
            Assert.Contains("\"Too quiet. Stay close.\"", session.Screen);

            session.Tap("FrameButton");
            session.Wait(2);
            session.Tap("FrameButton");
            session.Wait(2);
            Assert.Contains("page main_scene/menu_story_page", session.Screen);
            Assert.Contains("/quest/getQuestSerif", session.Requests());
        }
    }

    [Fact]
    public void StoryReplayShowsAChapterOnceAfterQuickPageTurns()
    {
        using (var session = AtHome())
        {
            session.Tap("FooterOther");
            session.Tap("OtherStory");
            session.Wait(1);

            // Player.Tap, unlike session.Tap, does not run the game afterward, so both page turns
            // are made before either has settled.
            session.Player.Tap("menu_story_page/Right");
            session.Player.Tap("menu_story_page/Left");
            session.Wait(1);

            // Entry 10001 must be listed once. The dump names a second object on the same path
            // with #2, as the helper tap in HelperSelectListsPartnersOfTheQuestStep does.
            Assert.Contains("[main_scene/menu_story_page/StoryGrid/10001]", session.Screen);
            Assert.DoesNotContain("StoryGrid/10001#2", session.Screen);
        }
    }

    [Fact]
    public void AreaMapWalksTheShortestRoad()
    {
        var graph = new AreaMapGraph();
        // The direct road a to c costs 100 and the way through b costs 30 + 40 = 70, so the search
        // must return a, b, c.
        AreaMapNode a = Node(graph), b = Node(graph), c = Node(graph);
        Road(a, c, 100);
        Road(a, b, 30);
        Road(b, c, 40);

        List<AreaMapNode> route = graph.Execute(a, c);
        Assert.Equal(new[] { a, b, c }, route);
        // fromEdgeCost is the cost of the road that led into each node: 0 for the start, then 30
        // and 40.
        Assert.Equal(new[] { 0f, 30f, 40f }, route.Select(n => n.fromEdgeCost));
        // A goal equal to the start, and a goal with no road to it, both give an empty route.
        Assert.Empty(graph.Execute(a, a));
        Assert.Empty(graph.Execute(a, Node(graph)));
    }

    [Fact]
    public void ConversationSkipGoesToTheEndOfTheScene()
    {
        var list = ScriptableObject.CreateInstance<SerifListModel>();
        // Four lines with orders 1 to 4 and jump targets 2, -1, 4, -1; the -1 entries sit at
        // indexes 1 and 3.
        list.serifList = new[] { 2, -1, 4, -1 }.Select((next, i) =>
        {
            var serif = ScriptableObject.CreateInstance<SerifDetailModel>();
            serif.order = i + 1;
            serif.serifGoto = next;
            return serif;
        }).ToArray();

        // From before the first line (-1) the next breakpoint is index 1, from 1 it is 3, and from
        // 3 there is none, so -1.
        Assert.Equal(1, list.GetNextBreakpointIndex(-1));
        Assert.Equal(3, list.GetNextBreakpointIndex(1));
        Assert.Equal(-1, list.GetNextBreakpointIndex(3));
        // Order 3 is at index 2 because order is index + 1; order 9 matches no line and gives
        // null.
        Assert.Equal(2, list.GetSerifIndexDetailByOrder(3));
        Assert.Null(list.GetSerifDetailByOrder(9));
    }

    static AreaMapNode Node(AreaMapGraph graph)
    {
        // The index is read before the add, so it equals the node's position in graph.nodes.
        var node = new AreaMapNode { index = graph.nodes.Count };
        graph.nodes.Add(node);
        return node;
    }

    static void Road(AreaMapNode from, AreaMapNode to, int cost)
    {
        var edge = new AreaMapEdge { cost = cost };
        // The edge is added to both nodes, so the road can be walked either way.
        edge.nodes.Add(from);
        edge.nodes.Add(to);
        from.edges.Add(edge);
        to.edges.Add(edge);
    }
}
