using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// Base of every blueprint table: one instance per table type, rows kept by ID and in file
	/// order, and the loading state that LoadingManager and DataManager read.
	/// </summary>
	public abstract class DataManagerCore<P, T>
		where P : DataManagerCore<P, T>
		where T : LoadableData
	{
		static P the_instance;

		public static P Instance
		{
			get
			{
				if (the_instance == null)
				{
					the_instance = (P)Activator.CreateInstance(typeof(P), true);
				}
				return the_instance;
			}
		}

		public static bool HasInstance
		{
			get
			{
				return the_instance != null;
			}
		}

		protected Dictionary<string, T> Database = new Dictionary<string, T>();
		protected List<T> DatabaseArray = new List<T>();

		// Tables that must be loaded before this one, e.g. for lookups in PostLoad.
		List<object> dependencies = new List<object>();

		string filePath;

		public float loadProgress;
		public bool IsLoaded;
		protected bool doneLoadingAndParsingJsonData;
		protected bool donePostLoad;
		protected Exception ex;
		protected object threadLock;

		/// <summary>
		/// The blueprint path relative to the data folder, e.g. Blueprints/db_Tips.json.
		/// </summary>
		public string FilePath
		{
			get
			{
				if (filePath == null)
				{
					filePath = BuildFilePath();
				}
				return filePath;
			}
		}

		protected abstract string BuildFilePath();

		public abstract IEnumerator Load();

		public abstract IEnumerator LoadLocalJson();

		protected bool ExceptionThrown
		{
			get
			{
				lock (Lock)
				{
					return ex != null;
				}
			}
		}

		object Lock
		{
			get
			{
				if (threadLock == null)
				{
					threadLock = new object();
				}
				return threadLock;
			}
		}

		public List<object> Dependencies
		{
			get
			{
				return dependencies;
			}
		}

		protected void AddDependency(object manager)
		{
			if (manager != null && manager != this && !dependencies.Contains(manager))
			{
				dependencies.Add(manager);
			}
		}

		/// <summary>
		/// With allowNull false an unknown id is logged; either way null is returned for it.
		/// </summary>
		public T GetData(string id, bool allowNull = false)
		{
			T data = null;
			if (id != null && Database.TryGetValue(id, out data))
			{
				return data;
			}
			if (!allowNull)
			{
				Debug.LogWarning(GetType().Name + ": no row " + id);
			}
			return null;
		}

		public List<T> GetDatabase()
		{
			return DatabaseArray;
		}

		/// <summary>
		/// The first row in file order that matches; null when none does.
		/// </summary>
		public T Find(Predicate<T> match)
		{
			return DatabaseArray.Find(match);
		}

		public int GetDataCount()
		{
			return DatabaseArray.Count;
		}

		/// <summary>
		/// The row at a position in file order; null outside the table.
		/// </summary>
		public T GetData(int index)
		{
			return index >= 0 && index < DatabaseArray.Count ? DatabaseArray[index] : null;
		}

		/// <summary>
		/// Files a row under its ID (a repeated ID replaces the earlier row in the lookup) and hands
		/// it with its columns to OnDataAdded.
		/// </summary>
		protected void AddToDatabase(T data, Dictionary<string, object> dict = null, string key = null)
		{
			string id = key ?? data.ID ?? string.Empty;
			Database[id] = data;
			DatabaseArray.Add(data);
			OnDataAdded(data, dict);
		}

		protected virtual void OnDataAdded(T data, Dictionary<string, object> dict)
		{
		}

		/// <summary>
		/// One row a dictionary; each row becomes a T through Populate.
		/// </summary>
		protected virtual void ParseRows(List<object> jlist)
		{
			foreach (object row in jlist)
			{
				Dictionary<string, object> dict = row as Dictionary<string, object>;
				if (dict == null)
				{
					continue;
				}
				T data = (T)Activator.CreateInstance(typeof(T), true);
				data.Populate(dict);
				AddToDatabase(data, dict, null);
			}
		}

		protected virtual void PostLoad()
		{
		}

		public virtual void Unload()
		{
			Database.Clear();
			DatabaseArray.Clear();
			IsLoaded = false;
			doneLoadingAndParsingJsonData = false;
			donePostLoad = false;
			loadProgress = 0f;
		}

		/// <summary>
		/// Reads (unless the text is given) and parses the file; an error is kept in ex for the
		/// main thread to rethrow.
		/// </summary>
		protected void LoadAndParseJsonDataThread(string path, string jsonText = null)
		{
			try
			{
				string text = jsonText ?? File.ReadAllText(path);
				List<object> rows = MiniJSON.Json.Deserialize(text) as List<object>;
				if (rows == null)
				{
					throw new InvalidDataException("not a list of rows: " + path);
				}
				ParseRows(rows);
				lock (Lock)
				{
					doneLoadingAndParsingJsonData = true;
				}
			}
			catch (Exception e)
			{
				lock (Lock)
				{
					ex = e;
				}
			}
		}

		protected void PostLoadThread()
		{
			try
			{
				PostLoad();
				lock (Lock)
				{
					donePostLoad = true;
				}
			}
			catch (Exception e)
			{
				lock (Lock)
				{
					ex = e;
				}
			}
		}

		protected void CheckAndThrowExeptions()
		{
			Exception e;
			lock (Lock)
			{
				e = ex;
				ex = null;
			}
			if (e != null)
			{
				throw new Exception(GetType().Name + " failed to load " + FilePath, e);
			}
		}
	}
}
