/*
 * Turns milestone rows into reward entries: RBEBoardEntry parses reward text, and
 * RBEMilestoneEntry reads a row's points and rewards and records its position and numeric ID.
 */
using MisaFen;
using System.Collections.Generic;

public class RBEBoardEntry
{
	private List<RewardEntry> _RewardEntries = new List<RewardEntry>();

	public RBEBoardType BoardType;

	public List<RewardEntry> RewardEntries
	{
		get
		{
			return _RewardEntries;
		}
	}

	public RBEBoardEntry()
	{
	}

	/// <summary>
	/// Text is comma-separated items, each an ID with an optional colon and count, so a:5,b gives a
	/// with 5 and b with 1. An unparsable count becomes 0, and null entries are skipped.
	/// </summary>
	public void AddRewardEntry(LoadableData parent, string str)
	{
		string[] StringArray = str.Split(new char[] { ',' });
		string[] strs = StringArray;
		for (int i = 0; i < (int)strs.Length; i++)
		{
			string rewardText = strs[i];
			string[] strArrays = rewardText.Split(new char[] { ':' });
			int num = 1;
			if ((int)strArrays.Length > 1)
			{
				int.TryParse(strArrays[1], out num);
			}
			string _FilePath = (BoardType == RBEBoardType.Leaderboard ? DataManagerCore<RBELeaderboardDataManager, RBELeaderboardData>.Instance.FilePath : DataManagerCore<RBEMilestoneDataManager, RBEMilestoneData>.Instance.FilePath);
			RewardEntry rewardEntry = parent.CreateRewardEntry(strArrays[0], num, 0, -1, PosterUsageType.None, 0, false);
			if (rewardEntry == null)
			{
				continue;
			}
			_RewardEntries.Add(rewardEntry);
		}
	}
}

public class RBEMilestoneEntry : RBEBoardEntry
{
	private int _MilestoneIndex;

	private int _MilestonePoint;

	private int _MilestoneNumID;

	public int MilestoneIndex
	{
		get
		{
			return _MilestoneIndex;
		}
	}

	public int MilestonePoint
	{
		get
		{
			return _MilestonePoint;
		}
	}

	public int MilestoneNumID
	{
		get
		{
			return _MilestoneNumID;
		}
	}

	/// <summary>
	/// MilestonePoints defaults to 0 when missing; n is the position within its track and nId the
	/// row's numeric ID.
	/// </summary>
	public RBEMilestoneEntry(LoadableData parent, Dictionary<string, object> dict, int n, int nId)
	{
		_MilestoneIndex = n;
		_MilestonePoint = TFUtils.LoadInt(dict, "MilestonePoints", 0);
		_MilestoneNumID = nId;
		string str = TFUtils.LoadString(dict, "MilestoneRewards", string.Empty);
		BoardType = RBEBoardType.Milestone;
		AddRewardEntry(parent, str);
	}
}
