using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// A match ends and the game goes back to the menu, by Escape, by the round's time and by
/// a mission's goal with its reward.
/// </summary>
public class MatchEndTests : GameTest
{
    /// <summary>The campaign menu, a click on button, frames until the map is loaded, then team 1.</summary>
    static GameManager PlayOffline(string button)
    {
        StartMenu();
        Click("MainPanel/PlayCampaignButton");
        Click(button);
        LoadAndJoin(GameManager.mapName);
        return GameManager.Instance;
    }

    /// <summary>Another player's room on Factory, joined from the room list, then team 1.</summary>
    static Room PlayOnline()
    {
        UseSteam("Tester");
        PhotonNetwork.AddRoom("R1", "Factory", "TDM", 1, 8);
        StartMenu();
        Click("MainPanel/PlayOnlineButton");
        Click("0/JoinButton");
        LoadAndJoin("Factory");
        return PhotonNetwork.room;
    }

    static void LoadAndJoin(string map)
    {
        for (int i = 0; i < 600 && Engine.LoadedScene != map; i++)
            Engine.Step();
        Assert.Equal(map, Engine.LoadedScene);
        Settle(10);
        Click("RoomMenu/JoinTeam1Button");
    }

    /// <summary>Waits, the bots holding their fire, for a living bot, stands it before the player and shoots it dead.</summary>
    static void ShootABot(GameManager gm)
    {
        GameManager.Player bot = null;
        for (int i = 0; i < 600 && bot == null; i++)
        {
            Engine.Step();
            MatchTests.StopBots();
            bot = gm.players.FirstOrDefault(p => p != gm.myPlayer && p.shooter != null && !p.shooter.GetComponent<PlayerDamage>().IsDead());
        }
        MatchTests.StandInFront(bot.shooter, gm.myPlayer.shooter, 5);
        MatchTests.FireUntilDead(bot.shooter);
    }

    /// <summary>The menu scene is back on its main panel.</summary>
    static void AtTheMenu()
    {
        Settle(30);
        Assert.Equal(Scenes.MainMenuScene, Engine.LoadedScene);
        Find("MainPanel");
        Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Exception:"));
    }

    [Fact]
    public void EscapeLeavesAMissionToTheMenuAndSavesTheKills()
    {
        GameManager gm = PlayOffline("Mission1/PlayButton");
        ShootABot(gm);
        Input.PressKey("escape");
        AtTheMenu();
        Assert.Equal(-1, GameManager.missionId);
        Assert.Equal(1, PlayerPrefs.GetInt("TotalKills"));
    }

    [Fact]
    public void EscapeLeavesAnOnlineRoomToTheMenu()
    {
        Room room = PlayOnline();
        Assert.Equal(2, room.playerCount);
        Input.PressKey("escape");
        AtTheMenu();
        Assert.Null(PhotonNetwork.room);
        Assert.Equal(1, room.playerCount);
    }

    [Fact]
    public void AMissionPlayedToItsGoalPaysItsRewardAndTheNextMissionIsOffered()
    {
        UseSteam("Tester");
        PlayerPrefs.SetInt("MaskedForcesPlayerXp", 900);
        // mission 1 at progress 1: kill 15 enemies for 300 cash and 150 XP
        GameManager gm = PlayOffline("Mission1/PlayButton");
        for (int tries = 0; tries < 30 && gm.myPlayer.kills < 15; tries++)
        {
            Assert.Equal(Scenes.AllMaps[0], Engine.LoadedScene);
            ShootABot(gm);
        }
        AtTheMenu();
        Assert.Equal("300", Label("UpBar/CashLabel"));
        Assert.Equal("Lvl. 2", Label("UpBar/LevelLabel"));
        Assert.Equal(2, PlayerPrefs.GetInt("MissionProgressOne"));
        bool achieved;
        Assert.True(SteamUserStats.GetAchievement("8c46e86d0e5a2068f654", out achieved) && achieved);

        Click("MainPanel/PlayCampaignButton");
        Assert.Equal("Kill 20 enemies", Label("Mission1/MissionText"));
        Assert.Equal("400", Label("Mission1/Reward/RewardCashLabel"));
        Assert.Equal("200", Label("Mission1/Reward/RewardXpLabel"));
    }

    [Fact]
    public void AnOfflineTeamDeathmatchEndsAfterItsTime()
    {
        PlayOffline("MissionsPanel/PlayButton");
        Assert.Equal(300, GameManager.roundDuration);
        Engine.Run(290, 1f);
        Assert.Equal("Factory", Engine.LoadedScene);
        Engine.Run(15, 1f);
        AtTheMenu();
    }

    [Fact]
    public void AnOnlineRoomEndsAfterItsTimeAndTheHigherTeamWins()
    {
        Room room = PlayOnline();
        room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "Team1Score", 2 }, { "Team2Score", 1 } }, null, false);
        Engine.Run(290, 1f);
        Assert.Equal("Factory", Engine.LoadedScene);
        Engine.Run(15, 1f);
        AtTheMenu();
        Assert.Null(PhotonNetwork.room);
        bool achieved;
        Assert.True(SteamUserStats.GetAchievement("df790d2f7ba5e47ddefa", out achieved) && achieved);
    }
}
