/*
 * Plays matches from the menu into the map and checks set-up, joining, damage, death and online
 * play against GameManager's players list, whose first entry is the local player and the rest
 * bots. Every game event is recorded from construction to Dispose, so tests read the latest death
 * from the end of the list. Play, Join and JoinOnline drive real clicks and wait up to 600 frames
 * for the map. StopBots and StandInFront freeze the AI so a test's own shots and hits are not
 * disturbed. Timings follow the harness's 50 frames a second.
 */
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// Match set-up, joining, damage and death offline and online (by shots and the bots' fight),
/// each played from the menu into the example's map scene.
/// </summary>
public class MatchTests : GameTest
{
    /// <summary>
    /// Filled by OnEvent in arrival order; tests read its last entries.
    /// </summary>
    readonly List<GameEventArgs> events = new List<GameEventArgs>();

    public MatchTests()
    {
        // xUnit makes a new instance for each test, so each test registers its own handler, and
        // Dispose removes it before the base cleanup.
        EventsManager.Register(OnEvent);
    }

    void OnEvent(EventsManager sender, GameEventArgs e)
    {
        events.Add(e);
    }

    public override void Dispose()
    {
        EventsManager.UnRegister(OnEvent);
        base.Dispose();
    }

    /// <summary>Campaign menu (of a second run when again), a real click on button, frames until the map is loaded.</summary>
    internal static GameManager Play(string button, bool again = false)
    {
        // A second match in one test needs Restart, so that prefs set in between are read by a new
        // run.
        if (again)
            Restart();
        else
            StartMenu();
        Click("MainPanel/PlayCampaignButton");
        Click(button);
        // Waits at most 600 frames; the assert then fails clearly if the map never loaded.
        for (int i = 0; i < 600 && Engine.LoadedScene != GameManager.mapName; i++)
            Engine.Step();
        Assert.Equal(GameManager.mapName, Engine.LoadedScene);
        // A few more frames so the map's players spawn.
        Engine.Run(5);
        return GameManager.Instance;
    }

    internal static GameManager Join(string button = "Mission1/PlayButton")
    {
        GameManager gm = Play(button);
        // Joins Team A, the team the local player is asserted to be on.
        Click("RoomMenu/JoinTeam1Button");
        return gm;
    }

    static bool AtOneOf(GameObject go, IEnumerable<Vector3> points)
    {
        // Positions are floats, so a point counts as reached within 0.01 units.
        return points.Any(p => Vector3.Distance(p, go.transform.position) < 0.01f);
    }

    static string HeldWeapon(GameObject shooter)
    {
        WeaponManager wm = shooter.GetComponentInChildren<WeaponManager>();
        // index selects the held weapon within the available list.
        return wm.GetAvailableWeapons()[wm.index].name;
    }

    /// <summary>Stops the fight of every bot there is now.</summary>
    internal static void StopBots()
    {
        // Affects only the bots present now; bots spawned later fight again.
        foreach (AIController ai in Object.FindObjectsOfType<AIController>())
            ai.enabled = false;
    }

    /// <summary>Stops every bot's fight and stands this one distance units ahead of the shooter.</summary>
    internal static void StandInFront(GameObject bot, GameObject shooter, float distance)
    {
        StopBots();
        // Places the bot along the shooter's facing, so his shots go straight at it.
        bot.transform.position = shooter.transform.position + shooter.transform.forward * distance;
    }

    /// <summary>Holds the fire button until the victim is dead (at most frames).</summary>
    internal static void FireUntilDead(GameObject victim, int frames = 100)
    {
        Input.SetButton("Fire", true);
        // Stops early on death but does not assert it; callers check.
        for (int i = 0; i < frames && !victim.GetComponent<PlayerDamage>().IsDead(); i++)
            Engine.Step();
        // Released so later frames stop firing.
        Input.SetButton("Fire", false);
    }

    static void Hit(GameObject victim, float damage, string shooter)
    {
        // Calls the damage path directly, skipping shots; the shooter name decides who is
        // credited.
        victim.GetComponent<PlayerDamage>().TotalDamage(damage, shooter, "Smg", "Body", victim.transform.position);
    }

    static bool Achieved(string key)
    {
        bool achieved;
        // GetAchievement returns false when the stats are unavailable, hence the message.
        Assert.True(SteamUserStats.GetAchievement(key, out achieved), "stats not received");
        return achieved;
    }

