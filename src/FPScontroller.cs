using UnityEngine;

/// <summary>
/// The player's movement state. LadderPlayer hands the player over with OnLadder while it moves
/// him along a ladder and back with OffLadder, passing the last ladder movement so it carries on.
/// </summary>
public class FPScontroller : MonoBehaviour
{
    [System.NonSerialized]
    public bool onLadder;
    [System.NonSerialized]
    public Vector3 velocity;

    void OnLadder()
    {
        onLadder = true;
        velocity = Vector3.zero;
    }

    void OffLadder(Vector3 ladderMovement)
    {
        onLadder = false;
        velocity = ladderMovement;
    }
}
