using UnityEngine;

/// <summary>
/// A bot's fight; GameManager picks the difficulty from the match's weapon mode.
/// </summary>
public class AIController : MonoBehaviour
{
    public enum AiDifficulty
    {
        EASY,
        NORMAL,
        HARD
    }

    public AiDifficulty difficulty = AiDifficulty.NORMAL;

    private float nextShotTime;

    /// <summary>
    /// Turns to the nearest living player within 300 units whom its faction may hit and shoots its drawn weapon
    /// at his body or head: EASY every 2 s hitting 30% of shots, NORMAL every 1 s 55%, HARD every 0.67 s 80%;
    /// a missed shot goes 2 units over the aim.
    /// </summary>
    void Update()
    {
        WeaponScript weapon = GetComponentInChildren<WeaponScript>();
        if (weapon == null)
            return;
        string faction = FactionManager.GetObjectFaction(gameObject);
        PlayerDamage target = null;
        float nearest = 300;
        foreach (PlayerDamage player in FindObjectsOfType<PlayerDamage>())
        {
            float distance = Vector3.Distance(player.transform.position, transform.position);
            if (player.gameObject != gameObject && !player.IsDead() && distance < nearest && GameUtils.CheckCanHit(faction, FactionManager.GetObjectFaction(player.gameObject)))
            {
                target = player;
                nearest = distance;
            }
        }
        if (target == null)
            return;
        Vector3 toTarget = target.transform.position - transform.position;
        transform.rotation = Quaternion.Euler(0, Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg, 0);
        if (Time.time < nextShotTime)
            return;
        int level = (int)difficulty;
        nextShotTime = Time.time + 2f / (1 + level);
        Vector3 aim = (Random.value < 0.5f) ? target.GetBodyBoxPosition() : target.GetHeadBoxPosition();
        if (Random.value >= 0.3f + 0.25f * level)
            aim += Vector3.up * 2;
        weapon.Shoot(aim - weapon.transform.parent.parent.position);
    }
}
