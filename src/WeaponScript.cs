using System.Collections;
using UnityEngine;

/// <summary>
/// A weapon the player can hold: its kind, its ammunition and the factors the profile's upgrades
/// set. WeaponManager sends it selectWeapon and deselectWeapon when it is drawn and put away.
/// </summary>
public class WeaponScript : MonoBehaviour
{
    public enum gunType
    {
        MACHINEGUN,
        RIFLE,
        SHOTGUN,
        GRENADE_LAUNCHER
    }

    /// <summary>
    /// Magazine weapons: bulletsLeft in the magazine, clips = spare rounds. baseClips is the spare
    /// ammunition at full ammo factor.
    /// </summary>
    [System.Serializable]
    public class Magazine
    {
        public int bulletsPerClip;
        public int baseClips;
        public int clips;
        public int bulletsLeft;

        public Magazine(int bulletsPerClip, int baseClips)
        {
            this.bulletsPerClip = bulletsLeft = bulletsPerClip;
            this.baseClips = clips = baseClips;
        }

        public void Refill(float ammoFactor)
        {
            clips = Mathf.CeilToInt(baseClips * ammoFactor);
            bulletsLeft = bulletsPerClip;
        }
    }

    /// <summary>
    /// Launchers count single rounds; baseAmmoCount is the count at full ammo factor.
    /// </summary>
    [System.Serializable]
    public class GrenadeLauncher
    {
        public int baseAmmoCount = 5;
        public int ammoCount = 5;
    }

    public string weaponName = string.Empty;
    public gunType GunType = gunType.MACHINEGUN;
    public Magazine machineGun = new Magazine(30, 120);
    public Magazine ShotGun = new Magazine(8, 32);
    public GrenadeLauncher grenadeLauncher = new GrenadeLauncher();
    public bool AutoAimEnable;

    [System.NonSerialized]
    public float DamageFactor = 1;
    [System.NonSerialized]
    public float FireRateFactor = 1;
    [System.NonSerialized]
    public float AccuracyFactor = 1;
    [System.NonSerialized]
    public float AmmoFactor = 1;
    [System.NonSerialized]
    public string shooterFaction = string.Empty;

    private float nextShotTime;

    /// <summary>
    /// Loads a full magazine and sets the spare ammunition to the base amount scaled by
    /// AmmoFactor.
    /// </summary>
    public void UpdateAmmo()
    {
        switch (GunType)
        {
        case gunType.MACHINEGUN:
        case gunType.RIFLE:
            machineGun.Refill(AmmoFactor);
            break;
        case gunType.SHOTGUN:
            ShotGun.Refill(AmmoFactor);
            break;
        case gunType.GRENADE_LAUNCHER:
            grenadeLauncher.ammoCount = Mathf.CeilToInt(grenadeLauncher.baseAmmoCount * AmmoFactor);
            break;
        }
    }

    /// <summary>
    /// The local player's drawn weapon (under a player whose FPScontroller runs): the reload input or an empty
    /// magazine reloads from clips; while fire is held it shoots every 0.5 - 0.4 * FireRateFactor seconds,
    /// spending a round, along the camera's forward spread by up to (1 - AccuracyFactor) * 0.05 (0.02 aiming).
    /// </summary>
    void Update()
    {
        FPScontroller motor = transform.root.GetComponent<FPScontroller>();
        if (motor == null || !motor.enabled)
            return;
        bool launcher = GunType == gunType.GRENADE_LAUNCHER;
        Magazine magazine = (GunType == gunType.SHOTGUN) ? ShotGun : machineGun;
        if (!launcher && magazine.clips > 0 && magazine.bulletsLeft < magazine.bulletsPerClip && (GameInput.GetReloadDown() || magazine.bulletsLeft == 0) && Time.time >= nextShotTime)
        {
            nextShotTime = Time.time + 2;
            StartCoroutine(Reload(magazine));
        }
        else if (GameInput.GetActivatePressed() && Time.time >= nextShotTime && (launcher ? grenadeLauncher.ammoCount : magazine.bulletsLeft) > 0)
        {
            if (launcher)
                grenadeLauncher.ammoCount--;
            else
                magazine.bulletsLeft--;
            nextShotTime = Time.time + 0.5f - 0.4f * FireRateFactor;
            float spread = (1 - AccuracyFactor) * (GameInput.GetButtonAim() ? 0.02f : 0.05f);
            Shoot(transform.TransformDirection(new Vector3(Random.Range(-spread, spread), Random.Range(-spread, spread), 1)));
        }
    }

    /// <summary>
    /// Plays the reload over 2 s, then fills the magazine from clips.
    /// </summary>
    IEnumerator Reload(Magazine magazine)
    {
        GetComponent<WeaponAnimation>().Reloading(2);
        yield return new WaitForSeconds(2);
        int rounds = Mathf.Min(magazine.bulletsPerClip - magazine.bulletsLeft, magazine.clips);
        magazine.bulletsLeft += rounds;
        magazine.clips -= rounds;
    }

    /// <summary>
    /// One shot along direction from the aim that holds the weapon manager (the player's camera, a bot's hands),
    /// as far as 300 units; the shooter's own colliders don't stop it. A player's hit box that it meets takes its
    /// maxDamage times DamageFactor, if the shooter's faction may hit him. A grenade launcher's round bursts where
    /// it meets anything instead: every such player within 5 units takes 100 times DamageFactor as "Explosion".
    /// </summary>
    public void Shoot(Vector3 direction)
    {
        GetComponent<WeaponAnimation>().Fire();
        RaycastHit hit;
        Vector3 origin = transform.parent.parent.position;
        while (Physics.Raycast(origin, direction, out hit, 300) && hit.transform.root == transform.root)
            origin = hit.point + direction.normalized * 0.01f;
        if (hit.collider == null)
            return;
        if (GunType == gunType.GRENADE_LAUNCHER)
        {
            foreach (PlayerDamage player in FindObjectsOfType<PlayerDamage>())
            {
                if (Vector3.Distance(player.transform.position, hit.point) < 5 && GameUtils.CheckCanHit(shooterFaction, FactionManager.GetObjectFaction(player.gameObject)))
                    player.TotalDamage(100 * DamageFactor, transform.root.name, weaponName, "Explosion", hit.point);
            }
            return;
        }
        HitBox hitBox = hit.collider.GetComponent<HitBox>();
        if (hitBox != null && GameUtils.CheckCanHit(shooterFaction, FactionManager.GetObjectFaction(hitBox.playerDamage.gameObject)))
            hitBox.playerDamage.TotalDamage(hitBox.maxDamage * DamageFactor, transform.root.name, weaponName, hit.collider.name, hit.point);
    }

    void selectWeapon()
    {
        WeaponAnimation weaponAnimation = GetComponent<WeaponAnimation>();
        if (weaponAnimation != null)
            weaponAnimation.takeIn();
    }

    void deselectWeapon()
    {
        WeaponAnimation weaponAnimation = GetComponent<WeaponAnimation>();
        if (weaponAnimation != null)
            weaponAnimation.takeOut();
    }
}
