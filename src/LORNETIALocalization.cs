using System.Globalization;

/// <summary>
/// The game's texts by key in the current language (see Language), and numbers written for the
/// player.
/// </summary>
public class LORNETIALocalization
{
	public static string Get(string key)
	{
		return Language.Get(key);
	}

	// The text for key; defaultText when the language lacks it.
	public static string Get(string key, string defaultText)
	{
		string text = Language.Get(key);
		return text == key ? defaultText : text;
	}

	// 12345 gives "12,345"
	public static string GetFormattedNumber(long number)
	{
		return number.ToString("N0", CultureInfo.InvariantCulture);
	}

	// 1 gives "1st", 12 "12th", 23 "23rd"
	public static string GetOrdinalNumber(int number)
	{
		int lastTwo = number % 100;
		string suffix = "th";
		if (lastTwo < 11 || lastTwo > 13)
		{
			switch (number % 10)
			{
			case 1: suffix = "st"; break;
			case 2: suffix = "nd"; break;
			case 3: suffix = "rd"; break;
			}
		}
		return number + suffix;
	}
}

namespace MisaFen
{
	// Code of the framework names the same texts as MisaFen.LORNETIALocalization.
	public class LORNETIALocalization : global::LORNETIALocalization
	{
	}
}
