using System;
using UnityEngine;
using TMPro;

/// <summary>
/// The tooltip over a character tile of the weapon cache's equip list: the weapon to equip
/// beside the one the character carries now, each with its name and effects.
/// </summary>
public class WeaponEquipTooltip : MonoBehaviour, UIToolTipScreen
{
	[SerializeField] private LORNETIATextMeshProUGUI valCharacter;
	[SerializeField] private LORNETIATextMeshProUGUI valNewName;
	[SerializeField] private LORNETIATextMeshProUGUI valNewEffects;
	[SerializeField] private LORNETIATextMeshProUGUI valCurrentName;
	[SerializeField] private LORNETIATextMeshProUGUI valCurrentEffects;
	public const string INFO_WEAPON = "weapon";

	public void Populate(UIScreen.ScreenInfo info)
	{
		WeaponItem weapon = info.TryGet<WeaponItem>(INFO_WEAPON);
		if (weapon != null)
		{
			PopulateForCharacter(weapon, null, null);
		}
	}

	/// <summary>
	/// current and character may be null: their texts are then left empty.
	/// </summary>
	public void PopulateForCharacter(WeaponItem newWeapon, WeaponItem current, WrestlerItem character)
	{
		valCharacter.text = character == null ? string.Empty : LORNETIALocalization.Get(character.Form.Name);
		valNewName.text = newWeapon.Weapon.Name;
		valNewEffects.text = newWeapon.GetAllEffectDescriptions(-1);
		valCurrentName.text = current == null ? string.Empty : current.Weapon.Name;
		valCurrentEffects.text = current == null ? string.Empty : current.GetAllEffectDescriptions(-1);
	}
}
