/*
 * Reads RBE segment groups from Blueprints/db_RBESegments.json, with the milestone and leaderboard
 * managers registered as dependencies, and turns each row into one segment entry of its group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class RBESegmentDataManager : DataManager<RBESegmentDataManager, RBESegmentData>
{
	private RBESegmentDataManager()
	{
		AddDependency(RBEMilestoneDataManager.Instance);
		AddDependency(RBELeaderboardDataManager.Instance);
	}

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_RBESegments.json");
	}

	/// <summary>
	/// One row a segment; rows of one RBESegmentGroupID must be next to each other.
	/// </summary>
	protected override void ParseRows(List<object> jlist)
	{
		RBESegmentData current = null;
		foreach (object row in jlist)
		{
			Dictionary<string, object> dict = row as Dictionary<string, object>;
			if (dict == null)
				continue;
			string id = TFUtils.LoadString(dict, "RBESegmentGroupID", string.Empty);
			// Only neighbouring rows group: IDs A, A, B give two groups holding 2 and 1 entries,
			// while A, B, A would give three. A row with no ID groups under the empty string.
			if (current == null || current.ID != id)
			{
				current = new RBESegmentData();
				current.Populate(dict);
				AddToDatabase(current, dict, null);
			}
			current.SegmentEntries.Add(new RBESegmentEntry(dict));
		}
	}
}
