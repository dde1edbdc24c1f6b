/*
 * Drives the unit-growth screens through a scripted player session: unit enhancement and
 * evolution, equipping, selling, sorting and enhancing materia, and the pentagram ability board.
 * Each test starts a session with UnitPlay.Start or ShopTests.Start and moves through it by
 * tapping named objects. It then checks label text, button state, the query string last sent to an
 * endpoint, and the screen dump. The two refusal tests write a data folder whose power-up reply
 * carries an error status, then delete it afterwards.
 */
using System.Linq;
using Xunit;

public class GrowthTests
{
    [Fact]
    public void EnhancementSpendsPointsOnTheChosenBase()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitEnhancement");
            Assert.True(UnitPlay.Enabled(s, "enhancement_base_card_selection_page/SortButton"));
            s.Tap("enhancement_base_card_selection_page/SortButton");
            UnitPlay.Drag(s, "SortPanel/Grid/Button0", 500); // level, high first
            s.Tap("SortGroup/SearchButton");
            // The wait gives the list time to rebuild before the first card's label is read.
            s.Wait(2);
            // With the highest level first the top card is Gale; after the reverse sort below it
            // is Slime, the unit then enhanced.
            Assert.Equal("Gale", UnitPlay.Label(s, "Grid/unit_base(Clone)/LabelProperty"));
            s.Tap("enhancement_base_card_selection_page/SortButton");
            UnitPlay.Drag(s, "SortPanel/Grid/Button0", 100); // level, low first
            s.Tap("SortGroup/SearchButton");
            s.Wait(2);
            Assert.Equal("Slime", UnitPlay.Label(s, "Grid/unit_base(Clone)/LabelProperty"));
            s.TapItem("Slime");
            s.Tap("enhancement_page/PlusButton");
            s.Tap("enhancement_page/PlusButton");
            // Two taps on plus set the points to spend to 19, wrapped in a color tag other than
            // the red one used when the player lacks points.
            Assert.Equal("[feb00a]19[-]", UnitPlay.Label(s, "enhancement_page/LabelConsumePoint"));
            s.Tap("enhancement_page/EnhanceButton");
            // The request carries the unit id and the same 19 points; StartsWith leaves any later
            // query fields unchecked.
            Assert.StartsWith("unit_data_id=10006&unit_growth_point=19&", s.LastQuery("/unit/power_up"));
            Assert.Contains("\"Enhanced!\"", s.Screen);
            s.Wait(4);
            // After the effect, the level label reads 3/30 and the remaining points read 21.
            Assert.Equal("3/30", UnitPlay.Label(s, "enhancement_page/LabelLv"));
            Assert.Equal("21", UnitPlay.Label(s, "enhancement_page/LabelPoint"));
        }
    }

    // enhancement_top_page is opened by no page of the game but its own material page; so the test opens it.
    [Fact]
    public void OlderEnhancementFlowGoesFromTopToMaterialsAndBack()
    {
        using (var s = UnitPlay.Start())
        {
            // Switches straight to the page with the loading effect and a clean load, then runs
            // the player before the screen is read.
            Singleton<PageSwitchManager>.Instance.SwitchPage("enhancement_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
            s.Player.Run();
            Assert.Contains("\"Choose the unit to enhance\"", s.Screen);
            s.Tap("enhancement_top_page/MaterialSelectButton");
            Assert.Contains("page main_scene/enhancement_material_card_selection_page", s.Screen);
            // The material page's select button returns to the top page, and from there the evolve
            // button leads to the evolution base selection.
            s.Tap("EnhancementSelectButton");
            Assert.Contains("page main_scene/enhancement_top_page", s.Screen);
            s.Tap("enhancement_top_page/EvolveButton");
            Assert.Contains("page main_scene/evolution_base_card_selection_page", s.Screen);
        }
    }

    [Fact]
    public void EvolutionEvolvesTheBaseAndShowsTheResult()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitEvolution");
            s.TapItem("Lina");
            // Lina holds both of the two needed materials, so the count shows 2/2 in a different
            // color from the red 1/2 that Cain gets in the missing-materials test.
            Assert.Equal("[3c0000](2/2)[-]", UnitPlay.Label(s, "Material0/Count"));
            s.Tap("evolution_material_card_selection_page/EvolutionButton");
            // Only the unit id is sent; the effect page comes first, and after the wait the unit
            // detail page opens with a popup comparing levels.
            Assert.Equal("unit_data_id=10002", s.LastQuery("/unit/evolution"));
            Assert.Contains("page main_scene/evolution_effect_page", s.Screen);
            s.Wait(4);
            Assert.Contains("page main_scene/unit_detail_page", s.Screen);
            Assert.Equal("12/40", UnitPlay.Label(s, "EvolutionStatusPopup/BeforeLv"));
        }
    }

    [Fact]
    public void EvolutionMaterialsListsTheHeldMaterials()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterOther", "OtherButtonGroup/OtherEvolution");
            // Reached from the other menu, the list shows each held material with its count out of
            // 255.
            Assert.Contains("\"Water Shard\"", s.Screen);
            Assert.Contains("\"[ffd11b]3/255[-]\"", s.Screen);
            Assert.Contains("\"[ffd11b]1/255[-]\"", s.Screen);
        }
    }

    [Fact]
    public void MateriaEquipsFromTheUnitDetailAndBuysSlots()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitList");
            s.Wait(1.5f);
            s.TapItem("Rudo");
            s.Tap("unit_detail_page/MaterialInfo1");
            // Opening slot 1 shows the note that the same materia can't be equipped twice; picking
            // Lv3/16 and confirming sends the unit, the materia and the slot index.
            Assert.Contains("\"Cannot be equipped twice\"", s.Screen);
            s.TapItem("Lv3/16");
            s.Tap("Confirm2Popup/OkButton");
            Assert.Equal("unit_data_id=10001&materia_data_id=20001&slot_idx=1", s.LastQuery("/unit/armMateria"));
            Assert.Equal("Power Stone", UnitPlay.Label(s, "InfoPopup/Name"));
            // Buying a slot opens a window whose after label includes 102.
            s.Tap("material_page/SlotUpButton");
            s.Tap("MateriaSlotWindow/YesButton");
            Assert.Contains("102", UnitPlay.Label(s, "MateriaSlotWindow/AfterLabel"));
        }
    }

    [Fact]
    public void MateriaSaleSellsThePickedMateriaAndRefusesEquippedOnes()
    {
        using (var s = UnitPlay.Start())
        {
            s.Tap("home_page/MateriaButton");
            s.Tap("material_page/SaleButton");
            // The sale page marks equipped materia, and its Sell button stays disabled until one
            // is picked.
            Assert.Contains("\"Equipped\"", s.Screen);
            Assert.Equal("Sell", UnitPlay.Label(s, "materia_sale_page/SaleButton/Label"));
            Assert.False(UnitPlay.Enabled(s, "materia_sale_page/SaleButton"));
            s.TapItem("Lv3/16");
            s.Tap("materia_sale_page/SaleButton");
            s.Tap("ConfirmWindow/OKButton");
            // Only the picked id goes in the request, and the gold label then reads 105.
            Assert.Equal("materia_data_ids=20001", s.LastQuery("/materia/sell_materia"));
            Assert.Equal("105", UnitPlay.Label(s, "materia_sale_page/LabelCurrentGold"));
        }
    }

    [Fact]
    public void MateriaSortOrdersTheList()
    {
        using (var s = UnitPlay.Start())
        {
            s.Tap("home_page/MateriaButton");
            s.Tap("material_page/SortButton");
            Assert.Contains("\"Limit break\"", s.Screen);
            UnitPlay.Drag(s, "SortPanel/Grid/Button0", 500); // level, high first
            s.Tap("SortGroup/SearchButton");
            s.Wait(2);
            // Levels are read from the MaterialBaseController components under the grid in child
            // order, not from labels, so the grid's own order after sorting is what gets checked.
            string[] levels = s.Player.Find("material_page/Panel/Grid").GetComponentsInChildren<MaterialBaseController>()
                .Select(m => m.materiaData.level.ToString()).ToArray();
            Assert.Equal(new[] { "16", "5", "3", "1" }, levels);
        }
    }

    [Fact]
    public void MateriaEnhancementRaisesTheLevelUntilTheGoldRunsOut()
    {
        using (var s = UnitPlay.Start())
        {
            s.Tap("home_page/MateriaButton");
            s.TapItem("Lv3/16");
            // Lv3/16 costs 20 gold; after one step it reaches Lv4, the next step needs 30, which
            // the player no longer has, so the button turns disabled.
            Assert.Equal("[00ff00] 20 gold", UnitPlay.Label(s, "materia_enhancement_page/GoldLabel"));
            Assert.Contains("\"Spend gold to raise the materia's level.\"", s.Screen);
            s.Tap("materia_enhancement_page/EnhanceButton");
            Assert.Equal("materia_data_id=20001", s.LastQuery("/materia/power_up"));
            s.Wait(5);
            Assert.Equal("[ff3333]Lv4 [-]Power Stone", UnitPlay.Label(s, "materia_enhancement_page/LabelMateria"));
            Assert.Equal("Next: +2 to the effect", UnitPlay.Label(s, "materia_enhancement_page/LabelNextPoint"));
            Assert.Equal("Not enough gold (needs 30)", UnitPlay.Label(s, "materia_enhancement_page/GoldLabel"));
            Assert.False(UnitPlay.Enabled(s, "materia_enhancement_page/EnhanceButton"));
        }
    }

    [Fact]
    public void ARefusedMateriaEnhancementLeavesTheButtonUsable()
    {
        // Builds a data folder whose materia power-up reply has status 1 and an error message; the
        // finally block deletes it even when an assertion fails.
        string data = PlayerSession.DataWith(("materia/power_up.json", "{\"header\": {\"status\": 1, \"errorMessage\": \"Not enough gold.\"}}"));
        try
        {
            // The second argument is the button that leads to the materia list, which the next tap
            // relies on.
            using (var s = ShopTests.Start(data, "home_page/MateriaButton"))
            {
                s.TapItem("Lv3/16");
                s.Tap("materia_enhancement_page/EnhanceButton");
                Assert.Equal("materia_data_id=20001", s.LastQuery("/materia/power_up"));
                // After the refusal the enhance button stays usable and the page camera again
                // takes events from the default layer only, so input on the page isn't left
                // blocked.
                Assert.True(UnitPlay.Enabled(s, "materia_enhancement_page/EnhanceButton"));
                Assert.Equal(1 << Config.LAYER_DEFAULT, s.Player.Find("materia_enhancement_page/Camera").GetComponent<UICamera>().eventReceiverMask.value);
            }
        }
        finally
        {
            System.IO.Directory.Delete(data, true);
        }
    }

    [Fact]
    public void PentagramUnlocksAnAbilityWithItsCost()
    {
        using (var s = UnitPlay.Start())
        {
            // the home page hides its pentagram button (TutorialManager.CanOpenPentagram() is false); the player info page has one
            UnitPlay.Menu(s, "FooterOther", "OtherButtonGroup/OtherUserInfo");
            s.Tap("menu_playerinfo_page/PentagramButton");
            // Abilities are read from the first board part in child order; the third, Fire Storm,
            // can't be unlocked yet, so its popup shows the cannot label and only an OK button.
            PentagramBaseController[] abilities = s.Player.Find("Board/Part0/Abilities").GetComponentsInChildren<PentagramBaseController>();
            Assert.Equal(new[] { "Fire Oath", "Fire Rush", "Fire Storm" }, abilities.Select(a => a.model.abilityName));
            s.Tap(abilities[2].gameObject);
            Assert.True(s.Player.Find("PopupPanel/CannotLabel").GetComponent<UILabel>().enabled);
            Assert.Null(s.Player.Find("PopupPanel/PopupYesButton"));
            s.Tap("PopupPanel/PopupOKButton");
            // Fire Rush shows an AP cost of 2; confirming sends its data id and the popup reports
            // the unlock.
            s.Tap(abilities[1].gameObject);
            Assert.Equal("AP cost: 2", UnitPlay.Label(s, "PopupPanel/APLabel"));
            s.Tap("PopupPanel/PopupYesButton");
            Assert.Equal("data_id=502", s.LastQuery("/pentagram/processAbility"));
            Assert.Equal("The ability is now yours.", UnitPlay.Label(s, "PopupPanel/ErrorMsg"));
        }
    }

    [Fact]
    public void EvolutionRefusesABaseWithMissingMaterials()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitEvolution");
            // The base list flags units lacking materials; Cain has 1 of 2, shown in red, so the
            // evolution button stays disabled.
            Assert.Contains("\"Missing materials\"", s.Screen);
            s.TapItem("Cain");
            Assert.Equal("[ff0000](1/2)[-]", UnitPlay.Label(s, "Material0/Count"));
            Assert.Contains("\"Materials: missing\"", s.Screen);
            Assert.False(UnitPlay.Enabled(s, "evolution_material_card_selection_page/EvolutionButton"));
        }
    }

    [Fact]
    public void ARefusedEnhancementGivesThePageAndFooterTheirInputBack()
    {
        // Same pattern as the materia refusal test, here with an error reply for unit power-up.
        string data = PlayerSession.DataWith(("unit/power_up.json", "{\"header\": {\"status\": 1, \"errorMessage\": \"Not enough points.\"}}"));
        try
        {
            using (var s = ShopTests.Start(data))
            {
                UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitEnhancement");
                s.TapItem("Slime");
                s.Tap("enhancement_page/PlusButton");
                s.Tap("enhancement_page/EnhanceButton");
                // Only that the request was made is checked; after the failed reply each camera
                // must get back its own layer, default for the page and footer menu for the
                // footer.
                Assert.Contains("/unit/power_up", s.Requests());
                Assert.Equal(1 << Config.LAYER_DEFAULT, s.Player.Find("enhancement_page/Camera").GetComponent<UICamera>().eventReceiverMask.value);
                Assert.Equal(1 << Config.LAYER_FOOTERMENU, s.Player.Find("footer_menu_page/Camera").GetComponent<UICamera>().eventReceiverMask.value);
            }
        }
        finally
        {
            System.IO.Directory.Delete(data, true);
        }
    }

    [Fact]
    public void EnhancementRefusesMorePointsThanThePlayerHas()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitEnhancement");
            s.TapItem("Rudo");
            // One plus tap on Rudo already asks for 285 points, shown in red, more than the player
            // holds, so enhance is disabled.
            s.Tap("enhancement_page/PlusButton");
            Assert.Equal("[ff0000]285[-]", UnitPlay.Label(s, "enhancement_page/LabelConsumePoint"));
            Assert.False(UnitPlay.Enabled(s, "enhancement_page/EnhanceButton"));
        }
    }

    [Fact]
    public void MateriaSortHidesLimitBreakMateriaAndOrdersByEffect()
    {
        using (var s = UnitPlay.Start())
        {
            s.Tap("home_page/MateriaButton");
            UIMateriaSortUtility.SortMateriaList(0, 9);   // all but limit break, effect high first
            // list is the model's array, read once; the second check reuses it, so both sorts must
            // set isVisible on this same array, where hidden entries stay in place and only the
            // visible ones are compared in order.
            MateriaData[] list = Singleton<DataBase>.Instance.GetModel<UserMateriaDataModel>().userMateriaData;
            Assert.Equal(new[] { 20005, 20001, 20003, 20002 }, list.Where(m => m.isVisible).Select(m => m.materiaDataId));
            UIMateriaSortUtility.SortMateriaList(5, 2);   // limit break only, id low first
            Assert.Equal(new[] { 20004 }, list.Where(m => m.isVisible).Select(m => m.materiaDataId));
        }
    }
}
