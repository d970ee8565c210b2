// Stand-in for MiniJSON: the Json class the game calls, reading and writing through Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Parses JSON text into Dictionary&lt;string, object&gt; for objects, List&lt;object&gt; for arrays,
		/// long or double for numbers, string, bool, or null. Null, empty or malformed text gives null.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
				{
					// Keep date-like strings as strings and every fraction as a double.
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					return ToPlain(JToken.ReadFrom(reader));
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes dictionaries as objects, lists as arrays, numbers, strings, bools and null as
		/// themselves, and any other value as the string of its ToString.
		/// </summary>
		public static string Serialize(object obj)
		{
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			using (JsonTextWriter writer = new JsonTextWriter(text))
			{
				Write(writer, obj);
			}
			return text.ToString();
		}

		private static object ToPlain(JToken token)
		{
			JObject obj = token as JObject;
			if (obj != null)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JProperty property in obj.Properties())
				{
					dict[property.Name] = ToPlain(property.Value);
				}
				return dict;
			}
			JArray array = token as JArray;
			if (array != null)
			{
				List<object> list = new List<object>();
				foreach (JToken item in array)
				{
					list.Add(ToPlain(item));
				}
				return list;
			}
			object value = ((JValue)token).Value;
			// Integers too big for a long arrive as BigInteger and become doubles.
			if (value is BigInteger)
			{
				return (double)(BigInteger)value;
			}
			return value;
		}

		private static void Write(JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNull();
			}
			else if (value is string || value is decimal || value.GetType().IsPrimitive)
			{
				writer.WriteValue(value);
			}
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)value)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else
			{
				writer.WriteValue(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}
	}
}
