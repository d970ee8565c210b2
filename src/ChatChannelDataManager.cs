using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class ChatChannelDataManager : DataManager<ChatChannelDataManager, ChatChannelData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_ChatChannels.json");
	}

	/// <summary>
	/// The channel of the language, else the first row; null for an empty table.
	/// </summary>
	public ChatChannelData GetDataByLanguageCode(string languageCode)
	{
		ChatChannelData data = DatabaseArray.Find(d => string.Equals(d.LanguageCode, languageCode, StringComparison.OrdinalIgnoreCase));
		return data ?? (DatabaseArray.Count > 0 ? DatabaseArray[0] : null);
	}
}
