using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One side of a feud brawl as the server reports it: the faction, its members with their claims,
/// its war score and the token boosts it has running.
/// </summary>
public class FactionFeudMatchup
{
	public string teamID;
	public string name;
	public string factionLogo;
	public int factionLevel;
	public int factionWarScore;
	public bool isActive;
	public DateTime startTime;
	public int searchStartTime;
	public FactionFeudMember[] members = new FactionFeudMember[0];

	/// <summary>
	/// Boost ID to its count, applied to this side's fights.
	/// </summary>
	public Dictionary<string, int> activeBoosts = new Dictionary<string, int>();

	/// <summary>
	/// Member ID to the token boost that member used.
	/// </summary>
	public Dictionary<string, string> userIdsToTokenIds = new Dictionary<string, string>();

	public string factionName { get { return name; } }
	public int factionCount { get { return GetMemberCount(); } }

	public FactionFeudMatchup(Dictionary<string, object> dict)
	{
		teamID = TFUtils.LoadString(dict, "team_id", string.Empty);
		name = TFUtils.LoadString(dict, "name", string.Empty);
		factionLogo = TFUtils.LoadString(dict, "logo", string.Empty);
		factionLevel = TFUtils.LoadInt(dict, "level", 0);
		factionWarScore = TFUtils.LoadInt(dict, "war_score", 0);
		isActive = TFUtils.LoadBool(dict, "is_active", false);
		startTime = DateTimeOffset.FromUnixTimeSeconds(dict.ContainsKey("start_time") ? TFUtils.LoadLong(dict, "start_time") : 0).UtcDateTime;
		searchStartTime = TFUtils.LoadInt(dict, "search_start_time", 0);

		List<object> list = dict.ContainsKey("members") ? dict["members"] as List<object> : null;
		if (list != null)
		{
			members = list.ConvertAll(m => new FactionFeudMember((Dictionary<string, object>)m)).ToArray();
		}
		Dictionary<string, object> boosts = TFUtils.LoadDict(dict, "active_boosts");
		if (boosts != null)
		{
			foreach (KeyValuePair<string, object> kv in boosts)
				activeBoosts[kv.Key] = Convert.ToInt32(kv.Value);
		}
		Dictionary<string, object> tokens = TFUtils.LoadDict(dict, "user_tokens");
		if (tokens != null)
		{
			foreach (KeyValuePair<string, object> kv in tokens)
				userIdsToTokenIds[kv.Key] = Convert.ToString(kv.Value);
		}
	}

	public int GetMemberCount()
	{
		return Array.FindAll(members, m => m != null).Length;
	}

	public int GetTotalTalent()
	{
		int total = 0;
		foreach (FactionFeudMember m in members)
		{
			if (m != null)
				total += m.GetTotalTalent();
		}
		return total;
	}

	public FactionFeudMember GetMemberByID(string memberId)
	{
		return Array.Find(members, m => m != null && m.ID == memberId);
	}

	public int GetMemberWarScore(string memberId)
	{
		FactionFeudMember m = GetMemberByID(memberId);
		return m == null ? 0 : m.warScore;
	}

	/// <summary>
	/// The member of this side with a team claimed by the given opposing member, or null.
	/// </summary>
	public FactionFeudMember GetClaimedMemberByMemberId(string memberId)
	{
		return Array.Find(members, m => m != null && m.GetClaimedTeamIdByMemberId(memberId) != null);
	}

	public string GetMemberIDClaimedByMemberID(string memberId)
	{
		FactionFeudMember m = GetClaimedMemberByMemberId(memberId);
		return m == null ? null : m.ID;
	}
}
