using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// Reading typed values out of parsed JSON rows, the server clock, and the shipped data files.
	/// </summary>
	public static class TFUtils
	{
		/// <summary>
		/// Server time minus this machine's time; set when the server reports its clock.
		/// </summary>
		public static TimeSpan serverTimeDiff = TimeSpan.Zero;

		public static DateTime ServerTimeUtc
		{
			get
			{
				return DateTime.UtcNow + serverTimeDiff;
			}
		}

		/// <summary>
		/// A server timestamp in milliseconds since 1970 as a UTC time.
		/// </summary>
		public static DateTime ServerTimestamp(long milliseconds)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds);
		}

		/// <summary>
		/// The next time, after the server's now, that falls on the weekday at hour:minute UTC.
		/// </summary>
		public static DateTime ServerTimeNextDate(DayOfWeek day, int hour, int minute)
		{
			DateTime now = ServerTimeUtc;
			DateTime next = new DateTime(now.Year, now.Month, now.Day, hour, minute, 0, DateTimeKind.Utc);
			next = next.AddDays(((int)day - (int)now.DayOfWeek + 7) % 7);
			if (next <= now)
			{
				next = next.AddDays(7);
			}
			return next;
		}

		public static string LoadString(Dictionary<string, object> dict, string key, string defaultValue = "")
		{
			object value;
			if (dict != null && dict.TryGetValue(key, out value) && value != null)
			{
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}

		/// <summary>
		/// Null when the key is missing.
		/// </summary>
		public static string TryLoadString(Dictionary<string, object> dict, string key)
		{
			return LoadString(dict, key, null);
		}

		/// <summary>
		/// The column for the current language (key_xx) when the row has one, else the plain column.
		/// </summary>
		public static string LoadLocalizedString(Dictionary<string, object> dict, string key, string defaultValue)
		{
			string code = Language.CurrentLanguageCode;
			if (!string.IsNullOrEmpty(code) && dict != null && dict.ContainsKey(key + "_" + code))
			{
				return LoadString(dict, key + "_" + code, defaultValue);
			}
			return LoadString(dict, key, defaultValue);
		}

		public static int LoadInt(Dictionary<string, object> dict, string key, int defaultValue = 0)
		{
			return GetIntValue(LoadString(dict, key, null), defaultValue);
		}

		public static long LoadLong(Dictionary<string, object> dict, string key, long defaultValue = 0)
		{
			long result;
			string text = LoadString(dict, key, null);
			if (text != null && long.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			double d;
			if (text != null && double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
			{
				return (long)d;
			}
			return defaultValue;
		}

		public static float LoadFloat(Dictionary<string, object> dict, string key, float defaultValue = 0f)
		{
			return GetFloatValue(LoadString(dict, key, null), defaultValue);
		}

		public static bool LoadBool(Dictionary<string, object> dict, string key, bool defaultValue = false)
		{
			return GetBoolValue(LoadString(dict, key, null), defaultValue);
		}

		public static Dictionary<string, object> LoadDict(Dictionary<string, object> dict, string key)
		{
			object value;
			if (dict != null && dict.TryGetValue(key, out value))
			{
				return value as Dictionary<string, object>;
			}
			return null;
		}

		/// <summary>
		/// The list under key with the items of type T; null when the key is missing.
		/// </summary>
		public static List<T> LoadList<T>(Dictionary<string, object> dict, string key)
		{
			object value;
			if (dict == null || !dict.TryGetValue(key, out value) || !(value is System.Collections.IEnumerable) || value is string)
			{
				return null;
			}
			List<T> list = new List<T>();
			foreach (object item in (System.Collections.IEnumerable)value)
			{
				if (item is T)
				{
					list.Add((T)item);
				}
			}
			return list;
		}

		public static int GetIntValue(string text, int defaultValue = 0)
		{
			int result;
			if (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			double d;
			if (text != null && double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
			{
				return (int)d;
			}
			return defaultValue;
		}

		public static float GetFloatValue(string text, float defaultValue = 0f)
		{
			float result;
			if (text != null && float.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return defaultValue;
		}

		// "true"/"false" in any case, or a number where anything but 0 is true.
		public static bool GetBoolValue(string text, bool defaultValue = false)
		{
			bool result;
			if (text != null && bool.TryParse(text.Trim(), out result))
			{
				return result;
			}
			double d;
			if (text != null && double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
			{
				return d != 0;
			}
			return defaultValue;
		}

		public static bool IsASCII(string text)
		{
			foreach (char c in text)
			{
				if (c > 127)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The full path of a shipped file under the streaming assets folder.
		/// </summary>
		public static string GetStreamingAssetsFile(string fileName)
		{
			return Path.Combine(Application.streamingAssetsPath, fileName);
		}

		/// <summary>
		/// The text of a shipped JSON file: from the streaming assets folder, else from Resources
		/// (the path without its extension); null when neither has it.
		/// </summary>
		public static string GetJsonFileContent(string path)
		{
			string file = GetStreamingAssetsFile(path);
			if (File.Exists(file))
			{
				return File.ReadAllText(file);
			}
			TextAsset asset = Resources.Load<TextAsset>(Path.ChangeExtension(path, null));
			return asset != null ? asset.text : null;
		}

		public static string DebugListToString(List<object> list)
		{
			return list == null ? "null" : MiniJSON.Json.Serialize(list);
		}
	}
}
