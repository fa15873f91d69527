/*
 * Drives the main menu through clicks, key presses and submitted text, then checks labels, saved
 * prefs, the loaded scene and the network room. Every test starts the menu with StartMenu after
 * seeding any PlayerPrefs, so the seeded values are what the menu reads. Restart shows which
 * values survive a new start. Settle runs frames until the clicked action has taken effect, and
 * only then are results asserted. Each test ends with AssertClean, which fails the test if any
 * exception was logged while it ran.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu: gifts, missions, online, the change-username panel and the name
/// popup, Back and Escape with the popups, and the chat commands of a test build.
/// </summary>
public class MenuGiftsMissionsOnlineTests : GameTest
{
    /// <summary>
    /// The chat test sets these two static flags, and static fields outlive this test instance, so
    /// they are cleared here before the base cleanup runs.
    /// </summary>
    public override void Dispose()
    {
        GlobalManager.TEST_BUILD = false;
        GlobalManager.PLAYER_INVULNERABLE = false;
        base.Dispose();
    }

    /// <summary>
    /// Sets the field's text and submits it as the Enter key would. Settle then lets the menu act
    /// on it before the caller asserts.
    /// </summary>
    static void Submit(string path, string text)
    {
        UIInput input = Find(path).GetComponent<UIInput>();
        input.value = text;
        input.Submit();
        Settle();
    }

    /// <summary>
    /// Escape is handled on a later frame, so Settle runs before the caller checks which panel or
    /// popup is open.
    /// </summary>
    static void Escape()
    {
        Input.PressKey("escape");
        Settle();
    }

    /// <summary>
    /// True only when the object at the path is active, so a hidden button counts as not shown even
    /// though Find still reaches it.
    /// </summary>
    static bool Shown(string path)
    {
        return Program.FindActive(path) != null;
    }

    /// <summary>
    /// Scans everything logged during the test, so an exception thrown in any frame fails it even
    /// if every visible assertion passed.
    /// </summary>
    static void AssertClean()
    {
        Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Exception:"));
    }

    // ---------------------------------------------------------------------------------------------
    // Gifts

    [Fact]
    public void LevelUpAndDailyGiftsComeInTurnPayAndStayCollected()
    {
        // The level gift comes before the daily gift. It pays 500 + 100 * level cash and no XP, so
        // level 2 gives +700.
        PlayerPrefs.SetInt("MaskedForcesPlayerXp", 1000); // level 2 reached since the last gift
        NGUIMainMenu menu = StartMenu();
        int day = DateTime.Now.DayOfYear;
        // % and * bind left to right, so this is (day % 3) * 500. For example, day 100 gives 100 %
        // 3 = 1, so the gift is 1500 cash and 600 XP.
        int dailyCash = 1000 + day % 3 * 500, dailyXp = 500 + day % 3 * 100;

        Click("MainPanel/GiftBox");
        Assert.Equal("Congratulations for Level 2!", Label("GiftPanel/GiftMessageLabel"));
        Assert.Equal("+700", Label("GiftCash/GiftCashLabel"));
        Assert.False(menu.giftXpObj.activeSelf);
        Click("GiftPanel/CollectButton");
        Assert.Equal("700", Label("UpBar/CashLabel"));
        // The highest level whose gift was paid is saved, so the level-2 gift is not offered
        // again.
        Assert.Equal(2, PlayerPrefs.GetInt("LevelGiftCollected"));

        Click("MainPanel/GiftBox");
        Assert.Equal("Daily gift!", Label("GiftPanel/GiftMessageLabel"));
        Assert.Equal("+" + dailyCash, Label("GiftCash/GiftCashLabel"));
        Assert.Equal("+" + dailyXp, Label("GiftXp/GiftXpLabel"));
        Click("GiftPanel/CollectButton");
        Assert.Equal((700 + dailyCash).ToString(), Label("UpBar/CashLabel"));
        // Only the daily gift added XP, so the total is the seeded 1000 plus dailyXp.
        Assert.Equal(1000 + dailyXp, PlayerPrefs.GetInt("MaskedForcesPlayerXp"));
        Assert.Equal(day, PlayerPrefs.GetInt("DailyGiftDayOfYear"));
        // With both gifts taken the gift box is hidden. After Restart it stays hidden and the cash
        // is unchanged, because both the collected level and the day were saved.
        Assert.False(Shown("MainPanel/GiftBox"));

        Restart();
        Assert.False(Shown("MainPanel/GiftBox"));
        Assert.Equal((700 + dailyCash).ToString(), Label("UpBar/CashLabel"));
        AssertClean();
    }

    [Fact]
    public void EveryMissedLevelGivesOneGiftInTurn()
    {
        // Today's daily gift is marked as taken, so only the level gifts for 2, 3 and 4 are
        // queued.
        PlayerPrefs.SetInt("MaskedForcesPlayerXp", 6000); // level 4, gifts collected up to level 1
        PlayerPrefs.SetInt("DailyGiftDayOfYear", DateTime.Now.DayOfYear); // today's gift taken
        StartMenu();
        Click("MainPanel/ProfileButton");
        // Going to the profile and back runs the main panel's entry again. The loop below would
        // fail if that had queued any level a second time.
        Escape(); // the main panel again: nothing is queued twice
        for (int level = 2; level <= 4; level++)
        {
            Click("MainPanel/GiftBox");
            Assert.Equal("Congratulations for Level " + level + "!", Label("GiftPanel/GiftMessageLabel"));
            Assert.Equal("+" + (500 + 100 * level), Label("GiftCash/GiftCashLabel"));
            Click("GiftPanel/CollectButton");
        }
        Assert.False(Shown("MainPanel/GiftBox"));
        // 700 + 800 + 900 = 2400, one payment for each missed level, collected in ascending order.
        Assert.Equal("2400", Label("UpBar/CashLabel"));
        Assert.Equal(4, PlayerPrefs.GetInt("LevelGiftCollected"));
    }

    // ---------------------------------------------------------------------------------------------
    // Missions

    [Fact]
    public void MissionsPanelShowsThreeMissionsAndPlayingOneLoadsItsMap()
    {
        StartMenu();
        Click("MainPanel/PlayCampaignButton");
        // With no saved progress each mission shows its first step: 15 or 10 kills, or 15 team
        // kills, with rewards rising by mission number.
        Assert.Equal("Kill 15 enemies", Label("Mission1/MissionText"));
        Assert.Equal("300", Label("Mission1/Reward/RewardCashLabel"));
        Assert.Equal("150", Label("Mission1/Reward/RewardXpLabel"));
        Assert.Equal("Kill 10 enemies", Label("Mission2/MissionText"));
        Assert.Equal("400", Label("Mission2/Reward/RewardCashLabel"));
        Assert.Equal("200", Label("Mission2/Reward/RewardXpLabel"));
        Assert.Equal("Get 15 kills for your team", Label("Mission3/MissionText"));
        Assert.Equal("500", Label("Mission3/Reward/RewardCashLabel"));
        Assert.Equal("250", Label("Mission3/Reward/RewardXpLabel"));

        // The extra Settle covers the scene load that follows the button's own frame.
        Click("Mission2/PlayButton");
        Settle();
        Assert.Equal("Arena", Engine.LoadedScene);
        Assert.Equal("Mission", GameManager.gameMode);
        Assert.Equal(2, GameManager.missionId);
        // Mission 2 at progress 0 runs offline with three players in the arena.
        Assert.Equal(3, GameManager.Instance.players.Count);
        Assert.False(GlobalManager.Instance.OnlineGame);
        AssertClean();
    }

    [Fact]
    public void MissionsGrowWithSavedProgressAndTheirMapsWrapAround()
    {
        // Each mission's saved progress sets its goal, reward and map. Mission 2 at progress 2 has
        // changed from kills to survival.
        PlayerPrefs.SetInt("MissionProgressOne", 6);
        PlayerPrefs.SetInt("MissionProgressTwo", 2);
        PlayerPrefs.SetInt("MissionProgressThree", 4);
        StartMenu();
        Click("MainPanel/PlayCampaignButton");
        Assert.Equal("Kill 40 enemies", Label("Mission1/MissionText"));
        Assert.Equal("800", Label("Mission1/Reward/RewardCashLabel"));
        Assert.Equal("Survive for 2 minutes", Label("Mission2/MissionText"));
        Assert.Equal("250", Label("Mission2/Reward/RewardXpLabel"));
        Assert.Equal("Get 30 kills for your team", Label("Mission3/MissionText"));

        Click("Mission3/PlayButton");
        Settle();
        // The map index wraps: mission 3 at progress 4 gives (4 + 1) % 5 = 0, which is the Factory
        // scene here, with eight players.
        Assert.Equal("Factory", Engine.LoadedScene); // map (4 + 1) % 5
        Assert.Equal(3, GameManager.missionId);
        Assert.Equal(8, GameManager.Instance.players.Count);
        AssertClean();
    }

    // ---------------------------------------------------------------------------------------------
    // Online

    [Fact]
    public void PlayOnlineListsTheLobbyRoomsAndJoinsOne()
    {
        // Signing in through Steam lets Play Online connect to the lobby, not to offline mode. The
        // rooms added before the menu starts are the ones listed.
        UseSteam("Tester");
        PhotonNetwork.AddRoom("Alpha", "Ship", "DM", 3, 10);
        PhotonNetwork.AddRoom("Full", "Factory", "TDM", 8, 8);
        NGUIMainMenu menu = StartMenu();

        Click("MainPanel/PlayOnlineButton");
        Assert.True(menu.onlinePanel.gameObject.activeSelf);
        Assert.True(PhotonNetwork.connected && PhotonNetwork.insideLobby && !PhotonNetwork.offlineMode);
        Assert.Equal("Alpha", Label("0/Room Name"));
        // A room's scene name is not shown as stored: the Ship scene is listed as Bastion.
        Assert.Equal("Bastion", Label("0/Map"));
        Assert.Equal("DM", Label("0/Mode"));
        Assert.Equal("3 / 10", Label("0/Players"));
        Assert.Equal("8 / 8", Label("1/Players"));
        // A room at 8 / 8 is still listed but has no Join button.
        Assert.False(Shown("1/JoinButton"));

        Click("0/JoinButton");
        Settle();
        Assert.Equal("Alpha", PhotonNetwork.room.name);
        // Joining loads the room's scene, taken from its MapName, and marks the game as online.
        Assert.Equal("Ship", Engine.LoadedScene);
        Assert.True(GlobalManager.Instance.OnlineGame);
        AssertClean();
    }

    [Fact]
    public void CreateRoomTakesModeMapPlayersAndDoubles()
    {
        UseSteam("Tester");
        StartMenu();
        Click("MainPanel/PlayOnlineButton");
        Click("OnlinePanel/CreateButton");
        // Setting the toggles and the slider directly fires their change handlers as a click or
        // drag would. The label below shows that the slider was read.
        Find("CreatePanel/DoomsdayMatchToggle").GetComponent<UIToggle>().value = true;
        Find("CreatePanel/GasPlantToggle").GetComponent<UIToggle>().value = true;
        Find("CreatePanel/DoubleSpeedToggle").GetComponent<UIToggle>().value = true;
        Find("CreatePanel/DoubleJumpForceToggle").GetComponent<UIToggle>().value = true;
        Find("CreatePanel/DoubleArmorToggle").GetComponent<UIToggle>().value = true;
        Find("CreatePanel/MaxPlayersSlider").GetComponent<UISlider>().value = 0.3f;
        // A slider value of 0.3 is shown as six players, and the same number becomes the room's
        // maxPlayers.
        Assert.Equal("Max Players: 6", Label("CreatePanel/MaxPlayersLabel"));

        Click("CreatePanel/StartButton");
        Settle();
        Room room = PhotonNetwork.room;
        Assert.Equal("GasPlant", room.customProperties["MapName"]);
        // The Doomsday toggle is stored in the room properties as the mode code DOOM. Each double
        // toggle that is on is stored as the integer 1.
        Assert.Equal("DOOM", room.customProperties["GameMode"]);
        Assert.Equal(1, room.customProperties["DoubleSpeed"]);
        Assert.Equal(1, room.customProperties["DoubleJumpForce"]);
        Assert.Equal(1, room.customProperties["DoubleArmor"]);
        Assert.Equal(6, room.maxPlayers);
        Assert.Equal("GasPlant", Engine.LoadedScene);
        AssertClean();
    }

    [Fact]
    public void QuickPlayJoinsAnOpenRoomOrCreatesOne()
    {
        UseSteam("Tester");
        PhotonNetwork.AddRoom("Full", "Factory", "TDM", 8, 8);
        PhotonNetwork.AddRoom("Open", "Arena", "TDM", 2, 10);
        StartMenu();
        Click("MainPanel/PlayOnlineButton");
        Click("OnlinePanel/QuickPlayButton");
        Settle();
        // Quick play skips the full room and joins the first room that has space.
        Assert.Equal("Open", PhotonNetwork.room.name);
        Assert.Equal("Arena", Engine.LoadedScene);

        Restart(); // only a full room now: quick play makes a room of its own
        // After Restart the room list is filled again, with only the full room this time.
        PhotonNetwork.AddRoom("Full", "Factory", "TDM", 8, 8);
        Click("MainPanel/PlayOnlineButton");
        Click("OnlinePanel/QuickPlayButton");
        Settle();
        Room room = PhotonNetwork.room;
        // With no room free, a new room is made with a name starting with Room, ten places, a map
        // from AllMaps and either DM or TDM, and its map scene is loaded.
        Assert.StartsWith("Room", room.name);
        Assert.Equal(10, room.maxPlayers);
        Assert.Contains((string)room.customProperties["MapName"], Scenes.AllMaps);
        Assert.Contains((string)room.customProperties["GameMode"], new[] { "DM", "TDM" });
        Assert.Equal(room.customProperties["MapName"], Engine.LoadedScene);
        AssertClean();
    }

    [Fact]
    public void JoiningARoomThatFilledMeanwhileReturnsToTheRefreshedList()
    {
        UseSteam("Tester");
        PhotonNetwork.AddRoom("Alpha", "Arena", "DM", 9, 10);
        NGUIMainMenu menu = StartMenu();
        Click("MainPanel/PlayOnlineButton");
        // The list on screen still shows 9 / 10 with a Join button while the room itself is now
        // full.
        PhotonNetwork.AddRoom("Alpha", "Arena", "DM", 10, 10); // another player took the last place
        Click("0/JoinButton");
        Settle();
        Assert.True(menu.onlinePanel.gameObject.activeSelf);
        Assert.Null(PhotonNetwork.room);
        // The refused join leaves the player on the online panel with no room and the menu scene
        // still loaded.
        Assert.Equal(Scenes.MainMenuScene, Engine.LoadedScene);

        PhotonNetwork.AddRoom("Beta", "Towers", "TDM", 1, 4);
        Settle(200); // the list refreshes every 3 seconds
        // After the refresh, Alpha at index 0 shows as full with no Join button, and the new room
        // Beta is listed at index 1.
        Assert.False(Shown("0/JoinButton"));
        Assert.Equal("Beta", Label("1/Room Name"));
        Click("1/JoinButton");
        Settle();
        Assert.Equal("Towers", Engine.LoadedScene);
        AssertClean();
    }

    [Fact]
    public void WithoutSteamOnlinePlayIsOfflineWithoutOthersRooms()
    {
        // Without Steam the room is never listed, because Play Online runs in offline mode.
        PhotonNetwork.AddRoom("Alpha", "Arena", "DM", 1, 10);
        NGUIMainMenu menu = StartMenu();
        Click("MainPanel/PlayOnlineButton");
        Assert.True(menu.onlinePanel.gameObject.activeSelf);
        Assert.True(PhotonNetwork.offlineMode);
        Assert.False(Shown("0/Room Name"));

        Click("OnlinePanel/QuickPlayButton");
        Settle();
        // Quick play in offline mode makes a local room, never Alpha, and loads one of the maps.
        Assert.NotEqual("Alpha", PhotonNetwork.room.name);
        Assert.Contains(Engine.LoadedScene, Scenes.AllMaps);
        AssertClean();
    }

    // ---------------------------------------------------------------------------------------------
    // The change-username panel and the name popup

    /// <summary>
    /// The stand-in's sign-in always succeeds, so the panel is reached as a refused answer reaches
    /// it: the user is logged out and the register request comes back without "Success".
    /// </summary>
    static void RefuseSignIn()
    {
        GlobalManager global = GlobalManager.Instance;
        // Logging out first matters. Setting the request type before the response makes the
        // refused reply look like an answer to a register request, and Settle lets the menu handle
        // it.
        global.LogOut();
        global.serverRequestType = "Register";
        global.serverResponse = "Refused";
        Settle();
    }

    [Fact]
    public void ChangeUsernamePanelSignsInAgainAsLoginRegisterOrGuest()
    {
        // Seeded cash checks that signing in again through any of the three buttons keeps the
        // saved profile and does not start a new one.
        PlayerPrefs.SetInt("MaskedForcesCash", 1234);
        NGUIMainMenu menu = StartMenu();
        string name = menu.upBarPlayerNameLabel.text;
        foreach (string button in new[] { "LoginButton", "RegisterButton", "GuestButton" })
        {
            // Each button is tried after a fresh refusal, since a successful sign-in has already
            // closed the panel.
            RefuseSignIn();
            Assert.True(menu.changeUsernamePanel.gameObject.activeSelf);
            Assert.False(menu.upBarPanel.gameObject.activeSelf);
            Click("ChangeUsernamePanel/" + button);
            Assert.True(menu.mainPanel.gameObject.activeSelf, button);
            Assert.True(GlobalManager.Instance.isLoggedIn);
            Assert.Equal(name, Label("UpBar/NameLabel"));
            Assert.Equal("1234", Label("UpBar/CashLabel"));
        }
        AssertClean();
    }

    [Fact]
    public void NamePopupRefusesOneLetterAndKeepsANewName()
    {
        NGUIMainMenu menu = StartMenu();
        string name = menu.upBarPlayerNameLabel.text;
        // A one-letter name is refused. Both the up bar and the saved Username keep the old name.
        Submit("NamePopup/NameInput", "X");
        Assert.Equal(name, Label("UpBar/NameLabel"));
        Assert.Equal(name, PlayerPrefs.GetString("Username"));

        // Setting the value without submitting, then pressing OK, takes the same path as Enter.
        // The new name also reaches the options name field and survives Restart.
        Find("NamePopup/NameInput").GetComponent<UIInput>().value = "Jo"; // two letters are enough
        Click("NamePopup/OkButton");
        Assert.Equal("Jo", Label("UpBar/NameLabel"));
        Assert.Equal("Jo", menu.optionsPlayerNameInput.value);
        Restart();
        Assert.Equal("Jo", Label("UpBar/NameLabel"));
        AssertClean();
    }

    // ---------------------------------------------------------------------------------------------
    // Back, Escape and the popups

    [Fact]
    public void BackAndEscapeWalkBackAndAskBeforeQuitting()
    {
        NGUIMainMenu menu = StartMenu();
        Click("MainPanel/PlayOnlineButton");
        Click("OnlinePanel/CreateButton");
        // Escape from the create panel goes back one step, to the online panel, not to the main
        // panel.
        Escape();
        Assert.True(menu.onlinePanel.gameObject.activeSelf);
        Click("UpBar/BackButton");
        Assert.True(menu.mainPanel.gameObject.activeSelf);

        // Escape on the main panel does not quit. It opens a confirm popup and hides the main
        // panel until the popup is answered.
        Escape();
        Assert.Equal("Are you sure you want to quit ?", Label("PopupBox/Message"));
        Assert.False(menu.mainPanel.gameObject.activeSelf);
        Click("PopupBox/CancelButton");
        Assert.False(menu.popupBoxRoot.activeSelf);
        Assert.True(menu.mainPanel.gameObject.activeSelf);
        // Cancel closes the popup, brings back the main panel and leaves no quit request.
        Assert.False(Application.QuitRequested);

        Escape();
        Click("PopupBox/ConfirmButton");
        Assert.True(Application.QuitRequested);
        AssertClean();
    }

    [Fact]
    public void CreditsWalkBackThroughTheOptions()
    {
        NGUIMainMenu menu = StartMenu();
        Click("UpBar/SettingsButton");
        Click("OptionsPanel/CreditsButton");
        // Credits sit below the options, so Escape returns to the options panel and Back then
        // returns to the main panel.
        Escape();
        Assert.True(menu.optionsPanel.gameObject.activeSelf);
        Assert.False(menu.creditsPanel.gameObject.activeSelf);
        Click("UpBar/BackButton");
        Assert.True(menu.mainPanel.gameObject.activeSelf);
        Assert.False(menu.optionsPanel.gameObject.activeSelf);
    }

    [Fact]
    public void MessagePopupClosesBackToItsPanel()
    {
        NGUIMainMenu menu = StartMenu();
        Click("MainPanel/WeaponsButton");
        Click("WeaponsPanel/SkinButton");
        Assert.Equal("You are not logged into Steam.", Label("PopupBox/Message"));
        // A message popup shows only its OK button (ConfirmMsgButton), not the Confirm/Cancel pair
        // of the quit popup.
        Assert.False(Shown("PopupBox/ConfirmButton"));
        Click("PopupBox/ConfirmMsgButton");
        Assert.False(menu.popupBoxRoot.activeSelf);
        Assert.True(menu.weaponsPanel.gameObject.activeSelf);

        Click("WeaponsPanel/SkinButton");
        // With a popup open, Escape is taken by the popup first.
        Escape(); // closes the popup, not the panel
        Assert.False(menu.popupBoxRoot.activeSelf);
        Assert.True(menu.weaponsPanel.gameObject.activeSelf);
        AssertClean();
    }

    // ---------------------------------------------------------------------------------------------
    // Chat commands of a test build

    [Fact]
    public void ChatCommandsWorkOnlyInATestBuild()
    {
        PlayerPrefs.SetInt("MaskedForcesCash", 1000);
        NGUIMainMenu menu = StartMenu();
        // The backquote key does nothing while TEST_BUILD is false.
        Input.PressKey("`"); // opens the chat in a test build only
        Settle();
        Assert.False(menu.chatElements.activeSelf);
        Click("MainPanel/ChatButton");
        // The chat button still opens the chat, but commands are ignored and the field is only
        // cleared.
        Submit("Chat/ChatInput", "/addcash 500");
        Assert.Equal("1000", Label("UpBar/CashLabel"));
        Assert.Equal(string.Empty, Find("Chat/ChatInput").GetComponent<UIInput>().value);

        GlobalManager.TEST_BUILD = true;
        // The chat is still open from the button, so the first backquote closes it and the second
        // opens it again: the key toggles the chat.
        Input.PressKey("`");
        Settle();
        Assert.False(menu.chatElements.activeSelf);
        Input.PressKey("`");
        Settle();
        Submit("Chat/ChatInput", "/addcash 500");
        Assert.Equal("1500", Label("UpBar/CashLabel"));
        Submit("Chat/ChatInput", "/addxp 1000");
        // /addxp 1000 lifts a level-1 player to level 2, matching 1000 XP as level 2 in the gift
        // test.
        Assert.Equal("Lvl. 2", Label("UpBar/LevelLabel"));
        Submit("Chat/ChatInput", "/unlockall");
        Assert.All(GlobalManager.Instance.profile.weapons, w => Assert.True(w.unlocked && w.upgrade > 0));
        Submit("Chat/ChatInput", "/god");
        Assert.True(GlobalManager.PLAYER_INVULNERABLE);
        // /resetsave clears the saved profile and the up bar together: cash 0, level 1 and the
        // cash pref at 0.
        Submit("Chat/ChatInput", "/resetsave");
        Assert.Equal("0", Label("UpBar/CashLabel"));
        Assert.Equal("Lvl. 1", Label("UpBar/LevelLabel"));
        Assert.Equal(0, PlayerPrefs.GetInt("MaskedForcesCash"));

        Click("MainPanel/PlayCampaignButton");
        // The command is given on the campaign panel and changes what Mission1 plays, so the next
        // Play loads FactoryX with six players instead of the usual mission.
        Submit("Chat/ChatInput", "/mission 2 0 20 1 6");
        Click("Mission1/PlayButton");
        Settle();
        Assert.Equal("FactoryX", Engine.LoadedScene);
        Assert.Equal(6, GameManager.Instance.players.Count);
        AssertClean();
    }
}
