using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// The asset bundles that ship in the streaming assets' AssetBundles folder, loaded on first use
	/// and kept by name until unloaded. The build ships none by default, so a lookup gives null and
	/// the manifest lists no bundle.
	/// </summary>
	public class LORNETIAAssetBundleManager : LORNETIASingleton<LORNETIAAssetBundleManager>
	{
		const string BUNDLE_FOLDER = "AssetBundles";

		Dictionary<string, AssetBundle> mBundles = new Dictionary<string, AssetBundle>();
		AssetBundleManifest mManifest;

		public AssetBundle GetAssetBundleByName(string bundleName)
		{
			AssetBundle bundle;
			if (mBundles.TryGetValue(bundleName, out bundle) && bundle != null)
			{
				return bundle;
			}
			string file = Path.Combine(Application.streamingAssetsPath, BUNDLE_FOLDER, bundleName);
			bundle = File.Exists(file) ? AssetBundle.LoadFromMemory(File.ReadAllBytes(file)) : null;
			if (bundle != null)
			{
				mBundles[bundleName] = bundle;
			}
			return bundle;
		}

		/// <summary>
		/// The list of on-demand bundles, from the folder's own manifest bundle; empty without one.
		/// </summary>
		public AssetBundleManifest GetODLManifest()
		{
			if (mManifest == null)
			{
				AssetBundle bundle = GetAssetBundleByName(BUNDLE_FOLDER);
				mManifest = bundle != null ? bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest") : null;
				if (mManifest == null)
				{
					mManifest = new AssetBundleManifest();
				}
			}
			return mManifest;
		}

		public void UnloadAssetBundle(AssetBundle bundle)
		{
			foreach (KeyValuePair<string, AssetBundle> pair in mBundles)
			{
				if (pair.Value == bundle)
				{
					mBundles.Remove(pair.Key);
					break;
				}
			}
			bundle.Unload(false);
		}

		public void UnloadAllAssetBundles()
		{
			foreach (AssetBundle bundle in mBundles.Values)
			{
				bundle.Unload(false);
			}
			mBundles.Clear();
			mManifest = null;
		}

		/// <summary>
		/// The code's version and the assets' version; the assets ship with the code, so both are
		/// the app's version.
		/// </summary>
		public void GetClientReleaseVersion(out string codeVersion, out string assetVersion)
		{
			codeVersion = Application.version;
			assetVersion = Application.version;
		}
	}
}
