using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The rewards of a PVP season's ranking: per rank range (MinRank to MaxRank) the reward IDs.
/// One row a range; rows of one table share its ID.
/// </summary>
public class PVPLeaderboardRewardData : LoadableData
{
	public class Entry
	{
		public int MinRank;
		public int MaxRank;
		public string[] Rewards;
	}

	public List<Entry> Entries { get; private set; }

	public PVPLeaderboardRewardData()
	{
		Entries = new List<Entry>();
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "LeaderboardRewardID", TFUtils.LoadString(dict, "ID", string.Empty));
	}

	public void AddEntry(Dictionary<string, object> dict)
	{
		Entry entry = new Entry();
		entry.MinRank = TFUtils.LoadInt(dict, "MinRank", 1);
		entry.MaxRank = TFUtils.LoadInt(dict, "MaxRank", entry.MinRank);
		entry.Rewards = Array.FindAll(TFUtils.LoadString(dict, "Rewards", string.Empty).Split(','), s => s.Trim().Length > 0);
		Entries.Add(entry);
	}

	/// <summary>
	/// The range that holds the rank, or null.
	/// </summary>
	public Entry GetEntryForRank(int rank)
	{
		return Entries.Find(e => e.MinRank <= rank && rank <= e.MaxRank);
	}
}