    static void NoExceptions()
    {
        Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Exception:"));
    }

    // ---- match set-up

    [Fact]
    public void TeamDeathmatchSetsUpNamedBotsOnTheirTeamsSpawnPoints()
    {
        // The missions panel's match: the local spectator plus three bots.
        GameManager gm = Play("MissionsPanel/PlayButton");

        Assert.Equal(4, gm.players.Count);
        // The local player is always first and starts as a spectator without a body.
        Assert.Same(gm.myPlayer, gm.players[0]);
        Assert.Equal("Spectators", gm.myPlayer.teamName);
        Assert.True(gm.myPlayer.shooter == null);
        List<GameManager.Player> bots = gm.players.Skip(1).ToList();
        Assert.Equal(3, bots.Select(b => b.name).Distinct().Count());
        Assert.Equal(new[] { "Team A", "Team B", "Team B" }, bots.Select(b => b.teamName));
        // One Team A bot stands on an A spawn, and two Team B bots stand on different B spawns.
        Assert.True(AtOneOf(bots[0].shooter, Scenes.TeamASpawns));
        Assert.True(AtOneOf(bots[1].shooter, Scenes.TeamBSpawns) && AtOneOf(bots[2].shooter, Scenes.TeamBSpawns));
        Assert.NotEqual(bots[1].shooter.transform.position, bots[2].shooter.transform.position);
        foreach (GameManager.Player bot in bots)
        {
            Assert.Equal(bot.name, bot.shooter.name);
            Assert.Contains(HeldWeapon(bot.shooter), GameManager.weapons);
            Assert.Equal(AIController.AiDifficulty.NORMAL, bot.shooter.GetComponent<AIController>().difficulty);
            float hp = bot.shooter.GetComponent<PlayerDamage>().hp;
            // Base health is 60..69 and damage .21..0.22 when there is no mission progress.
            Assert.InRange(hp, 60, 69);
            WeaponManager wm = bot.shooter.GetComponentInChildren<WeaponManager>();
            Assert.InRange(wm.GetAvailableWeapons()[wm.index].DamageFactor, 0.21f, 0.22f);
            // Only Team A bots draw their names.
            Assert.Equal(bot.teamName == "Team A", bot.shooter.GetComponent<DrawPlayerName>().enabled);
        }
        NoExceptions();
    }

    [Fact]
    public void MissionProgressSetsBotCountHealthAndDamageWithinTheirCaps()
    {
        // progress 9: 7 players, hp 60..69 + 25 + 4, damage .21..0.22 + 0.045
        PlayerPrefs.SetInt("MissionProgressOne", 9);
        GameManager gm = Play("Mission1/PlayButton");
        Assert.Equal(7, gm.players.Count);
        // Six distinct names for six bots.
        Assert.Equal(6, gm.players.Skip(1).Select(b => b.name).Distinct().Count());
        foreach (GameManager.Player bot in gm.players.Skip(1))
        {
            // six bots for five points: the last one takes any point
            Assert.True(AtOneOf(bot.shooter, Scenes.TeamBSpawns));
            // 60..69 + 25 + 4 gives 89..98.
            Assert.InRange(bot.shooter.GetComponent<PlayerDamage>().hp, 89, 98);
            WeaponManager wm = bot.shooter.GetComponentInChildren<WeaponManager>();
            // .21..0.22 + 0.045 gives .255..0.265, widened by .001 for float rounding.
            Assert.InRange(wm.GetAvailableWeapons()[wm.index].DamageFactor, 0.254f, 0.266f);
        }

        // progress 100: hp and damage are capped at 150 and 0.3
        PlayerPrefs.SetInt("MissionProgressOne", 100);
        // Restarted so the new progress is read; progress 100 gives seven bots, one more than at
        // 9.
        gm = Play("Mission1/PlayButton", true);
        Assert.Equal(8, gm.players.Count);
        Assert.Equal(7, gm.players.Skip(1).Select(b => b.name).Distinct().Count());
        foreach (GameManager.Player bot in gm.players.Skip(1))
        {
            // The caps are reached exactly.
            Assert.Equal(150f, bot.shooter.GetComponent<PlayerDamage>().hp);
            WeaponManager wm = bot.shooter.GetComponentInChildren<WeaponManager>();
            Assert.Equal(0.3f, wm.GetAvailableWeapons()[wm.index].DamageFactor);
        }
        NoExceptions();
    }

