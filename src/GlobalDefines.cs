/*
 * Holds static item catalogs, looked up by name: item name arrays per armor slot, weapon stats and
 * armor or mask bonuses. WeaponManager passes GetWeaponInfo results through GetStatsForUpgrade and
 * then scales them into 0..1 factors.
 */
using UnityEngine;

public class GlobalDefines {

    /// <summary>
    /// Each slot array holds five item names.
    /// </summary>
    public static string[] g_ArmorAmmo  = { "ammo_01", "ammo_02", "ammo_03", "ammo_04", "ammo_05" };
    public static string[] g_ArmorBody = { "body_01", "body_02", "body_03", "body_04", "body_05" };
    public static string[] g_ArmorHand = { "hand_01", "hand_02", "hand_03", "hand_04", "hand_05" };
    public static string[] g_ArmorPants = { "pants_01", "pants_02", "pants_03", "pants_04", "pants_05" };
    public static string[] g_ArmorShoes = { "shoes_01", "shoes_02", "shoes_03", "shoes_04", "shoes_05" };
    public static string[] g_ArmorMasks = { "head_02", "head_03", "head_05", "head_06", "head_08" };

    /// <summary>
    /// Each weapon has a single WeaponStats entry, so GetStatsForUpgrade returns it for upgrade 0
    /// or 1 and null from 2 upward. The first four numbers are read as percentages by
    /// WeaponManager.WeaponSetStats: Sniper accuracy 100 becomes 1.0 and Pistol damage 55 becomes
    /// 0.55.
    /// </summary>
    public static WeaponInfo[] g_weaponsData = new WeaponInfo[]
    {
//      (_name, _alias, _info, _requiredLevel, [dmg, fireRate, accuracy, ammo, price])
        new WeaponInfo("Pistol","Deagle","description", 1,       new WeaponStats[] { new WeaponStats(55  , 10  , 50  , 60  , 2000)}),
        new WeaponInfo("Smg","Smg", "description", 1,            new WeaponStats[] { new WeaponStats(35  , 87  , 30  , 50  , 3000)}),
        new WeaponInfo("Minigun","Minigun","description", 1,     new WeaponStats[] { new WeaponStats(35  , 88  , 45  , 70  , 1000)}),
        new WeaponInfo("Shotgun","Shotgun","description", 1,     new WeaponStats[] { new WeaponStats(65  , 10  , 10  , 60  , 2000)}),
        new WeaponInfo("Revolver","Revolver","description", 1,   new WeaponStats[] { new WeaponStats(60  , 12  , 55  , 70  , 2000)}),
        new WeaponInfo("Slugger","Slugger","description", 1,     new WeaponStats[] { new WeaponStats(55  , 14  , 65  , 60  , 2000)}),
        new WeaponInfo("Smg2","Thompson Smg","description", 1,   new WeaponStats[] { new WeaponStats(45  , 87  , 35  , 60  , 2500)}),
        new WeaponInfo("Sniper","Sniper","description", 1,       new WeaponStats[] { new WeaponStats(90  , 6  , 100  , 25  , 3000)}),
        new WeaponInfo("HMG","HMG","description", 1,             new WeaponStats[] { new WeaponStats(55  , 85  , 45  , 70  , 3000)}),
        new WeaponInfo("Grenade","Grenade","description", 1,     new WeaponStats[] { new WeaponStats(100  , 5  , 10  , 10  , 1000)})
    };

    /// <summary>
    /// Body armors use armorClass 0 and add 20 bonus HP each.
    /// </summary>
    public static ArmorInfo[] g_armorsData = new ArmorInfo[]
    {
        //(_name, _alias, armorClass, bonusHp, price)
        new ArmorInfo("Armor1","Watchdog Armor",0,20, 1000),
        new ArmorInfo("Armor2","Hellhound Armor",0,20, 1000),
        new ArmorInfo("Armor3","Undefeated Armor",0,20, 1000),
        new ArmorInfo("Armor4","Night Armor",0,20, 1000),
        new ArmorInfo("Armor5","Supreme Armor",0,20, 1000)
    };
    
    /// <summary>
    /// Masks use armorClass 1 and add no HP.
    /// </summary>
    public static ArmorInfo[] g_masksData = new ArmorInfo[]
    {
        //(_name, _alias, armorClass, bonusHp, price)
        new ArmorInfo("Mask1","Death Mask",1,0, 1000),
        new ArmorInfo("Mask2","Cataclysm Mask",1,0, 1000),
        new ArmorInfo("Mask3","Doom Squad Mask",1,0, 1000 ),
        new ArmorInfo("Mask4","Unforgiven Mask",1,0, 1000),
        new ArmorInfo("Mask5","Vanquisher Mask",1,0, 1000)
    };

    /// <summary>
    /// Linear search with ordinal string equality; returns the first match or null.
    /// </summary>
    public static WeaponInfo GetWeaponInfo(string weaponName)
    {
        WeaponInfo ret = null;
        foreach (WeaponInfo w in g_weaponsData)
        {
            if (w.weaponName == weaponName)
            {
                ret = w;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Falls back to the given name when the catalog has no entry for it.
    /// </summary>
    public static string GetWeaponAlias(string weaponName)
    {
        WeaponInfo ret = null;
        foreach (WeaponInfo w in g_weaponsData)
        {
            if (w.weaponName == weaponName)
            {
                ret = w;
                break;
            }
        }

        return ret != null ? ret.aliasWeaponName : weaponName;
    }

    /// <summary>
    /// Searches armors and then masks. Because the mask loop runs second, a name present in both
    /// would return the mask; null is returned if neither has it.
    /// </summary>
    public static ArmorInfo GetArmorInfo(string armorName)
    {
        ArmorInfo ret = null;
        foreach (ArmorInfo a in g_armorsData)
        {
            if (a.armorName == armorName)
            {
                ret = a;
                break;
            }
        }
        foreach (ArmorInfo a in g_masksData)
        {
            if (a.armorName == armorName)
            {
                ret = a;
                break;
            }
        }

        return ret;
    }
}
