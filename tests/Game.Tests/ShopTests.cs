/*
 * Each test logs in through Start and taps a footer or present button. It then follows one
 * purchase flow: the summon web page and its popups, medal trades, the shop's stone, gold and
 * stamina purchases, or the present box. Links of the web page are checked under net_ui/WebviewUI.
 * Tests that need other server answers write them into a copy of the default data. That copy is
 * deleted in finally, so it goes even when an assertion fails, and the session inside is disposed
 * before it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Summon, summon effect, shop and present box, from the program's start.
public class ShopTests
{
    // Logs in (the home page), then taps through the given buttons.
    internal static PlayerSession Start(string dataFolder, params string[] taps)
    {
        // A null folder means the default server data; each tap goes through session.Tap, which
        // throws if the button is not on the screen.
        var session = new PlayerSession(dataFolder);
        session.Tap("LoginButton");
        foreach (string tap in taps)
            session.Tap(tap);
        return session;
    }

    [Fact]
    public void SummonFromTheWebPageConfirmsThenRevealsAndGoesToTheUnit()
    {
        using (var session = Start(null, "FooterSummon"))
        {
            session.Wait(1);
            Assert.Contains("page main_scene/summon_top_page", session.Screen);
            Assert.Contains("\"Stones: 12000\"", session.Screen);
            Assert.Contains("\"Kingdom summon (5 stones)\"  (net_ui/WebviewUI/Link1)", session.Screen);

            session.Tap("Link1");
            // The trailing space is part of the popup's label text.
            Assert.Contains("\"Summon for 5 stones? \"", session.Screen);

            session.Tap("PopupOKButton");
            Assert.Contains("page main_scene/summon_effect_page", session.Screen);
            // StartsWith checks only the id and count at the front of the summon query.
            Assert.StartsWith("id=11&num=1", session.LastQuery("/summon/execSummon"));
            Assert.Equal("Cain the Mage", Singleton<DataBase>.Instance.GetModel<SummonResultModel>().summonResultUnitList[0].name);

            // 3.5 seconds let the summon effect play out and move on to the summoned unit's detail
            // page.
            session.Wait(3.5f);
            Assert.Contains("page main_scene/unit_detail_page", session.Screen);
            Assert.Equal(1031, Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>().unitMstModel.unitMstId);
        }
    }

    [Fact]
    public void TheWebPageLoadedTwiceAtOnceShowsEachLinkOnce()
    {
        using (var session = Start(null, "FooterSummon"))
        {
            session.Wait(1);
            // The same URL is loaded twice with no Run between. The check is that Link2 exists and
            // a second Link2 cannot be tapped.
            WebviewLoader.LoadURL(WebviewLoader.Url);
            WebviewLoader.LoadURL(WebviewLoader.Url);
            session.Wait(1);
            Assert.Contains("(net_ui/WebviewUI/Link2)", session.Screen);
            Assert.False(session.Player.Tap("net_ui/WebviewUI/Link2#2"));
        }
    }

    [Fact]
    public void ARefusedSummonReturnsToTheSummonPageWithTheServersMessage()
    {
        // A header status of 1 with an error message makes the summon fail, and the message is
        // shown on the summon page.
        string data = PlayerSession.DataWith(("summon/execSummon.json", "{\"header\": {\"status\": 1, \"errorMessage\": \"Not enough summon stones.\"}}"));
        try
        {
            using (var session = Start(data, "FooterSummon"))
            {
                session.Wait(1);
                session.Tap("Link2");
                session.Tap("PopupOKButton");
                session.Wait(1);
                Assert.Contains("page main_scene/summon_top_page", session.Screen);
                Assert.Contains("\"Not enough summon stones.\"  (main_scene/summon_top_page/PopupError/PopupErrorMessage)", session.Screen);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    [Fact]
    public void MedalTradeConfirmsAndShowsWhatCameBack()
    {
        using (var session = Start(null, "FooterSummon"))
        {
            session.Wait(1);
            session.Tap("Tabs/Button4");
            session.Wait(1);
            session.Tap("Link1");
            Assert.Contains("\"Trade 2 medals for 1000 Gold? \"", session.Screen);

            session.Tap("PopupOKButton");
            // Substring(0, 10) compares exactly the length of "id=2&num=1"; a query shorter than
            // ten characters would throw.
            Assert.Equal("id=2&num=1", session.LastQuery("/item/tradeExec").Substring(0, 10));
            Assert.Contains("\"You received 1000 Gold.\"", session.Screen);
            // Two medals are spent by the trade, and the user model then holds 1.
            Assert.Equal(1, Singleton<DataBase>.Instance.GetModel<UserDataModel>().medal);
        }
    }

    [Fact]
    public void AnAllWorldFieldOpensTheEventSummonPage()
    {
        using (var session = Start(null, "FooterSummon"))
        {
            session.Wait(1);
            session.Tap("Circle/Item9");
            session.Wait(1);
            // Tapping Item9 makes the web view load the event summon URL with id 9.
            Assert.EndsWith("/summon/event/?id=9", WebviewLoader.Url);
            Assert.Contains("\"All-world summon (5 stones)\"  (net_ui/WebviewUI/Link1)", session.Screen);

            // its summon comes with the premium effect, then reveals the unit
            session.Tap("Link1");
            session.Tap("PopupOKButton");
            // This summon carries the premium effect, which is why a longer Wait(5) comes before
            // the unit page.
            Assert.True(Singleton<DataBase>.Instance.GetModel<SummonResultModel>().premiumEffect);
            session.Wait(5);
            Assert.Contains("page main_scene/unit_detail_page", session.Screen);
        }
    }

    [Fact]
    public void TheApResetTradeAsksTwiceThenOpensThePentagram()
    {
        using (var session = Start(null, "FooterSummon"))
        {
            session.Wait(1);
            session.Tap("Tabs/Button4");
            session.Wait(1);
            session.Tap("Link2");
            session.Tap("APResetOKButton");
            Assert.Contains("\"Your AP will be reset. Really?\"", session.Screen);
            // The first OK only asks again and sends nothing; after a second, the second OK sends
            // the reset and opens the pentagram page.
            Assert.DoesNotContain("/item/tradeAPReset", session.Requests());

            session.Wait(1);
            session.Tap("APResetOKButton");
            Assert.Contains("/item/tradeAPReset", session.Requests());
            Assert.Contains("page main_scene/pentagram_page", session.Screen);
        }
    }

    [Fact]
    public void StonesGoToTheStoreWhichAnswersUnpaidSoTheListIsReloaded()
    {
        using (var session = Start(null, "FooterShop"))
        {
            session.Wait(1.5f);
            Assert.Contains("\"5 Summon stones\"", session.Screen);
            // The /shop requests made so far are counted, so the tap can be shown to add exactly
            // one reload.
            int shopRequests = session.Requests().Count(r => r == "/shop");

            session.Tap("StoneGrid/ShopBase(Clone)/PurchaseButton");
            Assert.Equal(shopRequests + 1, session.Requests().Count(r => r == "/shop"));
            // Nothing goes to /shop/purchase, and the stone item is still listed after the reload.
            Assert.DoesNotContain(session.Requests(), r => r.StartsWith("/shop/purchase"));
            Assert.Contains("\"5 Summon stones\"", session.Screen);
        }
    }

    [Fact]
    public void GoldAndStaminaAreBoughtFromTheServerWithStones()
    {
        using (var session = Start(null, "FooterShop"))
        {
            session.Wait(1.5f);
            session.Tap("ButtonGold");
            session.Tap("GoldGrid/ShopBase(Clone)/PurchaseButton");
            // Gold is paid for with stones: the confirmation shows 10 stones, and the yes button
            // sends the product id.
            Assert.Contains("\"Price: 10 stones\"", session.Screen);
            session.Tap("ConfirmPurchaseYesButton");
            Assert.Equal("product_id=gold_10000", session.LastQuery("/shop/purchase_gold"));
            Assert.Contains("\"Purchase complete.\"", session.Screen);

            session.Tap("ConfirmPurchaseCloseButtonCenter");
            session.Tap("BuyEneryButton");
            session.Tap("EneryYesButton");
            Assert.Contains("/shop/recovery_stamina", session.Requests());
            // The stamina purchase leaves AP at 30 in the user model, and the window shows the
            // full message.
            Assert.Equal(30, Singleton<DataBase>.Instance.GetModel<UserDataModel>().stamina);
            Assert.Contains("\"Your AP is full again.\"  (main_scene/shop_top_page/EnergyWindow/EneryAfterLabel)", session.Screen);
        }
    }

    [Fact]
    public void AClosedShopWithFullBoxesShowsItsNoticeAndGreysTheBoxButtons()
    {
        // Closes the shop with a message, and raises the unit and materia box caps from 100 to
        // 200. Each Replace must match shop.json exactly, with no spaces.
        string data = PlayerSession.DataWith(("shop.json", PlayerSession.DefaultDataText("shop.json")
            .Replace("\"shopEnable\":true,\"message\":\"\"", "\"shopEnable\":false,\"message\":\"The shop is closed.\"")
            .Replace("\"maxUnit\":100", "\"maxUnit\":200").Replace("\"maxMateria\":100", "\"maxMateria\":200")));
        try
        {
            using (var session = Start(data, "FooterShop"))
            {
                session.Wait(1.5f);
                Assert.Contains("\"The shop is closed.\"  (main_scene/shop_top_page/Popup_Panel/Warning_Closed_Bata/Sprite_Popup_Frame/Sprite_Popup_bg/Label_Unit)", session.Screen);
                Assert.Contains("\"5 Summon stones\"", session.Screen);
                // The unit box button is missing from the dump, and the materia slot button shows
                // its off sprite.
                Assert.DoesNotContain("BuyUnitButton]", session.Screen);
                Assert.Equal("btn_materia_add_off", GameObject.Find("BuyMateriaSlotButton/Background").GetComponent<UISprite>().spriteName);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    [Fact]
    public void AnItemDearerThanTheGoldOnHandCannotBeBought()
    {
        using (var session = Start(null, "FooterShop"))
        {
            session.Wait(1.5f);
            session.Tap("ButtonItem");
            string screen = session.Screen;
            Assert.Contains("\"Stamina potion\"", screen);
            Assert.Contains("\"Materia box\"", screen);
            // 3 stones: buyable; 5000 gold with 25 on hand: its button is taken away.
            Assert.Single(screen.Split('\n'), l => l.Contains("ItemGrid/ShopBase(Clone)/PurchaseButton]"));
        }
    }

    [Fact]
    public void GiftsOtherThanUnitsAreReceivedTogether()
    {
        using (var session = Start(null, "PresentButton"))
        {
            session.Wait(1);
            Assert.Contains("page main_scene/present_box_page", session.Screen);
            Assert.Contains("\"Cain the Mage\"", session.Screen);
            Assert.Contains("\"Summon stone\"", session.Screen);

            session.Tap("AllExceptUnitButton");
            // Only the non-unit gifts 502 and 503 are sent, together in one request.
            Assert.Equal("present_data_ids=502,503", session.LastQuery("/present/receive_select_ids"));
            Assert.Contains("\"Received 2 gifts.\"", session.Screen);
        }
    }

    [Fact]
    public void AFullUnitBoxRefusesTheUnitGiftsWithTheServersMessage()
    {
        // The header status is 0, but presentReceive carries an error with unitError set. The box
        // then shows that message and offers the way to the shop.
        string data = PlayerSession.DataWith(("present/receive_all.json", "{\"header\": {\"status\": 0, \"errorMessage\": \"\"}, \"presentReceive\": {\"errorMessage\": \"Your unit box is full.\", \"unitError\": true, \"materiaError\": false, \"evolutionMaterialError\": false, \"receivedPresentList\": []}}"));
        try
        {
            using (var session = Start(data, "PresentButton"))
            {
                session.Wait(1);
                session.Tap("AllReceiveButton");
                Assert.Contains("\"Your unit box is full.\"  (main_scene/present_box_page/WarningWindow/WarningTextLabel)", session.Screen);
                Assert.Contains("[main_scene/present_box_page/WarningWindow/ToShopButton]", session.Screen);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }
}
