/*
 * Points the data manager base at Blueprints/db_FightCardSlotTemplates.json for the fight card
 * slot templates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class FightCardSlotTemplateDataManager : DataManager<FightCardSlotTemplateDataManager, FightCardSlotTemplateData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_FightCardSlotTemplates.json");
	}
}
