/*
 * Holds one milestone track's entries in the order added and finds thresholds relative to a point
 * total by scanning them.
 */
using MisaFen;
using System.Collections.Generic;

public class RBEMilestoneData : LoadableData
{
	private List<RBEMilestoneEntry> _Entries = new List<RBEMilestoneEntry>();

	public List<RBEMilestoneEntry> MilestoneEntries
	{
		get
		{
			return _Entries;
		}
	}

	public RBEMilestoneData(string milestoneID)
	{
		ID = milestoneID;
	}

	public override void Populate(Dictionary<string, object> dict)
	{
	}

	public void AddMilestoneEntry(RBEMilestoneEntry entry)
	{
		_Entries.Add(entry);
	}

	/// <summary>
	/// Previous is the last entry strictly below the points, current the last at or below, next the
	/// first strictly above; each is null when none fits. With entries 100, 200, 300 and 200
	/// points: previous 100, current 200, next 300.
	/// </summary>
	public RBEMilestoneEntry GetPreviousMilestoneEntry(int currentPoint)
	{
		for (int i = MilestoneEntries.Count - 1; i >= 0; i--)
		{
			RBEMilestoneEntry milestoneEntries = MilestoneEntries[i];
			if (milestoneEntries.MilestonePoint < currentPoint)
			{
				return milestoneEntries;
			}
		}
		return null;
	}

	public RBEMilestoneEntry GetCurrentMilestoneEntry(int currentPoint)
	{
		for (int i = MilestoneEntries.Count - 1; i >= 0; i--)
		{
			RBEMilestoneEntry milestoneEntries = MilestoneEntries[i];
			if (milestoneEntries.MilestonePoint <= currentPoint)
			{
				return milestoneEntries;
			}
		}
		return null;
	}

	public RBEMilestoneEntry GetNextMilestoneEntry(int currentPoint)
	{
		foreach (RBEMilestoneEntry milestoneEntry in MilestoneEntries)
		{
			if (milestoneEntry.MilestonePoint <= currentPoint)
			{
				continue;
			}
			return milestoneEntry;
		}
		return null;
	}

	/// <summary>
	/// The entry after the next; null when either step finds nothing, as for 200 points above.
	/// </summary>
	public RBEMilestoneEntry GetNextNextMilestoneEntry(int currentPoint)
	{
		RBEMilestoneEntry nextMilestoneEntry = GetNextMilestoneEntry(currentPoint);
		if (nextMilestoneEntry == null)
		{
			return null;
		}
		RBEMilestoneEntry rBEMilestoneEntry = GetNextMilestoneEntry(nextMilestoneEntry.MilestonePoint);
		return rBEMilestoneEntry;
	}
}
