using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One player segment of an event: the milestone and leaderboard rewards its players get.
/// </summary>
public class RBESegmentEntry
{
	public string SegmentID;
	public RBEMilestoneData MilestoneReward;
	public RBELeaderboardData LeaderboardReward;

	public RBESegmentEntry(Dictionary<string, object> dict)
	{
		SegmentID = TFUtils.LoadString(dict, "SegmentID", string.Empty);
		MilestoneReward = RBEMilestoneDataManager.Instance.GetData(TFUtils.LoadString(dict, "MilestoneID", string.Empty), true);
		LeaderboardReward = RBELeaderboardDataManager.Instance.GetData(TFUtils.LoadString(dict, "LeaderboardID", string.Empty), true);
	}
}
