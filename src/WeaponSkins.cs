/*
 * Applies a skin material to all of a weapon's renderers. For the local player's weapon, the skin
 * id is read from PlayerPrefs, and each change is saved back there. For another player's weapon,
 * the id comes from the owner's Photon custom properties. Both use the key "WeaponSkin" plus the
 * weapon name.
 */
using UnityEngine;
using System.Collections.Generic;


public class WeaponSkins : MonoBehaviour
{

	public string WeaponName;
	public List<Skin> arrSkins;
	public List<Renderer> arrWeaponRenderers;
	public int CurrentSkinId = 0;

	public bool isMine = true;

	void Start()
	{
		if (isMine && WeaponName.Length > 0)
		{
			if (PlayerPrefs.HasKey("WeaponSkin" + WeaponName))
			{
				int id = PlayerPrefs.GetInt("WeaponSkin" + WeaponName);
				ChangeSkin(id);
			}
		}

		if (!isMine && WeaponName.Length > 0)
		{
			PlayerNetworkController networkController = transform.root.GetComponent<PlayerNetworkController>();
			if (networkController && networkController.photonView)
			{
				PhotonPlayer Owner = networkController.photonView.owner;
				if (Owner != null)
				{
					if (Owner.CustomProperties["WeaponSkin" + WeaponName] != null)
					{
						int id = (int)Owner.CustomProperties["WeaponSkin" + WeaponName];
						ChangeSkin(id);
					}
				}
			}
		}

	}

	public void ChangeSkin(int id)
	{
		// Ids at or above the skin count leave the material, CurrentSkinId and the saved value
		// unchanged.
		if (id >= arrSkins.Count) return;
		Material mat = arrSkins[id].Mat;
		foreach (Renderer r in arrWeaponRenderers)
		{
			r.material = mat;
		}

		CurrentSkinId = id;

		if (isMine)
			PlayerPrefs.SetInt("WeaponSkin" + WeaponName, CurrentSkinId);
	}

	[System.Serializable]
	public class Skin
	{
		public string Name;
		public Material Mat;
		public int minLevel;
	}

}
