/*
 * Keeps a static registry from UI short names to prefab resource paths, titles and gate lists,
 * read from JSON arrays by Initialize. UpdatePathsByGates can then swap a registered path for a
 * gated one. Prefabs are loaded through the resource manager: GetPrefab loads on each call without
 * caching, while the PreloadPrefab coroutine fills the Prefabs cache that IsPreloaded,
 * GetAllPrefabsByType and the remove methods work on. Reset or a new Initialize drops all state.
 */
using MiniJSON;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MisaFen;

public static class UIPrefabs
{
	private static Dictionary<string, string> Paths;
	private static Dictionary<string, GameObject> Prefabs;
	private static Dictionary<string, string> Titles;
	/// <summary>
	/// Holds each entry's raw "gate" value, read later as a list of dictionaries that map a gate
	/// key to a path.
	/// </summary>
	private static Dictionary<string, object> Gates;
	
	static UIPrefabs()
	{
		Paths = new Dictionary<string, string>();
		Prefabs = new Dictionary<string, GameObject>();
		Titles = new Dictionary<string, string>();
		Gates = new Dictionary<string, object>();
	}
	
	public static void Reset()
	{
		Paths = new Dictionary<string, string>();
		Prefabs = new Dictionary<string, GameObject>();
		Titles = new Dictionary<string, string>();
		Gates = new Dictionary<string, object>();
	}

	public static void UpdatePathsByGates()
	{
		var keys = Gates.Keys;
		// Each active gate key in the list overwrites the path in turn, so the last active one
		// wins. Short names with no Paths entry are left alone.
		foreach (var key in keys)
		{
			if (string.IsNullOrEmpty(key)) continue;
			var gatedList = (List<object>)Gates[key];
			var gatedPath = string.Empty;
			
			foreach (var obj in gatedList)
			{
				var dict = (Dictionary<string, object>)obj;
				foreach (var gatedKey in dict.Keys)
				{
					if (Singleton<UIManager>.Instance.IsGateActive(gatedKey))
					{
						var path = TFUtils.LoadString(dict, gatedKey);
						if (!string.IsNullOrEmpty(path))
						{
							gatedPath = FixPathForLowRes(path);
							if ( Paths.ContainsKey(key) ) Paths[key] = gatedPath;
						}
					}
				}
			}
		}
	}
	
	public static void Initialize(string[] prefabJsonPaths)
	{
		// Reinitializing replaces all four maps rather than merging, so entries from earlier files
		// are lost.
		if (Paths.Count > 0)
		{
			Paths.Clear();
			Prefabs.Clear();
			Titles.Clear();
			Gates.Clear();
		}

		foreach (var prefabJsonPath in prefabJsonPaths)
		{
			var modifiedPrefabJsonPath = prefabJsonPath;

			string text = TFUtils.GetJsonFileContent(modifiedPrefabJsonPath);
			var array = Json.Deserialize(text) as List<object>;
			foreach (var obj in array)
			{
				var dict = (Dictionary<string, object>)obj;
				var path = string.Empty;
				var shortName = string.Empty;
				var title = string.Empty;
				// Any key other than "title" and "gate" is taken as the short name and its value
				// as the path. A "gate" is kept only if such a key came before it in the
				// enumeration. Example: {"title":"Shop","shop":"UI/Shop.prefab"} gives
				// Paths["shop"] = "UI/Shop.prefab" and Titles["shop"] = "Shop".
				foreach (var key in dict.Keys)
				{
					if (key == "title")
					{
						title = TFUtils.LoadString(dict, key);
					}
					else if (key == "gate")
					{
						if (!string.IsNullOrEmpty(shortName))
						{
							Gates.Add(shortName, dict["gate"]);
						}
					}
					else
					{
						shortName = key;
						path = TFUtils.LoadString(dict, key);
					}
				}
				
				path = FixPathForLowRes(path);

				// Dictionary.Add throws if the same short name appears twice, whether in one file
				// or across files.
				Paths.Add(shortName, path);
				Titles.Add(shortName, title);
			}
		}
	}
	
