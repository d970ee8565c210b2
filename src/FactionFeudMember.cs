using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One faction member in a feud matchup: the teams of superstars they brought, their war score and
/// which of their teams an opposing member has claimed to attack.
/// </summary>
public class FactionFeudMember
{
	/// <summary>
	/// A claim on one team: the opposing member who attacks it.
	/// </summary>
	public class ClaimData
	{
		public string memberId;
		public string teamId;
		public bool defeated;
	}

	public string ID;
	public string name;
	public string lineupID;
	public bool isPlayer;
	public int warScore;
	public string[] teamIds = new string[0];
	public WrestlerItem[][] wrestlerTeams = new WrestlerItem[0][];

	private ClaimData[] claims = new ClaimData[0];

	/// <summary>
	/// Reads a member as the server sends it: "teams" is a list of { "team_id", "wrestlers",
	/// "claimed_by", "defeated" }, each wrestler a dictionary that WrestlerItem takes.
	/// </summary>
	public FactionFeudMember(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "user_id", string.Empty);
		name = TFUtils.LoadString(dict, "name", string.Empty);
		lineupID = TFUtils.LoadString(dict, "lineup_id", string.Empty);
		warScore = TFUtils.LoadInt(dict, "war_score", 0);
		isPlayer = ID == Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ID;

		List<object> teams = dict.ContainsKey("teams") ? dict["teams"] as List<object> : null;
		int count = teams == null ? 0 : teams.Count;
		teamIds = new string[count];
		wrestlerTeams = new WrestlerItem[count][];
		claims = new ClaimData[count];
		for (int i = 0; i < count; i++)
		{
			Dictionary<string, object> team = (Dictionary<string, object>)teams[i];
			teamIds[i] = TFUtils.LoadString(team, "team_id", string.Empty);
			List<object> wrestlers = team.ContainsKey("wrestlers") ? team["wrestlers"] as List<object> : new List<object>();
			wrestlerTeams[i] = new WrestlerItem[wrestlers.Count];
			for (int w = 0; w < wrestlers.Count; w++)
			{
				wrestlerTeams[i][w] = new WrestlerItem((Dictionary<string, object>)wrestlers[w]);
			}
			string claimedBy = TFUtils.LoadString(team, "claimed_by", string.Empty);
			if (!string.IsNullOrEmpty(claimedBy))
			{
				claims[i] = new ClaimData { memberId = claimedBy, teamId = teamIds[i], defeated = TFUtils.LoadBool(team, "defeated", false) };
			}
		}
	}

	/// <summary>
	/// True when any of this member's teams is claimed.
	/// </summary>
	public bool IsClaimed()
	{
		return Array.Exists(claims, c => c != null);
	}

	public ClaimData GetClaim(int teamIndex)
	{
		return teamIndex >= 0 && teamIndex < claims.Length ? claims[teamIndex] : null;
	}

	/// <summary>
	/// The team of this member that the given opposing member claimed, or null.
	/// </summary>
	public string GetClaimedTeamIdByMemberId(string memberId)
	{
		ClaimData claim = Array.Find(claims, c => c != null && c.memberId == memberId);
		return claim == null ? null : claim.teamId;
	}

	/// <summary>
	/// A team is defeated when its claim says so or all its superstars are injured.
	/// </summary>
	public bool IsDefeated(int teamIndex)
	{
		ClaimData claim = GetClaim(teamIndex);
		if (claim != null && claim.defeated)
			return true;
		foreach (WrestlerItem item in wrestlerTeams[teamIndex])
		{
			if (item != null && !item.CalculateIsInjured())
				return false;
		}
		return true;
	}

	public bool IsDefeated()
	{
		for (int i = 0; i < wrestlerTeams.Length; i++)
		{
			if (!IsDefeated(i))
				return false;
		}
		return true;
	}

	public int GetTotalTalent()
	{
		int total = 0;
		foreach (WrestlerItem item in AllWrestlers())
			total += item.Talent;
		return total;
	}

	public int GetTotalWrestlerCount()
	{
		return AllWrestlers().Count;
	}

	public int GetUninjuredWrestlerCount()
	{
		return AllWrestlers().FindAll(w => !w.CalculateIsInjured()).Count;
	}

	/// <summary>
	/// The superstars below their full health, for healing before the brawl.
	/// </summary>
	public List<WrestlerItem> GetDamagedWrestlers()
	{
		return AllWrestlers().FindAll(w => w.CalculateCurrentHP() < w.HP);
	}

	private List<WrestlerItem> AllWrestlers()
	{
		List<WrestlerItem> list = new List<WrestlerItem>();
		foreach (WrestlerItem[] team in wrestlerTeams)
		{
			foreach (WrestlerItem item in team)
			{
				if (item != null)
					list.Add(item);
			}
		}
		return list;
	}
}
