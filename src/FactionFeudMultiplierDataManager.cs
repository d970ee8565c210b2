using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

/// <summary>
/// The feud's war score multipliers by member talent. Each row is one talent range; rows with the
/// same MultiplierID make one table.
/// </summary>
public class FactionFeudMultiplierDataManager : DataManager<FactionFeudMultiplierDataManager, FactionFeudMultiplierData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_FactionWarMultipliers.json");
	}

	protected override void ParseRows(List<object> jlist)
	{
		foreach (object row in jlist)
		{
			Dictionary<string, object> dict = (Dictionary<string, object>)row;
			string id = TFUtils.LoadString(dict, "MultiplierID", "Default");
			FactionFeudMultiplierData table = GetData(id, true);
			if (table == null)
			{
				table = new FactionFeudMultiplierData(id);
				AddToDatabase(table, dict, id);
			}
			table.AddFactionFeudMultiplier(new FactionFeudMultiplier(dict));
		}
	}

	/// <summary>
	/// The multiplier for a talent in the table of the running feud's scoring, else the first
	/// table; 1 when there is none.
	/// </summary>
	public float GetMultiplier(int talent)
	{
		FactionFeudData feud = Singleton<FactionFeudManager>.Instance.curFactionFeud;
		FactionFeudMultiplierData table = feud == null ? null : GetData(feud.scoringID, true);
		if (table == null && DatabaseArray.Count > 0)
			table = DatabaseArray[0];
		return table == null ? 1f : table.GetMultiplier(talent);
	}
}
