using System;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// Scene singleton: the first Awake registers the instance; Instance finds one in the scene or
	/// makes an object holding the component, kept across scene loads.
	/// NOTE: derive with "T" as your own class, e.g. public class X : Singleton&lt;X&gt;
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T the_instance;

		// set while Instance builds the object, so Awake of the new component does not build another
		static bool creatingInstance;

		public static T Instance
		{
			get
			{
				if (the_instance == null)
				{
					the_instance = (T)FindObjectOfType(typeof(T));
				}
				if (the_instance == null && !creatingInstance && Application.isPlaying)
				{
					creatingInstance = true;
					GameObject go = new GameObject(typeof(T).Name);
					the_instance = go.AddComponent<T>();
					DontDestroyOnLoad(go);
					creatingInstance = false;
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

		protected virtual void Awake()
		{
			// A second copy never replaces the registered instance.
			if (the_instance == null)
			{
				the_instance = this as T;
			}
		}

		protected virtual void OnDestroy()
		{
			Destroy();
		}

		// Gives up the instance slot, so that a later Instance finds or makes a new one.
		protected void Destroy()
		{
			if (the_instance == this)
			{
				the_instance = null;
			}
		}
	}
}
