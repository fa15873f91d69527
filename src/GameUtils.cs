/*
 * Provides static helpers that other code calls directly, with no state of their own. The spawn
 * picker asks FactionManager for the members of three factions, and the three option getters read
 * a flag from the multiplayer or the single-player room according to GlobalManager's OnlineGame
 * setting. TweenScaleGO is a coroutine and has to be started with StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameUtils
{
    /// <summary>
    /// Blocks hits only between members of the same non-empty faction other than "Player". "Team A"
    /// on "Team A" is false, while "Player" on "Player" and an empty faction are true.
    /// </summary>
    public static bool CheckCanHit(string shooterFaction, string victimFaction)
    {
        if (shooterFaction == victimFaction && shooterFaction != "Player" && shooterFaction.Length > 0)
            return false;

        return true;
    }

    /// <summary>
    /// Skips any point for which CheckDistanceToList reports true against the "Player", "Team A" or
    /// "Team B" members at 20 units, and then picks at random among the rest. If none remain, it
    /// picks from the whole list. The faction lists are fetched again for each point.
    /// </summary>
    public static Transform GetFreeSpawnPoint(List<Transform> spawnpoints)
    {
        List<Transform> freeSpawns = new List<Transform>();
        float minDistance = 20;
        foreach (Transform spawnpoint in spawnpoints)
        {
            List<GameObject> factionMembers = FactionManager.GetObjectsFromFaction("Player");
            if (GalraTix.Utils.CheckDistanceToList(spawnpoint.gameObject, factionMembers, minDistance))
                continue;
            factionMembers = FactionManager.GetObjectsFromFaction("Team A");
            if (GalraTix.Utils.CheckDistanceToList(spawnpoint.gameObject, factionMembers, minDistance))
                continue;
            factionMembers = FactionManager.GetObjectsFromFaction("Team B");
            if (GalraTix.Utils.CheckDistanceToList(spawnpoint.gameObject, factionMembers, minDistance))
                continue;
            freeSpawns.Add(spawnpoint);
        }
        if (freeSpawns.Count > 0)
            return freeSpawns[Random.Range(0, freeSpawns.Count)];

        return spawnpoints[Random.Range(0, spawnpoints.Count)];
    }

    public static string GetDisplayNameOfLevel(string levelName)
    {
        // Maps scene names to display names; names not listed are returned unchanged.
        if (levelName == "Factory")
            return "Factory";
        else if (levelName == "Ship")
            return "Bastion";
        else if (levelName == "Snow")
            return "Barricade";
        else if (levelName == "Maze")
            return "Blockade";
        else if (levelName == "Map")
            return "Freedom";
        else if (levelName == "Arena")
            return "Arena";
        else if (levelName == "FactoryX")
            return "FactoryX";
        else if (levelName == "GasPlant")
            return "GasPlant";
        else if (levelName == "Towers")
            return "Towers";
        return levelName;
    }


	/// <summary>
	/// Scales the target to endScale over half the duration, waits that half plus one end-of-frame,
	/// then tweens back to startScale. With duration 1 that is 0.5 s out and 0.5 s back.
	/// </summary>
	public static IEnumerator TweenScaleGO(GameObject target, Vector3 startScale, Vector3 endScale, float duration, float delay = 0)
	{
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		TweenScale tw;
		tw = TweenScale.Begin(target, duration*0.5f, endScale);
		tw.from = startScale;
		yield return new WaitForSeconds(duration*0.5f);
		yield return new WaitForEndOfFrame();
		tw = TweenScale.Begin(target, duration*0.5f, startScale);
		tw.from = endScale;
    }
    
    /// <summary>
    /// Reads the option from the room menu that matches online or offline play, and returns true
    /// when that room has no instance.
    /// </summary>
    public static bool GetDoubleArmor()
    {
        if (GlobalManager.Instance.OnlineGame)
        {
            if (RoomMultiplayerMenu.Instance)
                return RoomMultiplayerMenu.Instance.doubleArmor;
        }
        else
        {
            if (RoomSingleplayerMenu.Instance)
                return RoomSingleplayerMenu.Instance.doubleArmor;
        }

        return true;
    }

    /// <summary>
    /// Follows the same rule as GetDoubleArmor: the room matching the play mode supplies the flag,
    /// with true as the default.
    /// </summary>
    public static bool GetDoubleSpeed()
    {
        if (GlobalManager.Instance.OnlineGame)
        {
            if (RoomMultiplayerMenu.Instance)
                return RoomMultiplayerMenu.Instance.doubleSpeed;
        }
        else
        {
            if (RoomSingleplayerMenu.Instance)
                return RoomSingleplayerMenu.Instance.doubleSpeed;
        }
        
        return true;
    }

    /// <summary>
    /// Follows the same rule again, with true when no room instance exists.
    /// </summary>
    public static bool GetDoubleJumpForce()
    {
        if (GlobalManager.Instance.OnlineGame)
        {
            if (RoomMultiplayerMenu.Instance)
                return RoomMultiplayerMenu.Instance.doubleJumpForce;
        }
        else
        {
            if (RoomSingleplayerMenu.Instance)
                return RoomSingleplayerMenu.Instance.doubleJumpForce;
        }
        
        return true;
    }
}
