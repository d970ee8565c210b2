/*
 * Fills the tooltip from the WeaponItem stored under INFO_WEAPON: it clears old tiles, shows the
 * weapon name and spawns one text tile for each non-null effect.
 */
using System;
using UnityEngine;

// handle populating weapon tooltip greybox information
public class RosterWeaponTooltip : MonoBehaviour, UIToolTipScreen
{
	[Header("Weapons Tooltip")]
	[SerializeField] private Transform tileRoot;
	[SerializeField] private GameObject weaponTilePrefab;
	[SerializeField] private TMPro.LORNETIATextMeshProUGUI valName;
	public const string INFO_WEAPON = "weapon";


	public void Populate(UIScreen.ScreenInfo info)
	{
		WeaponItem tooltipTarget = info.Get<WeaponItem>(INFO_WEAPON);
		// Clearing runs before the null check, so a missing weapon leaves no stale tiles, but the
		// name label keeps its previous text.
		UnityExtensions.DestroyAllChildren(this.tileRoot);
		if (tooltipTarget == null)
		{
			return;
		}
		this.valName.text = tooltipTarget.Weapon.Name;
		for (int i = 0; i < tooltipTarget.EffectItems.Length; i++)
		{
			WeaponEffectItem weaponEffectItem = tooltipTarget.EffectItems[i];
			if (!(weaponEffectItem == null))
			{
				GameObject gameObject = this.tileRoot.InstantiateAsChild(this.weaponTilePrefab);
				TMPro.LORNETIATextMeshProUGUI tileButton = gameObject.GetComponentInChildren<TMPro.LORNETIATextMeshProUGUI>();
				if (tileButton != null)
				{
					// Every "index=0" in the description gets " tint=1" appended.
					tileButton.text = weaponEffectItem.GetDescription().Replace("index=0", "index=0 tint=1");
				}
			}
		}
	}
}
