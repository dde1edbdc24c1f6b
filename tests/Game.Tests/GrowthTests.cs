using System.Linq;
using UnityEngine;
using Xunit;

public class GrowthTests
{
    [Fact]
    public void EnhancementSpendsPointsOnTheChosenBase()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitEnhancement");
            UnitPlay.TapItem(s, "Slime");
            s.Tap("enhancement_page/PlusButton");
            s.Tap("enhancement_page/PlusButton");
            Assert.Equal("[feb00a]19[-]", UnitPlay.Label(s, "enhancement_page/LabelConsumePoint"));
            s.Tap("enhancement_page/EnhanceButton");
            Assert.StartsWith("unit_data_id=10006&unit_growth_point=19&", UnitPlay.Query(s, "/unit/power_up"));
            Assert.Contains("\"Enhanced!\"", s.Screen);
            UnitPlay.Wait(s, 4);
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
            Singleton<PageSwitchManager>.Instance.SwitchPage("enhancement_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
            s.Player.Run();
            Assert.Contains("\"Choose the unit to enhance\"", s.Screen);
            s.Tap("enhancement_top_page/MaterialSelectButton");
            Assert.Contains("page main_scene/enhancement_material_card_selection_page", s.Screen);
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
            UnitPlay.TapItem(s, "Lina");
            Assert.Equal("[3c0000](2/2)[-]", UnitPlay.Label(s, "Material0/Count"));
            s.Tap("evolution_material_card_selection_page/EvolutionButton");
            Assert.Equal("unit_data_id=10002", UnitPlay.Query(s, "/unit/evolution"));
            Assert.Contains("page main_scene/evolution_effect_page", s.Screen);
            UnitPlay.Wait(s, 4);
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
            UnitPlay.Wait(s, 1.5f);
            UnitPlay.TapItem(s, "Rudo");
            s.Tap("unit_detail_page/MaterialInfo1");
            Assert.Contains("\"Cannot be equipped twice\"", s.Screen);
            UnitPlay.TapItem(s, "Lv3/16");
            s.Tap("Confirm2Popup/OkButton");
            Assert.Equal("unit_data_id=10001&materia_data_id=20001&slot_idx=1", UnitPlay.Query(s, "/unit/armMateria"));
            Assert.Equal("Power Stone", UnitPlay.Label(s, "InfoPopup/Name"));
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
            Assert.Contains("\"Equipped\"", s.Screen);
            Assert.False(UnitPlay.Enabled(s, "materia_sale_page/SaleButton"));
            UnitPlay.TapItem(s, "Lv3/16");
            s.Tap("materia_sale_page/SaleButton");
            s.Tap("ConfirmWindow/OKButton");
            Assert.Equal("materia_data_ids=20001", UnitPlay.Query(s, "/materia/sell_materia"));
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
            UnitPlay.Wait(s, 2);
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
            UnitPlay.TapItem(s, "Lv3/16");
            Assert.Equal("[00ff00] 20 gold", UnitPlay.Label(s, "materia_enhancement_page/GoldLabel"));
            s.Tap("materia_enhancement_page/EnhanceButton");
            Assert.Equal("materia_data_id=20001", UnitPlay.Query(s, "/materia/power_up"));
            UnitPlay.Wait(s, 5);
            Assert.Equal("[ff3333]Lv4 [-]Power Stone", UnitPlay.Label(s, "materia_enhancement_page/LabelMateria"));
            Assert.Equal("Not enough gold (needs 30)", UnitPlay.Label(s, "materia_enhancement_page/GoldLabel"));
            Assert.False(UnitPlay.Enabled(s, "materia_enhancement_page/EnhanceButton"));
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
            PentagramBaseController[] abilities = s.Player.Find("Board/Part0/Abilities").GetComponentsInChildren<PentagramBaseController>();
            Assert.Equal(new[] { "Fire Oath", "Fire Rush", "Fire Storm" }, abilities.Select(a => a.model.abilityName));
            Tap(s, abilities[2].gameObject);
            Assert.True(s.Player.Find("PopupPanel/CannotLabel").GetComponent<UILabel>().enabled);
            Assert.Null(s.Player.Find("PopupPanel/PopupYesButton"));
            s.Tap("PopupPanel/PopupOKButton");
            Tap(s, abilities[1].gameObject);
            Assert.Equal("AP cost: 2", UnitPlay.Label(s, "PopupPanel/APLabel"));
            s.Tap("PopupPanel/PopupYesButton");
            Assert.Equal("data_id=502", UnitPlay.Query(s, "/pentagram/processAbility"));
            Assert.Equal("The ability is now yours.", UnitPlay.Label(s, "PopupPanel/ErrorMsg"));
        }
    }

    [Fact]
    public void EvolutionRefusesABaseWithMissingMaterials()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitEvolution");
            Assert.Contains("\"Missing materials\"", s.Screen);
            UnitPlay.TapItem(s, "Cain");
            Assert.Equal("[ff0000](1/2)[-]", UnitPlay.Label(s, "Material0/Count"));
            Assert.Contains("\"Materials: missing\"", s.Screen);
            Assert.False(UnitPlay.Enabled(s, "evolution_material_card_selection_page/EvolutionButton"));
        }
    }

    [Fact]
    public void EnhancementRefusesMorePointsThanThePlayerHas()
    {
        using (var s = UnitPlay.Start())
        {
            UnitPlay.Menu(s, "FooterUnit", "UnitButtonGroup/UnitEnhancement");
            UnitPlay.TapItem(s, "Rudo");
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
            MateriaData[] list = Singleton<DataBase>.Instance.GetModel<UserMateriaDataModel>().userMateriaData;
            Assert.Equal(new[] { 20005, 20001, 20003, 20002 }, list.Where(m => m.isVisible).Select(m => m.materiaDataId));
            UIMateriaSortUtility.SortMateriaList(5, 2);   // limit break only, id low first
            Assert.Equal(new[] { 20004 }, list.Where(m => m.isVisible).Select(m => m.materiaDataId));
        }
    }

    static void Tap(PlayerSession s, GameObject go)
    {
        UICamera.Notify(go, "OnClick", null);
        s.Player.Run();
    }
}
