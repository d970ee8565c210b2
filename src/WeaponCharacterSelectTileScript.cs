using UnityEngine;
using TMPro;
using MisaFen;

/// <summary>
/// The tile of a character in the weapon cache's equip list: the character's name and level, the
/// weapon it carries, and the armed mark while its cell waits for the tap that equips.
/// </summary>
public class WeaponCharacterSelectTileScript : MonoBehaviour
{
	[SerializeField] private LORNETIATextMeshProUGUI valName;
	[SerializeField] private LORNETIATextMeshProUGUI valLevel;
	[SerializeField] private LORNETIATextMeshProUGUI valWeapon;
	[SerializeField] private GameObject goArmed;
	public GameObject tooltipRoot;

	public WeaponCharacterSelectTileCell Cell { get; private set; }

	public WrestlerItem Character
	{
		get { return Cell == null ? null : Cell.Character; }
	}

	/// <summary>
	/// weaponToEquip is the weapon the list equips, null outside equip mode; a character with a
	/// level below it shows its level in red.
	/// </summary>
	public void Populate(WeaponCharacterSelectTileCell _cell, WeaponItem weaponToEquip)
	{
		Cell = _cell;
		name = "Character_" + Character.Form.ID;
		valName.text = LORNETIALocalization.Get(Character.Form.Name);
		bool tooLow = weaponToEquip != null && weaponToEquip.Level > Character.Level;
		valLevel.text = (tooLow ? "<#ff0000>" : string.Empty) + LORNETIALocalization.Get("!!LV") + Character.Level + (tooLow ? "</color>" : string.Empty);
		WeaponItem carried = Character.GetEquippedWeapon(true);
		valWeapon.text = carried == null || carried.Weapon == null ? string.Empty : carried.Weapon.Name;
		SetState(Cell.State);
	}

	public void SetState(WeaponCharacterSelectTileCell.CharacterSelectState _state)
	{
		Cell.State = _state;
		goArmed.SetActive(_state != WeaponCharacterSelectTileCell.CharacterSelectState.WAIT);
	}

	public void OnTap()
	{
		if (Cell != null && Cell.OnTapCallback != null)
		{
			Cell.OnTapCallback(this);
		}
	}
}
