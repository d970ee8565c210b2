using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One prize tier of a feud leaderboard: the best rank it starts at, the trophy it gives and the
/// rewards paid at the end of the season. A tier runs up to the next tier's minimum rank.
/// </summary>
public class FactionFeudLeaderboardTierData
{
	public int minimumRank;
	public string trophyReward;
	public RewardEntry[] seasonEndRewards;

	/// <summary>
	/// Reads one row; "SeasonEndRewards" is a list like "Gold:100,Token:2".
	/// </summary>
	public FactionFeudLeaderboardTierData(LoadableData parent, Dictionary<string, object> dict)
	{
		minimumRank = TFUtils.LoadInt(dict, "MinimumRank", 1);
		trophyReward = TFUtils.LoadString(dict, "TrophyReward", string.Empty);
		List<RewardEntry> rewards = new List<RewardEntry>();
		foreach (string text in TFUtils.LoadString(dict, "SeasonEndRewards", string.Empty).Split(','))
		{
			if (string.IsNullOrEmpty(text))
				continue;
			string[] parts = text.Split(':');
			int count = 1;
			if (parts.Length > 1)
				int.TryParse(parts[1], out count);
			RewardEntry reward = parent.CreateRewardEntry(parts[0], count, 0, -1, PosterUsageType.None, 0, false);
			if (reward != null)
				rewards.Add(reward);
		}
		seasonEndRewards = rewards.ToArray();
	}
}
