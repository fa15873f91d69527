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
    public class MachineGun
    {
        public int bulletsPerClip = 30;
        public int baseClips = 120;
        public int clips = 120;
        public int bulletsLeft = 30;
    }

    [System.Serializable]
    public class Shotgun
    {
        public int bulletsPerClip = 8;
        public int baseClips = 32;
        public int clips = 32;
        public int bulletsLeft = 8;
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
    public MachineGun machineGun = new MachineGun();
    public Shotgun ShotGun = new Shotgun();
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
            machineGun.clips = Mathf.CeilToInt(machineGun.baseClips * AmmoFactor);
            machineGun.bulletsLeft = machineGun.bulletsPerClip;
            break;
        case gunType.SHOTGUN:
            ShotGun.clips = Mathf.CeilToInt(ShotGun.baseClips * AmmoFactor);
            ShotGun.bulletsLeft = ShotGun.bulletsPerClip;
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
