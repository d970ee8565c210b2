using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One chat message: who sent it, its text and kind, and when. Sent over a channel as JSON.
/// </summary>
public class ChatEntryInfo
{
	public enum EType
	{
		Chat,
		Request,
		RequestAccepted,
		RequestRejected,
		RequestRevoked,
		AllianceHelp,
		AllianceHelpUpdate,
		AllianceHelpRemove,
		MileStone_PVE,
		MileStone_FC,
		MileStone_RosterSize,
		TrainerBuilds_v2,
		FactionFeud_Chat,
		FactionFeud_Starting,
		FactionFeud_Started,
		FactionFeud_Ending,
		FactionFeud_Ended,
		FactionFeud_BrawlSummary
	}

	/// <summary>
	/// Whether a message tells of something good or bad for the faction.
	/// </summary>
	public enum PolarityType
	{
		Neutral,
		Positive,
		Negative
	}

	public string UDID = string.Empty;
	public string UserName = string.Empty;
	public string Message = string.Empty;
	public EType Type = EType.Chat;
	public PolarityType Polarity = PolarityType.Neutral;
	public string TeamID = string.Empty;
	public string AllianceId = string.Empty;
	public string TargetAlliance = string.Empty;
	public DateTime TimeOfSubmission;

	public long TimestampSubmissionMS
	{
		get { return new DateTimeOffset(DateTime.SpecifyKind(TimeOfSubmission, DateTimeKind.Utc)).ToUnixTimeMilliseconds(); }
	}

	/// <summary>
	/// Sent by this player.
	/// </summary>
	public bool isUser
	{
		get { return UDID == Singleton<SessionManager>.Instance.PlayerID; }
	}

	public string Serialize()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["udid"] = UDID;
		dict["name"] = UserName;
		dict["msg"] = Message;
		dict["type"] = Type.ToString();
		dict["polarity"] = Polarity.ToString();
		dict["team"] = TeamID;
		dict["alliance_id"] = AllianceId;
		dict["target"] = TargetAlliance;
		dict["time"] = TimestampSubmissionMS;
		Write(dict);
		return MiniJSON.Json.Serialize(dict);
	}

	/// <summary>
	/// Kinds with more to them add their own columns here and read them in Read.
	/// </summary>
	protected virtual void Write(Dictionary<string, object> dict)
	{
	}

	protected virtual void Read(Dictionary<string, object> dict)
	{
	}

	/// <summary>
	/// Reads a message written by Serialize; null when the text is not one.
	/// </summary>
	public static ChatEntryInfo Deserialize(string text)
	{
		Dictionary<string, object> dict = MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;
		if (dict == null)
			return null;
		EType type;
		Enum.TryParse(TFUtils.LoadString(dict, "type", "Chat"), out type);
		ChatEntryInfo entry;
		if (type == EType.MileStone_PVE || type == EType.MileStone_FC || type == EType.MileStone_RosterSize)
			entry = new MileStoneChatEntry();
		else if (type == EType.TrainerBuilds_v2)
			entry = new TrainerBuildsChatEntry();
		else if (type == EType.AllianceHelp)
			entry = new AllianceHelpChat();
		else
			entry = new ChatEntryInfo();
		entry.UDID = TFUtils.LoadString(dict, "udid", string.Empty);
		entry.UserName = TFUtils.LoadString(dict, "name", string.Empty);
		entry.Message = TFUtils.LoadString(dict, "msg", string.Empty);
		entry.Type = type;
		Enum.TryParse(TFUtils.LoadString(dict, "polarity", "Neutral"), out entry.Polarity);
		entry.TeamID = TFUtils.LoadString(dict, "team", string.Empty);
		entry.AllianceId = TFUtils.LoadString(dict, "alliance_id", string.Empty);
		entry.TargetAlliance = TFUtils.LoadString(dict, "target", string.Empty);
		long ms = dict.ContainsKey("time") ? TFUtils.LoadLong(dict, "time") : 0;
		entry.TimeOfSubmission = DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime;
		entry.Read(dict);
		return entry;
	}

	/// <summary>
	/// The text, or a notice in its place when the sender is blocked.
	/// </summary>
	public string GetMessageWithPlayerBlocking()
	{
		if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsUserBlocked(UDID))
			return LORNETIALocalization.Get("!!CHAT_USER_BLOCKED");
		return Message;
	}

	/// <summary>
	/// "now", "5m", "3h" or "2d" since the message was sent.
	/// </summary>
	public string GetTimeAgo()
	{
		TimeSpan ago = TFUtils.ServerTimeUtc - TimeOfSubmission;
		if (ago.TotalMinutes < 1)
			return LORNETIALocalization.Get("!!CHAT_NOW");
		if (ago.TotalHours < 1)
			return (int)ago.TotalMinutes + "m";
		if (ago.TotalDays < 1)
			return (int)ago.TotalHours + "h";
		return (int)ago.TotalDays + "d";
	}

	public override bool Equals(object obj)
	{
		ChatEntryInfo other = obj as ChatEntryInfo;
		return other != null && other.UDID == UDID && other.Type == Type && other.TimestampSubmissionMS == TimestampSubmissionMS && other.Message == Message;
	}

	public override int GetHashCode()
	{
		return (UDID + Message).GetHashCode() ^ TimestampSubmissionMS.GetHashCode();
	}
}
