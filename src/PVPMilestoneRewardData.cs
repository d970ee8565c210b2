using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The milestones of a PVP season: the points each needs and its reward ID, lowest first. One
/// row a milestone; rows of one table share its ID.
/// </summary>
public class PVPMilestoneRewardData : LoadableData
{
	public class Entry
	{
		public int Points;
		public string Reward;
	}

	public List<Entry> Entries { get; private set; }

	public PVPMilestoneRewardData()
	{
		Entries = new List<Entry>();
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "MilestoneRewardID", TFUtils.LoadString(dict, "ID", string.Empty));
	}

	public void AddEntry(Dictionary<string, object> dict)
	{
		Entry entry = new Entry();
		entry.Points = TFUtils.LoadInt(dict, "Points", 0);
		entry.Reward = TFUtils.LoadString(dict, "Reward", string.Empty);
		Entries.Add(entry);
		Entries.Sort((a, b) => a.Points.CompareTo(b.Points));
	}

	/// <summary>
	/// The first milestone above the points, or null when all are reached.
	/// </summary>
	public Entry GetNextEntry(int points)
	{
		return Entries.Find(e => e.Points > points);
	}
}
