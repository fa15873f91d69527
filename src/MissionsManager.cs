using UnityEngine;

/// <summary>
/// The three single-player missions offered in the menu. Each slot has its own progress counter in
/// the profile; target, bot count and rewards grow with it. A match counts as a mission while
/// GameManager.gameMode is "Mission" and GameManager.missionId names one of the slots.
/// </summary>
public class MissionsManager : MonoBehaviour
{
    public enum MissionType
    {
        KILL_ENEMIES,
        SURVIVE,
        KILLMIX,
        DEATHMATCH,
        TEAM_DEATHMATCH
    }

    public class Mission
    {
        public int missionId;
        public int mapId;
        public MissionType missionType;
        public int todo;
        public int progress;
        public int maxPlayers;
        public int rewardCash;
        public int rewardXp;

        public string GetDescriptionText()
        {
            switch (missionType)
            {
            case MissionType.KILL_ENEMIES:
                return "Kill " + todo + " enemies";
            case MissionType.SURVIVE:
                return "Survive for " + todo + " minutes";
            case MissionType.KILLMIX:
                return "Kill " + todo + " enemies with different weapons";
            case MissionType.TEAM_DEATHMATCH:
                return "Get " + todo + " kills for your team";
            default:
                return "Get " + todo + " kills";
            }
        }
    }

    const int MISSION_ONE_ID = 1;
    const int MISSION_TWO_ID = 2;
    const int MISSION_THREE_ID = 3;

    public Mission MissionOne;
    public Mission MissionTwo;
    public Mission MissionThree;

    /// <summary>
    /// Rebuilds the three missions from the profile's progress counters (1 for a new profile).
    /// </summary>
    public void LoadMissions()
    {
        PlayerProfile profile = GlobalManager.Instance.profile;
        int mapCount = GetMapCount();

        int progress = Mathf.Max(1, profile.MissionProgressOne);
        MissionOne = new Mission();
        MissionOne.missionId = MISSION_ONE_ID;
        MissionOne.missionType = MissionType.KILL_ENEMIES;
        MissionOne.progress = progress;
        MissionOne.todo = 10 + 5 * progress;
        MissionOne.maxPlayers = Mathf.Min(3 + progress / 2, 8);
        MissionOne.mapId = (progress - 1) % mapCount;
        MissionOne.rewardCash = 200 + 100 * progress;
        MissionOne.rewardXp = 100 + 50 * progress;

        progress = Mathf.Max(1, profile.MissionProgressTwo);
        MissionTwo = new Mission();
        MissionTwo.missionId = MISSION_TWO_ID;
        MissionTwo.progress = progress;
        if (progress % 2 == 1)
        {
            MissionTwo.missionType = MissionType.KILL_ENEMIES;
            MissionTwo.todo = 5 + 5 * progress;
        }
        else
        {
            MissionTwo.missionType = MissionType.SURVIVE;
            MissionTwo.todo = Mathf.Min(1 + progress / 2, 5);
        }
        MissionTwo.maxPlayers = Mathf.Min(3 + progress / 2, 8);
        MissionTwo.mapId = progress % mapCount;
        MissionTwo.rewardCash = 300 + 100 * progress;
        MissionTwo.rewardXp = 150 + 50 * progress;

        progress = Mathf.Max(1, profile.MissionProgressThree);
        MissionThree = new Mission();
        MissionThree.missionId = MISSION_THREE_ID;
        MissionThree.missionType = MissionType.TEAM_DEATHMATCH;
        MissionThree.progress = progress;
        MissionThree.todo = 10 + 5 * progress;
        MissionThree.maxPlayers = Mathf.Min(4 + 2 * (progress / 2), 10);
        MissionThree.mapId = (progress + 1) % mapCount;
        MissionThree.rewardCash = 400 + 100 * progress;
        MissionThree.rewardXp = 200 + 50 * progress;
    }

    /// <summary>
    /// Whether the current mission's goal is met: the local player's kills (his team's score in a
    /// team deathmatch) reach todo, or, to survive, todo minutes have passed.
    /// </summary>
    public bool IsCurrentMissionDone(GameManager game, float seconds)
    {
        Mission mission = GetCurrentMission();
        switch (mission.missionType)
        {
        case MissionType.SURVIVE:
            return seconds >= mission.todo * 60;
        case MissionType.TEAM_DEATHMATCH:
            return (game.myPlayer.teamName == game.room.team_1.teamName ? game.Team1Score : game.Team2Score) >= mission.todo;
        default:
            return game.myPlayer.kills >= mission.todo;
        }
    }

    /// <summary>
    /// Pays the current mission's reward cash and XP, raises its progress counter and unlocks
    /// "Complete mission"; the match's end saves the profile.
    /// </summary>
    public void CompleteCurrentMission()
    {
        Mission mission = GetCurrentMission();
        PlayerProfile profile = GlobalManager.Instance.profile;
        profile.AddCash(mission.rewardCash);
        profile.AddXp(mission.rewardXp);
        if (mission == MissionOne)
            profile.MissionProgressOne++;
        else if (mission == MissionTwo)
            profile.MissionProgressTwo++;
        else
            profile.MissionProgressThree++;
        GlobalManager.UnlockAchievement("Complete mission");
    }

    public void LeaveMission()
    {
        GameManager.missionId = -1;
    }

    public bool MissionIsActive()
    {
        return GetCurrentMission() != null;
    }

    public MissionType GetCurrentMissionType()
    {
        Mission mission = GetCurrentMission();
        if (mission != null)
            return mission.missionType;

        return (GameManager.gameMode == "TDM") ? MissionType.TEAM_DEATHMATCH : MissionType.DEATHMATCH;
    }

    public int GetCurrentMissionMaxPlayers()
    {
        Mission mission = GetCurrentMission();
        return (mission != null) ? mission.maxPlayers : GameManager.maxPlayers;
    }

    public int GetCurrentMissionProgress()
    {
        Mission mission = GetCurrentMission();
        return (mission != null) ? mission.progress : 0;
    }

    public int GetCurrentMissionTodo()
    {
        Mission mission = GetCurrentMission();
        return (mission != null) ? mission.todo : 0;
    }

    Mission GetCurrentMission()
    {
        if (GameManager.gameMode != "Mission")
            return null;

        if (MissionOne != null && MissionOne.missionId == GameManager.missionId)
            return MissionOne;
        if (MissionTwo != null && MissionTwo.missionId == GameManager.missionId)
            return MissionTwo;
        if (MissionThree != null && MissionThree.missionId == GameManager.missionId)
            return MissionThree;
        return null;
    }

    /// <summary>
    /// Number of maps a mission can be played on: the menu's map list (mapId indexes it).
    /// </summary>
    int GetMapCount()
    {
        if (NGUIMainMenu.Instance != null && NGUIMainMenu.Instance.allMaps != null && NGUIMainMenu.Instance.allMaps.Count > 0)
            return NGUIMainMenu.Instance.allMaps.Count;
        return 1;
    }
}
