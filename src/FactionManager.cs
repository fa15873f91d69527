/*
 * Maps shooter objects to team names and back. GetObjectFaction reads the team from the owner's
 * network properties in an online game and from GameManager's player record offline.
 * GetObjectsFromFaction scans the same sources and keeps each object whose GetObjectFaction equals
 * the given name, so the two methods always agree. A missing manager, component or player gives ""
 * or an empty list, not an error.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells which side a shooter is on. Offline that is the GameManager player's team ("Player" for a
/// player without a team), online the "TeamName" property of the object's owner. An object that is
/// no shooter has the faction "".
/// </summary>
public class FactionManager
{
    public static string GetObjectFaction(GameObject obj)
    {
        if (obj == null)
            return string.Empty;

        if (GlobalManager.Instance != null && GlobalManager.Instance.OnlineGame)
        {
            PlayerNetworkController networkController = obj.GetComponent<PlayerNetworkController>();
            if (networkController == null || networkController.photonView == null || networkController.photonView.owner == null)
                return string.Empty;

            // A TeamName that is missing or is not a string gives "".
            string teamName = networkController.photonView.owner.customProperties["TeamName"] as string;
            return (teamName != null) ? teamName : string.Empty;
        }

        if (GameManager.Instance == null || GameManager.Instance.players == null)
            return string.Empty;

        GameManager.Player player = GameManager.Instance.GetPlayerByShooter(obj);
        if (player == null)
            return string.Empty;

        // Offline, every player with an empty teamName is grouped under "Player", so all teamless
        // shooters form one faction.
        return (player.teamName.Length > 0) ? player.teamName : "Player";
    }

    public static List<GameObject> GetObjectsFromFaction(string faction)
    {
        List<GameObject> objects = new List<GameObject>();

        if (GlobalManager.Instance != null && GlobalManager.Instance.OnlineGame)
        {
            // Online, only objects with a PlayerNetworkController are considered; asking for ""
            // also collects those that have no owner or no team.
            foreach (PlayerNetworkController networkController in Object.FindObjectsOfType<PlayerNetworkController>())
            {
                if (GetObjectFaction(networkController.gameObject) == faction)
                    objects.Add(networkController.gameObject);
            }
            return objects;
        }

        if (GameManager.Instance == null || GameManager.Instance.players == null)
            return objects;

        foreach (GameManager.Player player in GameManager.Instance.players)
        {
            if (player.shooter != null && GetObjectFaction(player.shooter) == faction)
                objects.Add(player.shooter);
        }
        return objects;
    }
}
