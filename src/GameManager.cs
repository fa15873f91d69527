/*
 * Runs a single-player match: Awake publishes this component as the static Instance and names the
 * room's two teams, and Start builds the player roster from the mission's player count and spawns
 * the bots. The players list keeps the local human at index 0 and bots after it, and
 * SpawnAiPlayers, RespawnPlayer and SpawnPlayer all rely on that order. Each Player record links a
 * name to its spawned shooter object, and spawning destroys any old shooter before placing a new
 * one at a point picked by GetFreeSpawnPoint. Static fields hold match settings that this class
 * reads, with Start overwriting maxPlayers.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Per-participant record. kills and deaths are zeroed by OnRestart, shooter is null until the
    /// first spawn and is replaced on each respawn, and teamName selects which spawn-point list is
    /// used.
    /// </summary>
    public class Player
    {
        public int kills = 0;
        public int deaths = 0;
        public string name = string.Empty;
        public GameObject shooter;
        public string teamName = string.Empty;
    };

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so it is null before Awake and after this
    /// component is destroyed.
    /// </summary>
    public static GameManager     Instance;

    public static string          missionName = "Mission";
    public static string          missionDescription = "Kill 25 enemies";

    public static string          mapName = string.Empty;
    /// <summary>
    /// Compared against "TDM" when picking team spawn points; the mission type TEAM_DEATHMATCH has
    /// the same effect.
    /// </summary>
    public static string          gameMode = "DM";
    public static int             missionId = -1;

    public static string          playerName = "Player";

    public static int             roundDuration = 600;
    public static int             maxPlayers = 2;
    /// <summary>
    /// Matched with Contains, so one value can hold several keywords. GetWeaponFromWeaponMode takes
    /// the first branch that matches, and SpawnAiPlayer scans the same string for difficulty
    /// keywords.
    /// </summary>
    public static string          gameWeaponMode = "All weapons";
    /// <summary>
    /// Order matters: GetWeaponFromWeaponMode picks by fixed index, and its "Length - 1" ranges
    /// leave out the last entry, RPG.
    /// </summary>
    public static string[]        weapons = { "Pistol", "Shotgun", "Minigun", "Smg", "Sniper", "RPG" };

    public GameObject          myPlayerPrefab;
    public GameObject          aiPlayerPrefab;
    public RoomSingleplayerMenu room;

    /// <summary>
    /// Index 0 is the local human and higher indices are bots; SpawnAiPlayers starts at 1 and
    /// RespawnPlayer treats index 0 as the human.
    /// </summary>
    [System.NonSerialized]
    public List<Player> players;
    
    [System.NonSerialized]
    public int           Team1Score;

    [System.NonSerialized]
    public int           Team2Score;
    
    [System.NonSerialized]
    public Player        myPlayer;

    MissionsManager             missionsManager;
    /// <summary>
    /// Scratch lists that GetFreeSpawnPoint clears and refills on each call, so their contents are
    /// valid only until the next call.
    /// </summary>
    List<Transform>             freeSpawnpointsFar = new List<Transform>();
    List<Transform>             freeSpawnpoints = new List<Transform>();
    /// <summary>
    /// Pool drawn by GetRandomName; each draw removes its name, so bots in one match get distinct
    /// names.
    /// </summary>
    List<string>                names = new List<string>{ "ANDY", "ARLIE", "BERNIE", "BRAIDY", "CASIMIR", "CASS", "DARWIN", 
    "DAVID", "ELIOTT", "ERNIE", "FREEMAN", "GABBY", "GARLAND", "GERARD", "HARLEY", "IRVIN" };

    // Use this for initialization
    void Awake ()
    {
        Instance = this;
        missionsManager = GlobalManager.Instance.missions;
        // Clears the weapon name that WeaponManager stores on each switch, so the value does not
        // carry over from an earlier match.
        PlayerPrefs.DeleteKey("lastSelectedWeapon");

        // The team names are set here, before Start, because Start and every spawn compare
        // teamName against them.
        room = GetComponent<RoomSingleplayerMenu>();
        players = new List<Player>();
        
        room.team_1.teamName = "Team A";
        room.team_2.teamName = "Team B";
    }
    
    // Use this for initialization
    void Start ()
    {
        // Paired with UnRegister in OnDestroy, so the handler stays registered only while this
        // object exists.
        EventsManager.Register(OnEvent);
        
        // Overwrites the static setting with the mission's count, so later readers of maxPlayers
        // see the mission value.
        maxPlayers = missionsManager.GetCurrentMissionMaxPlayers();
        for (int i = 0; i < maxPlayers; i++)
        {
            Player player = new Player();
            // Slot 0 is the human. It starts as "Spectators", so OnRestart skips spawning it until
            // SpawnPlayer assigns a real team.
            if (i == 0)
            {
                myPlayer = player;
                player.name = playerName;
                player.teamName = "Spectators";
            }
            else
            {
                if (missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.DEATHMATCH ||
                    missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH)
                {
                    player.name = GetRandomName();
                }
                else
                {
                    player.name = GetRandomName();
                }

                // Splits bots by index with integer division. With maxPlayers 6 the half is 3, so
                // bots 1 and 2 join team_1 and bots 3, 4 and 5 join team_2. Outside team modes
                // teamName stays empty, and SpawnAiPlayer then takes its team_2 branch.
                if (gameMode == "TDM" || missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH)
                    player.teamName = (i < maxPlayers / 2) ? room.team_1.teamName : room.team_2.teamName;
            }
            players.Add(player);
        }
        
        // Only the bots are spawned here; the human stays unspawned until SpawnPlayer is called.
        SpawnAiPlayers();
    }
    
    // Update is called once per frame
    void Update ()
    {
    }
    
    void OnDestroy() 
    {
        EventsManager.UnRegister(OnEvent);
        Instance = null;
    }
    
    /// <summary>
    /// Resets the scores and counters, then respawns the human only if it has joined a team, and
    /// respawns every bot. The spawn methods destroy old shooters themselves.
    /// </summary>
    public void OnRestart()
    {
        Team1Score = 0;
        Team2Score = 0;
        
        foreach(Player player in players) {
            player.kills = 0;
            player.deaths = 0;
        }
        
        if (myPlayer.teamName != "Spectators") {
            SpawnPlayer(myPlayer.teamName);
        }
        else {
        }
        
        SpawnAiPlayers();
    }
    
    /// <summary>
    /// Returns the first player whose name compares as 0 with string.CompareTo, which is
    /// culture-sensitive, or null if there is none.
    /// </summary>
    public Player GetPlayerByName(string name)
    {
        foreach (Player player in players)
        {
            if (player.name.CompareTo(name) == 0)
                return player;
        }
        return null;
    }

    public GameObject GetPlayerShooterByName(string name)
    {
        foreach (Player player in players)
        {
            if (player.name.CompareTo(name) == 0)
                return player.shooter;
        }
        return null;
    }

    /// <summary>
    /// Matches with UnityEngine.Object equality. A null argument matches the first player whose
    /// shooter is unset or destroyed, because Unity's == treats destroyed objects as null.
    /// </summary>
    public Player GetPlayerByShooter(GameObject shooter)
    {
        foreach (Player player in players)
        {
            if (player.shooter == shooter)
                return player;
        }
        return null;
    }

    /// <summary>
    /// Destroys any existing shooter and records the chosen team. team_1 uses its own points only
    /// in team modes and otherwise uses allSpawnPoints; any other team name uses team_2's points.
    /// </summary>
    public void SpawnPlayer(string teamName)
    {
        if (myPlayer.shooter)
            Destroy(myPlayer.shooter);

        room.joinedBattle = true;
        room.enableHelper.SetActive(true);
        myPlayer.teamName = teamName;
        
        if (teamName == room.team_1.teamName)
        {
            if (gameMode == "TDM" || missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH)
            {
                Transform spawnpoint = GetFreeSpawnPoint(room.team_1.spawnPoints);
                myPlayer.shooter = Instantiate(myPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
                myPlayer.shooter.name = myPlayer.name;
            }
            else
            {
                Transform spawnpoint = GetFreeSpawnPoint(room.allSpawnPoints);
                myPlayer.shooter = Instantiate(myPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
                myPlayer.shooter.name = myPlayer.name;
            }
        }
        else
        {
            Transform spawnpoint = GetFreeSpawnPoint(room.team_2.spawnPoints);
            myPlayer.shooter = Instantiate(myPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
            myPlayer.shooter.name = myPlayer.name;
        }

        room.roomCamera.SetActive(false);
        // Builds the human's loadout from the profile. The weapon manager is looked up on the
        // freshly instantiated shooter, so a prefab without one fails here.
        WeaponManager w = myPlayer.shooter.GetComponentInChildren<WeaponManager>();
        if (gameWeaponMode.Contains("All weapons"))
        {
        }

        w.SetPlayerWeapon(string.Empty);
    }

    /// <summary>
    /// Starts at 1 so the human in slot 0 is skipped.
    /// </summary>
    public void SpawnAiPlayers()
    {
        for (int i = 1; i < players.Count; i++)
        {
            SpawnAiPlayer(i);
        }
    }
    

    /// <summary>
    /// Respawns the bot at idx using the same spawn-set rules as SpawnPlayer, and then sets its
    /// weapon, name label, difficulty, health and damage.
    /// </summary>
    public void SpawnAiPlayer(int idx)
    {
        Player aiPlayer = players[idx];

        if (aiPlayer.shooter)
            Destroy(aiPlayer.shooter);
        
        if (aiPlayer.teamName == room.team_1.teamName)
        {
            if (gameMode == "TDM" || missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH)
            {
                Transform spawnpoint = GetFreeSpawnPoint(room.team_1.spawnPoints);
                aiPlayer.shooter = Instantiate(aiPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
                aiPlayer.shooter.name = aiPlayer.name;
            }
            else
            {
                Transform spawnpoint = GetFreeSpawnPoint(room.allSpawnPoints);
                aiPlayer.shooter = Instantiate(aiPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
                aiPlayer.shooter.name = aiPlayer.name;
            }
        }
        else
        {
            Transform spawnpoint = GetFreeSpawnPoint(room.team_2.spawnPoints);
            aiPlayer.shooter = Instantiate(aiPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
            aiPlayer.shooter.name = aiPlayer.name;
        }
        
        // Random.Range(0,100) returns 0 to 99, so "> 75" allows the RPG on about 24% of other
        // spawns, and always on KILL_ENEMIES missions. BroadcastMessage reaches the shooter's
        // WeaponManager.SetWeapon.
        aiPlayer.shooter.BroadcastMessage("SetWeapon", GetWeaponFromWeaponMode(false, missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.KILL_ENEMIES || Random.Range(0,100) > 75));
        // Name labels are drawn only above bots on team_1.
        aiPlayer.shooter.GetComponent<DrawPlayerName>().enabled = aiPlayer.teamName == room.team_1.teamName;

        AIController.AiDifficulty diff = AIController.AiDifficulty.NORMAL;
        // Chaos or Impossible are checked before Easy, so a mode containing both gives HARD.
        if (gameWeaponMode.Contains("Chaos") || gameWeaponMode.Contains("Impossible"))
            diff = AIController.AiDifficulty.HARD;
        else if (gameWeaponMode.Contains("Easy"))
            diff = AIController.AiDifficulty.EASY;

        aiPlayer.shooter.GetComponent<AIController>().difficulty = diff;
        int progress = missionsManager.GetCurrentMissionProgress();
        // Random.Range(60,70) with ints yields 60 to 69. At progress 3 it adds 15, giving 75 to
        // 84; at progress 10 it adds 25 + 5 = 30, giving 90 to 99. From progress 70 on, every roll
        // clamps to 150.
        float hp = Random.Range(60, 70) + ((progress > 5) ? (25 + (progress - 5)) : (progress * 5));
        // The float range is inclusive, 0.21 to 0.22, plus 0.005 per progress step. Progress 10
        // gives 0.26 to 0.27, and from progress 18 on the clamp pins it at 0.3.
        float dmg = Random.Range(.21f, .22f) + 0.005f * progress;
        aiPlayer.shooter.GetComponent<PlayerDamage>().ChangeHP(Mathf.Clamp(hp, 60, 150));
        // Must follow the SetWeapon broadcast, because WeaponManager applies the factor only to
        // the weapon at its current index.
        aiPlayer.shooter.BroadcastMessage("SetWeaponDamageFactor", Mathf.Clamp(dmg, 0, 0.3f));
    }
    
    /// <summary>
    /// In KILL_ENEMIES missions, respawning stops once kills plus living bots reach the target.
    /// With target 25, 22 kills and 3 bots alive, 25 &gt;= 25, so no more bots come back.
    /// </summary>
    public void RespawnPlayer(string playerName)
    {
        if (missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.KILL_ENEMIES) {
            int targetNum = missionsManager.GetCurrentMissionTodo();
            int killsNum = myPlayer.kills;
            int alive = 0;
            for (int i = 0; i < players.Count; i++) {
                // Counts only bots that have a shooter and whose PlayerDamage reports them alive.
                if (players[i].shooter != null && players[i] != myPlayer) {
                    PlayerDamage d = players[i].shooter.GetComponent<PlayerDamage>();
                    if (d != null && !d.IsDead())
                        alive++;
                }
            }
            if (killsNum + alive >= targetNum)
                return;
        }

        // Finds the slot by name. Unknown names do nothing, slot 0 goes through SpawnPlayer and
        // the rest go through SpawnAiPlayer.
        int idx = -1;
        for (int i = 0; i < players.Count; i++) {
            if (players[i].name.CompareTo(playerName) == 0) {
                idx = i;
                break;
            }
        }
        if (idx >= 0) {
            if (idx == 0) {
                SpawnPlayer(myPlayer.teamName);
            } else {
                SpawnAiPlayer(idx);
            }
        }
    }

    /// <summary>
    /// Receives the EventsManager callbacks registered in Start.
    /// </summary>
    void OnEvent(EventsManager sender, GameEventArgs _event) 
    {
        switch (_event.nType)
        {
        case eEventType.PLAYER_DEAD:
            {
            }
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Falls back to Shotgun (weapons[1]) when no keyword matches. Random.Range with ints excludes
    /// the upper bound, so "Length - 1" gives indices 0 to 4 and leaves out RPG. "Machine gun" maps
    /// to Minigun, and under "Impossible" bots always get RPG.
    /// </summary>
    public static string GetWeaponFromWeaponMode(bool player = true, bool includeRpg = false)
    {
        string choice = weapons[1];
        if (gameWeaponMode.Contains("All weapons"))
        {
            if (player)
                choice = weapons[1];
            else
                choice = weapons[Random.Range(0, weapons.Length - (includeRpg ? 0 : 1))];
        }
        else if (gameWeaponMode.Contains("Rand"))
        {
            if (player)
                choice = weapons[Random.Range(0, weapons.Length)];
            else
                choice = weapons[Random.Range(0, weapons.Length - 1)];
        }
        else if (gameWeaponMode.Contains("RPG"))
        {
            choice = weapons[5];
        }
        else if (gameWeaponMode.Contains("Sniper"))
        {
            choice = weapons[4];
        }
        else if (gameWeaponMode.Contains("Machine gun"))
        {
            choice = weapons[2];
        }
        else if (gameWeaponMode.Contains("Pistol"))
        {
            choice = weapons[0];
        }
        else if (gameWeaponMode.Contains("Impossible"))
        {
            if (player)
                choice = weapons[Random.Range(0, weapons.Length)];
            else
                choice = weapons[5];
        }
        
        return choice;
    }

    /// <summary>
    /// Uses two tiers. Points at least 30 units from every shooter are preferred, but only when
    /// there are two or more of them; otherwise any point at least 15 units away is used, which
    /// includes each 30-unit point. If neither tier has a point, any point in the list is picked at
    /// random.
    /// </summary>
    public Transform GetFreeSpawnPoint(List<Transform> spawnpoints)
    {
        freeSpawnpointsFar.Clear();
        freeSpawnpoints.Clear();
        float farDistance = 30;
        float minDistance = 15;
        foreach (Transform spawnpoint in spawnpoints)
        {
            bool outsideFarDistance = true;
            bool outsideMinDistance = true;
            for (int i = 0; i < players.Count; i++) {
                if (players[i].shooter == null)
                    continue;
                // A point inside 15 units fails both tiers, so the remaining shooters need not be
                // checked.
                if (Vector3.Distance(spawnpoint.position, players[i].shooter.transform.position) < minDistance) {
                    outsideFarDistance = false;
                    outsideMinDistance = false;
                    break;
                }
                if (Vector3.Distance(spawnpoint.position, players[i].shooter.transform.position) < farDistance) {
                    outsideFarDistance = false;
                }
            }
            if (outsideFarDistance) {
                freeSpawnpointsFar.Add(spawnpoint);
            }
            if (outsideMinDistance) {
                freeSpawnpoints.Add(spawnpoint);
            }
        }

        if (freeSpawnpointsFar.Count > 1)
            return freeSpawnpointsFar[Random.Range(0, freeSpawnpointsFar.Count)];
        else if (freeSpawnpoints.Count > 0) {
            return freeSpawnpoints[Random.Range(0, freeSpawnpoints.Count)];
        }

        return spawnpoints[Random.Range(0, spawnpoints.Count)];
    }
    
    public void FlyCheatToPlayer(bool enable)
    {
    }
    
    public void DoubleSpeedCheatToPlayer(bool enable)
    {
    }

    /// <summary>
    /// Removes the drawn name from the pool, which makes later draws unique.
    /// </summary>
    string GetRandomName()
    {
        int idx = Random.Range(0, names.Count);
        string str = names[idx];
        names.RemoveAt(idx);
        return str;
    }
    
    public void OnNewGame()
    {
    }
    
    /// <summary>
    /// The human's side is team_1 and the opposing side is team_2.
    /// </summary>
    public string GetFriendlyTeamName()
    {
        return room.team_1.teamName;
    }
    
    public string GetEnemyTeamName()
    {
        return room.team_2.teamName;
    }
}
