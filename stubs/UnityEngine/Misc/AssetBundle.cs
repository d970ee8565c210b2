// Stand-in for the engine's AssetBundle, AssetBundleManifest and Hash128. A stand-in bundle is a
// text file naming one asset a line (a Resources path); its assets come from Resources. Asked for
// its AssetBundleManifest, a bundle gives one whose bundle names are those lines.
using System;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		string[] assetNames = new string[0];

		// Null when the bytes hold no bundle, as the engine gives.
		public static AssetBundle LoadFromMemory(byte[] binary, uint crc = 0)
		{
			if (binary == null || binary.Length == 0)
			{
				return null;
			}
			string[] lines = Encoding.UTF8.GetString(binary).Split('\n').Select(l => l.Trim()).Where(l => l != "").ToArray();
			return lines.Length == 0 ? null : new AssetBundle { assetNames = lines };
		}

		public Object LoadAsset(string name, Type type)
		{
			if (type == typeof(AssetBundleManifest))
			{
				return new AssetBundleManifest { bundles = assetNames.ToArray(), name = name };
			}
			string path = assetNames.FirstOrDefault(a => a == name || a.EndsWith("/" + name));
			return path == null ? null : Resources.Load(path, type);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return LoadAsset(name, typeof(T)) as T;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			Destroy(this);
		}
	}

	public class AssetBundleManifest : Object
	{
		internal string[] bundles = new string[0];

		public string[] GetAllAssetBundles()
		{
			return bundles.ToArray();
		}
	}

	// A 128-bit version hash, written as 32 hex digits.
	public struct Hash128
	{
		readonly ulong high;
		readonly ulong low;

		public Hash128(ulong high, ulong low)
		{
			this.high = high;
			this.low = low;
		}

		public bool isValid
		{
			get { return high != 0 || low != 0; }
		}

		public static Hash128 Parse(string hashString)
		{
			string hex = (hashString ?? "").PadRight(32, '0').Substring(0, 32);
			return new Hash128(Convert.ToUInt64(hex.Substring(0, 16), 16), Convert.ToUInt64(hex.Substring(16), 16));
		}

		public override string ToString()
		{
			return high.ToString("x16") + low.ToString("x16");
		}
	}
}
