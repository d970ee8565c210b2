using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class SkinBoostsDataManager : DataManager<SkinBoostsDataManager, SkinBoostsData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_SkinBoosts.json");
	}

	/// <summary>
	/// The bonuses of the group, fewest skins needed first; empty when it has none.
	/// </summary>
	public List<SkinBoostsData> GetBoostsOfGivenBoostGroupID(string boostGroupID)
	{
		List<SkinBoostsData> found = DatabaseArray.FindAll(d => d.BoostGroupID == boostGroupID);
		found.Sort((a, b) => a.SkinCount.CompareTo(b.SkinCount));
		return found;
	}
}
