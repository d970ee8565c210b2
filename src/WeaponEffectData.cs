using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// One row of the weapon effect blueprint: the buff (BuffID, named as in
/// BuffData.RegisterBuffData) that a weapon gives its wrestler, or the whole team with
/// IsTeamBuff, in one or more variants (the "Variants" column, a list of rows).
/// </summary>
public class WeaponEffectData : LoadableData
{
	public string BuffID;
	public bool IsTeamBuff;
	public List<WeaponEffectVarianceData> Variants = new List<WeaponEffectVarianceData>();

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		BuffID = TFUtils.LoadString(dict, "BuffID", string.Empty);
		IsTeamBuff = TFUtils.LoadBool(dict, "IsTeamBuff", false);
		Variants.Clear();
		List<object> rows = dict.ContainsKey("Variants") ? dict["Variants"] as List<object> : null;
		if (rows != null)
		{
			foreach (object row in rows)
			{
				Dictionary<string, object> variant = row as Dictionary<string, object>;
				if (variant != null)
				{
					Variants.Add(new WeaponEffectVarianceData(variant));
				}
			}
		}
	}

	/// <summary>
	/// The variant by number; an unknown number gives the first variant.
	/// </summary>
	public WeaponEffectVarianceData GetVariantData(int variantNo)
	{
		if (Variants.Count == 0)
		{
			return null;
		}
		return variantNo >= 0 && variantNo < Variants.Count ? Variants[variantNo] : Variants[0];
	}

	/// <summary>
	/// The effect's value for a weapon grown by growthFactor (0 at the first level, 1 at the last)
	/// in the given variant.
	/// </summary>
	public float GetCurrentParamValue(float growthFactor, int variantNo)
	{
		WeaponEffectVarianceData variant = GetVariantData(variantNo);
		if (variant == null)
		{
			return 0f;
		}
		return Mathf.Lerp(variant.MinValue, variant.MaxValue, growthFactor);
	}
}
