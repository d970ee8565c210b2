using System;
using System.Collections.Generic;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// An analytics service (one per outside SDK): on Start it sets up its SDK (Initialize) and
	/// subscribes to the events it reports (Subscribe). Properties it is given are kept by name.
	/// </summary>
	public abstract class LORNETIAAnalyticsService<T> : Singleton<T> where T : MonoBehaviour
	{
		Dictionary<string, object> mProperties = new Dictionary<string, object>();

		public bool IsInitialized { get; private set; }

		protected LORNETIAAnalyticsManager analyticsManager
		{
			get
			{
				return Singleton<LORNETIAAnalyticsManager>.Instance;
			}
		}

		/// <summary>
		/// The service of the given type: the one there is when it is of that type, else one found
		/// in the scene, else a new one.
		/// </summary>
		public static T GetInstance(Type type)
		{
			if (the_instance == null || !type.IsInstanceOfType(the_instance))
			{
				the_instance = (T)FindObjectOfType(type);
				if (the_instance == null)
				{
					GameObject go = new GameObject(type.Name);
					DontDestroyOnLoad(go);
					the_instance = (T)go.AddComponent(type);
				}
			}
			return the_instance;
		}

		/// <summary>
		/// A service lives as long as the app: the one the StartUp scene holds is kept across
		/// scene loads.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			if (the_instance == this)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		protected virtual void Start()
		{
			Initialize();
			Subscribe();
			IsInitialized = true;
		}

		protected abstract void Initialize();

		protected abstract void Subscribe();

		public abstract void TrackEvent(string name, Dictionary<string, object> parameters);

		public virtual void SetProperty(string name, object value)
		{
			mProperties[name] = value;
		}

		public virtual object GetProperty(string name, Type type)
		{
			object value;
			return mProperties.TryGetValue(name, out value) ? value : null;
		}

		public virtual void ClearProperty(string name, Type type)
		{
			mProperties.Remove(name);
		}
	}
}