    [Fact]
    public void FreeSpawnPointsKeepThirtyThenFifteenUnitsFromLivingShooters()
    {
        GameManager gm = Play("MissionsPanel/PlayButton");
        // Team 1's five points, at x 0, 40, 80, 120 and 160 per the comments below.
        List<Transform> points = gm.room.team_1.spawnPoints;
        GameObject a = gm.players[1].shooter, b = gm.players[2].shooter, c = gm.players[3].shooter;
        // Parked far away so it does not affect the first case.
        c.transform.position = new Vector3(0, 0, 500);

        // 80, 120 and 160 are 30 or more away from both: only those
        a.transform.position = new Vector3(20, 0, 0);
        b.transform.position = new Vector3(20, 0, 10);
        // Drawn 40 times because the pick is random among the eligible points.
        for (int i = 0; i < 40; i++)
            Assert.InRange(gm.GetFreeSpawnPoint(points).position.x, 80, 160);

        // none is 30 away; 160 is within 15 of c: any point but 160
        b.transform.position = new Vector3(100, 0, 0);
        c.transform.position = new Vector3(172, 0, 0);
        for (int i = 0; i < 40; i++)
            Assert.InRange(gm.GetFreeSpawnPoint(points).position.x, 0, 120);

        // only 160 is 30 away: one far point is not enough, any of the five may come
        c.transform.position = new Vector3(200, 0, 0);
        // Any of the 40 draws landing below 160 shows that the single far point is not forced.
        Assert.Contains(Enumerable.Range(0, 40), i => gm.GetFreeSpawnPoint(points).position.x < 160);

        // every point of 0, 40, 80 within 15 of a shooter: still one of them
        List<Transform> three = points.Take(3).ToList();
        a.transform.position = new Vector3(0, 0, 5);
        b.transform.position = new Vector3(40, 0, 5);
        c.transform.position = new Vector3(80, 0, 5);
        for (int i = 0; i < 40; i++)
            Assert.Contains(gm.GetFreeSpawnPoint(three), three);
    }

    // ---- joining

    [Fact]
    public void JoinClickSpawnsTheLocalPlayerArmedFromTheProfile()
    {
        GameManager gm = Join();

        GameObject me = gm.myPlayer.shooter;
        Assert.True(me != null);
        // Named after the profile, placed on Team A, on a spawn point no bot stands on.
        Assert.Equal(GlobalManager.Instance.profile.PlayerName, me.name);
        Assert.Equal("Team A", gm.myPlayer.teamName);
        Assert.True(AtOneOf(me, Scenes.TeamASpawns.Concat(Scenes.TeamBSpawns)));
        Assert.DoesNotContain(gm.players.Skip(1), b => b.shooter.transform.position == me.transform.position);
        // Joining hides the room camera and shows the helper.
        Assert.False(gm.room.roomCamera.activeSelf);
        Assert.True(gm.room.joinedBattle && gm.room.enableHelper.activeSelf);

        // the profile's Smg (primary) and Pistol (secondary) with their stats
        WeaponManager wm = me.GetComponentInChildren<WeaponManager>();
        Assert.Equal(new[] { "Smg", "Pistol" }, wm.GetAvailableWeapons().Select(w => w.name));
        WeaponScript smg = wm.GetAvailableWeapons()[0];
        // The first weapon is drawn and the second hidden.
        Assert.True(smg.gameObject.activeSelf);
        Assert.False(wm.GetAvailableWeapons()[1].gameObject.activeSelf);
        // Stats come from the profile and are compared to three digits.
        Assert.Equal(0.35f, smg.DamageFactor, 3);
        Assert.Equal(0.87f, smg.FireRateFactor, 3);
        Assert.Equal(60, smg.machineGun.clips);
        NoExceptions();
    }

