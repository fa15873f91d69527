using UnityEngine;
using System.Collections.Generic;
using I2.Loc;


/// <summary>
/// This class handle how the player pickup weapon from game floor
/// </summary>

// to make this script a template and you can access it through the unity inspector Add Component menu
[AddComponentMenu("FPS system/Weapon System/WeaponPickUp")]

public class WeaponPickUp : MonoBehaviour
{

 
    public int pickAmmoMultiply = 1;              // the ammo multiplier value when add new ammo to existing weapon
    int reserveAmmoLimit = 10;                    // max ammo limit in player inventory
    public float throwForce = 500;                // throw force value to throw the picked weapon ( only in pickStyle = Replace)

    public GUISkin guiStyle;                      // GUISkin style for messages
    public enum PickUpStyle
    {
        Add,         // pick up the weapon and add it to weapons in player inventory
        Replace      // when pickuped a ne weapon replace the current player's weapon by the new one
    }
    PickUpStyle pickUpStyle;                      // a var to set or replace weapons

	public Transform spawnObject;         // the next weapon to pick up
    
    [HideInInspector]
    public List<string> actionsList;   // list to store some messages of the player actions
    [HideInInspector]
    public List<float> timer;          // list for message time out
    string weapName;                        // a sting hold the name of the weapon before replace it with the name is empty
    public WeaponManager weapManager;     // to hold the WeaponManager Component from the WeaponManager script
    WeaponScript newWeapon;               // a holder to get the new WeaponScript Component
    int actionsToDisplay = 5;             // the max allowed messages in GUI screen
    float messageTimeOut = 5;             // time out timer to remove messages from GUI message screen
    string text = string.Empty;           // temporary string hold the message until hidden yet

    GameObject WeaponToPick;              // an object to hold a pickuped weapon
    float color;

    CharacterController controller;       // player CharacterController Component to check collision between this script and player
    float prevHeight;                     // previous character controller height

    #region Unity Functions


    /// <summary>
    /// This function is called when the script instance is being loaded.
    /// </summary>
	public void Awake ()
    {
        controller = gameObject.GetComponent<CharacterController>();
        // Awake requires a CharacterController on the same GameObject; without one this line
        // throws.
        prevHeight = controller.height;
    }
   
