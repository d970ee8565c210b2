using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The global chat of one language: its language code and how many sub-channels share it.
/// </summary>
public class ChatChannelData : LoadableData
{
	public string LanguageCode { get; private set; }
	public int SubChannelCount { get; private set; }

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ChannelID", TFUtils.LoadString(dict, "ID", string.Empty));
		LanguageCode = TFUtils.LoadString(dict, "LanguageCode", string.Empty);
		SubChannelCount = Math.Max(1, TFUtils.LoadInt(dict, "SubChannelCount", 1));
	}
}