    [Fact]
    public void TheRpgComesFirstThenPrimarySecondaryAndKnife()
    {
        // a saved profile: Minigun primary, Pistol secondary, Grenade in the knife slot
        PlayerPrefs.SetInt("WeaponShop_Equipped_1", 0);
        PlayerPrefs.SetInt("WeaponShop_Equipped_2", 1);
        PlayerPrefs.SetInt("WeaponShop_Unlocked_2", 1);
        PlayerPrefs.SetInt("WeaponShop_Upgrade_2", 1);
        PlayerPrefs.SetInt("WeaponShop_Equipped_11", 3);
        GameManager gm = Play("Mission1/PlayButton");

        // the prefab gets an RPG among its weapons (the first of the list)
        WeaponManager prefabWm = gm.myPlayerPrefab.GetComponentInChildren<WeaponManager>(true);
        WeaponScript botRpg = gm.aiPlayerPrefab.GetComponentsInChildren<WeaponScript>(true).First(w => w.name == "RPG");
        GameObject rpg = Object.Instantiate(botRpg.gameObject);
        rpg.name = "RPG";
        rpg.transform.parent = prefabWm.transform;
        prefabWm.allWeapons.Add(rpg.GetComponent<WeaponScript>());
        Click("RoomMenu/JoinTeam1Button");

        WeaponManager wm = gm.myPlayer.shooter.GetComponentInChildren<WeaponManager>();
        List<WeaponScript> list = wm.GetAvailableWeapons();
        // The RPG comes first, then primary, secondary and the knife slot.
        Assert.Equal(new[] { "RPG", "Minigun", "Pistol", "Grenade" }, list.Select(w => w.name));
        // The first weapon is the one held.
        Assert.Equal(0, wm.index);
        Assert.True(list[0].gameObject.activeSelf);
        Assert.Equal(1f, list[0].DamageFactor);   // no RPG in the profile: no stats
        Assert.Equal(0.35f, list[1].DamageFactor, 3);
        Assert.Equal(0.88f, list[1].FireRateFactor, 3);
        // The Pistol's stats come from the profile.
        Assert.Equal(0.55f, list[2].DamageFactor, 3);
        Assert.Equal(1f, list[3].DamageFactor, 3);
        NoExceptions();
    }

    [Fact]
    public void AnEquippedWeaponWithoutWeaponInfoIsArmedWithoutStats()
    {
        // a saved profile with the PDR, which has no weapon info, as primary
        PlayerPrefs.SetInt("WeaponShop_Equipped_1", 0);
        // Puts the PDR in the primary slot.
        PlayerPrefs.SetInt("WeaponShop_Equipped_4", 1);
        GameManager gm = Join();

        WeaponManager wm = gm.myPlayer.shooter.GetComponentInChildren<WeaponManager>();
        Assert.Equal(new[] { "PDR", "Pistol" }, wm.GetAvailableWeapons().Select(w => w.name));
        // Without weapon info, the default factor of 1 stays.
        Assert.Equal(1f, wm.GetAvailableWeapons()[0].DamageFactor);
        NoExceptions();
    }

    [Fact]
    public void RestartZeroesTheScoresAndSpawnsEveryoneAgain()
    {
        GameManager gm = Play("Mission1/PlayButton");
        // a spectator gets no body, the bots new ones
        GameObject oldBot = gm.players[1].shooter;
        // Before joining, the spectator gets no body and the bot gets a new one.
        gm.OnRestart();
        // One frame so the destroyed bodies compare as null.
        Engine.Run(1);
        Assert.True(gm.myPlayer.shooter == null);
        Assert.True(oldBot == null && gm.players[1].shooter != null);

        Click("RoomMenu/JoinTeam1Button");
        // A 500 hit from the local player kills the bot, giving one kill and one team point.
        Hit(gm.players[1].shooter, 500, gm.myPlayer.name);
        Assert.Equal(1, gm.myPlayer.kills);
        Assert.Equal(1, gm.Team1Score);
        GameObject me = gm.myPlayer.shooter;
        gm.OnRestart();
        Engine.Run(1);
        // Restart zeroes the team scores and every player's kills and deaths, and respawns
        // everyone, with the joined player again on Team A.
        Assert.Equal(0, gm.Team1Score + gm.Team2Score);
        Assert.All(gm.players, p => Assert.Equal(0, p.kills + p.deaths));
        Assert.True(me == null && gm.myPlayer.shooter != null);
        Assert.Equal("Team A", gm.myPlayer.teamName);
        Assert.All(gm.players, p => Assert.True(p.shooter != null));
        NoExceptions();
    }

