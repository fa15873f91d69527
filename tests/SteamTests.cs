/*
 * Exercises the game's Steam handling through a Steam layer the tests can post callbacks into.
 * Each test signs in with UseSteam, opens the menu with StartMenu, then acts through
 * GlobalManager, clicks or posted callbacks, and calls Settle before reading results. Results are
 * read back through SteamUserStats and PlayerPrefs, the captured Debug log and the drawn GUI
 * labels. The helpers fail a test outright when Steam reports that stats were not received.
 */
using System.Linq;
using I2.Loc;
using Steamworks;
using UnityEngine;
using Xunit;

public class SteamTests : GameTest
{
    /// <summary>
    /// GetAchievement returns false when stats were never received, so the assert makes that a test
    /// failure instead of a silent false.
    /// </summary>
    static bool Achieved(string key)
    {
        bool achieved;
        Assert.True(SteamUserStats.GetAchievement(key, out achieved), "stats not received");
        return achieved;
    }

    static int Stat(string name)
    {
        int value = -1;
        Assert.True(SteamUserStats.GetStat(name, ref value), "stats not received");
        return value;
    }

    static int Logged(string text)
    {
        // Counts every message containing the text, so tests can check that something was logged
        // exactly once.
        return Debug.Messages.Count(m => m.Contains(text));
    }

    [Fact]
    public void KillsAndDeathUnlockTheirAchievements()
    {
        UseSteam("Tester");
        StartMenu();
        GlobalManager.Instance.OnKill();
        GlobalManager.Instance.OnDeath();
        // One kill, a death, then nine more kills make ten kills in all: enough for ACH_10_KILLS
        // but not for ACH_20_KILLS.
        for (int i = 0; i < 9; i++)
            GlobalManager.Instance.OnKill();
        Settle();

        Assert.True(Achieved("ACH_FIRST_BLOOD"));
        Assert.True(Achieved("ACH_10_KILLS"));
        Assert.False(Achieved("ACH_20_KILLS"));
        Assert.True(Achieved("ac5a377819245b8d9bf4"));
        // A single log line shows the ten-kill unlock was reported once.
        Assert.Equal(1, Logged("Achievement 'ACH_10_KILLS' unlocked!"));
    }

    [Fact]
    public void CollectingAGiftAndUpgradingAWeaponUnlockTheirAchievements()
    {
        UseSteam("Tester");
        StartMenu();
        Click("MainPanel/GiftBox");
        Click("GiftPanel/CollectButton");
        Assert.True(Achieved("c749e1139861e0d126ff"));

        // Cash is set directly so the purchase can be paid for. The check on upgrade 1 then shows
        // the purchase went through as well as the unlock.
        GlobalManager.Instance.profile.Cash = 5000;
        Click("MainPanel/WeaponsButton");
        Click("WeaponsPanel/Minigun");
        Click("WeaponsPanel/UpgradeButton");
        Assert.True(Achieved("0332157aa59f91c8b6fe"));
        Assert.Equal(1, GlobalManager.Instance.profile.GetProfileWeaponByName("Minigun").upgrade);
    }

    [Fact]
    public void AnUnlockedAchievementShowsItsPopupForEightSeconds()
    {
        UseSteam("Tester");
        StartMenu();
        Click("MainPanel/GiftBox");
        Click("GiftPanel/CollectButton");
        Assert.Contains("Collect gift\nAchievement Unlocked!", GUI.LabelsDrawn);
        // 400 engine steps run past the span the test name gives as eight seconds, after which the
        // label must no longer be drawn.
        Engine.Run(400);
        Assert.DoesNotContain("Collect gift\nAchievement Unlocked!", GUI.LabelsDrawn);
    }

    [Fact]
    public void AnUnlockedAchievementIsNotStoredAgain()
    {
        UseSteam("Tester");
        StartMenu();
        GlobalManager.Instance.OnKill();
        Settle();
        // The store count after the first unlock is the baseline that re-granting First Blood must
        // not raise.
        int stores = Logged("StoreStats - success");
        Assert.True(stores > 0);

        // LoadData re-grants every kill achievement reached; First Blood is unlocked already.
        GlobalManager.Instance.LoadData(false);
        GlobalManager.UnlockAchievement("First Blood");
        Settle();
        Assert.Equal(stores, Logged("StoreStats - success"));
        Assert.Equal(1, Logged("Achievement 'ACH_FIRST_BLOOD' unlocked!"));
    }

