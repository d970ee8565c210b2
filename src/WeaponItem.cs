using System.Collections.Generic;
using System.Text;
using MisaFen;
using UnityEngine;

/// <summary>
/// One weapon the player holds: the blueprint row (Weapon) with its experience and variant. The
/// level follows from the experience through the weapon's XP curve.
/// </summary>
public class WeaponItem
{
	public WeaponData Weapon { get; private set; }
	public string UniqueID;
	public int Xp;
	public int VariantNo;
	// The weapon a superstar carries when none of the player's is equipped; it can't be dropped
	// or upgraded.
	public bool IsStockWeapon;
	private WeaponEffectItem[] mEffectItems;

	public WeaponItem(string weaponId, int xp, int variantNo = -1, bool isStockWeapon = false)
	{
		Weapon = DataManagerCore<WeaponDataManager, WeaponData>.Instance.GetData(weaponId, true);
		UniqueID = weaponId;
		Xp = xp;
		VariantNo = variantNo;
		IsStockWeapon = isStockWeapon;
	}

	/// <summary>
	/// A weapon as the server sends it: {"UID", "ID", "XP", "Variant"}.
	/// </summary>
	public WeaponItem(Dictionary<string, object> dict)
		: this(TFUtils.LoadString(dict, "ID"), TFUtils.LoadInt(dict, "XP", 0), TFUtils.LoadInt(dict, "Variant", -1), false)
	{
		UniqueID = TFUtils.LoadString(dict, "UID", UniqueID);
	}

	public int Level
	{
		get { return WeaponLevelDataManager.Instance.GetCurrentLevel(this); }
	}

	public bool AtMaxLevel()
	{
		return Level >= WeaponLevelDataManager.Instance.GetLevelCap(this);
	}

	/// <summary>
	/// How far the weapon has grown, from 0 at level 1 to 1 at its max level; its effects scale
	/// with it.
	/// </summary>
	public float GrowthFactor()
	{
		if (Weapon == null || Weapon.MaxLevel <= 1)
		{
			return 1f;
		}
		return Mathf.Clamp01((float)(Level - 1) / (Weapon.MaxLevel - 1));
	}

	/// <summary>
	/// The power the weapon adds: its MinTalent at level 1, twice that at max level.
	/// </summary>
	public int Talent()
	{
		return Weapon == null ? 0 : Mathf.RoundToInt(Weapon.MinTalent * (1f + GrowthFactor()));
	}

	/// <summary>
	/// The weapon's effects at its current level, made once.
	/// </summary>
	public WeaponEffectItem[] EffectItems
	{
		get
		{
			if (mEffectItems == null)
			{
				List<WeaponEffectItem> items = new List<WeaponEffectItem>();
				if (Weapon != null)
				{
					foreach (WeaponEffectData effect in Weapon.Effects)
					{
						items.Add(new WeaponEffectItem(this, effect, VariantNo));
					}
				}
				mEffectItems = items.ToArray();
			}
			return mEffectItems;
		}
	}

	/// <summary>
	/// The descriptions of all effects, one a line, at level (-1: the current level).
	/// </summary>
	public string GetAllEffectDescriptions(int level)
	{
		WeaponItem weapon = this;
		if (level > 0 && level != Level)
		{
			weapon = new WeaponItem(Weapon.ID, WeaponLevelDataManager.Instance.GetXPToReachLevel(level, Weapon.XpCurve), VariantNo, IsStockWeapon);
		}
		StringBuilder text = new StringBuilder();
		foreach (WeaponEffectItem effect in weapon.EffectItems)
		{
			if (effect == null)
			{
				continue;
			}
			if (text.Length > 0)
			{
				text.Append("\n");
			}
			text.Append(effect.GetDescription());
		}
		return text.ToString();
	}

	/// <summary>
	/// The effects at newLevel, each value that rises marked in colIncrease.
	/// </summary>
	public string GetAllEffectPreviewDescriptions(int newLevel, string colIncrease)
	{
		StringBuilder text = new StringBuilder();
		foreach (WeaponEffectItem effect in EffectItems)
		{
			if (effect == null || effect.buffEffect == null)
			{
				continue;
			}
			if (text.Length > 0)
			{
				text.Append("\n");
			}
			text.Append(effect.buffEffect.GetPreviewDescription(this, newLevel, colIncrease, effect.buffEffect.BuffID));
		}
		return text.ToString();
	}
}
