/*
 * Points the data manager base at Blueprints/db_FightCardRewards.json for fight card rewards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class FightCardRewardsDataManager : DataManager<FightCardRewardsDataManager, FightCardRewardsData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_FightCardRewards.json");
	}
}
