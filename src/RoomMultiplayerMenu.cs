using UnityEngine;

/// <summary>
/// The online match room: the two teams with their spawn points, the room's options read from
/// its properties, the join buttons and the local player's respawn. The round ends after the
/// room's "RoundDuration" seconds.
/// </summary>
public class RoomMultiplayerMenu : MonoBehaviour
{
    public static RoomMultiplayerMenu Instance;

    public string playerPrefabName = "Player";

    public Team team_1 = new Team();
    public Team team_2 = new Team();

    public GameObject roomCamera;

    [System.NonSerialized]
    public bool doubleArmor;
    [System.NonSerialized]
    public bool doubleSpeed;
    [System.NonSerialized]
    public bool doubleJumpForce;

    float startTime;

    void Awake()
    {
        Instance = this;
        // The menu paused the network's messages while the map loaded; the loaded room takes them again.
        PhotonNetwork.isMessageQueueRunning = true;

        team_1.teamName = "Team A";
        team_2.teamName = "Team B";
    }

    void Start()
    {
        startTime = Time.time;
        Room room = PhotonNetwork.room;
        if (room == null)
            return;

        doubleArmor = GetRoomInt(room, "DoubleArmor") == 1;
        doubleSpeed = GetRoomInt(room, "DoubleSpeed") == 1;
        doubleJumpForce = GetRoomInt(room, "DoubleJumpForce") == 1;

        if (room.customProperties["Team1Score"] == null || room.customProperties["Team2Score"] == null)
        {
            ExitGames.Client.Photon.Hashtable scores = new ExitGames.Client.Photon.Hashtable();
            scores.Add("Team1Score", GetRoomInt(room, "Team1Score"));
            scores.Add("Team2Score", GetRoomInt(room, "Team2Score"));
            room.SetCustomProperties(scores, null, false);
        }
    }

    /// <summary>
    /// At the round's end, "Multiplayer win" where the local player's team has the higher score,
    /// then back to the menu.
    /// </summary>
    void Update()
    {
        Room room = PhotonNetwork.room;
        if (room == null || Time.time - startTime < GetRoomInt(room, "RoundDuration"))
            return;

        GlobalManager.Instance.OnRoundEnded();
        string teamName = PhotonNetwork.player.customProperties["TeamName"] as string;
        int score1 = GetRoomInt(room, "Team1Score");
        int score2 = GetRoomInt(room, "Team2Score");
        if (teamName == team_1.teamName ? score1 > score2 : teamName == team_2.teamName && score2 > score1)
            GlobalManager.UnlockAchievement("Multiplayer win");
        NGUIGameMenu.EndMatch();
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// NGUI click of a join button: "JoinTeam1Button" or "JoinButton" joins team_1,
    /// "JoinTeam2Button" joins team_2.
    /// </summary>
    public void OnClick()
    {
        if (UIButton.current == null)
            return;

        string buttonName = UIButton.current.gameObject.name;
        if (buttonName == "JoinTeam1Button" || buttonName == "JoinButton")
            JoinTeam(team_1);
        else if (buttonName == "JoinTeam2Button")
            JoinTeam(team_2);
    }

    /// <summary>
    /// Spawns the local player again on the team it joined; a spectator stays one.
    /// </summary>
    public void RespawnLocalPlayer()
    {
        string teamName = PhotonNetwork.player.customProperties["TeamName"] as string;
        if (teamName == team_1.teamName)
            JoinTeam(team_1);
        else if (teamName == team_2.teamName)
            JoinTeam(team_2);
    }

    void JoinTeam(Team team)
    {
        if (team.spawnPoints.Count == 0)
            return;

        GameObject myPlayer = GlobalManager.Instance.MyPlayerInstance;
        if (myPlayer != null)
            PhotonNetwork.Destroy(myPlayer);

        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
        properties.Add("TeamName", team.teamName);
        PhotonNetwork.player.SetCustomProperties(properties, null, false);

        Transform spawnPoint = GameUtils.GetFreeSpawnPoint(team.spawnPoints);
        myPlayer = PhotonNetwork.Instantiate(playerPrefabName, spawnPoint.position, spawnPoint.rotation, 0);
        if (myPlayer == null)
            return;
        myPlayer.name = GlobalManager.Instance.profile.PlayerName;
        GlobalManager.Instance.MyPlayerInstance = myPlayer;

        if (roomCamera != null)
            roomCamera.SetActive(false);

        WeaponManager weaponManager = myPlayer.GetComponentInChildren<WeaponManager>();
        if (weaponManager != null)
            weaponManager.SetPlayerWeapon(string.Empty);
    }

    static int GetRoomInt(Room room, string key)
    {
        object value = room.customProperties[key];
        return (value is int) ? (int)value : 0;
    }
}
