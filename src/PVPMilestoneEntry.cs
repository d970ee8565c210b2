/// <summary>
/// A milestone of the PVP season as the find dialogue links to it: the fame it needs and the
/// reward it gives.
/// </summary>
public class PVPMilestoneEntry
{
	public int FamePointRequired;
	public string RewardID;

	public PVPMilestoneEntry(int famePointRequired, string rewardID)
	{
		FamePointRequired = famePointRequired;
		RewardID = rewardID;
	}
}
