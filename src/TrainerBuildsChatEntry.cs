using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A member's superstar build shared to the faction chat.
/// </summary>
public class TrainerBuildsChatEntry : ChatEntryInfo
{
	public string SSID = string.Empty;

	protected override void Write(Dictionary<string, object> dict)
	{
		dict["ss_id"] = SSID;
	}

	protected override void Read(Dictionary<string, object> dict)
	{
		SSID = TFUtils.LoadString(dict, "ss_id", string.Empty);
	}
}
