/*
 * Reads PVP leaderboard reward tables from Blueprints/db_PVPLeaderboardRewards.json and groups
 * runs of rows that share a LeaderboardRewardID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class PVPLeaderboardRewardDataManager : DataManager<PVPLeaderboardRewardDataManager, PVPLeaderboardRewardData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_PVPLeaderboardRewards.json");
	}

	/// <summary>
	/// Rows of one LeaderboardRewardID, next to each other, make one table.
	/// </summary>
	protected override void ParseRows(List<object> jlist)
	{
		PVPLeaderboardRewardData current = null;
		foreach (object row in jlist)
		{
			Dictionary<string, object> dict = row as Dictionary<string, object>;
			if (dict == null)
				continue;
			// Only neighbouring rows group: IDs A, A, B, A make three tables, and the last A is a
			// separate database entry. Every row, including the one that starts a table, is also
			// added as an entry.
			if (current == null || current.ID != TFUtils.LoadString(dict, "LeaderboardRewardID", string.Empty))
			{
				current = new PVPLeaderboardRewardData();
				current.Populate(dict);
				AddToDatabase(current, dict, null);
			}
			current.AddEntry(dict);
		}
	}
}
