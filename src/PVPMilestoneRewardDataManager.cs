/*
 * Reads PVP milestone reward tables from Blueprints/db_PVPMilestoneRewards.json and groups runs of
 * rows that share a MilestoneRewardID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class PVPMilestoneRewardDataManager : DataManager<PVPMilestoneRewardDataManager, PVPMilestoneRewardData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_PVPMilestoneRewards.json");
	}

	/// <summary>
	/// Rows of one MilestoneRewardID, next to each other, make one table.
	/// </summary>
	protected override void ParseRows(List<object> jlist)
	{
		PVPMilestoneRewardData current = null;
		foreach (object row in jlist)
		{
			Dictionary<string, object> dict = row as Dictionary<string, object>;
			if (dict == null)
				continue;
			// Only neighbouring rows group: IDs A, B, A make three tables. Each row, including the
			// first one of a table, is added through AddEntry.
			if (current == null || current.ID != TFUtils.LoadString(dict, "MilestoneRewardID", string.Empty))
			{
				current = new PVPMilestoneRewardData();
				current.Populate(dict);
				AddToDatabase(current, dict, null);
			}
			current.AddEntry(dict);
		}
	}
}
