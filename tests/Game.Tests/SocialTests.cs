/*
 * Drives the friend, mission and menu pages through a PlayerSession from program start. Each test
 * opens a page, taps through it and checks the screen text, the last request's query or body, and
 * the models or settings left behind. Other opens an entry under the footer Other tab, and Type
 * writes straight into an input field's value. Tests that need different server data build a data
 * directory with DataWith and delete it when done.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Friends, missions and the menu pages, from the program's start (footer "Other" tab and home shortcuts).
public class SocialTests
{
    /// <summary>
    /// Passes null where the mission history test passes a data directory, then taps the footer
    /// Other tab and the given entry.
    /// </summary>
    static PlayerSession Other(string button)
    {
        return ShopTests.Start(null, "FooterOther", button);
    }

    /// <summary>
    /// Sets the input's value directly instead of sending key presses; a later button tap reads it.
    /// </summary>
    static void Type(PlayerSession session, string input, string text)
    {
        session.Player.Find(input).GetComponent<UIInput>().value = text;
    }

    [Fact]
    public void FriendListShowsFriendsWithTheirLeadersAndRemovesOne()
    {
        using (var session = Other("OtherFriend"))
        {
            Assert.Contains("page main_scene/friend_list_page", session.Screen);
            Assert.Contains("\"Mika\"", session.Screen);
            Assert.Contains("\"Lina's Call\"", session.Screen);
            // The count label reads friends/limit, so removing one friend drops it from 3/30 to
            // 2/30.
            Assert.Contains("\"3/30\"", session.Screen);

            session.Tap("FriendCancelButton");
            session.Tap("ConfirmWindow/OptionPopup/OKButton");
            // The removed friend's uid goes in the query.
            Assert.Equal("friend_uid=100002", session.LastQuery("/friend/remove_friend"));
            Assert.DoesNotContain("\"Mika\"", session.Screen);
            Assert.Contains("\"2/30\"", session.Screen);
        }
    }

    [Fact]
    public void FriendListSortFiltersLeadersByTypeAndOrdersByLevel()
    {
        using (var session = Other("OtherFriend"))
        {
            FriendListModel model = Singleton<DataBase>.Instance.GetModel<FriendListModel>();
            // The first call keeps all three friends in a new order; the second marks all but one
            // leader invisible without removing anyone from the list, and FriendListVisibleLength
            // counts only the visible one.
            UIFriendSortUtility.SortFriends(0, 5);
            Assert.Equal(new[] { "Sora", "Mika", "Ren" }, model.friendList.Select(f => f.userData.name));

            UIFriendSortUtility.SortFriends(3, 6);
            Assert.Equal(new[] { "Ren" }, model.friendList.Where(f => f.leaderUnitData.isVisible).Select(f => f.userData.name));
            Assert.Equal(1, model.FriendListVisibleLength);
        }
    }

    [Fact]
    public void AFriendRequestIsAccepted()
    {
        using (var session = Other("OtherFriend"))
        {
            session.Tap("FriendNoticeButton");
            Assert.Contains("page main_scene/friend_notice_page", session.Screen);
            Assert.Contains("\"Yuki\"", session.Screen);
            // Received requests have admit and refuse buttons but no cancel; the sent tab shows
            // only cancel.
            Assert.DoesNotContain("RemoveApplyButton", session.Screen);

            session.Tap("ApplyingTabButton");
            Assert.Contains("\"Hana\"", session.Screen);
            Assert.DoesNotContain("FriendAdmitButton", session.Screen);
            Assert.DoesNotContain("FriendRefuseButton", session.Screen);
            session.Tap("RemoveApplyButton");
            Assert.Equal("friend_uid=100006", session.LastQuery("/friend/cancel_apply_friend"));

            session.Tap("ApplyTabButton");
            session.Tap("FriendAdmitButton");
            Assert.Equal("friend_uid=100005", session.LastQuery("/friend/admit_friend"));
            // Admitting moves the requester into the friend list model, and with no requests left
            // the page shows the empty message.
            Assert.DoesNotContain("\"Yuki\"", session.Screen);
            Assert.Contains("\"No friend requests.\"", session.Screen);
            Assert.Contains(Singleton<DataBase>.Instance.GetModel<FriendListModel>().friendList, f => f.userData.name == "Yuki");
        }
    }

    [Fact]
    public void FriendSearchRefusesAnEmptyIdThenFindsAPlayerAndApplies()
    {
        using (var session = Other("OtherFriend"))
        {
            session.Tap("FriendSearchButton");
            // An empty ID is refused on the client, with no search request.
            session.Tap("KeywordSearchResultButton");
            Assert.Contains("\"Enter a player ID.\"", session.Screen);
            Assert.DoesNotContain("/friend/search_users", session.Requests());

            session.Tap("ErrorPopupBackBtn");
            session.Tap("ConditionSearchResultButton"); // rank 1-10: nobody
            Assert.Contains("\"No players found.\"", session.Screen);

            // a second search from the result page's own Search button shows its own results
            session.Tap("friend_search_result_page/FriendSearchButton");
            UnitPlay.Drag(session, "CategoryPanel/Grid/categ_0", 100); // one row down: leader element
            UnitPlay.Drag(session, "ValuePanel/Grid/ValueBase(Clone)", 100); // Water
            session.Tap("ConditionSearchResultButton");
            // The condition search sends the category and value chosen by the two drags above.
            Assert.Equal("category=attribute&value=2", session.LastQuery("/friend/search_users"));
            Assert.Contains("\"Taro\"", session.Screen);
            Assert.DoesNotContain("\"No players found.\"", session.Screen);

            // A keyword search sends category id_name with the typed ID.
            session.Tap("friend_search_result_page/FriendSearchButton");
            Type(session, "KeywordInput", "100007");
            session.Tap("KeywordSearchResultButton");
            Assert.Contains("page main_scene/friend_search_result_page", session.Screen);
            Assert.Equal("category=id_name&value=100007", session.LastQuery("/friend/search_users"));
            Assert.Contains("\"Taro\"", session.Screen);

            // Applying removes the player from the results and adds them to the applying list
            // model.
            session.Tap("FriendRequestButton");
            session.Tap("ConfirmWindow/OptionPopup/OKButton");
            Assert.Equal("friend_uid=100007", session.LastQuery("/friend/apply_friend"));
            Assert.DoesNotContain("\"Taro\"", session.Screen);
            Assert.Contains(Singleton<DataBase>.Instance.GetModel<FriendListModel>().applyingFriendList, f => f.userData.name == "Taro");
        }
    }

    [Fact]
    public void MissionsClaimOneThenAllThenShowTheHistory()
    {
        using (var session = ShopTests.Start(null, "MissionButton"))
        {
            Assert.Contains("page main_scene/mission_top_page", session.Screen);
            Assert.Contains("\"Log in today\"", session.Screen);
            Assert.Contains("\"2\"  (main_scene/mission_top_page/Left/DailyButton/Bubble/Label)", session.Screen);
            Assert.Equal("item_icon_3", GameObject.Find("CompleteReward/ItemIcon").GetComponent<ItemIconController>().ItemSprite.spriteName);   // the reward type names the icon

            // Claiming one daily mission sends its id and removes it from the daily list.
            session.Tap("GetButton");
            Assert.Equal("mission_id=101", session.LastQuery("/mission/receive_daily_reward"));
            Assert.Contains("\"Received Gold x1000.\"", session.Screen);
            Assert.DoesNotContain("\"Log in today\"  (main_scene/mission_top_page/Daily", session.Screen);

            session.Tap("Popup/OkButton");
            session.Tap("AllReceiveButton");
            // Claim all sends an empty query, unlike the single claim, and clears the daily badge.
            Assert.Equal("", session.LastQuery("/mission/receive_daily_reward"));
            Assert.Contains("\"Rewards received\"", session.Screen);
            Assert.DoesNotContain("\"Summon once\"  (main_scene/mission_top_page/Daily", session.Screen);
            Assert.DoesNotContain("DailyButton/Bubble", session.Screen);

            session.Tap("Popup/OkButton");
            session.Tap("Left/NormalButton");
            // "#3" is the third mission clone; it is above the player's mission level, so it shows
            // a not-open message with its reward instead of claiming.
            session.Tap("Normal/Panel/Grid/MissionBase(Clone)#3");
            Assert.Contains("\"Your mission level is 2: this mission is not open yet. Reward: Summon stone x10\"", session.Screen);

            session.Tap("Popup/OkButton");
            session.Tap("ReceiveHistoryButton");
            Assert.Contains("page main_scene/mission_history_page", session.Screen);
            Assert.Contains("/mission/history", session.Requests());
        }
    }

    [Fact]
    public void MissionHistoryShowsTheEventListAndTheBackKeyLeavesAfterADetail()
    {
        // Builds a history response whose normal and event blocks share one mission list and whose
        // daily block is empty.
        string mission = "{\"condition\": {\"status\": 2}, \"missionMst\": {\"missionId\": 191, \"missionLevel\": 1, \"missionName\": \"Reach rank 5\", \"description\": \"Raise your rank to 5.\"}, \"rewardList\": []}";
        string list = "\"missionLevel\": 1, \"missionDataList\": [" + mission + "], \"nextMissionDataList\": [], \"compRewardList\": []";
        string history = "{\"header\": {\"status\": 0, \"errorMessage\": \"\"}, \"topData\": {\"dailyMission\": [{\"missionLevel\": 0, \"missionDataList\": []}], " +
            "\"normalMission\": [{" + list + "}], \"eventMission\": [{\"eventId\": 7, " + list + "}]}}";
        string data = PlayerSession.DataWith(("mission/history.json", history));
        try
        {
            using (var session = ShopTests.Start(data, "MissionButton", "ReceiveHistoryButton"))
            {
                Assert.Null(session.Player.Find("mission_history_page/Mahoujin"));

                session.Tap("Left/NormalButton");
                session.Tap("Normal/Panel/Grid/MissionBase(Clone)");
                session.Tap("Popup/OkButton");
                // After a detail popup is closed, the back key leaves the history page for the
                // mission top; Player.Run handles the key press.
                Host.KeyDown(KeyCode.Escape);
                session.Player.Run();
                Assert.Contains("page main_scene/mission_top_page", session.Screen);
            }
        }
        finally
        {
            // Runs even when an assertion fails, so the temporary data directory is always
            // removed.
            System.IO.Directory.Delete(data, true);
        }
    }

    [Fact]
    public void MenuTopButtonsOpenTheirPages()
    {
        using (var session = ShopTests.Start(null))
        {
            // Each pair is a menu button and the page it must open; the menu is reached again from
            // a unit's detail page for every pair.
            foreach (var (button, page) in new[] {
                ("SettingButton", "menu_setting_page"), ("PlayerButton", "menu_playerinfo_page"), ("SerialCodeButton", "menu_serial_code_page"),
                ("PresentButton", "menu_invitation_page"), ("LinkButton", "menu_link_page"), ("AgreementButton", "menu_agreement_page"),
                ("CreditButton", "menu_credit_page"), ("MigrationButton", "menu_migration_publication_page"), ("StoryButton", "menu_story_page"),
                ("UnitButton", "menu_unitlist_page"), ("MateriaButton", "material_page"), ("PentagramButton", "pentagram_page"),
                ("EvolutionMaterialsButton", "evolution_material_page"), ("HomeButton", "home_page"), ("DLButton", "menu_DL_page") })
            {
                // Unit > a unit > Menu
                if (session.Player.Find("FooterUnit") == null)
                    session.Tap("OpenButton");
                UnitPlay.Menu(session, "FooterUnit", "UnitButtonGroup/UnitList");
                session.TapItem("Rudo");
                session.Tap("unit_detail_page/MenuButton");
                session.Wait(1);
                session.Tap("menu_top_page/" + button);
                Assert.Contains("page main_scene/" + page, session.Screen);
            }
        }
    }

    [Fact]
    public void DataTransferIssuesAndCopiesAnIdThenTakesAnAccountOver()
    {
        using (var session = Other("OtherDataTransfer"))
        {
            // The two passwords differ in their last two digits, so issuing is refused with a
            // mismatch message.
            Type(session, "PWInput", "4821");
            Type(session, "RePWInput", "4812");
            session.Tap("PublicationButton");
            Assert.Contains("\"The passwords do not match.\"", session.Screen);
            session.Tap("FinishInfoButton");
            Type(session, "RePWInput", "4821");
            session.Tap("PublicationButton");
            session.Tap("OKButton");
            // The password goes in the set request body; the issued ID is then copied to the
            // clipboard.
            Assert.Contains("4821", session.LastBody("/migration/set/"));
            session.Tap("IDCopyButton");
            Assert.Equal("K7Q2M9XA", NGUITools.clipboard);

            session.Tap("FinishInfoButton");
            session.Tap("EnterPageButton");
            // Starting with an empty ID and password shows the entry prompt.
            session.Tap("StartButton");
            Assert.Contains("\"Enter the transfer ID and its 4-digit password.\"", session.Screen);
            session.Tap("FinishInfoButton");
            Type(session, "IDInput", "K7Q2M9XA");
            Type(session, "PWInput", "4821");
            session.Tap("StartButton");
            session.Tap("OKButton");
            Assert.Contains("K7Q2M9XA", session.LastBody("/migration/exec/"));
            Assert.Contains("\"Transfer complete\"", session.Screen);
            session.Tap("FinishInfoButton");
            // A completed transfer returns to the login page.
            Assert.Contains("page main_scene/login_page", session.Screen);
        }
    }

    [Fact]
    public void TheBackKeyOnACompletedTransferLogsInAgain()
    {
        using (var session = Other("OtherDataTransfer"))
        {
            session.Tap("EnterPageButton");
            Type(session, "IDInput", "K7Q2M9XA");
            Type(session, "PWInput", "4821");
            session.Tap("StartButton");
            session.Tap("OKButton");
            Assert.Contains("\"Transfer complete\"", session.Screen);

            // The back key on the completion screen also leads back to login.
            Host.KeyDown(KeyCode.Escape);
            session.Player.Run();
            Assert.Contains("page main_scene/login_page", session.Screen);
        }
    }

    [Fact]
    public void PlayerInfoShowsThePlayerAndSavesANewName()
    {
        using (var session = Other("OtherUserInfo"))
        {
            Assert.Contains("\"Alto\"  (main_scene/menu_playerinfo_page/UserNameLabel)", session.Screen);
            Assert.Contains("\"Rudo the Fighter\"", session.Screen);
            Assert.Contains("\"Stamina: 18/30\"", session.Screen);

            session.Tap("ChangeButton");
            Type(session, "UserNameInput", "Kaito");
            session.Tap("ConfirmButton");
            Assert.Contains("Kaito", session.LastBody("/user/saveName"));
        }
    }

    [Fact]
    public void AnEmptyNameIsReplacedByTheCurrentOne()
    {
        using (var session = Other("OtherUserInfo"))
        {
            session.Tap("ChangeButton");
            // An empty name input is sent as the current name instead.
            Type(session, "UserNameInput", "");
            session.Tap("ConfirmButton");
            Assert.Contains("Alto", session.LastBody("/user/saveName"));
        }
    }

    [Fact]
    public void SettingsAreKeptAndApplied()
    {
        using (var session = Other("OtherSound"))
        {
            Assert.Contains("[main_scene/menu_setting_page/GoogleLoginButton]", session.Screen);
            Assert.Contains("[main_scene/menu_setting_page/BgmSlider]", session.Screen);
            Assert.Contains("\"Lower frame rate: on\"  (main_scene/menu_setting_page/ReduceFpsToggleOn/Label)", session.Screen);
            // Dragging the BGM slider 40 to the left sets the volume to 0.3 and stores it under
            // bgm_value; the SE volume stays 0.8 in both places. The 3 compares to three decimal
            // places.
            Assert.True(session.Player.Drag("BgmSlider", -40, 0));
            Assert.Equal(0.3f, SoundManager.Instance.VOLUME.BGM, 3);
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("bgm_value", 0f), 3);
            Assert.Equal(0.8f, SoundManager.Instance.VOLUME.SE);
            Assert.Equal(0.8f, PlayerPrefs.GetFloat("se_value", 0f));

            // Voice off stores localized_audio 0, and the lower frame rate toggle sets the target
            // rate to 30.
            session.Tap("VoiceToggleOff");
            session.Tap("ReduceFpsToggleOn");
            Assert.Equal(0, PlayerPrefs.GetInt("localized_audio", 1));
            Assert.Equal(30, Application.targetFrameRate);

            // The sign-in tap leaves the game unauthenticated, and the button stays shown.
            session.Tap("GoogleLoginButton");
            Assert.False(GameManager.Instance.Authenticated);
            Assert.Contains("[main_scene/menu_setting_page/GoogleLoginButton]", session.Screen);
        }
    }

    [Fact]
    public void SerialCodeIsRefusedWithoutACampaignThenAccepted()
    {
        using (var session = Other("OtherSerial"))
        {
            // Submitting without a campaign is refused, with no request sent.
            session.Tap("SubmitSerialCodeButton");
            Assert.Contains("\"Something is missing. Check your entry and try again.\"", session.Screen);
            Assert.DoesNotContain("/serial_code/input_serial_code", session.Requests());

            session.Tap("CenterReturnButton");
            session.Tap("SerialFormPullDown");
            session.Player.Drag("serial_form_page/SortGroup/Grid/a0", -200, 0); // the second campaign
            session.Tap("serial_form_page/SearchButton");
            session.Wait(1.5f);
            Assert.Contains("\"Magazine code\"  (main_scene/menu_serial_code_page/SerialFormPullDown/Label)", session.Screen);
            // With a campaign but no code, sending is refused too.
            session.Tap("SubmitSerialCodeButton");
            Assert.Contains("\"Cannot send\"", session.Screen);
            Assert.DoesNotContain("/serial_code/input_serial_code", session.Requests());

            session.Tap("CenterReturnButton");
            Type(session, "SerialCodeInput", "ABCD-1234");
            session.Tap("SubmitSerialCodeButton");
            // The body carries the typed code and the chosen campaign's eventId 2.
            string body = session.LastBody("/serial_code/input_serial_code");
            Assert.Contains("ABCD-1234", body);
            Assert.Contains("\"eventId\":2", body);
            Assert.Contains("\"The reward was sent to your gift box.\"", session.Screen);
        }
    }

    [Fact]
    public void InvitationShowsTheIdCopiesItAndTakesAFriendsId()
    {
        using (var session = Other("OtherInvite"))
        {
            Assert.Contains("\"Your invite ID: 5550001\"", session.Screen);
            Assert.DoesNotContain("Review", session.Screen); // reviews are off
            session.Tap("InviteIdCopyButton");
            Assert.Contains("\"Your invite ID was copied.\"", session.Screen);
            Assert.Equal("5550001", NGUITools.clipboard);

            session.Tap("CenterOKButton");
            // An empty invite input gives an entry error.
            session.Tap("ReceiveButton");
            Assert.Contains("\"Entry error\"", session.Screen);
            Assert.Contains("\"Something is missing. Check your entry and try again.\"", session.Screen);

            session.Tap("CenterOKButton");
            Type(session, "ReceiveInput", "5550002");
            session.Tap("ReceiveButton");
            // The friend's ID is confirmed with RightOK and then sent in the receive request body.
            session.Tap("RightOKButton");
            Assert.Contains("5550002", session.LastBody("/menu/receive_invite"));
            Assert.Contains("\"Invite ID accepted\"", session.Screen);
        }
    }

    [Fact]
    public void LinksHelpTermsAndCreditsOpenTheirPagesAndAddresses()
    {
        using (var session = Other("OtherGuide"))
        {
            // The external page opens outside the app, recorded by Host.LastOpenedUrl.
            session.Tap("OfficialSiteButton");
            Assert.Equal("http://game-wiki.example/wiki/Main_Page", Host.LastOpenedUrl);

            session.Tap("OpenButton");
            session.Tap("FooterOther");
            session.Tap("OtherHelp");
            // Help opens in a web view whose URL ends with /help/; its close button returns to the
            // menu.
            Assert.EndsWith("/help/", WebviewLoader.Url);
            Assert.Contains("\"Pentagram: unlocking abilities\"", session.Screen);
            session.Tap("WebviewUI/CloseButton");

            session.Tap("OtherAgreement");
            // Button4 is the privacy policy entry, opened in the same web view.
            Assert.Contains("\"Privacy policy\"  (main_scene/menu_agreement_page/Button4/Label)", session.Screen);
            session.Tap("menu_agreement_page/Button4");
            Assert.EndsWith("/legaldocument/privacyPolicy/", WebviewLoader.Url);
            Assert.Contains("\"Contact: privacy@daldatra.example\"", session.Screen);
            session.Tap("WebviewUI/CloseButton");

            session.Tap("OpenButton");
            session.Tap("FooterOther");
            session.Tap("OtherCredit");
            Assert.Contains("\"Arlo Penfield\"", session.Screen);
            Assert.Contains("\"Easy Save (Elixis)\"", session.Screen);
        }
    }
}
