// Part of the engine stand-in: with no scene or prefab files, a component made from a prefab gets a
// blank placeholder in each serialized field that nothing set, so that screens open: an empty
// string, array or list, a new serializable object (its fields filled alike), a child object for a GameObject or a component
// (but a singleton, whose instance it would take), a blank asset for a sprite, clip or material,
// three levels deep at most. The prefab table in data/prefabs.txt gives what a blank can't.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public static class Placeholders
	{
		const int MaxDepth = 3;

		internal static void FillFields(Component c)
		{
			GameObject go = c.gameObject;
			if (!go.fromPrefab || c is Transform)
			{
				return;
			}
			foreach (FieldInfo f in Cloner.SerializedFields(c.GetType()))
			{
				if (ReferenceEquals(f.GetValue(c), null))
				{
					object value = Make(f.FieldType, f.Name, go);
					if (value != null)
					{
						f.SetValue(c, value);
					}
				}
			}
		}

		static object Make(Type type, string name, GameObject owner)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType && !type.IsAbstract)
			{
				return Activator.CreateInstance(type);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				{
					if (owner.placeholderDepth >= MaxDepth || type.IsAbstract || (type != typeof(GameObject) && !IsPlaceable(type)))
					{
						return null;
					}
					GameObject child = new GameObject(name);
					child.fromPrefab = true;
					child.placeholderDepth = owner.placeholderDepth + 1;
					child.transform.SetParent(owner.transform, false);
					if (type == typeof(GameObject))
					{
						return child;
					}
					return typeof(Transform).IsAssignableFrom(type) ? (object)(type == typeof(RectTransform) ? child.AddComponent<RectTransform>() : child.transform) : child.AddComponent(type);
				}
				// A bundle manifest comes only from a loaded bundle; code waits for it while the field is null.
				return type == typeof(AssetBundleManifest) ? null : Asset(type, name);
			}
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
			{
				// Its own serialized fields get blanks too (the owner's object holds their children).
				object made = Activator.CreateInstance(type);
				foreach (FieldInfo f in Cloner.SerializedFields(type))
				{
					if (f.FieldType != type && ReferenceEquals(f.GetValue(made), null))
					{
						f.SetValue(made, Make(f.FieldType, f.Name, owner));
					}
				}
				return made;
			}
			return null;
		}

		// Any component but a singleton, which would take the instance's place.
		static bool IsPlaceable(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (t.Name.Contains("Singleton"))
				{
					return false;
				}
			}
			return true;
		}

		// A blank asset of the asked type (a sprite, clip, material and so on), or null for a type that can't be made.
		internal static Object Asset(Type type, string name)
		{
			if (type.IsAbstract || type == typeof(Object) || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
			{
				return null;
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}
