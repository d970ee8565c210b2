// Stand-in for the engine's GameObject: active state, layers, tags and the components that it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		// A prefab from Resources: outside the scene, never active; its copies are filled with placeholders.
		internal bool asset;
		internal bool fromPrefab;
		internal int placeholderDepth;
		internal bool active = true;
		Transform ownTransform;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			ownTransform = new Transform();
			Attach(ownTransform);
			EngineLoop.AddRoot(this);
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, Transform transformToUse)
		{
			this.name = name;
			ownTransform = transformToUse;
			Attach(ownTransform);
			EngineLoop.AddRoot(this);
		}

		void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public Transform transform
		{
			get { return ownTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Scene scene
		{
			// Always the active scene in this stub. In Unity it is the scene that holds the
			// object.
			get { return SceneManager.GetActiveScene(); }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !active || asset)
				{
					return false;
				}
				Transform parent = ownTransform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value || destroyed)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			active = value;
			bool nowActive = activeInHierarchy;
			if (wasActive != nowActive)
			{
				EngineLoop.ActiveChanged(this, nowActive);
			}
		}

		public bool CompareTag(string tagName)
		{
			return tag == tagName;
		}

		// Turns the transform into a RectTransform, as UI components need one.
		internal void UseRectTransform()
		{
			if (ownTransform is RectTransform)
			{
				return;
			}
			RectTransform rect = new RectTransform();
			rect.CopyFrom(ownTransform);
			int index = components.IndexOf(ownTransform);
			rect.owner = this;
			components[index] = rect;
			ownTransform.ReplaceWith(rect);
			ownTransform = rect;
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform))
				{
					UseRectTransform();
				}
				return ownTransform;
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in require.Types)
				{
					if (needed != null && GetComponent(needed) == null)
					{
						AddComponent(needed);
					}
				}
			}
			if (EngineLoop.NeedsRectTransform(componentType))
			{
				UseRectTransform();
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal void RemoveComponent(Component c)
		{
			components.Remove(c);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return GetComponents(typeof(T)).Cast<T>().ToArray();
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return found.ToArray();
		}

		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			found.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform.children.ToList())
			{
				Collect(child.gameObject, type, includeInactive, found);
			}
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			result.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					found.AddRange(t.gameObject.GetComponents<T>());
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// options is ignored, so a message that no component handles passes silently here. Unity
		/// logs an error under RequireReceiver.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (Component c in components.ToList())
			{
				EngineLoop.CallByName(c, methodName, value);
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			SendMessage(methodName, parameter, options);
			foreach (Transform child in transform.children.ToList())
			{
				child.gameObject.BroadcastMessage(methodName, parameter, options);
			}
		}

		// Finds an active object by name, or by a path of names split by '/'.
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
				{
					continue;
				}
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!fromRoot || t.parent == null))
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineLoop.AllGameObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
		}

		internal static GameObject MakeAsset(string name)
		{
			GameObject go = new GameObject(name);
			go.asset = true;
			go.fromPrefab = true;
			EngineLoop.RemoveRoot(go);
			return go;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Only a named empty object here. Unity also adds a mesh filter, a mesh renderer and a
			// matching collider.
			return new GameObject(type.ToString());
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
