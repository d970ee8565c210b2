/*
 * Loads milestone tracks from a JSON blueprint, building one RBEMilestoneData per run of
 * consecutive rows sharing an RBEMilestoneID and adding each row as an entry.
 */
using MisaFen;
using System;
using System.Collections.Generic;
using System.IO;

public class RBEMilestoneDataManager : DataManager<RBEMilestoneDataManager, RBEMilestoneData>
{
	private static string currentId;

	public RBEMilestoneDataManager()
	{
		currentId = string.Empty;
	}

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_RBEMilestones.json");
	}

	public RBEMilestoneEntry GetMilestoneEntryOfNumberID(int id)
	{
		foreach (RBEMilestoneData databaseArray in base.DatabaseArray)
		{
			foreach (RBEMilestoneEntry milestoneEntry in databaseArray.MilestoneEntries)
			{
				if (milestoneEntry.MilestoneNumID != id)
				{
					continue;
				}
				return milestoneEntry;
			}
		}
		return null;
	}

	/// <summary>
	/// currentId carries the previous row's ID; Count is the 1-based position within the run, so
	/// rows A, A, B give 1, 2, 1. A repeated ID that is not adjacent starts a new track.
	/// </summary>
	protected override void ParseRows(List<object> jlist)
	{
		RBEMilestoneData rBEMilestoneDatum = null;
		int Count = 0;
		foreach (object obj in jlist)
		{
			Dictionary<string, object> mEventID = (Dictionary<string, object>)obj;
			string RBEMilestoneID = TFUtils.LoadString(mEventID, "RBEMilestoneID", string.Empty);
			int milestoneNumID = Convert.ToInt32(TFUtils.LoadString(mEventID, "ID"));
			if (rBEMilestoneDatum == null || RBEMilestoneID != RBEMilestoneDataManager.currentId)
			{
				Count = 1;
				rBEMilestoneDatum = new RBEMilestoneData(RBEMilestoneID);
				AddToDatabase(rBEMilestoneDatum, mEventID);
			}
			else
			{
				Count++;
			}
			RBEMilestoneDataManager.currentId = RBEMilestoneID;
			rBEMilestoneDatum.AddMilestoneEntry(new RBEMilestoneEntry(rBEMilestoneDatum, mEventID, Count, milestoneNumID));
		}
	}
}
