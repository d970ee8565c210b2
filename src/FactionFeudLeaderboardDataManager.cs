/*
 * Reads the feud leaderboard blueprints and merges rows that share a LeaderboardID into one board,
 * so the database holds one entry per ID instead of one per row. The trophy manager is registered
 * as a dependency.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

/// <summary>
/// The feud leaderboards. Each row is one tier; rows with the same LeaderboardID make one board.
/// </summary>
public class FactionFeudLeaderboardDataManager : DataManager<FactionFeudLeaderboardDataManager, FactionFeudLeaderboardData>
{
	public FactionFeudLeaderboardDataManager()
	{
		AddDependency(FactionFeudTrophyDataManager.Instance);
	}

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_FactionWarLeaderboards.json");
	}

	protected override void ParseRows(List<object> jlist)
	{
		Dictionary<string, FactionFeudLeaderboardData> boards = new Dictionary<string, FactionFeudLeaderboardData>();
		foreach (object row in jlist)
		{
			Dictionary<string, object> dict = (Dictionary<string, object>)row;
			string id = TFUtils.LoadString(dict, "LeaderboardID", string.Empty);
			FactionFeudLeaderboardData board;
			// The first row of an ID creates the board, populates it and adds it to the database.
			// Later rows with that ID, wherever they are in the file, only add a tier. Rows with
			// no ID group under the empty string.
			if (boards.TryGetValue(id, out board))
			{
				board.AddTier(dict);
				continue;
			}
			board = new FactionFeudLeaderboardData();
			board.Populate(dict);
			boards.Add(id, board);
			AddToDatabase(board, dict, null);
		}
	}
}
