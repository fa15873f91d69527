/*
 * Exercises the game's library pieces through the engine harness: prefs-backed player data, link
 * buttons and their hover timeout, the menu's gear labels, the gift queue, ragdoll pool
 * preloading, the XP curve, and profile save and load. Tests drive frames with Engine.Step and
 * Engine.Run, and the timing tests treat 150 frames as three seconds. Several tests end by
 * scanning Debug.Messages for an "Exception:" prefix, so an exception raised inside a frame still
 * fails the test.
 */
using System;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class LibraryTests : GameTest
{
    // PlayerData is internal to the game's assembly: its static methods are called by name.
    static object PlayerData(string method, params object[] args)
    {
        // Looks the type up in the game assembly and picks the public method by name alone, so an
        // overloaded name would be ambiguous. A null target works because the methods are static.
        // Results come back boxed, and Assert.Equal compares them with Equals, so 5 matches a
        // boxed 5.
        return typeof(GlobalManager).Assembly.GetType("PlayerData").GetMethod(method).Invoke(null, args);
    }

    [Fact]
    public void PlayerDataSlotIsSavedLoadedAndCleared()
    {
        PlayerData("SetPlayerName", "Neo");
        PlayerData("SetProgress", 3);
        // Adds onto the 3 just set, so the saved progress is 5.
        PlayerData("AddProgress", 2);
        PlayerData("EnableSound", false);
        PlayerData("SaveToPrefs");
        // Changed after saving, so the load below must overwrite these values rather than leave
        // them.
        PlayerData("SetPlayerName", "Other");
        PlayerData("EnableSound", true);
        Engine.Reset();                      // a second run reads the prefs file again

        // Restores what SaveToPrefs wrote: progress 3 + 2 = 5, and sound off.
        PlayerData("LoadFromPrefs");
        Assert.Equal("Neo", PlayerData("GetPlayerName"));
        Assert.Equal(5, PlayerData("GetProgress"));
        Assert.Equal(false, PlayerData("IsSoundEnabled"));

        // After clearing, loading falls back to the defaults, an empty name and sound on.
        PlayerData("ClearPrefs");
        PlayerData("LoadFromPrefs");
        Assert.False(PlayerPrefs.HasKey("MaskedShooters$PlayerName"));
        Assert.Equal("", PlayerData("GetPlayerName"));
        Assert.Equal(true, PlayerData("IsSoundEnabled"));
    }

    static GLButton LinkButton(string url)
    {
        // The url is kept on a separate GLButtonData component next to the button.
        GameObject go = new GameObject("LinkButton");
        GLButton button = go.AddComponent<GLButton>();
        go.AddComponent<GLButtonData>().url = url;
        // Runs one frame so the new components start before the test uses them.
        Engine.Step();
        return button;
    }

    static void ClickMouse()
    {
        // Presses the left button and lets one frame see it.
        Input.PressMouseButton(0);
        Engine.Step();
    }

    [Fact]
    public void ClickingAHoveredLinkButtonOpensItsUrl()
    {
        GLButton button = LinkButton("https://example.com/masked-forces");
        // Without hover, a click opens nothing.
        ClickMouse();
        Assert.Empty(Application.OpenedUrls);

        button.OnPointerEnter(new PointerEventData(null));
        ClickMouse();
        Assert.Equal(new[] { "https://example.com/masked-forces" }, Application.OpenedUrls);
        // Opening the link also ends the hover.
        Assert.False(button.IsHovering());

        // An empty url opens nothing, so the list still holds only the first url, and no exception
        // may be logged.
        GLButton plain = LinkButton("");
        plain.OnPointerEnter(new PointerEventData(null));
        ClickMouse();
        Assert.Single(Application.OpenedUrls);
        Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Exception:"));
    }

    [Fact]
    public void GLButtonHoverEndsAfterThreeSecondsOrOnExit()
    {
        GLButton button = LinkButton(null);
        button.OnPointerEnter(new PointerEventData(null));
        // At 145 frames the hover is still on and at 155 it has ended, so the limit of 150 frames
        // lies between them.
        Engine.Run(145);
        Assert.True(button.IsHovering());
        Engine.Run(10);
        Assert.False(button.IsHovering());

        button.OnPointerEnter(new PointerEventData(null));
        Engine.Run(10);
        // Leaving ends the hover at once, long before the timeout.
        button.OnPointerExit(new PointerEventData(null));
        Assert.False(button.IsHovering());
    }

    [Fact]
    public void TheMenuShowsResourcesAndDefinesOfTheProfilesGear()
    {
        NGUIMainMenu menu = StartMenu();
        Assert.Equal("Mask3", menu.upBarAvatarTexture.mainTexture.name);

        // The weapons panel opens on the Deagle, and clicking the Smg2 slot shows that weapon's
        // display name.
        Click("MainPanel/WeaponsButton");
        Assert.Equal("Deagle", Label("WeaponsPanel/WeaponNameLabel"));
        Click("WeaponsPanel/Smg2");
        Assert.Equal("Thompson Smg", Label("WeaponsPanel/WeaponNameLabel"));
        Click("UpBar/BackButton");
        Click("MainPanel/ArmorButton");
        Click("ArmorPanel/Mask2");
        Assert.Equal("Cataclysm Mask", Label("ArmorPanel/ArmorNameLabel"));
        Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Exception:"));
    }

    [Fact]
    public void GiftsAreQueuedOnceShownOldestFirstAndCollectedForTheirReward()
    {
        StartMenu();
        PlayerProfile profile = GlobalManager.Instance.profile;
        // 1000 XP is exactly level 2, which queues a level gift beside the daily one.
        profile.AddXp(1000);
        // Opening the profile twice checks that the gifts are queued only once: two entries, not
        // four.
        Click("MainPanel/ProfileButton");
        Click("UpBar/BackButton");
        Click("MainPanel/ProfileButton");
        Click("UpBar/BackButton");
        GiftManager gifts = GlobalManager.Instance.gifts;
        Assert.Equal(2, gifts.arrGifts.Count);

        // Read before collecting because the reward depends on the day: on day 40, 40 % 3 = 1,
        // which adds 500.
        int day = DateTime.Now.DayOfYear;
        Click("MainPanel/GiftBox");
        Assert.Equal("Daily gift!", Label("GiftPanel/GiftMessageLabel"));
        Click("GiftPanel/CollectButton");
        Assert.Equal(1000 + day % 3 * 500, profile.Cash);
        Assert.Equal(day, profile.DailyGiftDayOfYear);

        Click("MainPanel/GiftBox");
        Assert.Equal("Congratulations for Level 2!", Label("GiftPanel/GiftMessageLabel"));
        Click("GiftPanel/CollectButton");
        // The level gift adds 700 more, so on day 40 the cash is 1700 + 500 = 2200.
        Assert.Equal(1700 + day % 3 * 500, profile.Cash);
        Assert.Equal(2, profile.LevelGiftCollected);
        Assert.Empty(gifts.arrGifts);
        // An empty queue hides the gift box.
        Assert.False(Find("MainPanel").transform.Find("GiftBox").gameObject.activeSelf);

        // A new run sees the recorded day and level and queues neither gift again.
        Restart();
        Assert.Empty(GlobalManager.Instance.gifts.arrGifts);
    }

    [Fact]
    public void GamePoolsCreatorPreloadsTheRagdollPoolOfEveryMapLoad()
    {
        Scenes.RegisterAll();
        for (int load = 0; load < 2; load++)
        {
            // Loaded twice so the second load must also preload, without errors from the pool the
            // first load made.
            Engine.LoadScene("Factory");
            Engine.Step();
            Transform group = PoolManager.Pools["Ragdolls"].group;
            Assert.Equal("Pools", group.parent.name);
            // Four preloaded ragdolls, all inactive, under the pool's group beneath "Pools".
            Assert.Equal(4, group.childCount);
            Assert.All(Enumerable.Range(0, 4).Select(i => group.GetChild(i).gameObject), g => Assert.False(g.activeSelf));
        }
        Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Error:") || m.StartsWith("Exception:"));
    }

    [Fact]
    public void LevelsFollowTheXpCurve()
    {
        NGUIMainMenu menu = StartMenu();
        PlayerProfile profile = GlobalManager.Instance.profile;
        // 1000 and 3000 are the thresholds of levels 2 and 3, and a very large XP value maps to
        // 500.
        Assert.Equal(new[] { 1, 2, 2, 3, 500 }, new[] { 999, 1000, 2999, 3000, int.MaxValue / 8 }.Select(profile.GetLevelForXp));
        Assert.Equal(6000, profile.GetXpForLevel(3));

        profile.AddXp(999);
        // The flag is set only when the added XP crosses 1000.
        Assert.False(profile.hasJustLeveledUp);
        profile.AddXp(1);
        Assert.True(profile.hasJustLeveledUp);
        Assert.Equal(2, profile.Level);
        // Refreshing shows the new level and clears the flag.
        menu.RefreshUpBarData();
        Assert.Equal("Lvl. 2", menu.upBarPlayerLevelLabel.text);
        Assert.False(profile.hasJustLeveledUp);
    }

    [Fact]
    public void SaveWritesOnlyChangedFieldsAndLoadMergesKillsAndMissionsByMaximum()
    {
        StartMenu();
        PlayerProfile profile = GlobalManager.Instance.profile;
        profile.Cash = 300;
        // Only changed fields are written: cash, but not the untouched kills or upgrades.
        profile.SaveData(true);
        Assert.Equal(300, PlayerPrefs.GetInt("MaskedForcesCash"));
        Assert.False(PlayerPrefs.HasKey("TotalKills"));
        Assert.False(PlayerPrefs.HasKey("WeaponShop_Upgrade_0"));

        // Saved kills of 5 and mission progress of 2 meet the profile's 8 and 1. Loading keeps the
        // larger of each, 8 and 2, while cash is simply replaced by the saved 300.
        PlayerPrefs.SetInt("TotalKills", 5);
        PlayerPrefs.SetInt("MissionProgressOne", 2);
        profile.TotalKills = 8;
        profile.MissionProgressOne = 1;
        profile.Cash = 999;
        profile.LoadData(true);
        Assert.Equal(8, profile.TotalKills);
        Assert.Equal(2, profile.MissionProgressOne);
        Assert.Equal(300, profile.Cash);
    }
}
