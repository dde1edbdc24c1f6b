/*
 * xUnit tests that drive the game's tutorial through a PlayerSession by tapping, typing and
 * dragging named screen objects, then checking the screen text and the requests recorded by
 * session.Player.Server. Each test calls LogIn first, which builds a data directory from the
 * default data with the tutorial step patched in, and logs in from the title. Dispose later tears
 * down that session and directory. Most checks read the queries of /tutorial/save_step in the
 * order they were sent, along with TutorialManager's static flags. The long run chains three
 * phases on one session, so each phase starts where the last one left the screen and the
 * saved-step list.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and calls Dispose after it, so data and session belong
/// to one test only.
/// </summary>
public class TutorialTests : IDisposable
{
    /// <summary>
    /// Path of the directory that PlayerSession.DataWith returned; Dispose deletes it with
    /// everything in it.
    /// </summary>
    private string data;
    /// <summary>
    /// The session that LogIn opened; every helper below works on this field, so LogIn must run
    /// before any of them.
    /// </summary>
    private PlayerSession session;

    // The default data with the player at the given tutorial step (and the given files), logged in from the title.
    private PlayerSession LogIn(int step, params (string file, string json)[] files)
    {
        // The regex allows any number of spaces after the colon, so "tutorialStep":  12 with step
        // 4 becomes "tutorialStep": 4; a file without that key is left unchanged.
        string user = Regex.Replace(PlayerSession.DefaultDataText("user.json"), "\"tutorialStep\": *\\d+", "\"tutorialStep\": " + step);
        // the road from the woods to the wolf den is open to the tutorial's hero
        string map = PlayerSession.DefaultDataText("map/get_area_map.json").Replace("{\"areaId\": 3, \"showRoadImg\": 1, \"roadOpenFlag\": 0", "{\"areaId\": 3, \"showRoadImg\": 1, \"roadOpenFlag\": 1");
        // Two Prepends put user.json first and the patched map second, ahead of the test's own
        // files, e.g. save_name.json in the refused-name test.
        data = PlayerSession.DataWith(files.Prepend(("map/get_area_map.json", map)).Prepend(("user.json", user)).ToArray());
        session = new PlayerSession(data);
        // Logging in is what brings up the page for the patched step, so the tests' first screen
        // checks depend on this tap.
        session.Tap("LoginButton");
        return session;
    }

    // Lets the game run until the screen shows the text (or ten seconds have passed).
    private void WaitFor(string text)
    {
        // The screen is checked before each wait, so text that is already shown costs no wait; the
        // loop gives up after ten Wait(1) calls.
        for (int i = 0; i < 10 && !session.Screen.Contains(text); i++)
            session.Wait(1);
        // The whole screen is the failure message, so a failed wait shows what was there instead.
        Assert.True(session.Screen.Contains(text), session.Screen);
    }

    private string[] SavedSteps()
    {
        // Holds every save_step query since login, in the order sent, e.g. "step=3"; the list only
        // grows, so later checks use Skip to look at its newest part.
        return session.Player.Server.Requests.Where(r => r.Path == "/tutorial/save_step").Select(r => r.Query).ToArray();
    }

    public void Dispose()
    {
        // The session is disposed before the directory it was built on is deleted.
        session?.Dispose();
        Directory.Delete(data, true);
    }

    [Fact]
    public void FirstTalkEndsInTheFirstTutorialBattle()
    {
        // At step 2 the game opens on a talk titled Eris.
        LogIn(2);
        Assert.Contains("\"Eris\"  (main_scene/conversation_page/LabelTitle)", session.Screen);

        session.Tap("SkipButton");

        // Skipping the talk saves exactly one step, step 3, and loads the first battle.
        Assert.Equal(new[] { "step=3" }, SavedSteps());
        // The trailing "&" keeps quest_id=900010 or longer ids from matching quest 90001.
        Assert.Contains(session.Player.Server.Requests, r => r.Path == "/battle/get_battle_data" && r.Query.StartsWith("quest_id=90001&"));
    }

    [Fact]
    public void NameEntryRefusesThePlaceholderAndSavesTheChosenName()
    {
        // At step 4, skipping the talk leads to the name entry.
        LogIn(4);
        session.Tap("SkipButton");
        Assert.Contains("\"Enter a name (up to 8 letters)\"  (main_scene/tutorial_story_page/Step/LabelName)", session.Screen);

        // With only the placeholder in the field, Confirm opens no popup.
        session.Tap("ConfirmButton");
        Assert.DoesNotContain("ConfirmPopup", session.Screen);

        // Type returns whether it could type into LabelName; the wait lets the entry take the text
        // before Confirm reads it.
        Assert.True(session.Player.Type("LabelName", "Bram"));
        session.Wait(1);
        session.Tap("ConfirmButton");
        Assert.Contains("\"Call the hero Bram? The name can be changed later.\"", session.Screen);

        session.Tap("ConfirmPopup/ButtonYes");

        // Single also checks that the name was sent only once.
        var save = session.Player.Server.Requests.Single(r => r.Path == "/user/save_name");
        Assert.Contains("Bram", Encoding.UTF8.GetString(save.Body));
        // A name the server accepts saves step 4 twice.
        Assert.Equal(new[] { "step=4", "step=4" }, SavedSteps());
        // The reply says Alto although Bram was typed, so it does not echo the typed name.
        Assert.Contains("\"Alto. A fine name.\"  (main_scene/conversation_page/LabelContent)", session.Screen);
    }

    [Fact]
    public void ANameTheServerRefusesShowsItsMessage()
    {
        // The save_name reply is replaced by one with status 1 and an error message.
        LogIn(4, ("user/save_name.json", "{\"header\": {\"status\": 1, \"errorMessage\": \"That name cannot be used.\"}}"));
        session.Tap("SkipButton");
        // The default name fills the field, so Confirm does open the popup here.
        session.Tap("DefaultNameButton");
        session.Tap("ConfirmButton");

        session.Tap("ConfirmPopup/ButtonYes");

        // The server's message shows in the story page's popup and the page stays; step 4 is saved
        // only once, not twice as in the accepted case.
        Assert.Contains("\"That name cannot be used.\"  (main_scene/tutorial_story_page/ReturnPopup/Label)", session.Screen);
        Assert.Contains("page main_scene/tutorial_story_page", session.Screen);
        Assert.Equal(new[] { "step=4" }, SavedSteps());
    }

    [Fact]
    public void ANewAccountPlaysTheWholeTutorialToTheHomePageInOneRun()
    {
        // Step 0 is a new account. The three phases must run in this order on the same session,
        // since each one counts on the screen and the saved steps the one before left.
        LogIn(0);
        PlayFromTheOpeningToThePartyLesson();
        PlayFromThePartyLessonToLizaTown();
        PlayFromLizaTownToTheHomePage();
    }

    // A new player taps from the opening through the first battles, the naming, the summon and the unit detail lesson to the party lesson.
    private void PlayFromTheOpeningToThePartyLesson()
    {
        Assert.Contains("page main_scene/tutorial_opening_page", session.Screen);
        // The quest tutorial is not yet marked ended at the start of the run.
        Assert.False(TutorialManager.IsQuestTutorialEnd());
        session.Tap("Op");
        session.Tap("Op");
        Assert.Contains("\"You are awake at last. The kingdom needs you.\"  (main_scene/conversation_page/LabelContent)", session.Screen);
        ReadAndTap("FrameButton");
        WaitFor("\"Goblins at the gate! Take up your sword.\"");
        ReadAndTap("FrameButton");

        WaitFor("\"Your units fight on their own. Tap to go on.\"");
        Assert.Contains(session.Player.Server.Requests, r => r.Path == "/battle/get_battle_data" && r.Query.StartsWith("quest_id=90001&"));
        session.Tap("TouchButton");
        Assert.Contains("\"Tap the prince's portrait to use his skill.\"", session.Screen);
        // only the prince's portrait takes the tap
        for (int i = 1; i <= 5; i++)
            session.Player.Tap("Thumbnails/thumbnail" + i);
        // Run lets the game handle the five taps before the screen is checked.
        session.Player.Run();
        Assert.Contains("\"Skills strike hard but need time to charge.\"", session.Screen);
        WaitFor("\"Well done! Each unit has a skill of its own.\"");
        session.Tap("TouchButton");
        session.Tap("TouchButton");
        Assert.Contains("\"Now tap your hero's portrait.\"", session.Screen);
        session.Tap("Thumbnails/thumbnail5");
        WaitFor("\"A defeated foe may drop an item.\"");
        session.Tap("TouchButton");
        session.Tap("TouchButton");
        session.Tap("TouchButton");
        WaitFor("\"Swipe your hero's portrait up for the ultra skill!\"");
        // Drags the hero's portrait 100 along the y axis, the swipe up the text asks for.
        session.Player.Drag("Thumbnails/thumbnail5", 0, 100);
        WaitFor("\"Victory is near. Tap to fight on.\"");
        session.Tap("TouchButton");
        WaitFor("\"Well fought!\"  (main_scene/conversation_page/LabelContent)");
        // The first battle so far has saved steps 2, 3 and 4, one each.
        Assert.Equal(new[] { "step=2", "step=3", "step=4" }, SavedSteps());

        ReadAndTap("FrameButton");
        WaitFor("\"Forgive me, hero. What is your name?\"");
        ReadAndTap("FrameButton");
        WaitFor("\"Enter a name (up to 8 letters)\"  (main_scene/tutorial_story_page/Step/LabelName)");
        Assert.True(session.Player.Type("LabelName", "Alto"));
        session.Wait(1);
        session.Tap("ConfirmButton");
        Assert.Contains("\"Call the hero Alto? The name can be changed later.\"", session.Screen);
        session.Tap("ConfirmPopup/ButtonYes");
        WaitFor("\"Alto. A fine name.\"  (main_scene/conversation_page/LabelContent)");
        Assert.Contains("Alto", Encoding.UTF8.GetString(session.Player.Server.Requests.Single(r => r.Path == "/user/save_name").Body));
        ReadAndTap("FrameButton");
        WaitFor("\"Come, Alto. The plains await.\"");
        ReadAndTap("FrameButton");

        WaitFor("\"This is the map. Slimes block the road ahead.\"");
        // The hero starts on City_1; after the summon lesson he stands on Mass_11.
        Assert.Equal("City_1", session.Player.Find("AreaPageController").GetComponent<AreaPageController>().crntCharaStandObj.name);
        ReadAndTap("FrameButton");
        WaitFor("\"Clear them out, Alto!\"");
        ReadAndTap("FrameButton");
        WaitFor("\"Slime\"  (battle_scene/battle_page/UI/targetUnitNameLabel)");
        Assert.Contains(session.Player.Server.Requests, r => r.Path == "/battle/get_battle_data" && r.Query.StartsWith("quest_id=90002&"));
        // The slime battle plays out on its own; this waits up to 60 times for the talk after it,
        // and the WaitFor below does the checking.
        for (int i = 0; i < 60 && !session.Screen.Contains("main_scene/conversation_page"); i++)
            session.Wait(1);

        WaitFor("\"The slimes are gone. Well done, Alto!\"  (main_scene/conversation_page/LabelContent)");
        // Skip(2) drops step 2 and step 3, so this list starts at the step=4 already checked; it
        // leaves ten entries in all.
        Assert.Equal(new[] { "step=4", "step=4", "step=4", "step=5", "step=5", "step=6", "step=7", "step=7" }, SavedSteps().Skip(2));
        ReadAndTap("FrameButton");
        WaitFor("\"Smoke rises over the village. Tap it on the map.\"");
        ReadAndTap("FrameButton");
        Assert.DoesNotContain("conversation_page", session.Screen);
        session.Tap("City_3");
        WaitFor("\"Goblins have taken the village!\"");
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");
        WaitFor("\"Their chief waits in the square. Stay close.\"");
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");
        WaitFor("page battle_scene/battle_page");
        Assert.Contains("\"Goblin\"  (battle_scene/battle_page/UI/targetUnitNameLabel)", session.Screen);
        Assert.Contains(session.Player.Server.Requests, r => r.Path == "/battle/get_battle_data" && r.Query.StartsWith("quest_id=90003&"));
        // Each later Skip starts one entry before the new saves: index 9 is the step=7 that closed
        // the last check, so the checks run on with no gap; this leaves 13 entries.
        Assert.Equal(new[] { "step=7", "step=8", "step=8", "step=9" }, SavedSteps().Skip(9));
        LeaveQuestResult();

        WaitFor("\"The goblins flee! The village is safe.\"  (main_scene/conversation_page/LabelContent)");
        for (int i = 0; i < 3; i++)
            ReadAndTap("FrameButton");
        // The closing bracket matches the object's "[path]" entry on the screen, not just text
        // that contains the name.
        WaitFor("wave_interval(Clone)]");
        // Time is passed before the tap, so the wave interval takes it.
        session.PassTime(1f);
        session.Tap("wave_interval(Clone)");
        WaitFor("\"The Dire Wolf! Watch its fangs.\"  (battle_scene/conversation_page/LabelContent)");
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");
        WaitFor("\"It is gathering itself for a stronger blow.\"");
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");
        WaitFor("\"Now! Tap Rudo's portrait to raise a barrier.\"");
        ReadAndTap("FrameButton");
        Assert.Contains("\"Tap the portrait to raise a barrier.\"  (battle_scene/tutorial_overlay_page/TutorialOverlayPageController/AnchorCenter/Ppt_187)", session.Screen);
        // Thumbnail 3 is Rudo's portrait, the one the barrier lesson asks for.
        session.Tap("Thumbnails/thumbnail3");
        WaitFor("\"The barrier held!\"");
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");
        WaitFor("\"The Wolf of the Woods\"  (battle_scene/battle_scene_pages/quest_result_page/Base/title)");
        Assert.Contains(session.Player.Server.Requests, r => r.Path == "/battle/get_battle_data" && r.Query.StartsWith("quest_id=90004&"));
        LeaveQuestResult();

        WaitFor("\"The road is clear, but we need more allies.\"  (main_scene/conversation_page/LabelContent)");
        session.Tap("FrameButton");
        WaitFor("\"Tap Summon to call a new ally.\"  (main_scene/tutorial_overlay_page/TutorialOverlayPageController/AnchorCenter/Ppt_205)");
        // Index 12 is the step=9 that closed the last check; steps 11 is never saved, 10 and 13
        // twice; this leaves 19 entries.
        Assert.Equal(new[] { "step=9", "step=10", "step=10", "step=12", "step=13", "step=13", "step=14" }, SavedSteps().Skip(12));
        session.Tap("FooterSummon");
        WaitFor("\"New allies answer a summon.\"  (main_scene/conversation_page/LabelContent)");
        Assert.Contains("page main_scene/summon_top_page", session.Screen);
        ReadAndTap("FrameButton");
        WaitFor("\"Tap Summon to call your first one.\"");
        ReadAndTap("FrameButton");
        session.Tap("TutorialNormalButton");
        WaitFor("page main_scene/unit_detail_page");
        // The tap on the background leads from the summoned unit's detail into the unit detail
        // lesson.
        session.Tap("RichAnimBackgd");
        Assert.Contains("\"This is the unit detail screen.\"  (main_scene/tutorial_unit_detail_basic_page/Step1)", session.Screen);
        // Taps on for as long as the lesson's TouchButton is shown, up to 80 times.
        for (int i = 0; i < 80 && session.Screen.Contains("tutorial_unit_detail_basic_page/TouchButton"); i++)
        {
            session.Tap("TouchButton");
            // one text of the tutorial at a time: each step's container hides the last one's
            Assert.True(Regex.Matches(session.Screen, "\"  \\(main_scene/tutorial_unit_detail_basic_page/").Count <= 1, session.Screen);
        }
        WaitFor("\"A new ally! Let us look at this unit.\"  (main_scene/conversation_page/LabelContent)");
        session.Tap("FrameButton");

        WaitFor("\"Tap Party to choose who fights with you.\"  (main_scene/tutorial_overlay_page/TutorialOverlayPageController/AnchorCenter/Ppt_212)");
        Assert.Contains("page main_scene/area_page", session.Screen);
        Assert.Contains("/summon/execTutorialSummon", session.Requests());
        // Index 18 is step=14, so three more saves leave 21 entries.
        Assert.Equal(new[] { "step=14", "step=14", "step=15" }, SavedSteps().Skip(18));
        Assert.Equal("Mass_11", session.Player.Find("AreaPageController").GetComponent<AreaPageController>().crntCharaStandObj.name);
    }

    // The party lesson, the first quest, the enhancement lesson, the Marsh Giant, the evolution lesson and the Liza Town Gate quest.
    private void PlayFromThePartyLessonToLizaTown()
    {
        // Skip(before) starts at the last entry already saved; with 21 entries before is 20, and
        // index 20 is the step=15 each check below starts with.
        int before = SavedSteps().Length - 1;

        session.Tap("UnitComposition");

        Assert.Contains("page main_scene/party_edit_page", session.Screen);
        Assert.Contains("/tutorial/get_parties", session.Requests());
        WaitFor("\"Tap the second slot to add a unit.\"  (main_scene/tutorial_overlay_page/TutorialOverlayPageController/AnchorCenter/Ppt_9217)");

        // Opens the unit list for the party's second slot.
        session.Tap("Party_1/Units/Unit_2/Unit_Sprite_BG/Change/ChangeButton");

        Assert.Contains("\"Choose a unit\"  (main_scene/unit_top_page/UnitTopTitle/Label_title)", session.Screen);
        Assert.Contains("\"Tap Ven, your new ally.\"  (main_scene/tutorial_overlay_page/TutorialOverlayPageController/AnchorCenter/Ppt_9218)", session.Screen);
        session.TapItem("Ven");
        WaitFor("\"[8CCE15]Ven[-]\"  (main_scene/party_edit_page/Panel/Grid/Party_1/Units/Unit_2/Unit_Sprite_BG/Sprite_Status_Bg/Name)");
        Assert.Contains("\"Save the party, then tap Quest and Story to set out.\"", session.Screen);
        session.Tap("DecisionButton");
        // 10007 is Ven's id, the same id later sent to /unit/evolution after Ven is chosen.
        Assert.Contains("10007", session.LastBody("/party/saveParties"));

        session.Tap("QuestStory");

        WaitFor("page main_scene/conversation_page");
        Assert.Contains("page main_scene/area_page", session.Screen);
        Assert.Equal(new[] { "step=15", "step=16", "step=16" }, SavedSteps().Skip(before));
        WaitFor("\"Ven stands with you now. The first quest awaits on the map.\"  (main_scene/conversation_page/LabelContent)");
        ReadAndTap("FrameButton");
        session.Tap("Mass_12");
        session.Tap("BattlePopup/YesButton");
        WaitFor("\"Take a friend along: choose one to fight beside you.\"");
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");
        session.Tap("FriendSelectBase(Clone)");
        WaitFor("page main_scene/party_select_page");
        // Choosing the friend saves step 16 a third time.
        Assert.Equal(new[] { "step=15", "step=16", "step=16", "step=16" }, SavedSteps().Skip(before));
        session.Tap("StartButton");
        WaitFor("\"The First Quest\"  (battle_scene/battle_scene_pages/quest_result_page/Base/title)");
        LeaveQuestResult();
        WaitFor("page main_scene/conversation_page");
        Assert.Contains("page main_scene/area_page", session.Screen);
        Assert.Contains(session.Player.Server.Requests, r => r.Path == "/battle/get_battle_data" && r.Query.StartsWith("quest_id=90005&"));
        Assert.Equal(new[] { "step=15", "step=16", "step=16", "step=16", "step=17", "step=17" }, SavedSteps().Skip(before));
        WaitFor("\"A fine first quest! Your units grew stronger.\"");
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");
        WaitFor("\"Tap Unit, then Enhance.\"");
        session.Tap("UnitEnhancement");
        WaitFor("\"Tap the unit to enhance.\"  (main_scene/tutorial_overlay_page/TutorialOverlayPageController/AnchorCenter/Ppt_229)");
        Assert.Contains("page main_scene/enhancement_base_card_selection_page", session.Screen);
        session.TapItem("Alto");
        WaitFor("\"Tap + to choose the level to reach.\"");
        session.Tap("PlusButton");
        WaitFor("\"Now tap Enhance.\"");
        session.Tap("EnhanceButton");
        WaitFor("\"Tap + to choose the level to reach.\"");
        // 10008 belongs to Alto, the unit tapped for enhancing, who gains 8 growth points after
        // the first Enhance.
        Assert.StartsWith("unit_data_id=10008&unit_growth_point=8&", session.LastQuery("/unit/power_up"));
        session.Tap("PlusButton");
        WaitFor("\"Now tap Enhance.\"");
        session.Tap("EnhanceButton");
        WaitFor("page main_scene/conversation_page");
        Assert.Contains("page main_scene/area_page", session.Screen);
        Assert.Equal(new[] { "step=15", "step=16", "step=16", "step=16", "step=17", "step=17", "step=18", "step=18", "step=18" }, SavedSteps().Skip(before));
        WaitFor("\"Stronger already! Now, on to the next quest.\"");
        ReadAndTap("FrameButton");
        session.Tap("City_4");
        WaitFor("\"Tap the quest to set out.\"  (main_scene/tutorial_overlay_page/TutorialOverlayPageController/AnchorCenter/Ppt_235)");
        session.Tap("SubQuestBase(Clone)0");
        WaitFor("\"Choose a friend to go with you.\"  (main_scene/tutorial_overlay_page/TutorialOverlayPageController/AnchorCenter/Ppt_236)");
        session.Tap("FriendSelectBase(Clone)");
        WaitFor("\"Tap Start.\"  (main_scene/tutorial_overlay_page/TutorialOverlayPageController/AnchorCenter/Ppt_237)");
        session.Tap("StartButton");
        WaitFor("\"Something huge stirs in the marsh.\"  (main_scene/conversation_page/LabelContent)");
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");

        WaitFor("\"Marsh Giant\"  (battle_scene/battle_page/UI/targetUnitNameLabel)");
        Assert.Contains(session.Player.Server.Requests, r => r.Path == "/battle/get_battle_data" && r.Query.StartsWith("quest_id=10401&"));
        LeaveQuestResult();
        WaitFor("\"The Marsh Giant has fallen!\"  (main_scene/conversation_page/LabelContent)");
        // After the Marsh Giant the game asks for the lines of quest 10401, step 1, position 2.
        Assert.EndsWith("quest_id=10401&quest_step_id=1&quest_self_position=2", session.LastQuery("/quest/get_serif_list"));
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");
        WaitFor("page main_scene/tutorial_overlay_page");
        Assert.Contains("page main_scene/area_page", session.Screen);
        Assert.Contains("/tutorial/enableEvolution", session.Requests());
        WaitFor("\"Tap Unit, then Evolve, and choose the unit to evolve.\"");
        session.Tap("UnitEvolution");
        session.TapItem("Ven");
        session.Tap("EvolutionButton");
        WaitFor("page main_scene/unit_detail_page");
        session.Tap("EvolutionStatusPopup/ReturnButton");
        WaitFor("\"Ven has evolved into a stronger form!\"  (main_scene/conversation_page/LabelContent)");
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");
        WaitFor("\"Liza Town\"  (main_scene/quest_selection_page/QuestSelectionPageController/AreaName)");
        Assert.Equal("unit_data_id=10007", session.LastQuery("/unit/evolution"));
        // Distinct keeps the first-seen order, so the five entries are checked for order and not
        // for how often each step repeats; step 19 is never saved.
        Assert.Equal(new[] { "step=18", "step=20", "step=21", "step=22" }, SavedSteps().Skip(before + 10).Take(5).Distinct());
        session.Tap("1_MainStoryBase(Clone)");
        session.Wait(1);
        session.Tap("SubQuestBase(Clone)0");
        session.Tap("FriendSelectBase(Clone)");
        WaitFor("page main_scene/party_select_page");
        session.Tap("StartButton");
        WaitFor("\"Slimes block the gate to Liza Town.\"  (main_scene/conversation_page/LabelContent)");
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");
        LeaveQuestResult();
        WaitFor("\"The gate is open. Liza Town welcomes you!\"  (main_scene/conversation_page/LabelContent)");
        ReadAndTap("FrameButton");
        ReadAndTap("FrameButton");
        WaitFor("[main_scene/footer_menu_page/Camera/Controller/OpenButton]");
        Assert.Equal("quest_id=10001&quest_step_id=1&quest_self_position=2", session.LastQuery("/quest/get_serif_list"));
        // Liza Town's gate quest ends the phase at step 24, the step the next phase's check starts
        // from.
        Assert.Equal(new[] { "step=22", "step=23", "step=24" }, SavedSteps().Skip(before + 14).Distinct());
    }

    // Back on the map the released-map lesson shows Liza Town; its six story quests, then the Whisper Forest's seven and
    // the Shrine of Waking's last one, each a talk, a battle and a talk, lead to the home page with the whole footer.
    private void PlayFromLizaTownToTheHomePage()
    {
        session.Tap("ReturnButton");
        WaitFor("\"The road to Liza Town is open! New areas appear on the map as the story goes on. Tap to go on.\"  (main_scene/tutorial_overlay_page/TutorialOverlayPageController/AnchorCenter/Ppt_331)");
        // The released-map lesson shows no medal count.
        Assert.DoesNotContain("MedalLabel", session.Screen);
        session.Tap("TouchButton");
        session.Tap("City_11");
        WaitFor("\"Story quests carry the tale on; free quests can be played again and again. Tap to go on.\"");
        session.Tap("TouchButton");
        // After the second TouchButton no lesson overlay remains, so the story quests are played
        // with free taps.
        Assert.DoesNotContain("tutorial_overlay_page", session.Screen);
        PlayStoryQuests(6);
        // Only part of the text is matched here.
        WaitFor("\"Liz\"");
        session.Tap("ReturnButton");
        WaitFor("City_13");
        session.Tap("City_13");
        WaitFor("\"Whisper Forest\"  (main_scene/quest_selection_page/QuestSelectionPageController/AreaName)");
        PlayStoryQuests(7);
        WaitFor("\"Shrine of Waking\"");
        session.Tap("City_12");
        // The wait lets the Shrine of Waking's quest list load before the first quest is tapped.
        session.Wait(1);
        PlayStoryQuests(1);

        WaitFor("page main_scene/home_page");
        Assert.Equal("quest_id=11201&quest_step_id=1&quest_self_position=2", session.LastQuery("/quest/get_serif_list"));
        // The home page shows the full footer, down to FooterOther.
        Assert.Contains("[main_scene/footer_menu_page/Camera/Controller/FooterButtonGroup/FooterOther]", session.Screen);
        Assert.False(TutorialManager.inTutorial);
        Assert.True(TutorialManager.IsQuestTutorialEnd());
        // SkipWhile drops every entry before the first step=24 and Distinct keeps the first-seen
        // order, so this checks which steps the story quests saved and in what order, ending at
        // step 67.
        Assert.Equal(new[] { "step=24", "step=25", "step=27", "step=30", "step=33", "step=35", "step=38", "step=42", "step=45", "step=48", "step=51", "step=53", "step=56", "step=59", "step=62", "step=65", "step=67" },
            SavedSteps().SkipWhile(q => q != "step=24").Distinct());
    }

    // Plays the area's first count story quests in turn, each up to its last after-story line.
    private void PlayStoryQuests(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Quests are named by index, e.g. i = 0 gives "0_MainStoryBase(Clone)".
            session.Tap(i + "_MainStoryBase(Clone)");
            session.Wait(1);
            session.Tap("SubQuestBase(Clone)0");
            session.Tap("FriendSelectBase(Clone)");
            WaitFor("page main_scene/party_select_page");
            session.Tap("StartButton");
            // This reads the talk before the battle; the one after it is read at the end of the
            // loop.
            ReadToTheEnd();
            // The last step saved before the battle, to compare with the one saved after it.
            string started = SavedSteps().Last();
            LeaveQuestResult();
            // the won battle saves the step that follows it
            Assert.NotEqual(started, SavedSteps().Last());
            ReadToTheEnd();
        }
    }

    // Waits out a won quest battle and taps through its result page, declining the friend request.
    private void LeaveQuestResult()
    {
        // Up to 60 waits for the result page; a wave break shown on the way is tapped, so the next
        // wave starts.
        for (int i = 0; i < 60 && !session.Screen.Contains("quest_result_page"); i++)
        {
            if (session.Screen.Contains("wave_interval(Clone)]"))
                session.Player.Tap("wave_interval(Clone)");
            session.Wait(1);
        }
        // Taps the result page every 1.2 until the friend-request popup's Cancel button is found,
        // for up to 30 rounds.
        for (int i = 0; i < 30 && session.Player.Find("Confirm/CancelButton") == null; i++) { session.Player.Tap("quest_result_page"); session.Wait(1.2f); }
        session.Tap("Confirm/CancelButton");
    }

    // The player reads (the text has typed out), then taps.
    private void ReadAndTap(string path)
    {
        // The two-unit wait lets the text finish typing before the tap.
        session.Wait(2);
        session.Tap(path);
    }

    // Taps through the talk that opens, line by line, until it closes.
    private void ReadToTheEnd()
    {
        // Ends once the talk's FrameButton is gone, or after ten lines, whichever comes first.
        WaitFor("conversation_page/FrameButton");
        for (int i = 0; i < 10 && session.Screen.Contains("conversation_page/FrameButton"); i++)
            ReadAndTap("FrameButton");
    }

    // Luu talks on, a tap a line, until the screen shows the text.
    private void LuuUntil(string text)
    {
        // Up to 12 rounds; the screen is checked after each wait and before each tap, so the tap
        // never goes past the text being sought.
        for (int i = 0; i < 12; i++)
        {
            session.Wait(2);
            if (session.Screen.Contains(text))
                break;
            session.Tap("SerihuFrame");
        }
        // Fails with the text if all 12 rounds pass without it showing.
        Assert.Contains(text, session.Screen);
    }

    [Fact]
    public void PentagramHelpPlaysLuusLessonThenGoesBackToThePentagram()
    {
        // Step 67 is the last step the full run saves, so the tutorial is over and the home page's
        // menus are open.
        LogIn(67);
        UnitPlay.Menu(session, "FooterOther", "OtherButtonGroup/OtherUserInfo");
        session.Tap("menu_playerinfo_page/PentagramButton");
        session.Tap("HelpButton");
        session.Tap("HelpMovieButton");
        // The help movie button opens Luu's pentagram lesson rather than the pentagram itself.
        Assert.Contains("\"Meow! I am Luu. Let me show you the pentagram.\"  (main_scene/tutorial_pentagram_page/SerihuFrame/Label)", session.Screen);

        LuuUntil("step7/Button]");
        ReadAndTap("step7/Button");
        LuuUntil("\"Tap Yes to learn it.\"");
        ReadAndTap("PopupWindow/Yes");
        // The AP label reads 4 after the first skill is learned and 2 after the last.
        Assert.Contains("\"AP:4\"", session.Screen);
        ReadAndTap("PopupWindow/OK");
        ReadAndTap("step9/Button");
        // The step9 skill's popup says its conditions are not met, instead of asking to learn it.
        Assert.Contains("\"The conditions are not met. It cannot be learned yet.\"  (main_scene/tutorial_pentagram_page/PopupWindow/Msg)", session.Screen);
        LuuUntil("\"Conditions also ask for proficiency in an element.\"");
        ReadAndTap("PopupWindow/OK");
        ReadAndTap("step12/Button");
        LuuUntil("\"Tap Yes to learn it.\"");
        ReadAndTap("PopupWindow/Yes");
        ReadAndTap("PopupWindow/OK");
        LuuUntil("step21/Button]");
        ReadAndTap("step21/Button");
        ReadAndTap("PopupWindow/Yes");
        Assert.Contains("\"AP:2\"", session.Screen);
        ReadAndTap("PopupWindow/OK");

        // When Luu is done the game goes back to the pentagram page, and the lesson page is gone.
        LuuUntil("page main_scene/pentagram_page");
        Assert.DoesNotContain("tutorial_pentagram_page", session.Screen);
    }

    [Fact]
    public void LastTalkEndsTheTutorialOnTheHomePage()
    {
        // At step 66 the game opens on the last talk.
        LogIn(66);
        Assert.Contains("\"The kingdom is yours to protect now, Alto.\"", session.Screen);

        session.Tap("FrameButton");

        // One tap ends the talk on the home page, saves only step 67 and clears inTutorial.
        Assert.Contains("page main_scene/home_page", session.Screen);
        Assert.Equal(new[] { "step=67" }, SavedSteps());
        Assert.False(TutorialManager.inTutorial);
    }

}