    [Fact]
    public void SaveDataSendsOnlyChangedStatsAndScores()
    {
        UseSteam("Tester");
        StartMenu();
        PlayerProfile profile = GlobalManager.Instance.profile;
        Assert.True(profile.foundLeaderboard && profile.foundKillsLeaderboard);
        // stat_cash is changed only on the Steam side. The profile's cash is untouched, so
        // SaveData must leave the stat at 42.
        SteamUserStats.SetStat("stat_cash", 42);

        // 3500 xp gives a Main leaderboard score of 3. With no kills yet, the Kills board gets no
        // score and reads null.
        profile.AddXp(3500);
        GlobalManager.Instance.SaveData();
        Assert.Equal(3, SteamUserStats.LeaderboardScore("Main"));
        Assert.Null(SteamUserStats.LeaderboardScore("Kills"));
        Assert.Equal(profile.Xp, Stat("stat_xp"));
        Assert.Equal(42, Stat("stat_cash"));

        // After a kill, a cash change and a weapon upgrade, the second save sends kills (also to
        // the Kills board), cash and the weapon stat, but not armour.
        GlobalManager.Instance.OnKill();
        profile.Cash = 300;
        profile.weapons[2].upgrade = 1;
        GlobalManager.Instance.SaveData();
        Assert.Equal(1, SteamUserStats.LeaderboardScore("Kills"));
        Assert.Equal(1, Stat("stat_kills"));
        Assert.Equal(300, Stat("stat_cash"));
        Assert.Equal(1 + 6 + 36, Stat("stat_weap"));               // one base-6 digit per weapon's upgrade
        Assert.Equal(0, Stat("stat_armor"));                       // armour unchanged: not sent
    }

    static void PostStats(ulong game)
    {
        SteamAPI.Post(new UserStatsReceived_t { m_nGameID = game, m_eResult = EResult.k_EResultOK });
        Settle();
    }

    [Fact]
    public void StatsFromSteamAreMergedOnlyWhenTheirXpIsAhead()
    {
        UseSteam("Tester");
        NGUIMainMenu menu = StartMenu();
        PlayerProfile profile = GlobalManager.Instance.profile;
        profile.SetXp(3000);
        profile.Cash = 50;
        profile.weapons[3].upgrade = 1;
        GlobalManager.Instance.SaveData();

        // Steam xp of 2000 is behind the local 3000, so the whole callback is ignored, including
        // the higher cash.
        SteamUserStats.SetStat("stat_xp", 2000);
        SteamUserStats.SetStat("stat_cash", 999);
        PostStats(480);
        Assert.Equal(3000, profile.Xp);
        Assert.Equal(50, profile.Cash);

        // With Steam xp of 6000 ahead, the stats are taken. weapons[3] has no digit in 43 yet
        // keeps its local 1, and a mission-two value of 0 still leaves progress at 1.
        SteamUserStats.SetStat("stat_xp", 6000);
        SteamUserStats.SetStat("stat_weap", 1 + 6 + 36);          // Pistol, Smg and Minigun at upgrade 1
        SteamUserStats.SetStat("stat_armor", 2);                  // Armor1 at upgrade 2
        SteamUserStats.SetStat("stat_mission_one", 3);
        SteamUserStats.SetStat("stat_mission_two", 0);
        PostStats(480);
        Assert.Equal(6000, profile.Xp);
        Assert.Equal(999, profile.Cash);
        Assert.Equal(new[] { 1, 1, 1, 1 }, profile.weapons.Take(4).Select(w => w.upgrade));
        Assert.Equal(2, profile.armors[0].upgrade);
        Assert.Equal(3, profile.MissionProgressOne);
        Assert.Equal(1, profile.MissionProgressTwo);
        Assert.Equal(4, profile.LevelGiftCollected);
        Assert.DoesNotContain(GlobalManager.Instance.gifts.arrGifts, g => g.message.StartsWith("Congratulations"));
        // The merged xp reaches PlayerPrefs and the menu bar, but level 4 is not uploaded to the
        // Main leaderboard.
        Assert.Equal(6000, PlayerPrefs.GetInt("MaskedForcesPlayerXp"));
        Assert.Equal(3, SteamUserStats.LeaderboardScore("Main"));   // prefs only: level 4 not uploaded
        Assert.Equal("Lvl. 4", menu.upBarPlayerLevelLabel.text);
        Assert.Equal("999", menu.upBarCashLabel.text);
    }

    [Fact]
    public void OtherGamesCallbacksAreIgnoredAndAFailedValidationReReads()
    {
        UseSteam("Tester");
        StartMenu();
        PlayerProfile profile = GlobalManager.Instance.profile;
        SteamUserStats.SetStat("stat_xp", 1500);

        // Callbacks tagged with game 12345 leave the profile untouched, even a stats-received one
        // whose xp is ahead.
        PostStats(12345);
        SteamAPI.Post(new UserStatsStored_t { m_nGameID = 12345, m_eResult = EResult.k_EResultInvalidParam });
        Settle();
        Assert.Equal(0, profile.Xp);

        // A validation failure for game 480 makes the game re-read its stats. That merges xp 1500
        // because it is ahead of 0, and the failure is logged once.
        SteamAPI.Post(new UserStatsStored_t { m_nGameID = 480, m_eResult = EResult.k_EResultInvalidParam });
        Settle();
        Assert.Equal(1500, profile.Xp);
        Assert.Equal(1, Logged("StoreStats - some failed to validate"));
    }

    [Fact]
    public void WithSteamTheMenuTakesThePersonaAndTheGameLanguage()
    {
        UseSteam("Gordon");
        // Russian is set first to show that a Steam start replaces it with English, which is saved
        // to prefs in lowercase.
        LocalizationManager.CurrentLanguage = "Russian";
        NGUIMainMenu menu = StartMenu();
        Assert.Equal("Gordon", menu.upBarPlayerNameLabel.text);
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.Equal("english", PlayerPrefs.GetString("Language"));
        // The switch must happen without any logged exception or error.
        Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Exception:") || m.StartsWith("Error:"));
    }
}
