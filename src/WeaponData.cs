using System;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// One row of the weapon blueprint: a weapon for wrestlers of one colour, its rarity, levels and
/// XP curves, the effects it gives (the "Effects" column, a list of effect rows) and the asset
/// bundles holding its art.
/// </summary>
public class WeaponData : LoadableData
{
	public string Name { get; private set; }
	public string Description { get; private set; }
	public string IconPath { get; private set; }

	// Only wrestlers of this class colour can equip the weapon.
	public GemType Color { get; private set; }
	public int Rarity { get; private set; }
	public int MaxLevel { get; private set; }
	// Talent the weapon adds at level 1.
	public int MinTalent { get; private set; }
	// XP the weapon gives when used up to level another weapon.
	public int XpValue { get; private set; }
	// Keys of the weapon level blueprint's XP and soft currency cost columns.
	public string XpCurve { get; private set; }
	public string ModifierCurve { get; private set; }

	public List<WeaponEffectData> Effects { get; private set; }

	public string WeaponPackageName { get; private set; }
	public string WeaponModelPackageName { get; private set; }

	// The bundles loaded for this weapon, kept until unloaded.
	List<AssetBundle> mBundles = new List<AssetBundle>();

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		Name = TFUtils.LoadLocalizedString(dict, "Name", string.Empty);
		Description = TFUtils.LoadLocalizedString(dict, "Description", string.Empty);
		IconPath = TFUtils.LoadString(dict, "IconPath", string.Empty);
		Color = (GemType)Enum.Parse(typeof(GemType), TFUtils.LoadString(dict, "Color", "None"), true);
		Rarity = TFUtils.LoadInt(dict, "Rarity", 1);
		MaxLevel = TFUtils.LoadInt(dict, "MaxLevel", 1);
		MinTalent = TFUtils.LoadInt(dict, "MinTalent", 0);
		XpValue = TFUtils.LoadInt(dict, "XpValue", 0);
		XpCurve = TFUtils.LoadString(dict, "XpCurve", LevelDataManagerBase<WeaponLevelDataManager, WeaponLevelData>.DEFAULT_PATTERN_KEY);
		ModifierCurve = TFUtils.LoadString(dict, "ModifierCurve", LevelDataManagerBase<WeaponLevelDataManager, WeaponLevelData>.DEFAULT_PATTERN_KEY);
		WeaponPackageName = TFUtils.LoadString(dict, "WeaponPackageName", string.Empty);
		WeaponModelPackageName = TFUtils.LoadString(dict, "WeaponModelPackageName", string.Empty);

		Effects = new List<WeaponEffectData>();
		List<object> rows = dict.ContainsKey("Effects") ? dict["Effects"] as List<object> : null;
		if (rows != null)
		{
			foreach (object row in rows)
			{
				Dictionary<string, object> effectDict = row as Dictionary<string, object>;
				if (effectDict != null)
				{
					WeaponEffectData effect = new WeaponEffectData();
					effect.Populate(effectDict);
					Effects.Add(effect);
				}
			}
		}

		// The weapon level table loads after this one and reads the curves named here.
		WeaponLevelDataManager.Instance.AddCurveKeys(XpCurve, ModifierCurve);
	}

	/// <summary>
	/// Gets the weapon's bundle of the package type (WEAPON or WEAPON_MODEL) and hands it to the
	/// callback with param; the bundle is null when none ships.
	/// </summary>
	public void LoadWeaponAssetBundleAsync(ODBPackageType _type, Action<AssetBundle, object> _callback, object _param)
	{
		string package = _type == ODBPackageType.WEAPON_MODEL ? WeaponModelPackageName : WeaponPackageName;
		AssetBundle bundle = LORNETIASingleton<LORNETIAAssetBundleManager>.Instance.GetAssetBundleByName(ID + "_" + package);
		if (bundle != null && !mBundles.Contains(bundle))
		{
			mBundles.Add(bundle);
		}
		if (_callback != null)
		{
			_callback(bundle, _param);
		}
	}

	// Lets go of the bundles loaded for this weapon.
	public void UnloadweaponAssetBundle()
	{
		mBundles.Clear();
	}
}
