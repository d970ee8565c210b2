using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// One effect of a weapon the player holds, at the weapon's level and variant: the buff it gives
/// (buffEffect), and the passive move it grants when the variant's param1 names a move.
/// </summary>
public class WeaponEffectItem
{
	public WeaponEffectData Effect { get; private set; }
	public BuffData buffEffect { get; private set; }
	public AbilityItem Ability { get; private set; }

	public WeaponEffectItem(WeaponItem weapon, WeaponEffectData effect, int variantNo)
	{
		Effect = effect;
		int variant = Mathf.Max(0, variantNo);
		if (!string.IsNullOrEmpty(effect.BuffID))
		{
			buffEffect = new BuffData(weapon, effect, variant);
		}
		WeaponEffectVarianceData variantData = effect.GetVariantData(variant);
		AbilityData ability = variantData == null ? null : DataManagerCore<AbilityDataManager, AbilityData>.Instance.GetData(variantData.param1, true);
		if (ability != null)
		{
			Ability = new AbilityItem(ability, true, false);
		}
	}

	/// <summary>
	/// The buff's description; empty for an effect without a buff.
	/// </summary>
	public string GetDescription()
	{
		return buffEffect == null ? string.Empty : LORNETIALocalization.Get(buffEffect.Desc);
	}
}