    /// <summary>
    /// This function is called every frame if MonoBehaviour is enabled.
    /// </summary>
    public void Update()
    {
        // when the character controller height changes, forget the weapon to pick up
        if (prevHeight != controller.height)
        {
            // A height change (for example crouching) can move the controller out of a trigger
            // without an exit event being noticed, so the stored pickup is dropped and must be
            // found again by OnTriggerStay.
            WeaponToPick = null;
            prevHeight = controller.height;
        }
	
        // get available weapons in player inventory 
        List<WeaponScript> availableWeaps = weapManager.GetAvailableWeapons();
        // WeaponToPick is set every frame the player stays in a "PickUp" trigger. Ammo for an
        // owned weapon is taken as soon as the player overlaps the pickup, with no button press.
        if (WeaponToPick != null) // there a weapon with the same tag in the ground
        {
            // get the pickup weapon WeaponScript componet
            newWeapon = weapManager.GetWeaponForPickup(WeaponToPick.name);
            // check NULL the weapon Component
            if (newWeapon != null && availableWeaps.Contains(newWeapon))
            {
                // shooting weapon
                if (newWeapon.GunType == WeaponScript.gunType.RIFLE)
                {
                    // check if full ammo
                    if (newWeapon.machineGun.clips < newWeapon.machineGun.bulletsPerClip * reserveAmmoLimit)
                    {
						// Each pickup adds bulletsPerClip * pickAmmoMultiply, e.g. 30 * 1 = 30, up to
						// the limit: with bulletsPerClip 30 and limit 10, clips at 290 becomes 300.
						newWeapon.machineGun.clips = Mathf.Min(newWeapon.machineGun.clips + newWeapon.machineGun.bulletsPerClip * pickAmmoMultiply, newWeapon.machineGun.bulletsPerClip * reserveAmmoLimit);
						DestroyPickupObject();
						actionsList.Add(ScriptLocalization.Get("Picked ammo for") + " | " + newWeapon.weaponName);
						timer.Add(messageTimeOut);
					}
                    else
                    {
						// Kept by the info message block below while the player stays on the pickup.
						text = "Full Ammo    ";
					}
				}
                // launcher weapon
                if (newWeapon.GunType == WeaponScript.gunType.GRENADE_LAUNCHER)
                {
                    // check if has full ammo
                    if (newWeapon.grenadeLauncher.ammoCount < reserveAmmoLimit)
                    {
						// Grenade ammo counts single rounds, so the limit is reserveAmmoLimit
						// itself (10), not scaled by a clip size.
						newWeapon.grenadeLauncher.ammoCount = Mathf.Min(newWeapon.grenadeLauncher.ammoCount + pickAmmoMultiply, reserveAmmoLimit);
						DestroyPickupObject();
						actionsList.Add(ScriptLocalization.Get("Picked ammo for") + " | " + newWeapon.weaponName);
						timer.Add(messageTimeOut);
					}
                    else
                    {
						text = "Full Ammo    ";
					}
				}
                // shotgun weapons
                if (newWeapon.GunType == WeaponScript.gunType.SHOTGUN)
                {
                    // check if full ammo
                    if (newWeapon.ShotGun.clips < newWeapon.ShotGun.bulletsPerClip * reserveAmmoLimit)
                    {
						newWeapon.ShotGun.clips = Mathf.Min(newWeapon.ShotGun.clips + newWeapon.ShotGun.bulletsPerClip * pickAmmoMultiply, newWeapon.ShotGun.bulletsPerClip * reserveAmmoLimit);
						DestroyPickupObject();
						actionsList.Add(ScriptLocalization.Get("Picked ammo for") + " | " + newWeapon.weaponName);
						timer.Add(messageTimeOut);
					}
                    else
                    {
						text = "Full Ammo    ";
					}
				}
            }

            // when the player hold the pickup button "F"
            if (Input.GetButtonDown("Pickup"))
            {
                // check the pickStyle Replace weapon
                if (pickUpStyle == PickUpStyle.Replace)
                {
                    // In Replace mode, no weapon is added to the manager. The ground object is
                    // only destroyed and a message is shown.
                    if (availableWeaps.Contains(newWeapon))
                        return;
                    // delete the weapon object from the ground
                    DestroyPickupObject();
                    // add message
					actionsList.Add(ScriptLocalization.Get("Picked") + " | " + newWeapon.weaponName);
                    // set message timeout
                    timer.Add(messageTimeOut);
                }
                // This is not else-if. pickUpStyle is never assigned, so it
                // keeps its default value, Add.
                if (pickUpStyle == PickUpStyle.Add)
                {
                    // check the weapon is a existing weapon and didn't pickup it
                    if (availableWeaps.Contains(newWeapon))
                        return;

                    // if pickup this weapon successfully
                    if (weapManager.PickupWeapon(newWeapon))
                    {
                        // delete the weapon object from the ground
                        DestroyPickupObject();
                        // add message
						actionsList.Add(ScriptLocalization.Get("Picked") + " | " + newWeapon.weaponName);
                        // set message timeout
                        timer.Add(messageTimeOut);
                    }
                }
            }
        }
        // update messages
        if (timer.Count > 0)
        {
            // reduce the messages timers
            for (int i = 0; i < timer.Count; i++)
            {
                // reduce timer
                timer[i] -= Time.deltaTime;
                // remove messages
                if (timer[i] < 0)
                {
                    //  remove old messages
                    timer.Remove(timer[i]);
                    // Removing at i shifts later entries down, so the entry that moves into slot i
                    // is not decremented until next frame. timer.Remove drops the first entry
                    // equal to the value, which may not be index i when two timers hold the same
                    // value.
                    actionsList.Remove(actionsList[i]);
                }
            }
            // check the max of allowed messages in screan
            if (timer.Count > actionsToDisplay && actionsList.Count > actionsToDisplay)
            {
                // remove the old one
                timer.Remove(timer[0]);
                actionsList.Remove(actionsList[0]);
            }
        }
        // update info message
        if(newWeapon != null && WeaponToPick != null && !availableWeaps.Contains(newWeapon) && weapManager.CanPickupWeapon())
        {
            weapName = newWeapon.gameObject.name;
            // Spawned instances carry Unity's "(Clone)" suffix. It is stripped so the alias lookup
            // gets the plain prefab name.
            text = ScriptLocalization.Get("Press <F> to pick") + "  |  " + GlobalDefines.GetWeaponAlias(weapName.Replace("(Clone)", string.Empty));
        }
        else if (WeaponToPick == null || !availableWeaps.Contains(newWeapon))
        {
            text = string.Empty;
        }
        NGUIGameMenu.SetLowerInfoText(text);
        string str = string.Empty;
        for (int i = 0; i < actionsList.Count; i++)
        {
            // The messages are joined with newlines and no trailing newline. An empty list yields
            // an empty string, which clears the text.
            str += actionsList[i] + (i < actionsList.Count - 1 ? "\n" : string.Empty);
        }
        NGUIGameMenu.SetActionsInfoText(str);
    }

    private void DestroyPickupObject()
    {
        if (WeaponToPick == null)
        {
            return;
        }
        // In an online game the pickup object is not destroyed here. It gets a DestroyMsgLocal
        // message and its colliders are turned off, so no trigger reports it again.
        if (GlobalManager.Instance.OnlineGame)
        {
            WeaponToPick.SendMessage("DestroyMsgLocal", null, SendMessageOptions.DontRequireReceiver);

            Collider[] colliders = WeaponToPick.GetComponentsInChildren<Collider>();
            foreach (Collider col in colliders)
            {
                col.enabled = false;
            }
        }
        else
        {
            Destroy(WeaponToPick);
        }
        // Clearing the reference stops Update from handling the same object again next frame.
        WeaponToPick = null;
    }

    #endregion
    

    #region Collider Functions

    /// <summary>
    /// Raises the trigger stay event.
    /// </summary>
    /// <param name="weapon">Weapon.</param>
    public void OnTriggerStay(Collider weapon)
    {
        // if the colider with a gameobject has a "PickUp" tag 
        if (weapon.gameObject.tag == "PickUp")
        {
            // When several pickups overlap, the last one reported this physics step wins.
            WeaponToPick = weapon.gameObject;
        }
    }
    /// <summary>
    /// Raises the trigger exit event.
    /// </summary>
    /// <param name="weapon">Weapon.</param>
    public void OnTriggerExit(Collider weapon)
    {
        // if the colider with a gameobject has a "PickUp" tag 
        if (weapon.gameObject.tag == "PickUp")
        {
            // Leaving any "PickUp" trigger clears the target, even if another pickup is still
            // overlapped. The next OnTriggerStay restores it.
            WeaponToPick = null;
        }
    }
    #endregion
}
