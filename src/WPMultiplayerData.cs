using System.Collections.Generic;
using MisaFen;

/// <summary>
/// The player's PvP setup: the superstars that defend when others attack. The server keeps a copy
/// (with the player's name and their power), sent again whenever one of them changes.
/// </summary>
public class WPMultiplayerData
{
	public const int DEFENSIVE_TEAM_SIZE = 5;

	// Unique ids of the defending superstars in slot order; an empty id is an empty slot.
	private List<string> mDefensiveTeamIDs = new List<string>();

	public void LoadFromDict(Dictionary<string, object> dict)
	{
		mDefensiveTeamIDs.Clear();
		List<string> ids = dict == null ? null : TFUtils.LoadList<string>(dict, "DefensiveTeam");
		if (ids != null)
		{
			mDefensiveTeamIDs.AddRange(ids);
		}
	}

	/// <summary>
	/// The defending superstars of the player's roster, null for a slot whose superstar is gone.
	/// </summary>
	public List<WrestlerItem> GetDefensiveTeam()
	{
		List<WrestlerItem> team = new List<WrestlerItem>();
		foreach (string id in mDefensiveTeamIDs)
		{
			team.Add(PlayerInfoScript.Instance.SaveData.ResourcesData.Wrestlers.Find(w => w != null && w.UniqueId == id));
		}
		return team;
	}

	public void SetDefensiveTeam(List<WrestlerItem> team, bool allowServerUpdate)
	{
		mDefensiveTeamIDs.Clear();
		foreach (WrestlerItem wrestler in team)
		{
			mDefensiveTeamIDs.Add(wrestler == null ? string.Empty : wrestler.UniqueId);
		}
		if (allowServerUpdate)
		{
			SendPvPData();
		}
	}

	public int TotalTalentOfDefensiveSS
	{
		get
		{
			int talent = 0;
			foreach (WrestlerItem wrestler in GetDefensiveTeam())
			{
				if (wrestler != null)
				{
					talent += wrestler.Talent;
				}
			}
			return talent;
		}
	}

	/// <summary>
	/// Sends the defense again when changed is null or empty (a general refresh) or names one of
	/// its superstars.
	/// </summary>
	public void UpdatePvPData(WrestlerItem[] changed)
	{
		if (changed != null && changed.Length > 0 && !System.Array.Exists(changed, w => w != null && mDefensiveTeamIDs.Contains(w.UniqueId)))
		{
			return;
		}
		SendPvPData();
	}

	/// <summary>
	/// Nothing is sent before the player has a PvP name or a defense.
	/// </summary>
	private void SendPvPData()
	{
		string name = PlayerInfoScript.Instance.SaveData.PlayerData.MultiplayerPlayerName;
		if (string.IsNullOrEmpty(name) || mDefensiveTeamIDs.Count == 0)
		{
			return;
		}
		Multiplayer.Multiplayer.SetPVPData(SessionManager.Instance.theSession, name, new List<string>(mDefensiveTeamIDs), TotalTalentOfDefensiveSS, null).Execute();
	}
}
