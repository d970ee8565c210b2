using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class NarrativeScriptDataManager : DataManager<NarrativeScriptDataManager, NarrativeScriptData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_NarrativeScripts.json");
	}

	/// <summary>
	/// The narrative that plays at the moment of the quest, or null.
	/// </summary>
	public NarrativeScriptData GetNarrativeForQuest(string questId, NarrativeType type)
	{
		return DatabaseArray.Find(d => d.Type == type && d.QuestID == questId);
	}
}
