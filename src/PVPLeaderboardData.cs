using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A PVP division: its ID (the league ID the tournament gives the player) and its name's
/// localization key.
/// </summary>
public class PVPLeaderboardData : LoadableData
{
	public string LeagueName;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "LeagueID", TFUtils.LoadString(dict, "ID", string.Empty));
		LeagueName = TFUtils.LoadString(dict, "LeagueName", ID);
	}
}