    // ---- damage and death

    [Fact]
    public void ShootingABotDeadScoresLeavesARagdollAndAPickupAndTheBotRespawns()
    {
        // Steam user set up so the achievement can be read at the end.
        UseSteam("Tester");
        GameManager gm = Join();
        GameManager.Player bot = gm.players[1];
        GameObject body = bot.shooter;
        string weapon = HeldWeapon(body);
        // the bot wears another armour
        GalraTix.Utils.FindGameObjectChildrenRecursively(body, "body_01").SetActive(false);
        GalraTix.Utils.FindGameObjectChildrenRecursively(body, "body_03").SetActive(true);

        StandInFront(body, gm.myPlayer.shooter, 5);
        // Recorded because the ragdoll is placed where the bot died.
        Vector3 at = body.transform.position;
        FireUntilDead(body);
        GameEventArgs dead = events.Last();
        Assert.Equal(eEventType.PLAYER_DEAD, dead.nType);
        // The event names the victim first, then the killer.
        Assert.Equal(bot.name, dead.strParam1);
        Assert.Equal(gm.myPlayer.name, dead.strParam2);
        Assert.Equal(0, dead.nParam1);

        Assert.Equal(1, gm.myPlayer.kills);
        Assert.Equal(1, bot.deaths);
        Assert.Equal(1, gm.Team1Score);
        // The profile's kill total counts this kill, and a voice line plays.
        Assert.Equal(1, GlobalManager.Instance.profile.TotalKills);
        Assert.True(VOManager.Instance.GetComponent<AudioSource>().isPlaying);
        RagdollController ragdoll = Object.FindObjectOfType<RagdollController>();
        // The ragdoll is taken from the ragdoll pool.
        Assert.Equal("RagdollsPool", ragdoll.transform.parent.name);
        Assert.Equal(at, ragdoll.transform.position);
        // The ragdoll's active armour parts match the bot's, with body_03 in place of body_01.
        Assert.Equal(new[] { "ammo_01", "body_03", "hand_01", "pants_01", "shoes_01", "head_05" },
            ragdoll.armorParts.Where(p => p.activeSelf).Select(p => p.name));
        // A bot's ragdoll keeps the death camera off.
        Assert.False(ragdoll.deathCamera.activeSelf);
        // The held weapon drops as a pickup.
        Assert.True(GameObject.Find(weapon + "Pickup(Clone)") != null);

        // After 15 frames the kill feed shows the kill and the body is gone.
        Engine.Run(15);
        Assert.Contains(gm.myPlayer.name + " killed " + bot.name, GUI.LabelsDrawn);
        Assert.True(body == null);
        // By 165 frames the bot is back on a Team B spawn and the ragdoll is back in the pool,
        // inactive.
        Engine.Run(150);
        Assert.True(bot.shooter != null);
        Assert.True(AtOneOf(bot.shooter, Scenes.TeamBSpawns));
        Assert.False(ragdoll.gameObject.activeSelf);
        // Settle lets the stats update before the achievement is read.
        Settle(30);
        Assert.True(Achieved("ACH_FIRST_BLOOD"));
        NoExceptions();
    }

    [Fact]
    public void InATeamDeathmatchMissionBotsKillsRaiseTheirTeamsScoreButATeamKillScoresNothing()
    {
        // The third mission is a team deathmatch: a spectator, one Team A bot and two Team B bots.
        GameManager gm = Play("Mission3/PlayButton");
        Assert.Equal(new[] { "Spectators", "Team A", "Team B", "Team B" }, gm.players.Select(p => p.teamName));
        GameManager.Player a = gm.players[1], b1 = gm.players[2], b2 = gm.players[3];

        // A team kill: b2 dies, but b1 gets no kill and Team B no point; the kill feed still shows
        // it.
        Hit(b2.shooter, 500, b1.name);
        Assert.Equal(0, b1.kills);
        Assert.Equal(1, b2.deaths);
        Assert.Equal(0, gm.Team2Score);
        Engine.Run(2);
        Assert.Contains(b1.name + " killed " + b2.name, GUI.LabelsDrawn);

        // the bots fight across the map until one of them kills
        for (int i = 0; i < 1500 && gm.Team1Score + gm.Team2Score == 0; i++)
            Engine.Step();
        Assert.True(gm.Team1Score + gm.Team2Score > 0);
        // Each team's score equals its bots' kills.
        Assert.Equal(a.kills, gm.Team1Score);
        Assert.Equal(b1.kills + b2.kills, gm.Team2Score);
        // The latest death event; its killer and victim must appear in the feed.
        GameEventArgs dead = events.Last(e => e.nType == eEventType.PLAYER_DEAD);
        Engine.Run(2);
        Assert.Contains(dead.strParam2 + " killed " + dead.strParam1, GUI.LabelsDrawn);
        // bots' kills are not the player's
        Assert.Equal(0, GlobalManager.Instance.profile.TotalKills);
        Assert.Equal(0, gm.myPlayer.kills);
        NoExceptions();
    }

