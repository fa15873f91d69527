using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The offline match room, on the same object as GameManager: the two teams with their spawn
/// points, the match options, and the join buttons that put the local player into the fight.
/// A mission ends when its goal is met, any other match after GameManager.roundDuration seconds.
/// </summary>
public class RoomSingleplayerMenu : MonoBehaviour
{
    public static RoomSingleplayerMenu Instance;

    public bool doubleArmor;
    public bool doubleSpeed;
    public bool doubleJumpForce;

    public Team team_1 = new Team();
    public Team team_2 = new Team();
    public List<Transform> allSpawnPoints = new List<Transform>();

    public GameObject enableHelper;
    public GameObject roomCamera;

    [System.NonSerialized]
    public bool joinedBattle;

    float startTime;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        startTime = Time.time;
    }

    void Update()
    {
        MissionsManager missions = GlobalManager.Instance.missions;
        float seconds = Time.time - startTime;
        if (missions.MissionIsActive())
        {
            if (joinedBattle && missions.IsCurrentMissionDone(GameManager.Instance, seconds))
            {
                missions.CompleteCurrentMission();
                NGUIGameMenu.EndMatch();
            }
        }
        else if (seconds >= GameManager.roundDuration)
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
        string teamName;
        if (buttonName == "JoinTeam1Button" || buttonName == "JoinButton")
            teamName = team_1.teamName;
        else if (buttonName == "JoinTeam2Button")
            teamName = team_2.teamName;
        else
            return;

        GameManager gameManager = GetComponent<GameManager>();
        if (gameManager == null)
            gameManager = GameManager.Instance;
        if (gameManager != null)
            gameManager.SpawnPlayer(teamName);
    }
}
