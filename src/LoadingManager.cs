using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using MisaFen;

/// <summary>
/// Loads every blueprint table (each class deriving DataManagerCore), a table's dependencies
/// before it, one at a time. A table that fails stops the loading through InterruptLoadingData.
/// </summary>
public class LoadingManager : Singleton<LoadingManager>
{
	// The blueprint now being read, shown on the connect screen.
	public string CurrentLoadingJson = string.Empty;
	// One dot a frame while a table is parsed.
	public string CurrentJsonProgressDotCount = string.Empty;

	static bool sDoneLoading;
	bool mInterrupted;
	List<object> mLoaded = new List<object>();

	public static bool IsDoneLoading()
	{
		return sDoneLoading;
	}

	public void InterruptLoadingData()
	{
		mInterrupted = true;
	}

	public IEnumerator LoadAllData()
	{
		sDoneLoading = false;
		mInterrupted = false;
		foreach (Type type in FindDataManagerTypes())
		{
			object manager = CoreType(type).GetProperty("Instance").GetValue(null);
			yield return StartCoroutine(LoadManager(manager));
			if (mInterrupted)
			{
				yield break;
			}
		}
		CurrentLoadingJson = string.Empty;
		sDoneLoading = true;
	}

	IEnumerator LoadManager(object manager)
	{
		if (manager == null || mLoaded.Contains(manager))
		{
			yield break;
		}
		mLoaded.Add(manager);
		Type type = manager.GetType();
		foreach (object dependency in (List<object>)type.GetProperty("Dependencies").GetValue(manager))
		{
			yield return StartCoroutine(LoadManager(dependency));
			if (mInterrupted)
			{
				yield break;
			}
		}
		CurrentLoadingJson = System.IO.Path.GetFileName((string)type.GetProperty("FilePath").GetValue(manager));
		IEnumerator load = (IEnumerator)type.GetMethod("Load", Type.EmptyTypes).Invoke(manager, null);
		yield return StartCoroutine(load);
	}

	static IEnumerable<Type> FindDataManagerTypes()
	{
		List<Type> found = new List<Type>();
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types.Where(t => t != null).ToArray();
			}
			foreach (Type t in types)
			{
				if (!t.IsAbstract && !t.ContainsGenericParameters && CoreType(t) != null)
				{
					found.Add(t);
				}
			}
		}
		// A fixed order, so every start loads the tables the same way; the tuning values first, as
		// other tables read them while they load (the gear slot count).
		return found.OrderBy(t => t != typeof(MiscParams)).ThenBy(t => t.FullName, StringComparer.Ordinal);
	}

	// The DataManagerCore<P, T> that t derives from, or null.
	static Type CoreType(Type t)
	{
		for (Type b = t.BaseType; b != null; b = b.BaseType)
		{
			if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(DataManagerCore<,>))
			{
				return b;
			}
		}
		return null;
	}

	/// <summary>
	/// Empties every table that was loaded, for a reload of the game.
	/// </summary>
	public void UnloadAll()
	{
		foreach (object manager in mLoaded)
		{
			manager.GetType().GetMethod("Unload").Invoke(manager, null);
		}
		mLoaded.Clear();
		sDoneLoading = false;
	}
}
