/*
 * Defines plain data classes for the catalogs: WeaponStats holds one upgrade level's numbers,
 * WeaponInfo holds a weapon's per-level stats array, and ArmorInfo holds a wearable's class, bonus
 * HP and price.
 */
using UnityEngine;
public class WeaponStats
{
    public int price = 1000;
    public int damage = 1;
    public int fireRate = 1;
    public int accuracy = 1;
    public int ammo = 1;

    public WeaponStats(int _dmg, int _fireRate, int _accuracy, int _ammo, int _price)
    {
        damage = _dmg;
        fireRate = _fireRate;
        accuracy = _accuracy;
        ammo = _ammo;
        price = _price;
    }
}
public class WeaponInfo
{
    public string weaponName = string.Empty;
    public string aliasWeaponName = string.Empty;
    public string weaponInfo = string.Empty;
    public int requiredLevel = 1;
    public WeaponStats[] stats;
    public WeaponInfo(string _name, string _alias, string _info, int _level, WeaponStats[] _stats)
    {
        weaponName = _name;
        aliasWeaponName = _alias;
        weaponInfo = _info;
        stats = _stats;
        requiredLevel = _level;
    }

    /// <summary>
    /// Treats upgrade as 1-based: 1 maps to stats[0], and 0 or negative values clamp to stats[0].
    /// With one entry, upgrade 2 maps to index 1 and returns null.
    /// </summary>
    public WeaponStats GetStatsForUpgrade(int upgrade)
    {
        --upgrade;
        if (upgrade < 0)
            upgrade = 0;
        if (upgrade >= stats.Length)
            return null;
        return stats[upgrade];
    }
    /// <summary>
    /// Returns the number of levels, which is also the highest 1-based upgrade that yields stats.
    /// </summary>
    public int GetMaxUpgrade()
    {
        return stats.Length;
    }
}
public class ArmorInfo
{
    public string armorName = string.Empty;
    public string aliasArmorName = string.Empty;
    public int armorClass;
    public int bonusHp;
    public int price = 1000;
    public ArmorInfo(string _name, string _alias, int _armorClass, int _bonus, int _price)
    {
        armorName = _name;
        aliasArmorName = _alias;
        armorClass = _armorClass;
        bonusHp = _bonus;
        price = _price;
  }

}
