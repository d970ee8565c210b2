using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A heal made on a member's help request, as the game server reports it: whose request (UserId
/// and its submission time), which superstar, who helped and the progress now.
/// </summary>
public class AllianceHelpUpdate : ChatEntryInfo
{
	public string WrestlerId = string.Empty;
	public string HelperId = string.Empty;
	public int ProgressCurrent;
	public int ProgressMax = 1;

	public AllianceHelpUpdate()
	{
		Type = EType.AllianceHelpUpdate;
	}

	public void Deserialize(Dictionary<string, object> dict)
	{
		UDID = TFUtils.LoadString(dict, "UserId", string.Empty);
		HelperId = TFUtils.LoadString(dict, "helperPlayerId", string.Empty);
		WrestlerId = TFUtils.LoadString(dict, "wrestlerId", string.Empty);
		ProgressCurrent = TFUtils.LoadInt(dict, "progressCurrent", 0);
		ProgressMax = TFUtils.LoadInt(dict, "progressMax", 1);
		TimeOfSubmission = DateTimeOffset.FromUnixTimeSeconds(TFUtils.LoadLong(dict, "timeSubmission")).UtcDateTime;
	}

	/// <summary>
	/// True for an update of the given request: same member, superstar and submission second.
	/// </summary>
	public bool Matches(AllianceHelpChat help)
	{
		return help.UDID == UDID && help.WrestlerId == WrestlerId && Math.Abs((help.TimeOfSubmission - TimeOfSubmission).TotalSeconds) < 1;
	}
}
