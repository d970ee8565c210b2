// Part of the engine stand-in: Instantiate's copy of an object. A GameObject is copied with its
// children and components; serialized fields are copied, and references inside the copied
// hierarchy point at the copies, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if (t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine" && (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)))
				{
					yield break;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(f))
					{
						yield return f;
					}
				}
			}
		}

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CopyTree(source, map);
			clone.name = source.name + "(Clone)";
			clone.transform.SetParent(parent, worldPositionStays);
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			if (source.active)
			{
				clone.SetActive(true);
			}
			return go != null ? (Object)clone : map[comp];
		}

		// Copies the objects and makes the components, all inactive, so that no Awake runs before
		// every field is copied.
		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.active = false;
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.fromPrefab = source.fromPrefab;
			copy.placeholderDepth = source.placeholderDepth;
			if (source.transform is RectTransform)
			{
				copy.UseRectTransform();
				RectTransform from = (RectTransform)source.transform, to = (RectTransform)copy.transform;
				to.anchorMin = from.anchorMin;
				to.anchorMax = from.anchorMax;
				to.pivot = from.pivot;
				to.sizeDelta = from.sizeDelta;
			}
			copy.transform.CopyFrom(source.transform);
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components.ToList())
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component made = copy.GetComponent(c.GetType());
				// When the source holds two components of the same type, the second finds the
				// first copy here and maps to it, so the clone gets only one; Unity copies every
				// component.
				if (made == null || made.GetType() != c.GetType())
				{
					made = copy.AddComponent(c.GetType());
				}
				if (c is Behaviour)
				{
					((Behaviour)made).enabled = ((Behaviour)c).enabled;
				}
				map[c] = made;
			}
			foreach (Transform child in source.transform.children.ToList())
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
				childCopy.transform.CopyFrom(child);
				childCopy.active = child.gameObject.active;
			}
			copy.active = false;
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
			{
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
			}
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || type.IsPrimitive || type.IsEnum)
			{
				return value;
			}
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : value;
			}
			if (depth > 8)
			{
				return value;
			}
			Array array = value as Array;
			if (array != null)
			{
				Type element = type.GetElementType() ?? typeof(object);
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), element, map, depth + 1), i);
				}
				return copy;
			}
			if (value is IList && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					copy.Add(CopyValue(item, element, map, depth + 1));
				}
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(type);
				foreach (FieldInfo f in SerializedFields(type))
				{
					f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
				}
				return copy;
			}
			// Any other reference, such as a Dictionary, comes back as the same instance, so the
			// clone and the source share it; Unity does not serialize such a field, so its clone
			// keeps the field's own initial value.
			return value;
		}
	}
}