    [Fact]
    public void AKillEnemiesMissionRespawnsBotsOnlyWhileTheTargetNeedsThem()
    {
        // mission 1 at progress 1: kill 15, two bots
        GameManager gm = Join();
        // Mission 1 at progress 1 asks for 15 kills.
        Assert.Equal(15, GlobalManager.Instance.missions.GetCurrentMissionTodo());
        GameManager.Player bot = gm.players[1];

        StopBots();
        // Set to 12 so this kill makes 13.
        gm.myPlayer.kills = 12;
        Hit(bot.shooter, 500, gm.myPlayer.name);
        Engine.Run(170);
        Assert.True(bot.shooter != null);   // 13 kills + 1 alive < 15

        StopBots();
        // The 14th kill; with the other bot alive that makes 15, so no respawn.
        Hit(bot.shooter, 500, gm.myPlayer.name);
        Engine.Run(170);
        Assert.True(bot.shooter == null);   // 14 kills + 1 alive: enough
        // The other bot stays.
        Assert.True(gm.players[2].shooter != null);
        NoExceptions();
    }

    [Fact]
    public void DamageAndDeathCountOnceAndAnUnknownShooterScoresNothing()
    {
        GameManager gm = Join();
        GameManager.Player bot = gm.players[1];
        GameObject body = bot.shooter;
        // The unknown shooter's hit kills but credits nobody: no kill, no score, and the bot's
        // death is not counted either.
        Hit(body, 500, "nobody");
        // A second lethal hit on the dead body gives no second death event.
        Hit(body, 500, gm.myPlayer.name);
        Assert.Equal(1, events.Count(e => e.nType == eEventType.PLAYER_DEAD));
        Assert.Equal(0, bot.deaths);
        Assert.Equal(0, gm.myPlayer.kills + gm.Team1Score);
        Assert.Equal(0, GlobalManager.Instance.profile.TotalKills);

        // damage is off for a shielded player
        GameManager.Player other = gm.players[2];
        PlayerDamage damage = other.shooter.GetComponent<PlayerDamage>();
        float hp = damage.currentHp;
        // disableDamage makes hits change nothing.
        damage.disableDamage = true;
        Hit(other.shooter, 500, gm.myPlayer.name);
        Assert.Equal(hp, damage.currentHp);
        Assert.False(damage.IsDead());
        NoExceptions();
    }

    [Fact]
    public void AGrenadeBurstKillsTheBotsAroundWhereItMeetsOneAndThrowsTheRagdollsWhichAreStillAgainWhenPooled()
    {
        // the Grenade launcher (one round) in the knife slot, drawn with key 3
        PlayerPrefs.SetInt("WeaponShop_Equipped_11", 3);
        GameManager gm = Join();
        GameObject me = gm.myPlayer.shooter;
        // Bots at 5 and 7 units, both within the burst.
        StandInFront(gm.players[1].shooter, me, 5);
        StandInFront(gm.players[2].shooter, me, 7);
        // Key 3 draws the launcher, and 30 frames allow for the switch.
        Input.PressKey("3");
        Engine.Run(30);
        // Three frames for the grenade to reach a bot and burst.
        Input.PressButton("Fire");
        Engine.Run(3);
        // The single round is spent.
        Assert.Equal(0, me.GetComponentInChildren<WeaponManager>().SelectedWeapon.grenadeLauncher.ammoCount);
        Assert.Equal(2, gm.myPlayer.kills);
        RagdollController[] ragdolls = Object.FindObjectsOfType<RagdollController>();
        Rigidbody[] bones = ragdolls.SelectMany(r => r.GetComponentsInChildren<Rigidbody>()).ToArray();
        Assert.Equal(2, ragdolls.Length);
        // The ragdoll bones are physical and move along the shooter's facing, away from the burst.
        Assert.All(bones, r => Assert.False(r.isKinematic));
        Assert.All(bones, r => Assert.True(Vector3.Dot(r.velocity, me.transform.forward) > 0));
        // Once pooled, the ragdolls are inactive and their bones kinematic again.
        Engine.Run(160);
        Assert.All(ragdolls, r => Assert.False(r.gameObject.activeSelf));
        Assert.All(bones, r => Assert.True(r.isKinematic));
        NoExceptions();
    }

