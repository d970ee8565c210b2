/*
 * Reads fight cards from Blueprints/db_FightCards.json, with the league, card reward and slot
 * template managers registered as dependencies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class FightCardDataManager : DataManager<FightCardDataManager, FightCardData>
{
	private FightCardDataManager()
	{
		AddDependency(LeagueDataManager.Instance);
		AddDependency(FightCardRewardsDataManager.Instance);
		AddDependency(FightCardSlotTemplateDataManager.Instance);
	}

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_FightCards.json");
	}
}
