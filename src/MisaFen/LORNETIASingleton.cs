using System;
using UnityEngine;

// base type for a generic singleton type
// NOTE: do NOT derive from LORNETIASingleton except with "T" as your class.
// Wrong : public class GameControl : LORNETIASingleton<OtherClass>
// {...}
// Right : public class GameControl : LORNETIASingleton<GameControl>
// {...}
namespace MisaFen {
/// <summary>
/// Lookups and creation go through the_instance for T, so T must be the deriving class; the first
/// Awake wins and later copies never replace it.
/// </summary>
public class LORNETIASingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	// the instance of this (generic) singleton
	protected static T the_instance;

	protected static bool creatingInstance;
	/// <summary>
	/// This field is only ever read and written through LORNETIASingleton&lt;MonoBehaviour&gt;, so
	/// every singleton type shares one parent object.
	/// </summary>
	public static Transform singletonParent;


	// get the singleton instance. Will automatically
	// create an instance if one does not already exist
	// except for when exiting the scene.
	public static T Instance
	{
		get
		{
			return GetInstance(true);
		}
	}

	protected virtual void Awake()
	{
		// An instance set earlier by CreateInstance or FindInstance is kept; a second object of
		// the same type does not take over.
		if(LORNETIASingleton<T>.the_instance == null ) {
			LORNETIASingleton<T>.the_instance = this as T;
		}
	}

	public virtual void OnDestroy()
	{
		// Only the registered instance clears the slot, so destroying a duplicate leaves the real
		// one in place.
		if(LORNETIASingleton<T>.the_instance == this ) {
			LORNETIASingleton<T>.the_instance = null;
		}
	}

	// find an object of type T in our scene. used
	// by Instance if an instance of ourselves does not yet exist
	// Cannot be used in OnDestory or we ignore any instances under construction
	public static T FindInstance()
	{
		if( LORNETIASingleton<T>.the_instance == null ) {
			LORNETIASingleton<T>.the_instance = (T)GameObject.FindObjectOfType(typeof(T));
		}

		return LORNETIASingleton<T>.the_instance;
	}

	/// <summary>
	/// Every overload ends in CreateInstance, so Instance may find or build an object even from
	/// outside play mode checks.
	/// </summary>
	public static T GetInstance(bool forceCreate=true, Type typeOverride = null, bool moveToParent=true) {
		return CreateInstance(forceCreate, typeOverride, moveToParent);
	}

	public static bool HasInstance
	{
		get
		{
			return LORNETIASingleton<T>.the_instance != null;
		}
	}

	public virtual bool ShouldAutomaticallyCreateInstance()
	{
		return true;
	}

	public static T CreateInstance(bool forceCreate, Type typeOverride = null, bool moveToParent=true ) {
		Type type = typeOverride ?? typeof (T);
		if(LORNETIASingleton<T>.the_instance == null ) {
			// A scene object of the requested type is preferred over loading or building a new
			// one.
			LORNETIASingleton<T>.the_instance = (T)GameObject.FindObjectOfType(type);
		}

		// Outside play mode the method only searches and returns null if nothing is found.
		if(Application.isPlaying && LORNETIASingleton<T>.the_instance == null ) {
			// creatingInstance stops re-entry: if Awake of the new object asks for Instance again,
			// it gets the current value instead of making a second object.
			if( forceCreate && !creatingInstance ) {
				creatingInstance = true;
				GameObject rootObj = null;
				Transform parent = null;
				if(moveToParent) {
					if(LORNETIASingleton<MonoBehaviour>.singletonParent == null) {
						rootObj = new GameObject();
						if(rootObj != null) {
							rootObj.name = "LORNETIASingletonParent";
							DontDestroyOnLoad(rootObj);
							LORNETIASingleton<MonoBehaviour>.singletonParent = rootObj.transform;
						}
					}
					parent = LORNETIASingleton<MonoBehaviour>.singletonParent;
				}

				// A prefab at Resources/LORNETIASingletons/<TypeName> is used when present, so it
				// can carry serialized settings.
				var urlPath = "LORNETIASingletons/" + type.Name;
				var prefab = Resources.Load(urlPath);

				rootObj = prefab as GameObject;

				if(rootObj != null) {
					rootObj = (GameObject)GameObject.Instantiate(rootObj);
					if(rootObj != null) {
						LORNETIASingleton<T>.the_instance = rootObj.GetComponent(type) as T;
						if(LORNETIASingleton<T>.the_instance == null ) {
							// A prefab without the component still works; the component is added
							// to the spawned copy.
							LORNETIASingleton<T>.the_instance = rootObj.AddComponent(type) as T;
						}

						if(LORNETIASingleton<T>.the_instance != null) {
							if(parent != null) {
								rootObj.transform.SetParent(parent);
							}

							// no parent so don't destroy - one for singleton only
							if(rootObj.transform.parent == null) {
								DontDestroyOnLoad( rootObj );
							}
						}
					}
				}

				// Reached when no prefab exists, then a bare object holding just the component is
				// made.
				if(rootObj == null) {
					rootObj = new GameObject();
					if(rootObj != null) {
						LORNETIASingleton<T>.the_instance = rootObj.AddComponent(type) as T;
						if(parent != null)
							rootObj.transform.SetParent(parent);

						rootObj.name = "AutomaticallyCreated" + type.ToString();

						// no parent so don't destroy - one for singleton only
						if(rootObj.transform.parent == null) {
							// Parented objects survive scene loads through the parent, so only
							// root objects need this call.
							DontDestroyOnLoad( rootObj );
						}
					}
				}

				creatingInstance = false;
			}
		}

		return LORNETIASingleton<T>.the_instance;
	}
}
}
