using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// How a superstar looks in one skin: its name and icon, the skin item that unlocks it, and the
/// on-demand bundles (character, skin texture, all-in-one) its model loads from. Loaded bundles
/// are kept by package type until unloaded.
/// </summary>
public class SkinVisualData : LoadableData
{
	public string SkinName;
	public string SkinIcon;
	public string SSGroupID;
	public string SkinID;
	public string CharacterBundle;

	Dictionary<ODBPackageType, AssetBundle> mBundles = new Dictionary<ODBPackageType, AssetBundle>();

	public override void Populate(Dictionary<string, object> dict)
	{
		base.Populate(dict);
		SkinName = TFUtils.LoadString(dict, "Name", ID);
		SkinIcon = TFUtils.LoadString(dict, "Icon", "UI/Skins/" + ID);
		SSGroupID = TFUtils.LoadString(dict, "SSGroup", string.Empty);
		SkinID = TFUtils.LoadString(dict, "SkinID", string.Empty);
		CharacterBundle = TFUtils.LoadString(dict, "CharacterBundle", ID);
	}

	/// <summary>
	/// The skin item that unlocks this look; empty for a superstar's default look.
	/// </summary>
	public string GetSkinDataID()
	{
		return SkinID;
	}

	public SkinData GetSkinData()
	{
		return string.IsNullOrEmpty(SkinID) ? null : DataManagerCore<SkinDataManager, SkinData>.Instance.GetData(SkinID, true);
	}

	public string GetCharacterAssetBundleName()
	{
		return GetBundleName(ODBPackageType.CHARACTER);
	}

	string GetBundleName(ODBPackageType type)
	{
		return (CharacterBundle + "_" + type).ToLower();
	}

	/// <summary>
	/// The loaded bundle of the package type; null when it is not loaded.
	/// </summary>
	public AssetBundle GetODBPackage(ODBPackageType type)
	{
		AssetBundle bundle;
		return mBundles.TryGetValue(type, out bundle) ? bundle : null;
	}

	public Coroutine LoadCharacterAssetBundleAsync(Action<AssetBundle, object> callback, object param, string unused, LoadTestCharType charType)
	{
		return LoadODBAssetBundleAsync(ODBPackageType.CHARACTER, callback, param);
	}

	public Coroutine LoadSSTextureAssetBundleAsync(Action<AssetBundle, object> callback = null, object param = null)
	{
		return LoadODBAssetBundleAsync(ODBPackageType.SKIN_VARIANT, callback, param);
	}

	/// <summary>
	/// Loads the package's bundle unless it is loaded, then calls back with it and param.
	/// </summary>
	public Coroutine LoadODBAssetBundleAsync(ODBPackageType type, Action<AssetBundle, object> callback = null, object param = null)
	{
		return LORNETIAResourceManager.Instance.StartCoroutine(LoadRoutine(type, callback, param));
	}

	IEnumerator LoadRoutine(ODBPackageType type, Action<AssetBundle, object> callback, object param)
	{
		if (GetODBPackage(type) == null)
		{
			yield return LORNETIAResourceManager.Instance.StartCoroutine(
				LORNETIAResourceManager.Instance.LoadAssetBundleCoroutine(false, GetBundleName(type), (bundle, p) => { if (bundle != null) mBundles[type] = bundle; }, null, true, false, AssetBundleType.ODB));
		}
		if (callback != null)
		{
			callback(GetODBPackage(type), param);
		}
	}

	public void UnloadODBAssetBundle(ODBPackageType type)
	{
		AssetBundle bundle = GetODBPackage(type);
		if (bundle != null)
		{
			LORNETIASingleton<LORNETIAAssetBundleManager>.Instance.UnloadAssetBundle(bundle);
			mBundles.Remove(type);
		}
	}
}
