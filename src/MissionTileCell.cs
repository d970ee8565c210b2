/// <summary>
/// One daily mission or achievement as its tile shows it: the event, the player's progress on it
/// (null before any), the way to earn its points, and the milestone the tile is about: the lowest
/// one to claim, else the next one to reach, else the last one reached.
/// </summary>
public class MissionTileCell
{
	public RBEEventData Event;
	public RBEUser User;
	public RBEPointMethodData PointMethod;
	public RBEMilestoneEntry MSEntry;

	public MissionTileCell(RBEEventData rbeEvent, RBEUser user)
	{
		Event = rbeEvent;
		User = user;
		PointMethod = rbeEvent.PointMethodGroup != null ? rbeEvent.PointMethodGroup.MethodEntries.Find(m => m != null) : null;
		MSEntry = user != null ? user.GetNextClaimable() : null;
		RBESegmentData segments = rbeEvent.SegmentData;
		if (MSEntry == null && segments != null && segments.SegmentEntries.Count > 0)
		{
			// A player whose segment is not listed takes the first one.
			RBESegmentEntry segment = segments.SegmentEntries.Find(s => user != null && s.SegmentID == user.Segment) ?? segments.SegmentEntries[0];
			if (segment.MilestoneReward != null)
			{
				MSEntry = segment.MilestoneReward.GetNextMilestoneEntry(Score) ?? segment.MilestoneReward.GetPreviousMilestoneEntry(Score);
			}
		}
	}

	public int Score
	{
		get { return User != null ? User.Score : 0; }
	}

	// The points that the milestone needs.
	public int Goal
	{
		get { return MSEntry != null ? MSEntry.MilestonePoint : 0; }
	}

	public bool Claimable
	{
		get { return User != null && User.ClaimableMilestones.Count > 0; }
	}

	// Every milestone reached and claimed.
	public bool Complete
	{
		get { return !Claimable && MSEntry != null && Score >= Goal; }
	}
}