    [Fact]
    public void BotsShootThePlayerWhomTheHudShowsHurtUntilHeDiesAndRespawnsInAMission()
    {
        // Steam user set up so the achievement can be read.
        UseSteam("Tester");
        GameManager gm = Join();
        GameObject me = gm.myPlayer.shooter;
        PlayerDamage damage = me.GetComponent<PlayerDamage>();
        // a bot on either side: he is the nearest enemy of both
        gm.players[1].shooter.transform.position = me.transform.position + new Vector3(0, 0, 8);
        gm.players[2].shooter.transform.position = me.transform.position - new Vector3(0, 0, 8);
        // Waits up to 400 frames for the first hit.
        for (int i = 0; i < 400 && damage.currentHp == damage.hp; i++)
            Engine.Step();
        // Hurt but alive.
        Assert.InRange(damage.currentHp, 1, 99);
        // The HUD rounds health up, so 42.3 shows as 43.
        Assert.Equal(Mathf.CeilToInt(damage.currentHp).ToString(), Label("HUD/HpLabel"));

        // Waits up to 3000 frames for the bots to kill him.
        for (int i = 0; i < 3000 && !damage.IsDead(); i++)
            Engine.Step();
        GameEventArgs dead = events.Last(e => e.nType == eEventType.PLAYER_DEAD);
        Assert.Equal(me.name, dead.strParam1);
        Assert.Equal(1, dead.nParam1);
        Assert.Equal(1, gm.myPlayer.deaths);
        // The killer, found by name, gets the kill.
        Assert.Equal(1, gm.GetPlayerByName(dead.strParam2).kills);
        // Once he is dead, the HUD shows 0.
        Assert.Equal("0", Label("HUD/HpLabel"));
        // After 170 frames the old body is gone and a new one stands, still on Team A.
        Engine.Run(170);
        Assert.True(me == null && gm.myPlayer.shooter != null);
        Assert.Equal("Team A", gm.myPlayer.teamName);
        Settle(30);
        // The achievement key is used as it stands.
        Assert.True(Achieved("ac5a377819245b8d9bf4"));
        NoExceptions();
    }

    // ---- online

    /// <summary>Online: another player's room on Factory, joined from the room list, then team A.</summary>
    static RoomMultiplayerMenu JoinOnline()
    {
        UseSteam("Tester");
        // A room on Factory owned by another player, listed first.
        PhotonNetwork.AddRoom("R1", "Factory", "TDM", 1, 8);
        StartMenu();
        Click("MainPanel/PlayOnlineButton");
        // "0" is the first row of the room list.
        Click("0/JoinButton");
        // Waits up to 600 frames for Factory to load.
        for (int i = 0; i < 600 && Engine.LoadedScene != "Factory"; i++)
            Engine.Step();
        Assert.Equal("Factory", Engine.LoadedScene);
        Engine.Run(5);
        Click("RoomMenu/JoinTeam1Button");
        return RoomMultiplayerMenu.Instance;
    }

    /// <summary>Another client's player on team B, as the network would create it.</summary>
    static GameObject RemotePlayer(PhotonPlayer owner)
    {
        // The prefab is deactivated before copying, so the copy stays inactive until its owner and
        // name are set; Awake and OnEnable run only on SetActive(true).
        GameObject prefab = Scenes.BuildPlayerPrefab(Scenes.BuildRagdollPrefab(), true);
        prefab.SetActive(false);
        GameObject remote = Object.Instantiate(prefab, Scenes.TeamBSpawns[0], Quaternion.identity);
        remote.GetComponent<PhotonView>().owner = owner;
        remote.name = owner.name;
        remote.SetActive(true);
        return remote;
    }

