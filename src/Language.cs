using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MisaFen;

/// <summary>
/// The texts of the chosen language. Each row of the localization blueprint is one language: its
/// ID is the language code and its XMLString holds the texts as
/// &lt;texts&gt;&lt;text id="!!KEY"&gt;words&lt;/text&gt;...&lt;/texts&gt;.
/// </summary>
public static class Language
{
	// the player's choice, kept across starts
	public const string LANGUAGE_PREF_KEY = "M2H_lastLanguage";
	const string NAME_KEY = "!!LANGUAGE_NAME";

	static Dictionary<string, string> sTexts = new Dictionary<string, string>();
	static LanguageCode sCurrent = LanguageCode.EN;
	static bool sChosen;

	public static string CurrentLanguageCode
	{
		get
		{
			return CurrentLanguage().ToString();
		}
	}

	public static LanguageCode CurrentLanguage()
	{
		if (!sChosen)
		{
			sChosen = true;
			LanguageCode code;
			if (Enum.TryParse(PlayerPrefs.GetString(LANGUAGE_PREF_KEY, "EN"), out code))
			{
				sCurrent = code;
			}
		}
		return sCurrent;
	}

	/// <summary>
	/// The codes of the languages that the blueprint has, in its order.
	/// </summary>
	public static List<string> GetLanguages()
	{
		List<string> codes = new List<string>();
		foreach (LocalizationData row in LocalizationDataManager.Instance.GetDatabase())
		{
			LanguageCode code;
			if (Enum.TryParse(row.ID, out code))
			{
				codes.Add(row.ID);
			}
		}
		return codes;
	}

	/// <summary>
	/// The language's own name from its texts, else its code.
	/// </summary>
	public static string GetLanguageName(string code)
	{
		string name;
		if (ReadTexts(code).TryGetValue(NAME_KEY, out name))
		{
			return name;
		}
		return code;
	}

	/// <summary>
	/// Chooses the language; its texts are read at once and the choice is kept.
	/// </summary>
	public static void SwitchLanguage(string code)
	{
		LanguageCode parsed;
		if (code == null || !Enum.TryParse(code, out parsed))
		{
			Debug.LogWarning("Unknown language " + code);
			return;
		}
		sChosen = true;
		sCurrent = parsed;
		PlayerPrefs.SetString(LANGUAGE_PREF_KEY, code);
		ReloadLanguage();
	}

	/// <summary>
	/// Reads the current language's texts from the loaded blueprint.
	/// </summary>
	public static void ReloadLanguage()
	{
		sTexts = ReadTexts(CurrentLanguage().ToString());
	}

	/// <summary>
	/// The text for key; the key itself when the language lacks it.
	/// </summary>
	public static string Get(string key)
	{
		string text;
		if (key != null && sTexts.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	// Only languages written in a script that the shipped fonts lack need a font bundle.
	public static bool DoesNeedFontAssetODB()
	{
		LanguageCode code = CurrentLanguage();
		return code == LanguageCode.JA || code == LanguageCode.KO || code == LanguageCode.ZH;
	}

	public static void LoadFontAsset(LanguageCode code)
	{
		Debug.Log("Font for " + code + " from the shipped fonts");
	}

	static Dictionary<string, string> ReadTexts(string code)
	{
		Dictionary<string, string> texts = new Dictionary<string, string>();
		LocalizationData row = LocalizationDataManager.Instance.GetData(code, true);
		if (row == null || string.IsNullOrEmpty(row.XMLString))
		{
			return texts;
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(row.XMLString);
		foreach (XmlNode node in doc.DocumentElement.ChildNodes)
		{
			XmlAttribute id = node.Attributes != null ? node.Attributes["id"] : null;
			if (id != null)
			{
				texts[id.Value] = node.InnerText;
			}
		}
		return texts;
	}
}
