using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// The body left behind by a dead player, taken from the "Ragdolls" pool. It wears the armour the
/// player wore, shows the death camera to its own player, and after respawnDelay seconds brings the
/// player back and returns itself to the pool.
/// </summary>
public class RagdollController : MonoBehaviour
{
    public List<GameObject> armorParts = new List<GameObject>();
    public GameObject deathCamera;
    public float respawnDelay = 3;

    [System.NonSerialized]
    public string playerName = string.Empty;

    private Rigidbody[] bodies;
    private bool[] bodiesKinematic;

    void Awake()
    {
        bodies = GetComponentsInChildren<Rigidbody>();
        bodiesKinematic = new bool[bodies.Length];
        for (int i = 0; i < bodies.Length; i++)
            bodiesKinematic[i] = bodies[i].isKinematic;
    }

    void OnEnable()
    {
        if (deathCamera != null)
            deathCamera.SetActive(true);
    }

    void OnDisable()
    {
        if (bodies == null)
            return;
        for (int i = 0; i < bodies.Length; i++)
        {
            if (bodies[i] != null)
                bodies[i].isKinematic = bodiesKinematic[i];
        }
    }

    /// <summary>
    /// Shows each armour part whose namesake on the player is active and hides the others.
    /// </summary>
    public void UpdateRagdollArmor(GameObject player)
    {
        foreach (GameObject part in armorParts)
        {
            if (part == null)
                continue;
            GameObject playerPart = GalraTix.Utils.FindGameObjectChildrenRecursively(player, part.name);
            part.SetActive(playerPart != null && playerPart.activeSelf);
        }
    }

    /// <summary>
    /// Hands the body over to physics, so it falls.
    /// </summary>
    public void GoToDeathState()
    {
        foreach (Rigidbody body in bodies)
        {
            if (body != null)
                body.isKinematic = false;
        }
    }

    public void clearCamera()
    {
        if (deathCamera != null)
            deathCamera.SetActive(false);
    }

    public void RespawnAfter(bool mine)
    {
        StartCoroutine(RespawnDelayed(mine));
    }

    IEnumerator RespawnDelayed(bool mine)
    {
        yield return new WaitForSeconds(respawnDelay);

        if (GlobalManager.Instance.OnlineGame)
        {
            if (mine && RoomMultiplayerMenu.Instance != null)
                RoomMultiplayerMenu.Instance.RespawnLocalPlayer();
        }
        else if (GameManager.Instance != null)
        {
            GameManager.Instance.RespawnPlayer(playerName);
        }

        PoolManager.Pools["Ragdolls"].Despawn(transform);
    }
}
