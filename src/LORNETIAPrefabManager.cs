using System;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// Keeps one prefab per name and type: the first prefab given under a name is the one every later caller
/// gets back, so copies of a prefab that came with different packages are not kept twice.
/// </summary>
public class LORNETIAPrefabManager : LORNETIASingleton<LORNETIAPrefabManager>
{
	Dictionary<string, UnityEngine.Object> mPrefabs = new Dictionary<string, UnityEngine.Object>();

	/// <summary>
	/// The prefab kept for this one's name; with doDestroy the given copy is destroyed when another
	/// is kept instead.
	/// </summary>
	public UnityEngine.Object FixPrefab(UnityEngine.Object prefab, bool doDestroy = true)
	{
		if (prefab == null)
		{
			return null;
		}
		string key = prefab.GetType().Name + ":" + prefab.name;
		UnityEngine.Object kept;
		if (mPrefabs.TryGetValue(key, out kept) && kept != null)
		{
			if (doDestroy && kept != prefab)
			{
				Destroy(prefab);
			}
			return kept;
		}
		mPrefabs[key] = prefab;
		return prefab;
	}
}
