using UnityEngine;

/// <summary>
/// Marks a collider as a damageable part of a player: the damage a full hit there deals and the
/// player it belongs to.
/// </summary>
public class HitBox : MonoBehaviour
{
    public float maxDamage;
    public PlayerDamage playerDamage;
}
