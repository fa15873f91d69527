/*
 * Manages the weapon children of one shooter. allWeapons is every weapon object under it, and
 * availableWeapons is the ordered subset the shooter can cycle through; that subset is rebuilt by
 * SetPlayerWeapon from the player profile and extended by PickupWeapon. index points into
 * availableWeapons, and Update copies the entry at index into SelectedWeapon each frame. Switches
 * run the SwitchWeapons coroutine, which clears canSwitch until the swap is done, so input
 * switches and pickups are refused meanwhile. Only a shooter with isMine reads input and publishes
 * its weapon name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("FPS system/Weapon System/WeaponManager")]
public class WeaponManager : MonoBehaviour
{
    [System.Serializable]
    public class WeaponPickupData
    {
        public string           weaponName;
        public GameObject       weaponPrefab;
    }

    /// <summary>
    /// Inspector list of all weapon scripts; FindWeapon matches these by object name.
    /// </summary>
    public List<WeaponScript> allWeapons;
    /// <summary>
    /// Starts as a copy of allWeapons in Awake, so a shooter that never calls SetPlayerWeapon, such
    /// as a bot, can still select any weapon by name through SetWeapon.
    /// </summary>
    private List<WeaponScript> availableWeapons;

    [HideInInspector]
    public WeaponScript SelectedWeapon;
    /// <summary>
    /// Must stay inside availableWeapons, because Update indexes it every frame.
    /// </summary>
    public int index = 0;
    
    public AudioClip takeInAudio;

    [SerializeField]
    public List<WeaponPickupData>     pickupWeapons;

    private GameObject              defaultPrimaryWeap;
    private GameObject              defaultSecondaryWeap;

    private string                  shooterFaction = string.Empty;


    public bool isMine = true;
    public float SwitchTime = 0.5f;
    /// <summary>
    /// Stays false until TakeFirstWeapon first activates a weapon.
    /// </summary>
    private bool canSwitch = false;
    /// <summary>
    /// Shared by all instances, but only shooters with isMine write it.
    /// </summary>
    public static string    currentPlayerWeaponName = string.Empty;


    /// <summary>
    /// Deactivates every child and every listed weapon, so nothing is visible until a weapon is
    /// selected.
    /// </summary>
    public void Awake()
    {
        //take all weapon away.
        for (int j = 0; j < transform.childCount; j++)
            transform.GetChild(j).gameObject.SetActive(false);
        for (int i = 0; i < allWeapons.Count; i++)
            allWeapons[i].gameObject.SetActive(false);

        availableWeapons = new List<WeaponScript>(allWeapons);
    }

    private WeaponScript FindWeapon(string weaponName)
    {
        WeaponScript _weaponScript = null;
        for (int i = 0; i < allWeapons.Count; i++)
        {
            if (allWeapons[i].name == weaponName)
            {
                _weaponScript = allWeapons[i];
                break;
            }
        }
        return _weaponScript;
    }

    private void WeaponSetStats(WeaponScript weaponScript, WeaponStats weaponDataStats)
    {
        // Turns the catalog percentages into 0..1 factors: damage 55 becomes 0.55, and values
        // above 100 clamp to 1. UpdateAmmo runs afterwards so the ammo count reflects the new
        // AmmoFactor.
        weaponScript.DamageFactor = Mathf.Clamp01(weaponDataStats.damage / 100.0f);
        weaponScript.FireRateFactor = Mathf.Clamp01(weaponDataStats.fireRate / 100.0f);
        weaponScript.AccuracyFactor = Mathf.Clamp01(weaponDataStats.accuracy / 100.0f);
        weaponScript.AmmoFactor = Mathf.Clamp01(weaponDataStats.ammo / 100.0f);

        weaponScript.UpdateAmmo();
    }

    public void SetPlayerWeapon(string gameMode = "")
    {
        PlayerProfile       _playerProfile = GlobalManager.Instance.profile;
        GameResources       _globalResources = GlobalManager.Instance.resources;

        int                 primaryWeapon = -1;
        int                 secondaryWeapon = -1;
        int                 knife = -1;

        // Scans the profile's equipped category per weapon; a later match overwrites an earlier
        // one, so the last weapon in each category wins.
        for (int i = 0; i < _playerProfile.weapons.Length; i++)
        {
            if (_playerProfile.weapons[i].equipped == (int)ItemCategoryId.PRIMARY_WEAPON)
                primaryWeapon = i;
            else if (_playerProfile.weapons[i].equipped == (int)ItemCategoryId.SECONDARY_WEAPON)
                secondaryWeapon = i;
            else if (_playerProfile.weapons[i].equipped == (int)ItemCategoryId.KNIFE)
                knife = i;
        }

        // The rebuilt order is RPG, primary, secondary, knife slot, and then the "Knife" object.
        // That order decides what number keys 1 to 9 select and where cycling starts.
        availableWeapons.Clear();

        foreach (WeaponScript weapon in allWeapons)
        {
            // The loop stops at the first RPG either way. The RPG is added even when the profile
            // or catalog lacks it, and its stats are set only when both have an entry.
            if (weapon.gameObject.name == "RPG")
            {
                availableWeapons.Add(weapon);

                PlayerProfile.ProfileWeapon _playerProfileWeapon =
                    GlobalManager.Instance.profile.GetProfileWeaponByName(weapon.gameObject.name);
                if (_playerProfileWeapon == null)
                    break;

                WeaponInfo      _weaponInfo = GlobalDefines.GetWeaponInfo(weapon.gameObject.name);
                if (_weaponInfo == null)
                    break;

                WeaponSetStats(weapon, _weaponInfo.GetStatsForUpgrade(_playerProfileWeapon.upgrade));
                break;
            }
        }

        // Each slot is added only if something is equipped in it and a child with that weapon name
        // exists; stats are applied only when the catalog also knows the name.
        PlayerProfile.ProfileWeapon _playerProfileWeapon0 = primaryWeapon >= 0 ? _playerProfile.weapons[primaryWeapon] : null;
        WeaponInfo                  _weaponInfo0 = primaryWeapon >= 0 ? GlobalDefines.GetWeaponInfo(_playerProfileWeapon0.weaponName) : null;
        WeaponScript _equippedWeaponScript0 = primaryWeapon >= 0 ? FindWeapon(_playerProfileWeapon0.weaponName) : null;
        if (_equippedWeaponScript0 != null)
        {
            if (_weaponInfo0 != null)
                WeaponSetStats(_equippedWeaponScript0, _weaponInfo0.GetStatsForUpgrade(_playerProfileWeapon0.upgrade));

            availableWeapons.Add(_equippedWeaponScript0);
        }

        PlayerProfile.ProfileWeapon _playerProfileWeapon1 = secondaryWeapon >= 0 ? _playerProfile.weapons[secondaryWeapon] : null;
        WeaponInfo _weaponInfo1 = secondaryWeapon >= 0 ? GlobalDefines.GetWeaponInfo(_playerProfileWeapon1.weaponName) : null;
        WeaponScript _equippedWeaponScript1 = secondaryWeapon >= 0 ? FindWeapon(_playerProfileWeapon1.weaponName) : null;
        if (_equippedWeaponScript1 != null)
        {
            if (_weaponInfo1 != null)
                WeaponSetStats(_equippedWeaponScript1, _weaponInfo1.GetStatsForUpgrade(_playerProfileWeapon1.upgrade));

            availableWeapons.Add(_equippedWeaponScript1);
        }

        PlayerProfile.ProfileWeapon _playerProfileWeapon2 = knife >= 0 ? _playerProfile.weapons[knife] : null;
        WeaponInfo _weaponInfo2 = knife >= 0 ? GlobalDefines.GetWeaponInfo(_playerProfileWeapon2.weaponName) : null;
        WeaponScript _equippedWeaponScript2 = knife >= 0 ? FindWeapon(_playerProfileWeapon2.weaponName) : null;
        if (_equippedWeaponScript2 != null)
        {
            if (_weaponInfo2 != null)
                WeaponSetStats(_equippedWeaponScript2, _weaponInfo2.GetStatsForUpgrade(_playerProfileWeapon2.upgrade));

            availableWeapons.Add(_equippedWeaponScript2);
        }

        // Added whenever a child named "Knife" exists, independent of the profile's knife slot.
        WeaponScript _knifeWeaponScript = FindWeapon("Knife");
        if (_knifeWeaponScript != null)
        {
            availableWeapons.Add(_knifeWeaponScript);
        }

        // set default weapon
        index = 0;
        // Activates the first weapon directly, with no switch delay, and enables switching.
        TakeFirstWeapon(availableWeapons[index].gameObject);
    }

    /// <summary>
    /// Selects by name with no switch delay. A name not found leaves _weaponIndex at 0, so the
    /// first available weapon is taken. All children and available weapons are turned off first, so
    /// only the chosen one stays active.
    /// </summary>
    public void SetWeapon(string weaponName)
    {
        int     _weaponIndex = 0;
        for (int i = 0; i < availableWeapons.Count; i++)
        {
            WeaponScript    _weaponScript = availableWeapons[i];
            if (_weaponScript.name.CompareTo(weaponName) == 0)
            {
                _weaponIndex = i;
                break;
            }
        }

        if (_weaponIndex >= 0)
        {
            for (int j = 0; j < transform.childCount; j++)
                transform.GetChild(j).gameObject.SetActive(false);
            for (int i = 0; i < availableWeapons.Count; i++)
                availableWeapons[i].gameObject.SetActive(false);

            TakeFirstWeapon(availableWeapons[_weaponIndex].gameObject);
            index = _weaponIndex;
        }
    }

    /// <summary>
    /// Overrides the factor set by WeaponSetStats, and only for the weapon at the current index.
    /// </summary>
    public void SetWeaponDamageFactor(float factor)
    {
        availableWeapons[index].DamageFactor = factor;
    }

    /// <summary>
    /// Refuses while the current machine gun or shotgun has an empty magazine but clips left. It
    /// also ignores the current index and any index out of range; with three weapons, key 5 (index
    /// 4) does nothing.
    /// </summary>
    private void TryChangeToWeapon(int changeIndex)
    {
        bool _can_continue = true;

        if (SelectedWeapon)
        {
            if ((SelectedWeapon.GunType == WeaponScript.gunType.MACHINEGUN) &&
                (SelectedWeapon.machineGun.bulletsLeft == 0) &&
                (SelectedWeapon.machineGun.clips > 0))
            {
                _can_continue = false;
            }
            else if ((SelectedWeapon.GunType == WeaponScript.gunType.SHOTGUN) &&
                (SelectedWeapon.ShotGun.bulletsLeft == 0) &&
                (SelectedWeapon.ShotGun.clips > 0))
            {
                _can_continue = false;
            }
        }

        if (canSwitch && _can_continue)
        {
            if ((index != changeIndex) &&
                (changeIndex >= 0) && (changeIndex < availableWeapons.Count))
            {
                StartCoroutine(SwitchWeapons(availableWeapons[index].gameObject, availableWeapons[changeIndex].gameObject));
                index = changeIndex;

                // Remembers the selection under the key that GameManager.Awake deletes.
                PlayerPrefs.SetString("lastSelectedWeapon", availableWeapons[index].gameObject.name);
            }
        }
    }

    public void Update()
    {
        // do nothing when game is paused
        if (Time.timeScale < 0.01f)
            return;

        // find and set shooter faction
        if (shooterFaction.Length == 0 && availableWeapons.Count > 0)
        {
            // Retried every frame until FactionManager returns a non-empty faction, which is then
            // copied once into every weapon script.
            shooterFaction = FactionManager.GetObjectFaction(transform.root.gameObject);
            if (shooterFaction.Length > 0)
            {
                foreach (WeaponScript weaponScript in availableWeapons)
                    weaponScript.shooterFaction = shooterFaction;
                foreach (WeaponScript weaponScript in allWeapons)
                    weaponScript.shooterFaction = shooterFaction;
            }
        }

        // Refreshed before the input checks, for every shooter including ones that are not local.
        SelectedWeapon = availableWeapons[index];

        // With fewer than two weapons, or for a shooter that is not local, no input is handled.
        if (availableWeapons.Count < 2 || !isMine) return;
        // Keys 1 to 9 request indices 0 to 8; TryChangeToWeapon discards any index beyond the
        // list.
        if (Input.GetKeyDown("1")) { TryChangeToWeapon(0); }
        if (Input.GetKeyDown("2")) { TryChangeToWeapon(1); }
        if (Input.GetKeyDown("3")) { TryChangeToWeapon(2); }
        if (Input.GetKeyDown("4")) { TryChangeToWeapon(3); }
        if (Input.GetKeyDown("5")) { TryChangeToWeapon(4); }
        if (Input.GetKeyDown("6")) { TryChangeToWeapon(5); }
        if (Input.GetKeyDown("7")) { TryChangeToWeapon(6); }
        if (Input.GetKeyDown("8")) { TryChangeToWeapon(7); }
        if (Input.GetKeyDown("9")) { TryChangeToWeapon(8); }

        bool plus = false;
        bool minus = false;
        // A positive wheel value selects the next weapon and a negative one the previous weapon.
        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel > 0.0f)
        {
            plus = true;
        }
        else if (wheel < 0.0f)
        {
            minus = true;
        }

        // Switch weapon
        if ((plus) || (Input.GetButtonDown("ChangeWeapon2")) || (Input.GetButtonDown("ChangeWeaponJL")) || GameInput.GetChangeDown())
        {
            if (canSwitch)
            {
                bool _can_continue = true;

                if (SelectedWeapon)
                {
                    if ((SelectedWeapon.GunType == WeaponScript.gunType.MACHINEGUN) &&
                        (SelectedWeapon.machineGun.bulletsLeft == 0) &&
                        (SelectedWeapon.machineGun.clips > 0))
                    {
                        _can_continue = false;
                    }
                    else if ((SelectedWeapon.GunType == WeaponScript.gunType.SHOTGUN) &&
                        (SelectedWeapon.ShotGun.bulletsLeft == 0) &&
                        (SelectedWeapon.ShotGun.clips > 0))
                    {
                        _can_continue = false;
                    }
                }

                if (_can_continue)
                {
                    // Wraps around at the end: with three weapons, going next from index 2
                    // switches to index 0.
                    if (index < availableWeapons.Count - 1)
                    {
                        StartCoroutine(SwitchWeapons(availableWeapons[index].gameObject, availableWeapons[index + 1].gameObject));
                        index++;
                    }
                    else
                    {
                        StartCoroutine(SwitchWeapons(availableWeapons[availableWeapons.Count - 1].gameObject, availableWeapons[0].gameObject));
                        index = 0;
                    }

                    PlayerPrefs.SetString("lastSelectedWeapon", availableWeapons[index].gameObject.name);
                }
            }
        }
        if ((minus) || (Input.GetButtonDown("ChangeWeapon1")) || (Input.GetButtonDown("ChangeWeaponJR")) || GameInput.GetChangeLeftDown())
        {
            if (canSwitch)
            {
                bool _can_continue = true;

                if (SelectedWeapon)
                {
                    if ((SelectedWeapon.GunType == WeaponScript.gunType.MACHINEGUN) &&
                        (SelectedWeapon.machineGun.bulletsLeft == 0) &&
                        (SelectedWeapon.machineGun.clips > 0))
                    {
                        _can_continue = false;
                    }
                    else if ((SelectedWeapon.GunType == WeaponScript.gunType.SHOTGUN) &&
                        (SelectedWeapon.ShotGun.bulletsLeft == 0) &&
                        (SelectedWeapon.ShotGun.clips > 0))
                    {
                        _can_continue = false;
                    }
                }

                if (_can_continue)
                {
                    // Wraps backwards: from index 0 it goes to the last weapon, Count - 1.
                    if (index > 0)
                    {
                        StartCoroutine(SwitchWeapons(availableWeapons[index].gameObject, availableWeapons[index - 1].gameObject));
                        index--;
                    }
                    else
                    {
                        StartCoroutine(SwitchWeapons(availableWeapons[0].gameObject, availableWeapons[availableWeapons.Count - 1].gameObject));
                        index = availableWeapons.Count - 1;
                    }

                    PlayerPrefs.SetString("lastSelectedWeapon", availableWeapons[index].gameObject.name);
                }
            }
        }


    }

    /// <summary>
    /// Activates the weapon at once and sends selectWeapon, without deactivating other weapons, so
    /// callers turn those off themselves as SetWeapon does.
    /// </summary>
    public void TakeFirstWeapon(GameObject nextWeapon)
    {
        nextWeapon.SetActive(true);
        nextWeapon.SendMessage("selectWeapon");
        canSwitch = true;

        // save weapon name for show death curse
        if (isMine)
        {
            currentPlayerWeaponName = nextWeapon.name;

            GameInput.OnPlayerWeaponChange(currentPlayerWeaponName);

            // update enable autoaim flag
            UpdateAutoAim(nextWeapon);
        }
    }

    /// <summary>
    /// Sends deselectWeapon only if the current weapon is active, then waits SwitchTime (0.5 s by
    /// default) before swapping. Callers update index before this finishes, so index already names
    /// the incoming weapon during the wait.
    /// </summary>
    public IEnumerator SwitchWeapons(GameObject currentWeapon, GameObject nextWeapon)
    {
        canSwitch = false;
        if (currentWeapon.activeSelf) currentWeapon.SendMessage("deselectWeapon");
        yield return new WaitForSeconds(SwitchTime);
        currentWeapon.SetActive(false);
        nextWeapon.SetActive(true);
        nextWeapon.SendMessage("selectWeapon");
        canSwitch = true;

        // save weapon name for show death curse
        if (isMine)
        {
            currentPlayerWeaponName = nextWeapon.name;

            GameInput.OnPlayerWeaponChange(currentPlayerWeaponName);

            // update enable autoaim flag
            UpdateAutoAim(nextWeapon);
        }
    }

    private void UpdateAutoAim(GameObject weapon)
    {
        WeaponScript   _weaponScript = weapon.GetComponent<WeaponScript>();
        if (_weaponScript != null)
        {
            // DontRequireReceiver keeps the message from logging an error when no parent handles
            // EnableAutoAim.
            gameObject.SendMessageUpwards("EnableAutoAim", _weaponScript.AutoAimEnable, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Without a name, it first checks that the current index points at a valid weapon. With a
    /// name, the pickup is chosen by that name but still spawns at the transform of the weapon at
    /// index.
    /// </summary>
    public void DropWeapon(string _currentWeaponName = "")
    {
        if (_currentWeaponName == string.Empty)
        {
            if (availableWeapons == null || index < 0 || index >= availableWeapons.Count ||
                availableWeapons[index].gameObject == null)
            {
                return;
            }
        }
        
        string      _name = (_currentWeaponName != string.Empty) ?
            _currentWeaponName : availableWeapons[index].gameObject.name;

        GameObject  _weaponPickup = null;
        foreach (WeaponPickupData _pickupWeapon in pickupWeapons)
        {
            if (_pickupWeapon.weaponName == _name)
            {
                _weaponPickup = _pickupWeapon.weaponPrefab;
                break;
            }
        }

        if (_weaponPickup != null)
        {
            if (GlobalManager.Instance.OnlineGame)
            {
                // PhotonNetwork.Instantiate loads by prefab name, and the local Instantiate below
                // runs in both online and offline play.
                PhotonNetwork.Instantiate(_weaponPickup.name, availableWeapons[index].transform.position, availableWeapons[index].transform.rotation, 0);
            }
            Instantiate(_weaponPickup, availableWeapons[index].transform.position, availableWeapons[index].transform.rotation);
        }
    }

    public string GetWeaponNameFromPickup(string pickupName)
    {
        string _weaponName = null;
        // Strips the "(Clone)" suffix Unity adds to instantiated objects so the name matches the
        // prefab; null is returned if no pickup entry matches.
        string _pickupName = pickupName.Replace("(Clone)", string.Empty);
        foreach (WeaponPickupData _pickupWeapon in pickupWeapons)
        {
            if (_pickupWeapon.weaponPrefab.name == _pickupName)
            {
                _weaponName = _pickupWeapon.weaponName;
                break;
            }
        }
        return _weaponName;
    }

    public WeaponScript GetEquippedWeaponForPickup(string pickupName)
    {
        WeaponScript    _weaponScriptFind = null;

        string _weaponName = GetWeaponNameFromPickup(pickupName);

        // Searches only availableWeapons, so a non-null result means the shooter already carries
        // this weapon.
        foreach (WeaponScript _weaponScript in availableWeapons)
        {
            if (_weaponScript.gameObject.name == _weaponName)
            {
                _weaponScriptFind = _weaponScript;
                break;
            }
        }

        return _weaponScriptFind;
    }

    public WeaponScript GetWeaponForPickup(string pickupName)
    {
        WeaponScript _weaponScriptFind = null;

        string _weaponName = GetWeaponNameFromPickup(pickupName);

        // Searches allWeapons, so this finds the child object to hand to PickupWeapon even when it
        // is not yet carried.
        foreach (WeaponScript _weaponScript in allWeapons)
        {
            if (_weaponScript.gameObject.name == _weaponName)
            {
                _weaponScriptFind = _weaponScript;
                break;
            }
        }

        return _weaponScriptFind;
    }

    public List<WeaponScript> GetAvailableWeapons()
    {
        // Returns the live list rather than a copy, so a caller's changes affect switching and
        // indexing.
        return availableWeapons;
    }

    public bool CanPickupWeapon()
    {
        return canSwitch;
    }

    public bool PickupWeapon(WeaponScript newWeapon)
    {
        // Refused while a switch is running.
        if (!canSwitch)
            return false;

        // The weapon is appended, and stats from the profile upgrade are applied only when both
        // the profile and the catalog know the weapon.
        availableWeapons.Add(newWeapon);

        // update stats
        PlayerProfile.ProfileWeapon _playerProfileWeapon =
            GlobalManager.Instance.profile.GetProfileWeaponByName(newWeapon.gameObject.name);
        if (_playerProfileWeapon != null)
        {
            WeaponInfo      _weaponInfo = GlobalDefines.GetWeaponInfo(newWeapon.gameObject.name);
            if (_weaponInfo != null)
            {
                WeaponSetStats(newWeapon, _weaponInfo.GetStatsForUpgrade(_playerProfileWeapon.upgrade));
            }
        }

        // Selects the new weapon at once through SetWeapon, which finds it by name in
        // availableWeapons.
        SetWeapon(newWeapon.gameObject.name);
        return true;
    }
}
