using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One member's row on a faction's feud member leaderboard.
/// </summary>
public class FactionFeudLeaderboardMemberEntryData
{
	public string ID;
	public string name;
	public int score;
	public int rank;
}
