using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A feud leaderboard: its prize tiers, ordered by minimum rank.
/// </summary>
public class FactionFeudLeaderboardData : LoadableData
{
	public List<FactionFeudLeaderboardTierData> tiers = new List<FactionFeudLeaderboardTierData>();

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "LeaderboardID", string.Empty);
		AddTier(dict);
	}

	/// <summary>
	/// Adds the tier of one more row of this leaderboard, keeping the tiers sorted.
	/// </summary>
	public void AddTier(Dictionary<string, object> dict)
	{
		tiers.Add(new FactionFeudLeaderboardTierData(this, dict));
		tiers.Sort((a, b) => a.minimumRank.CompareTo(b.minimumRank));
	}
}
