using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A member's request for help healing an injured superstar: its heal progress, filled by the
/// members who help, and the time it was asked. It closes when complete or a day after asking.
/// </summary>
public class AllianceHelpChat : ChatEntryInfo
{
	public const int EXPIRE_HOURS = 24;

	public string WrestlerId = string.Empty;
	public int ProgressCurrent;
	public int ProgressMax = 1;
	public List<string> HelperIds = new List<string>();

	public AllianceHelpChat()
	{
		Type = EType.AllianceHelp;
	}

	public bool IsComplete
	{
		get { return ProgressCurrent >= ProgressMax; }
	}

	public bool IsExpired
	{
		get { return TFUtils.ServerTimeUtc >= TimeOfSubmission.AddHours(EXPIRE_HOURS); }
	}

	/// <summary>
	/// Reads the game server's record of a request (UserId, userName, wrestlerId, progressCurrent,
	/// progressMax, timeSubmission in seconds).
	/// </summary>
	public void Deserialize(object data)
	{
		Dictionary<string, object> dict = data as Dictionary<string, object>;
		if (dict == null)
			return;
		UDID = TFUtils.LoadString(dict, "UserId", UDID);
		UserName = TFUtils.LoadString(dict, "userName", UserName);
		WrestlerId = TFUtils.LoadString(dict, "wrestlerId", WrestlerId);
		ProgressCurrent = TFUtils.LoadInt(dict, "progressCurrent", ProgressCurrent);
		ProgressMax = Math.Max(1, TFUtils.LoadInt(dict, "progressMax", ProgressMax));
		if (dict.ContainsKey("timeSubmission"))
			TimeOfSubmission = DateTimeOffset.FromUnixTimeSeconds(TFUtils.LoadLong(dict, "timeSubmission")).UtcDateTime;
	}

	/// <summary>
	/// Takes in a heal made on this request.
	/// </summary>
	public void Apply(AllianceHelpUpdate update)
	{
		ProgressCurrent = update.ProgressCurrent;
		ProgressMax = Math.Max(1, update.ProgressMax);
		if (!string.IsNullOrEmpty(update.HelperId) && !HelperIds.Contains(update.HelperId))
			HelperIds.Add(update.HelperId);
	}

	protected override void Write(Dictionary<string, object> dict)
	{
		dict["wrestler_id"] = WrestlerId;
		dict["progress"] = ProgressCurrent;
		dict["progress_max"] = ProgressMax;
	}

	protected override void Read(Dictionary<string, object> dict)
	{
		WrestlerId = TFUtils.LoadString(dict, "wrestler_id", string.Empty);
		ProgressCurrent = TFUtils.LoadInt(dict, "progress", 0);
		ProgressMax = Math.Max(1, TFUtils.LoadInt(dict, "progress_max", 1));
	}
}
