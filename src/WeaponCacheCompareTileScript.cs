using UnityEngine;
using TMPro;
using MisaFen;

/// <summary>
/// One side of the weapon cache's compare view: a weapon's name, level and effects. The compared
/// weapon (isCompare) shows its badge; the focused one does not.
/// </summary>
public class WeaponCacheCompareTileScript : MonoBehaviour
{
	[SerializeField] private LORNETIATextMeshProUGUI valName;
	[SerializeField] private LORNETIATextMeshProUGUI valLevel;
	[SerializeField] private LORNETIATextMeshProUGUI valEffects;
	[SerializeField] private GameObject compareBadge;

	public WeaponItem Weapon { get; private set; }

	/// <summary>
	/// A null weapon (nothing to compare yet) hides the tile.
	/// </summary>
	public void Populate(WeaponItem weapon, bool isCompare)
	{
		Weapon = weapon;
		gameObject.SetActive(weapon != null);
		if (weapon == null)
		{
			return;
		}
		valName.text = weapon.Weapon.Name;
		valLevel.text = LORNETIALocalization.Get("!!LV") + weapon.Level;
		valEffects.text = weapon.GetAllEffectDescriptions(-1);
		compareBadge.SetActive(isCompare);
	}
}
