using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side of a match room: its name and where its players spawn.
/// </summary>
[System.Serializable]
public class Team
{
    public string teamName = string.Empty;
    public List<Transform> spawnPoints = new List<Transform>();
}
