using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Network side of an online player.
/// </summary>
public class PlayerNetworkController : Photon.MonoBehaviour
{
    private WeaponManager weaponManager;

    /// <summary>
    /// Name of the weapon the player holds: its WeaponManager's selected weapon, "" without one.
    /// </summary>
    public string GetCurrentActiveWeaponName()
    {
        if (weaponManager == null)
            weaponManager = GetComponentInChildren<WeaponManager>();
        if (weaponManager == null)
            return string.Empty;

        if (weaponManager.SelectedWeapon != null)
            return weaponManager.SelectedWeapon.name;

        List<WeaponScript> weapons = weaponManager.GetAvailableWeapons();
        if (weapons != null && weaponManager.index >= 0 && weaponManager.index < weapons.Count)
            return weapons[weaponManager.index].name;
        return string.Empty;
    }
}
