/// <summary>
/// Equip slots of the weapons shop, as stored in PlayerProfile.ProfileWeapon.equipped (0 = not
/// equipped).
/// </summary>
public enum ItemCategoryId
{
    PRIMARY_WEAPON = 1,
    SECONDARY_WEAPON = 2,
    KNIFE = 3
}
