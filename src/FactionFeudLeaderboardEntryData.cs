using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One faction's row on the feud leaderboard as the server sends it. playerRank is the rank of the
/// player's own faction on the same board, so a tile can mark it.
/// </summary>
public class FactionFeudLeaderboardEntryData
{
	public string ID;
	public string name;
	public string logo;
	public int level;
	public int membercount;
	public int score;
	public int rank;
	public int playerRank = -1;

	public FactionFeudLeaderboardEntryData(Dictionary<string, object> dict, int rank)
	{
		ID = TFUtils.LoadString(dict, "alliance_id", string.Empty);
		name = TFUtils.LoadString(dict, "name", string.Empty);
		logo = TFUtils.LoadString(dict, "logo", string.Empty);
		level = TFUtils.LoadInt(dict, "level", 0);
		membercount = TFUtils.LoadInt(dict, "member_count", 0);
		score = TFUtils.LoadInt(dict, "score", 0);
		this.rank = TFUtils.LoadInt(dict, "rank", rank);
	}
}
