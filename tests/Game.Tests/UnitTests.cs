/*
 * Exercises the unit, party, collection and sort pages end to end by driving a logged-in
 * PlayerSession through taps, drags and waits, then checking label text, screen contents and the
 * requests the game sent. UnitPlay holds the steps the tests share: Start logs in, Menu opens a
 * footer sub-menu, and Label and Enabled read a UI object found by path. Each test disposes its
 * session through a using block. Two tests reach the joint party page by switching pages directly,
 * and one swaps in a failing server reply from a temporary data directory that it deletes
 * afterwards.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Steps a player takes on the unit and growth pages (shared by UnitTests and GrowthTests).</summary>
static class UnitPlay
{
    /// <summary>The player, logged in at the home page.</summary>
    public static PlayerSession Start()
    {
        // The caller owns the returned session and must dispose it; every test here does so
        // through using.
        var s = new PlayerSession();
        s.Tap("LoginButton");
        return s;
    }

    /// <summary>A footer tab, then an item of its sub-menu (the footer switches after a short wait).</summary>
    public static void Menu(PlayerSession s, string tab, string item)
    {
        s.Tap(tab);
        s.Wait(1);
        s.Tap(item);
        s.Wait(1);
    }

    /// <summary>Drags a scrolled list (a sort page's wheel) by dy and lets it settle.</summary>
    public static void Drag(PlayerSession s, string path, float dy)
    {
        s.Player.Drag(path, 0, dy);
        s.Wait(1);
    }

    public static string Label(PlayerSession s, string path)
    {
        // Find returns null for a missing path, as the Grid/Unit5 check relies on, so a wrong path
        // fails here with a NullReferenceException rather than an assertion message.
        return s.Player.Find(path).GetComponent<UILabel>().text;
    }

    public static bool Enabled(PlayerSession s, string path)
    {
        // Reads the collider rather than visibility, so this reports whether the button takes
        // taps.
        return s.Player.Find(path).GetComponent<BoxCollider>().enabled;
    }
}

public class UnitTests
{
    [Fact]
    public void UnitListShowsTheUnitsAndOpensOnesDetail()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitList");
            Assert.Contains("\"[ffd11b]8[-]/100\"", s.Screen);
            Assert.Contains("\"Slime\"", s.Screen);
            // Each test that taps a unit-list item waits 1.5 seconds after opening the list before
            // doing so.
            s.Wait(1.5f);
            s.TapItem("Cain");
            Assert.Contains("page main_scene/unit_detail_page", s.Screen);
            Assert.Equal("Cain the Mage", UnitPlay.Label(s, "unit_detail_page/LabelName"));
            // LastQuery gives the query string of the most recent request to that endpoint, which
            // shows which unit the detail page loaded.
            Assert.Equal("unit_data_id=10003", s.LastQuery("/unit/get_entire_unit"));
        }
    }

    [Fact]
    public void UnitDetailShowsStatsSkillsAndStoryAndLeadsToEnhancement()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitList");
            s.Wait(1.5f);
            s.TapItem("Rudo");
            Assert.Equal("15/50", UnitPlay.Label(s, "unit_detail_page/LabelLv"));
            Assert.Equal("Rudo Strike", UnitPlay.Label(s, "unit_detail_page/LabelSuperSkillName"));
            Assert.Equal("Empty slot", UnitPlay.Label(s, "unit_detail_page/MaterialInfo1/Detail"));
            Assert.Contains("\"Rudo's Oath\"", s.Screen);
            Assert.Contains("Clear quest 10203 to unlock", UnitPlay.Label(s, "unit_detail_page/LabelFlavor"));
            s.Tap("unit_detail_page/EnhanceButton");
            Assert.Contains("page main_scene/enhancement_page", s.Screen);
            Assert.Equal("15/50", UnitPlay.Label(s, "enhancement_page/LabelLv"));
        }
    }

    [Fact]
    public void UnitSaleSellsThePickedUnitAndRefusesPartyUnits()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitSale");
            Assert.True(UnitPlay.Enabled(s, "unit_sale_page/SortButton"));
            Assert.False(UnitPlay.Enabled(s, "unit_sale_page/SaleButton"));
            Assert.Equal("Sell", UnitPlay.Label(s, "unit_sale_page/SaleButton/Label"));
            Assert.Contains("\"In a party: cannot be sold\"", s.Screen);
            s.TapItem("Slime");
            Assert.Equal("100", UnitPlay.Label(s, "unit_sale_page/LabelGold"));
            Assert.True(UnitPlay.Enabled(s, "unit_sale_page/SaleButton"));
            s.Tap("unit_sale_page/SaleButton");
            s.Tap("ConfirmWindow/OKButton");
            Assert.Equal("unit_data_ids=10006", s.LastQuery("/unit/sell_unit"));
            // The expected total includes the 100 gold shown as the sale price of the picked unit.
            Assert.Equal("125", UnitPlay.Label(s, "unit_sale_page/LabelCurrentGold"));
            Assert.Contains("\"Sold.\"", s.Screen);
        }
    }

    [Fact]
    public void UnitSaleAnswersAgainAfterAUnitsDetailFails()
    {
        // The detail request for unit 10006 is answered with a non-zero status and an error
        // message, so the page has to handle a failed reply.
        string data = PlayerSession.DataWith(("unit/get_entire_unit/unit_data_id=10006.json", "{\"header\": {\"status\": 1, \"errorMessage\": \"No such unit.\"}}"));
        // The finally block removes the temporary data directory even when an assertion fails.
        try
        {
            using (var s = ShopTests.Start(data))
            {
                UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitSale");
                // The list item is the parent of the label reading Slime; First throws if no such
                // label exists.
                GameObject slime = UnityEngine.Object.FindObjectsOfType<UILabel>().First(l => l.name == "LabelProperty" && l.text == "Slime").transform.parent.gameObject;
                // The press is held across a one-second wait before release, and the assertion
                // below checks that this sent the detail request.
                UICamera.Notify(slime, "OnPress", true);
                s.Wait(1);
                UICamera.Notify(slime, "OnPress", false);
                s.Wait(1);
                Assert.Equal("unit_data_id=10006", s.LastQuery("/unit/get_entire_unit"));
                // After the failed reply the sort button still takes taps, and picking a unit
                // still enables selling.
                Assert.True(UnitPlay.Enabled(s, "unit_sale_page/SortButton"));
                s.TapItem("Slime");
                Assert.True(UnitPlay.Enabled(s, "unit_sale_page/SaleButton"));
            }
        }
        finally
        {
            System.IO.Directory.Delete(data, true);
        }
    }

    [Fact]
    public void UnitSortFiltersAndOrdersTheList()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitList");
            s.Wait(1.5f);
            s.Tap("unit_top_page/SortButton");
            UnitPlay.Drag(s, "SortPanel/Grid/Button0", 500);   // five rows down: level, high first
            UnitPlay.Drag(s, "BattlePanel/Grid/Button0", 100); // one row down: close range
            s.Tap("SortGroup/SearchButton");
            s.Wait(2);
            // Only four units pass the close-range filter, in descending level order, so no fifth
            // grid entry exists.
            Assert.Equal(new[] { "Gale", "Rudo", "Slime", "Alto" }, new[] { 1, 2, 3, 4 }.Select(i => UnitPlay.Label(s, "Grid/Unit" + i + "/LabelProperty")));
            Assert.Null(s.Player.Find("Grid/Unit5"));
        }
    }

    [Fact]
    public void PartyEditPutsTheChosenUnitInASlotAndSaves()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitComposition");
            // Putting Mira in slot 4 raises the cost from 23 to 30 of the 60 allowed.
            Assert.Equal("23/60", UnitPlay.Label(s, "party_edit_page/CostLabel"));
            s.Tap("Party_1/Units/Unit_4/Unit_Sprite_BG/Change/ChangeButton");
            Assert.Contains("\"Already in the party\"", s.Screen);
            s.TapItem("Mira");
            Assert.Equal("[8CCE15]Mira[-]", UnitPlay.Label(s, "Party_1/Units/Unit_4/Unit_Sprite_BG/Sprite_Status_Bg/Name"));
            Assert.Equal("30/60", UnitPlay.Label(s, "party_edit_page/CostLabel"));
            s.Tap("party_edit_page/DecisionButton");
            // LastBody gives the body of the last save request; it must carry Mira's id, 10004.
            Assert.Contains("10004", s.LastBody("/party/saveParties"));
        }
    }

    // The joint party page's only entry, the party page's JointPartyButton, is hidden by the page itself;
    // so these two start from the unit list and open the joint page as that button would.
    static PlayerSession JointPartyPage()
    {
        var s = UnitPlay.Start();
        UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitList");
        // Pretask 1 selects the first joint party, which the Party_1 paths in both tests then
        // read.
        Singleton<PageSwitchManager>.Instance.SwitchPage("joint_party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new JointPartyEditPagePretask(1));
        // Runs the player so the page switch is processed before the session is returned.
        s.Player.Run();
        return s;
    }

    [Fact]
    public void JointPartyEditShowsTheJointPartyAndSavesIt()
    {
        using (var s = JointPartyPage())
        {
            Assert.Equal("15/60", UnitPlay.Label(s, "joint_party_edit_page/CostLabel"));
            Assert.Equal("[8CCE15]Mira[-]", UnitPlay.Label(s, "Party_1/Units/Unit_2/Unit_Sprite_BG/Sprite_Status_Bg/Name"));
            s.Tap("joint_party_edit_page/DecisionButton");
            Assert.Contains("10004", s.LastBody("/party/saveJointParties"));
            Assert.Contains("\"The party was saved.\"", s.Screen);
        }
    }

    [Fact]
    public void PartyCardSelectionPicksTheUnitForASlot()
    {
        using (var s = JointPartyPage())
        {
            s.Tap("Party_1/Units/Unit_3/Unit_Sprite_BG/Change/ChangeButton");
            Assert.Contains("page main_scene/party_card_selection_page", s.Screen);
            // Units already placed in the party are marked with this text on the selection list.
            Assert.Contains("\"Already in the party\"", s.Screen);
            s.TapItem("Lina");
            Assert.Equal("[8CCE15]Lina[-]", UnitPlay.Label(s, "Party_1/Units/Unit_3/Unit_Sprite_BG/Sprite_Status_Bg/Name"));
            Assert.Equal("210", UnitPlay.Label(s, "Party_1/Units/Unit_3/Unit_Sprite_BG/Sprite_Status_Bg/ATKNum"));
            // Choosing Lina for slot 3 raises the cost from 15 to 21 of 60.
            Assert.Equal("21/60", UnitPlay.Label(s, "joint_party_edit_page/CostLabel"));
        }
    }

    [Fact]
    public void CollectionShowsTheBookAndAnEntrysEvolvedForm()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterOther", "OtherButtonGroup/OtherPictorial");
            // The collection counts 6 of 8 entries.
            Assert.Equal("[ffd11b]6[-]/8", UnitPlay.Label(s, "menu_unitlist_page/LabelUnit"));
            s.TapItem("Lina the Archer");
            Assert.Equal("Lina the Archer", UnitPlay.Label(s, "unit_detail_page/LabelName"));
            // The same detail page then shows the evolved form's name.
            s.Tap("unit_detail_page/AfterEvoButton");
            Assert.Equal("Lina the Sharpshooter", UnitPlay.Label(s, "unit_detail_page/LabelName"));
        }
    }

    [Fact]
    public void ImagePageShowsTheUnitAndReturnsToItsDetail()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitList");
            s.Wait(1.5f);
            s.TapItem("Rudo");
            s.Tap("unit_detail_page/FullScreenButton");
            Assert.Contains("page main_scene/image_page", s.Screen);
            // A loaded texture shows the image page actually displays the unit's picture.
            Assert.NotNull(s.Player.Find("image_page/Panel/Image").GetComponent<UITexture>().mainTexture);
            s.Tap("image_page/ReturnButton");
            Assert.Equal("Rudo the Fighter", UnitPlay.Label(s, "unit_detail_page/LabelName"));
        }
    }

    [Fact]
    public void UnitSortFiltersByAttributeAndOrdersByDateAndRarity()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitList");
            // Reads the model's list in its stored order and keeps only visible units, so each
            // SortUnits call below is checked both for which units it hides and for how it orders
            // the rest.
            Func<string[]> visible = () => Singleton<DataBase>.Instance.GetModel<UnitListModel>().unitList
                .Where(u => u.isVisible).Select(u => u.unitMst.shortName).ToArray();
            // Filter 6 with order 2 leaves just Lina and Slime, oldest first.
            UIUnitSortUtility.SortUnits(6, 2);   // water, oldest first
            Assert.Equal(new[] { "Lina", "Slime" }, visible());
            UIUnitSortUtility.SortUnits(0, 1);   // all, newest first
            Assert.Equal(new[] { "Ven", "Slime", "Gale", "Mira", "Cain", "Lina", "Rudo", "Alto" }, visible());
            UIUnitSortUtility.SortUnits(4, 3);   // healers, rarity high first
            Assert.Equal(new[] { "Mira" }, visible());
            UIUnitSortUtility.SortUnits(0, 4);   // all, rarity low first
            // With filter 0 every unit is visible, so this reads all eight rarities, which must
            // run from lowest to highest.
            Assert.Equal(new[] { 1, 1, 2, 2, 3, 3, 3, 4 }, Singleton<DataBase>.Instance.GetModel<UnitListModel>().unitList.Select(u => u.unitMst.rarity));
        }
    }
}