	/// <summary>
	/// Splits off the folder and rebuilds the path with "/". For example, "UI/Screens/Shop.prefab"
	/// gives back "UI/Screens/Shop.prefab", and a bare "Shop" gives "/Shop" because its directory
	/// is empty.
	/// </summary>
	public static string FixPathForLowRes(string path)
	{
		var pathFolder = Path.GetDirectoryName(path);
		var pathFile = Path.GetFileName(path);
		return pathFolder + "/" + GetPrefabName(pathFile);
	}
	
	public static string GetPrefabName(string name)
	{
		return name;
	}

	/// <summary>
	/// A cached non-null prefab is returned as it is. Otherwise the prefab is loaded synchronously
	/// and not stored, and an unknown name yields null.
	/// </summary>
	public static GameObject GetPrefab(string name)
	{
		GameObject prefab = null;
		if (Prefabs.TryGetValue(name, out prefab) && prefab != null)
		{
			return prefab;
		}
		else if (Paths.ContainsKey(name))
		{
			var path = Paths[name];
			
			prefab = (GameObject)LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadResource(path);
		}

		return prefab;
	}
	
	public static string GetTitle(string name)
	{
		var title = string.Empty;
		if (Titles.TryGetValue(name, out title))
		{
		}
		return title;
	}
	
	/// <summary>
	/// The name must resolve to a loadable prefab; otherwise prefab is null and the GetComponent
	/// call fails.
	/// </summary>
	public static T GetPrefabComponent<T>(string name) where T : MonoBehaviour
	{
		GameObject prefab = GetPrefab(name);
		
		return prefab.GetComponent<T>();
	}
	
	public static string GetPrefab<T>(string name) where T : MonoBehaviour
	{
		return name;
	}
	
	/// <summary>
	/// Only prefabs cached by PreloadPrefab are searched; null placeholders from loads still in
	/// progress are skipped.
	/// </summary>
	public static List<T> GetAllPrefabsByType<T>() where T : MonoBehaviour
	{
		List<T> prefabsOfType = new List<T>();
		
		var keys = Prefabs.Keys;
		foreach (var key in keys)
		{
			GameObject prefab = Prefabs[key];
			if (null != prefab)
			{
				T typedPrefab = prefab.GetComponent<T>();
				if (typedPrefab != null)
				{
					prefabsOfType.Add(typedPrefab);
				}
			}
		}
		
		return prefabsOfType;
	}
	
	public static void RemovePrefab(string name)
	{
		Prefabs.Remove(name);
	}
	
	/// <summary>
	/// Walks every registered short name, so all cached prefabs and placeholders are dropped while
	/// the paths stay.
	/// </summary>
	public static void RemoveAllPrefabs()
	{
		var keys = Paths.Keys;
		foreach (var key in keys)
		{
			RemovePrefab(key);
		}
	}

	/// <summary>
	/// Returns at once if the name is already cached or loading, or if it has no path.
	/// </summary>
	public static System.Collections.IEnumerator PreloadPrefab(string name)
	{
		// Early outs...
		if (Prefabs.ContainsKey(name))
		{
			yield break;
		}
		if (!Paths.ContainsKey(name))
		{
			yield break;
		}

		// Insert placeholder in case this method is called again, so we don't have to load the prefab again.
		Prefabs[name] = null;

		var path = Paths[name];
		GameObject prefab = null;

		// The completion callback writes into the captured local, which is read only after the
		// loading coroutine below has finished.
		int loadId = LORNETIASingleton<LORNETIAResourceManager>.Instance.StartLoadResourceCoroutine(path, null, null, (obj, param) =>
		{
			prefab = obj as GameObject;
		});
		yield return LORNETIASingleton<LORNETIAResourceManager>.Instance.EnumerateLoadResourceCoroutine(loadId);

		if (prefab != null)
		{
			// One throwaway copy is created and destroyed before the prefab is cached.
			var instanceTest = GameObject.Instantiate(prefab);
			if (instanceTest != null)
			{
				GameObject.Destroy(instanceTest);
			}

			Prefabs[name] = prefab;
		}
		else
		{
			// Dropping the placeholder on failure lets a later call try the load again.
			Prefabs.Remove(name);
		}
	}

	public static bool IsPreloaded(string name)
	{
		GameObject prefab;
		if (Prefabs.TryGetValue(name, out prefab) && prefab != null)
		{
			return true;
		}
		return false;
	}
}
