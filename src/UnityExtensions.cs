using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using MisaFen;

/// <summary>
/// Helpers on engine objects, strings, dates and collections, called as extension methods or
/// through the class.
/// </summary>
public static class UnityExtensions
{
	static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// A copy of prefab under parent, keeping the prefab's local position, rotation and scale.
	/// </summary>
	public static T InstantiateAsChild<T>(this Transform parent, T prefab) where T : UnityEngine.Object
	{
		if (prefab == null)
		{
			Debug.LogError("InstantiateAsChild: no prefab");
			return null;
		}
		T copy = UnityEngine.Object.Instantiate(prefab);
		GameObject go = copy as GameObject ?? (copy is Component ? (copy as Component).gameObject : null);
		if (go != null && parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		return copy;
	}

	public static T InstantiateAsChild<T>(this GameObject parent, T prefab) where T : UnityEngine.Object
	{
		return InstantiateAsChild(parent != null ? parent.transform : null, prefab);
	}

	public static void DestroyAllChildren(this Transform parent)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			GameObject child = parent.GetChild(i).gameObject;
			// Taken off at once, so a refill in the same frame starts from none.
			child.transform.SetParent(null, false);
			UnityEngine.Object.Destroy(child);
		}
	}

	/// <summary>
	/// The first object named name under root, searched depth first; null when none.
	/// </summary>
	public static GameObject FindInChildren(this GameObject root, string name)
	{
		foreach (Transform child in root.transform)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
			GameObject found = FindInChildren(child.gameObject, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static void ChangeLayer(this GameObject root, int layer)
	{
		LORNETIAUtils.SetLayerRecursive(root, layer);
	}

	public static void SetLocalPositionX(this Transform t, float x)
	{
		Vector3 p = t.localPosition;
		p.x = x;
		t.localPosition = p;
	}

	public static void SetLocalPositionY(this Transform t, float y)
	{
		Vector3 p = t.localPosition;
		p.y = y;
		t.localPosition = p;
	}

	public static void SetLocalPositionZ(this Transform t, float z)
	{
		Vector3 p = t.localPosition;
		p.z = z;
		t.localPosition = p;
	}

	public static void AddLocalPositionY(this Transform t, float y)
	{
		SetLocalPositionY(t, t.localPosition.y + y);
	}

	public static void SetLocalScaleX(this Transform t, float x)
	{
		Vector3 s = t.localScale;
		s.x = x;
		t.localScale = s;
	}

	public static void SetLocalScaleY(this Transform t, float y)
	{
		Vector3 s = t.localScale;
		s.y = y;
		t.localScale = s;
	}

	public static float GetWidth(this RectTransform t)
	{
		return t.rect.width;
	}

	public static float GetHeight(this RectTransform t)
	{
		return t.rect.height;
	}

	public static Vector2 GetSize(this RectTransform t)
	{
		return new Vector2(t.rect.width, t.rect.height);
	}

	public static void SetSize(this RectTransform t, Vector2 size)
	{
		t.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
		t.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
	}

	public static void SetWidth(this RectTransform t, float width)
	{
		t.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
	}

	public static void SetHeight(this RectTransform t, float height)
	{
		t.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
	}

	public static void SetAlpha(this CanvasGroup group, float alpha)
	{
		group.alpha = Mathf.Clamp01(alpha);
	}

	/// <summary>
	/// Seconds since 1970-01-01 UTC; a local time is taken to UTC first.
	/// </summary>
	public static uint UnixTimestamp(this DateTime time)
	{
		double seconds = (time.ToUniversalTime() - UnixEpoch).TotalSeconds;
		return seconds <= 0 ? 0u : (uint)seconds;
	}

	public static int GetIntValue(this string text)
	{
		return TFUtils.GetIntValue(text);
	}

	/// <summary>
	/// "r,g,b" or "r,g,b,a" with 0-255 parts, or "#RRGGBB[AA]"; white when it does not parse.
	/// </summary>
	public static Color ColorFromLORNETIAString(this string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Color.white;
		}
		text = text.Trim();
		float[] c = { 255f, 255f, 255f, 255f };
		if (text.StartsWith("#"))
		{
			for (int i = 0; i < 4 && 1 + i * 2 + 2 <= text.Length; i++)
			{
				c[i] = int.Parse(text.Substring(1 + i * 2, 2), NumberStyles.HexNumber);
			}
		}
		else
		{
			string[] parts = text.Split(',');
			for (int i = 0; i < parts.Length && i < 4; i++)
			{
				c[i] = TFUtils.GetFloatValue(parts[i].Trim(), 255f);
			}
		}
		return new Color(c[0] / 255f, c[1] / 255f, c[2] / 255f, c[3] / 255f);
	}

	/// <summary>
	/// "RRGGBBAA", as the colour tags of the game's texts take it.
	/// </summary>
	public static string ToHexString(this Color color)
	{
		return Byte(color.r) + Byte(color.g) + Byte(color.b) + Byte(color.a);
	}

	static string Byte(float v)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(v) * 255f).ToString("X2");
	}

	public static List<T> TryLoadList<T>(this Dictionary<string, object> dict, string key)
	{
		return dict.ContainsKey(key) ? TFUtils.LoadList<T>(dict, key) : null;
	}

	public static T Find<T>(this IEnumerable<T> items, Predicate<T> match)
	{
		foreach (T item in items)
		{
			if (match(item))
			{
				return item;
			}
		}
		return default(T);
	}

	public static List<T> FindAll<T>(IEnumerable<T> items, Predicate<T> match)
	{
		List<T> found = new List<T>();
		foreach (T item in items)
		{
			if (match(item))
			{
				found.Add(item);
			}
		}
		return found;
	}

	public static int IndexOf<T>(this IEnumerable<T> items, T value)
	{
		int index = 0;
		foreach (T item in items)
		{
			if (EqualityComparer<T>.Default.Equals(item, value))
			{
				return index;
			}
			index++;
		}
		return -1;
	}

	/// <summary>
	/// current moved toward target by at most step, without passing it.
	/// </summary>
	public static float TickTowards(float current, float target, float step)
	{
		if (Mathf.Abs(target - current) <= step)
		{
			return target;
		}
		return target > current ? current + step : current - step;
	}
}