    [Fact]
    public void OnlineThePlayerMovesAndShootsAndKillsAndDeathsGoToThePlayerAndRoomProperties()
    {
        RoomMultiplayerMenu room = JoinOnline();
        GameObject me = GlobalManager.Instance.MyPlayerInstance;
        Assert.True(me != null);
        // The team is kept in the player's custom properties.
        Assert.Equal("Team A", PhotonNetwork.player.customProperties["TeamName"]);

        // he turns a quarter right (Mouse X 72 at sensitivity 0.5), runs a second that way, crouches and stands;
        // another client's player stays where that client puts him
        PhotonPlayer other = PhotonNetwork.AddOtherPlayer("Enemy");
        GameObject enemy = RemotePlayer(other);
        Vector3 start = me.transform.position;
        // One frame of Mouse X turns him a quarter right.
        Input.SetAxis("Mouse X", 72);
        Engine.Step();
        Input.SetAxis("Mouse X", 0);
        // 50 frames, one second, of forward movement.
        Input.SetAxis("Vertical", 1);
        Engine.Run(50);
        Input.SetAxis("Vertical", 0);
        // Nine units along x and none along z: the turn pointed him along x.
        Assert.Equal(9, me.transform.position.x - start.x, 2);
        Assert.Equal(start.z, me.transform.position.z, 3);
        // The remote player is not moved locally.
        Assert.Equal(Scenes.TeamBSpawns[0], enemy.transform.position);
        CharacterController controller = me.GetComponent<CharacterController>();
        // Crouching makes the height 1, and standing makes it 2 again.
        Input.PressButton("Crouch");
        Engine.Step();
        Assert.Equal(1, controller.height);
        Find("TouchControls/CrouchButton");
        Input.PressButton("Crouch");
        Engine.Step();
        Assert.Equal(2, controller.height);
        Find("TouchControls/StandupButton");

        // his shots kill that player ten units ahead
        enemy.transform.position = me.transform.position + me.transform.forward * 10;
        FireUntilDead(enemy);
        Assert.True(enemy.GetComponent<PlayerDamage>().IsDead());
        // 21..27 of the clip's bullets remain.
        Assert.InRange(me.GetComponentInChildren<WeaponManager>().SelectedWeapon.machineGun.bulletsLeft, 21, 27);
        // The kill goes to his player properties and to Team 1's room score.
        Assert.Equal(1, PhotonNetwork.player.customProperties["Kills"]);
        Assert.Equal(1, PhotonNetwork.room.customProperties["Team1Score"]);
        Assert.Equal(0, PhotonNetwork.room.customProperties["Team2Score"]);
        Assert.Equal(1, GlobalManager.Instance.profile.TotalKills);

        // the other client's hits arrive by RPC
        PhotonView view = me.GetComponent<PhotonView>();
        // 30 damage from the other client leaves 100 - 30 = 70 on the HUD after a frame.
        view.RPC("DoDamageRPC", PhotonTargets.All, 30f, other.ID);
        Assert.Equal(eEventType.PLAYER_HIT, events.Last().nType);
        Engine.Run(1);
        Assert.Equal("70", Label("HUD/HpLabel"));
        // 80 more exceeds the 70 left, so he dies, credited to the other player's ID.
        view.RPC("DoExplosionDamageRPC", PhotonTargets.All, 80f, other.ID, me.transform.position);
        Assert.Equal(eEventType.PLAYER_DEAD, events.Last().nType);
        Assert.Equal(other.ID, events.Last().nParam1);
        // The death is counted once and the kills are unchanged.
        Assert.Equal(1, PhotonNetwork.player.customProperties["Deaths"]);
        Assert.Equal(1, PhotonNetwork.player.customProperties["Kills"]);
        // The body is gone within 20 frames.
        Engine.Run(20);
        Assert.True(me == null);
        // After 150 more frames he respawns on a Team A spawn with full health, 100.
        Engine.Run(150);
        GameObject again = GlobalManager.Instance.MyPlayerInstance;
        Assert.True(again != null);
        Assert.True(AtOneOf(again, Scenes.TeamASpawns));
        Assert.Equal("100", Label("HUD/HpLabel"));
        NoExceptions();
    }
}
