/*
 * Builds one case-insensitive regular expression from all filtered words the first time it is
 * needed, and caches it until Unload. Both public methods return early for empty text or when no
 * word is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using MisaFen;
using UnityEngine;

/// <summary>
/// The filtered words, matched as whole words whatever their case.
/// </summary>
public class ProfanityFilterDataManager : DataManager<ProfanityFilterDataManager, ProfanityFilterData>
{
	private Regex pattern;

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_ProfanityFilter.json");
	}

	private Regex Pattern
	{
		get
		{
			if (pattern == null)
			{
				List<string> words = new List<string>();
				foreach (ProfanityFilterData data in DatabaseArray)
				{
					// Words are escaped, so characters such as "." or "+" match literally. Empty
					// words are skipped, since an empty alternative would match at every word
					// boundary.
					if (data.Word.Length > 0)
						words.Add(Regex.Escape(data.Word));
				}
				// Example: the words "ab" and "cd" give \b(ab|cd)\b, which finds "AB" in "AB!" but
				// not in "abc".
				pattern = words.Count == 0 ? null : new Regex("\\b(" + string.Join("|", words.ToArray()) + ")\\b", RegexOptions.IgnoreCase);
			}
			return pattern;
		}
	}

	public override void Unload()
	{
		base.Unload();
		// Dropping the cached pattern makes the next use rebuild it from the reloaded words.
		pattern = null;
	}

	public bool ContainsProfanity(string text)
	{
		return !string.IsNullOrEmpty(text) && Pattern != null && Pattern.IsMatch(text);
	}

	/// <summary>
	/// Each filtered word replaced by as many asterisks.
	/// </summary>
	public string ReplaceProfanity(string text)
	{
		if (string.IsNullOrEmpty(text) || Pattern == null)
			return text;
		// Example: "AB ok" becomes "** ok".
		return Pattern.Replace(text, m => new string('*', m.Length));
	}
}
