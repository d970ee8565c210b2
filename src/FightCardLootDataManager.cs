/*
 * Points the data manager base at Blueprints/db_FightCardLoot.json for fight card loot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class FightCardLootDataManager : DataManager<FightCardLootDataManager, FightCardLootData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_FightCardLoot.json");
	}
}
