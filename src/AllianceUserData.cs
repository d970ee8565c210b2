using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One member of the player's faction: name, role, level, power and when they were last online.
/// </summary>
public class AllianceUserData
{
	private static readonly string[] ROLES = { "Leader", "CoLeader", "Officer", "Member" };

	public string ID;
	public string Name;
	public string Role;
	public int PlayerLevel;
	public int PlayerPower;
	public int PlayerRankInFaction;
	public DateTime LastOnline;

	public AllianceUserData(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "user_id", string.Empty);
		Name = TFUtils.LoadString(dict, "name", string.Empty);
		Role = TFUtils.LoadString(dict, "role", "Member");
		PlayerLevel = TFUtils.LoadInt(dict, "level", 1);
		PlayerPower = TFUtils.LoadInt(dict, "power", 0);
		PlayerRankInFaction = TFUtils.LoadInt(dict, "rank", 0);
		LastOnline = DateTimeOffset.FromUnixTimeSeconds(dict.ContainsKey("last_online") ? TFUtils.LoadLong(dict, "last_online") : 0).UtcDateTime;
	}

	/// <summary>
	/// The role's rank, 1 for the leader; a lower rank outranks a higher one.
	/// </summary>
	public static int RoleToRank(string role)
	{
		int index = Array.IndexOf(ROLES, role);
		return index < 0 ? ROLES.Length : index + 1;
	}

	public int Rank { get { return RoleToRank(Role); } }

	public string GetRoleName()
	{
		return LORNETIALocalization.Get("!!FACTION_ROLE_" + Role.ToUpper());
	}

	/// <summary>
	/// "5m", "3h" or "2d" since the member was last online.
	/// </summary>
	public string GetLastOnlineText()
	{
		TimeSpan since = TFUtils.ServerTimeUtc - LastOnline;
		if (since.TotalHours < 1)
			return Math.Max(0, (int)since.TotalMinutes) + "m";
		if (since.TotalDays < 1)
			return (int)since.TotalHours + "h";
		return (int)since.TotalDays + "d";
	}
}
