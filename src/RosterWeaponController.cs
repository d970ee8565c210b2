using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MisaFen;
using TMPro;

/// <summary>
/// The weapons tab of the superstar hub: the weapon the superstar carries, and a tile for each
/// weapon of the player of the superstar's colour that no superstar carries. Tapping one of those
/// equips it through the server.
/// </summary>
public class RosterWeaponController : UITabScreen
{
	[SerializeField] GameObject TilePrefab;
	[SerializeField] GameObject TileRoot;
	[SerializeField] GameObject SelectedWeaponTile;

	WrestlerItem mWrestler;
	List<GameObject> mFreeTiles = new List<GameObject>();

	public override void Populate(UIScreen.ScreenInfo info)
	{
		WrestlerItem wrestler = info == null ? null : info.TryGet<WrestlerItem>("wrestler");
		if (wrestler == null)
		{
			return;
		}
		mWrestler = wrestler;
		Refresh();
	}

	void Refresh()
	{
		WeaponItem equipped = mWrestler.GetEquippedWeapon(false);
		SelectedWeaponTile.SetActive(equipped != null);
		if (equipped != null)
		{
			SetTileText(SelectedWeaponTile, equipped);
		}
		TileRoot.transform.DestroyAllChildren();
		mFreeTiles.Clear();
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		foreach (WeaponItem weapon in resources.Weapons.Values)
		{
			if (weapon.Weapon == null || weapon.Weapon.Color != mWrestler.Form.GetCharacterClass() || resources.GetWrestlerWithWeapon(weapon) != null)
			{
				continue;
			}
			GameObject tile = TileRoot.InstantiateAsChild(TilePrefab);
			tile.name = weapon.Weapon.ID;
			tile.SetActive(true);
			SetTileText(tile, weapon);
			Button button = tile.GetComponent<Button>();
			if (button == null)
			{
				button = tile.AddComponent<Button>();
			}
			string weaponId = weapon.UniqueID;
			button.onClick.AddListener(() => OnClickEquip(weaponId));
			mFreeTiles.Add(tile);
		}
	}

	static void SetTileText(GameObject tile, WeaponItem weapon)
	{
		LORNETIATextMeshProUGUI label = tile.GetComponentInChildren<LORNETIATextMeshProUGUI>();
		if (label != null)
		{
			label.text = LORNETIALocalization.Get(weapon.Weapon.Name) + " " + LORNETIALocalization.Get("!!LV") + weapon.Level;
		}
	}

	public List<GameObject> GetNonEquippedWeaponTiles()
	{
		return mFreeTiles;
	}

	/// <summary>
	/// The tile of the weapon the superstar carries; null when it carries none.
	/// </summary>
	public GameObject GetSelectedWeaponTile()
	{
		return SelectedWeaponTile.activeSelf ? SelectedWeaponTile : null;
	}

	public void OnClickEquip(string weaponUniqueId)
	{
		WeaponCacheTabController.EquipWeapon(mWrestler.Form.ID, weaponUniqueId, OnEquipped);
	}

	void OnEquipped(bool success, Dictionary<string, object> dict)
	{
		if (success && mWrestler != null)
		{
			Refresh();
		}
	}
}
