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
