/*
 * Points the data manager base at Blueprints/db_PVPLeaderboards.json for the PVP leagues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class PVPLeaderboardDataManager : DataManager<PVPLeaderboardDataManager, PVPLeaderboardData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_PVPLeaderboards.json");
	}
}
