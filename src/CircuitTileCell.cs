/*
 * Holds the data behind one circuit tile in a scrolling list. Star progress is stored in two
 * levels: a difficulty key (the number as a string) maps to a CircuitProgressInfo, and that maps a
 * league ID to its StarProgress. CircuitTileCell builds a CircuitTileInfo the first time one is
 * needed. That info stores, for each difficulty index, the lowest and highest recommended talent
 * score across the league's book. When the league has no book list, it uses only the league
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarProgress
{
	public bool NeverPlayed;

	public bool BossDefeated;

	public int TotalStars;

	public int CurrentStars;
}

public class CircuitProgressInfo
{
	public bool Unlocked;

	public Dictionary<string, StarProgress> Progress;

	public int BookTotalStars;

	public int BookCurrentStars;

	public int NewQuestStackCount;

	public LeagueData League;
}

public class CircuitTileCell : ScrollerDataBase
{
	public bool Book
	{
		get
		{
			// Returns false when no League is assigned.
			return this.League != null && this.League.IsBook;
		}
	}

	public CircuitTileInfo info
	{
		get
		{
			// The info is built on the first read that has a League and is cached after that. It
			// stays null while League is null.
			if (this.mInfo == null && this.League != null)
			{
				this.mInfo = new CircuitTileInfo(this.League);
			}
			return this.mInfo;
		}
	}

	/// <summary>
	/// Example: difficulty 1 and league "L2" looks up ProgressInfo["1"].Progress["L2"]. Either
	/// missing key gives null, but ProgressInfo itself must be non-null.
	/// </summary>
	public StarProgress GetLeagueProgress(int _difficulty, string _leagueID)
	{
		string key = _difficulty.ToString();
		if (!this.ProgressInfo.ContainsKey(key))
		{
			return null;
		}
		CircuitProgressInfo circuitProgressInfo = this.ProgressInfo[key];
		if (circuitProgressInfo.Progress.ContainsKey(_leagueID))
		{
			return circuitProgressInfo.Progress[_leagueID];
		}
		return null;
	}

	public bool Unlocked;

	public bool Complete;

	public StarProgress Progress = new StarProgress();

	public LeagueData League;

	public FightCard FightCard;

	public int TotalNewQuestStackCount;

	public string LeagueNameForUnlock;

	public Dictionary<string, CircuitProgressInfo> ProgressInfo;

	private CircuitTileInfo mInfo;
}

public class CircuitTileInfo
{
	public CircuitTileInfo(LeagueData League)
	{
		List<LeagueData> list = null;
		if (!string.IsNullOrEmpty(League.BookID) && LeagueDataManager.BookDict.ContainsKey(League.BookID))
		{
			list = LeagueDataManager.BookDict[League.BookID];
		}
		// One slot for each difficulty the league defines. A null array gives empty talent arrays.
		int num = (League.QuestsWithDifficulty == null) ? 0 : League.QuestsWithDifficulty.Length;
		this.talentMax = new int[num];
		this.talentMin = new int[num];
		for (int i = 0; i < num; i++)
		{
			// The sentinels start the range empty, so the first contributing league sets both
			// bounds.
			this.talentMin[i] = int.MaxValue;
			this.talentMax[i] = int.MinValue;
			if (list != null)
			{
				bool anyRange = false;
				foreach (LeagueData league in list)
				{
					int minTalent;
					int maxTalent;
					if (this.GetRecommendedTalent(league, i, out minTalent, out maxTalent))
					{
						// Both bounds are fed to Min and Max, which widens the running range.
						// Example: leagues with 300..500 and then 200..400 give min 200 and max
						// 500.
						this.talentMin[i] = Mathf.Min(new int[]
						{
							this.talentMin[i],
							minTalent,
							maxTalent
						});
						this.talentMax[i] = Mathf.Max(new int[]
						{
							this.talentMax[i],
							minTalent,
							maxTalent
						});
						anyRange = true;
					}
				}
				// No book league had quests at this difficulty, so the slot shows 0..0 instead of
				// the sentinels.
				if (!anyRange)
				{
					this.talentMin[i] = (this.talentMax[i] = 0);
				}
			}
			else
			{
				this.GetRecommendedTalent(League, i, out this.talentMin[i], out this.talentMax[i]);
			}
		}
		this.rewards = League.BookFeatureItems;
	}

	/// <summary>
	/// Precondition: difficulty must be a valid index into league.QuestsWithDifficulty. Returns
	/// false and 0..0 when there are no quests there. Otherwise it scans each quest's score for the
	/// bounds.
	/// </summary>
	public bool GetRecommendedTalent(LeagueData league, int difficulty, out int minTalent, out int maxTalent)
	{
		if (league.QuestsWithDifficulty[difficulty] == null || league.QuestsWithDifficulty[difficulty].Count == 0)
		{
			minTalent = (maxTalent = 0);
			return false;
		}
		minTalent = int.MaxValue;
		maxTalent = int.MinValue;
		foreach (QuestData questData in league.QuestsWithDifficulty[difficulty])
		{
			int recommendedTalentScore = questData.GetRecommendedTalentScore(false);
			maxTalent = Mathf.Max(maxTalent, recommendedTalentScore);
			minTalent = Mathf.Min(minTalent, recommendedTalentScore);
		}
		return true;
	}

	public int[] talentMin;

	public int[] talentMax;

	public RewardEntry[] rewards;
}
