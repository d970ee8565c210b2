using System;
using UnityEngine;

/// <summary>
/// One trigger value of a trigger script: its minimum and maximum as the blueprint gives them.
/// A number comes as an int or a float; a colour, modifier, selection rule or affected player
/// comes as its enum value, so the trigger scripts can tell them apart by type.
/// </summary>
public class MinMaxVal
{
	public object MinVal;
	public object MaxVal;

	public MinMaxVal(object minVal, object maxVal)
	{
		MinVal = minVal;
		MaxVal = maxVal;
	}

	/// <summary>
	/// The value between min and max at the growth (0 to 1), rounded to a whole number when both
	/// are whole numbers. An enum value gives its number; a missing max gives the min.
	/// </summary>
	public float GetInterpolatedParamsValue(float growth)
	{
		float min = ToNumber(MinVal);
		float max = MaxVal == null ? min : ToNumber(MaxVal);
		float value = Mathf.Lerp(min, max, Mathf.Clamp01(growth));
		return MinVal is int && (MaxVal == null || MaxVal is int) ? Mathf.Round(value) : value;
	}

	static float ToNumber(object value)
	{
		if (value == null || value is string)
		{
			return 0f;
		}
		if (value is Enum)
		{
			return Convert.ToInt32(value);
		}
		return Convert.ToSingle(value);
	}

	/// <summary>
	/// A blueprint cell as its typed value: whole numbers as int, other numbers as float, enum
	/// names (or "Type.Name") as the enum value; any other text stays text.
	/// </summary>
	public static object Parse(object cell)
	{
		if (cell == null || cell is bool)
		{
			return cell;
		}
		if (cell is long || cell is int)
		{
			return Convert.ToInt32(cell);
		}
		if (cell is double || cell is float)
		{
			float f = Convert.ToSingle(cell);
			return f == Mathf.Floor(f) && !(cell.ToString().Contains(".")) ? (object)(int)f : f;
		}
		string text = cell.ToString().Trim();
		int i;
		float number;
		if (int.TryParse(text, out i))
		{
			return i;
		}
		if (float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
		{
			return number;
		}
		Type[] enumTypes = { typeof(GemType), typeof(GemModifier), typeof(GemSelectionType), typeof(GemModifierData.AffectedPlayer) };
		int dot = text.LastIndexOf('.');
		foreach (Type enumType in enumTypes)
		{
			string name = text;
			if (dot > 0)
			{
				if (text.Substring(0, dot) != enumType.Name)
				{
					continue;
				}
				name = text.Substring(dot + 1);
			}
			if (Enum.IsDefined(enumType, name))
			{
				return Enum.Parse(enumType, name);
			}
		}
		return text;
	}
}
