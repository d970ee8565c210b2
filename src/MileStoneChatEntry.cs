using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A faction achievement posted to the faction chat: a PVE boss beaten, a fight card score or a
/// roster size reached. Its message, level and event names are localization keys.
/// </summary>
public class MileStoneChatEntry : ChatEntryInfo
{
	public string SSID = string.Empty;
	public string[] SSIDs = new string[0];
	public string[] SSIDs_Player;
	public int Score;
	public int RosterSize;
	public string TextureName = string.Empty;
	public string LevelName = string.Empty;
	public string EventName = string.Empty;

	protected override void Write(Dictionary<string, object> dict)
	{
		dict["ss_id"] = SSID;
		dict["ss_ids"] = new List<string>(SSIDs);
		if (SSIDs_Player != null)
			dict["player_ss_ids"] = new List<string>(SSIDs_Player);
		dict["score"] = Score;
		dict["roster_size"] = RosterSize;
		dict["texture"] = TextureName;
		dict["level_name"] = LevelName;
		dict["event_name"] = EventName;
	}

	protected override void Read(Dictionary<string, object> dict)
	{
		SSID = TFUtils.LoadString(dict, "ss_id", string.Empty);
		List<string> ids = TFUtils.LoadList<string>(dict, "ss_ids");
		SSIDs = ids == null ? new string[0] : ids.ToArray();
		ids = TFUtils.LoadList<string>(dict, "player_ss_ids");
		SSIDs_Player = ids == null ? null : ids.ToArray();
		Score = TFUtils.LoadInt(dict, "score", 0);
		RosterSize = TFUtils.LoadInt(dict, "roster_size", 0);
		TextureName = TFUtils.LoadString(dict, "texture", string.Empty);
		LevelName = TFUtils.LoadString(dict, "level_name", string.Empty);
		EventName = TFUtils.LoadString(dict, "event_name", string.Empty);
	}
}
