using UnityEngine;
using TMPro;
using MisaFen;

/// <summary>
/// A weapon tile of the weapon cache and of rewards: the weapon's name and level, with marks for
/// selected, equipped, favorite, new and stock weapons. A tap calls its cell's OnTapCallback.
/// </summary>
public class WeaponTileScript : MonoBehaviour
{
	public const string PREFAB_NAME = "frontEnd_weapon_tile";

	[SerializeField] private LORNETIATextMeshProUGUI valName;
	[SerializeField] private LORNETIATextMeshProUGUI valLevel;
	[SerializeField] private GameObject goSelected;
	[SerializeField] private GameObject goEquipped;
	[SerializeField] private GameObject goFavorite;
	[SerializeField] private GameObject goNew;
	[SerializeField] private GameObject goStock;

	public WeaponTileCell Cell { get; private set; }

	/// <summary>
	/// Null when the prefab yields no object; callers must check.
	/// </summary>
	public static WeaponTileScript CreateWeaponTile(Transform parent)
	{
		GameObject go = parent.InstantiateAsChild(UIPrefabs.GetPrefab(PREFAB_NAME));
		return go == null ? null : go.GetComponent<WeaponTileScript>();
	}

	/// <summary>
	/// hideLevel leaves the level text empty.
	/// </summary>
	public void Populate(WeaponTileCell _cell, bool hideLevel)
	{
		Cell = _cell;
		WeaponItem weapon = Cell.weaponItem;
		// A tile of a list is named after its weapon, so that it can be found by name.
		if (Cell.OnTapCallback != null && weapon.Weapon != null)
		{
			name = "Weapon_" + weapon.Weapon.ID;
		}
		valName.text = weapon.Weapon == null ? string.Empty : LORNETIALocalization.Get(weapon.Weapon.Name);
		valLevel.text = hideLevel ? string.Empty : LORNETIALocalization.Get("!!LV") + weapon.Level;
		goSelected.SetActive(Cell.Selected);
		goEquipped.SetActive(Cell.Equipped);
		goFavorite.SetActive(Cell.Favorite);
		goNew.SetActive(Cell.newItem);
		goStock.SetActive(weapon.IsStockWeapon);
	}

	public void SetSelected(bool _selected)
	{
		Cell.Selected = _selected;
		goSelected.SetActive(_selected);
	}

	public void ToggleSelect()
	{
		SetSelected(!Cell.Selected);
	}

	public void SetNewLabel(bool _new)
	{
		Cell.newItem = _new;
		goNew.SetActive(_new);
	}

	public void SetStockLabel(bool _stock)
	{
		goStock.SetActive(_stock);
	}

	/// <summary>
	/// Reads the favorite mark again from the player's data.
	/// </summary>
	public void UpdateFavorite()
	{
		Cell.Favorite = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsFavoriteWeapon(Cell.weaponItem.UniqueID);
		goFavorite.SetActive(Cell.Favorite);
	}

	public void OnTap()
	{
		if (Cell != null && Cell.OnTapCallback != null)
		{
			Cell.OnTapCallback(this);
		}
	}
}
