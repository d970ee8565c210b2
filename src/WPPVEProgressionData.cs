using System;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// The player's progress through the PVE quests. Per difficulty it keeps a status entry for each
/// quest the player has opened: {"quest_id", "stars", "persistent_stars", "played", "refresh_time"};
/// stars are -1 until the quest is won, persistent stars are not reset with a fight card.
/// A quest is open when it has an entry, when the quest before it in its league is won, or when it
/// is the first quest of an open league. A league is open when no quest unlocks it (UnlockLeagueID)
/// or that quest is won, and on a harder difficulty only once it is complete on the one below.
/// The server's progress ({"status_list": [[entry, ...] per difficulty], "last_active_quest"})
/// replaces it; a win is recorded here at once by ProcessUnlocks.
/// </summary>
public class WPPVEProgressionData
{
	const string STARS = "stars";
	const string PERSISTENT_STARS = "persistent_stars";
	const string PLAYED = "played";
	const string REFRESH_TIME = "refresh_time";
	const string UNLOCK_BOOK = "unlock_book";
	const string UNLOCK_LEAGUE = "unlock_league";
	// Quests won with this many stars can be simmed.
	const int SIM_STAR_COUNT = 3;
	// The plays of a replay-limited quest come back this long after the first of them.
	const int REPLAY_REFRESH_HOURS = 24;

	public string LastActiveQuest = string.Empty;
	// The quest won in the last PVE battle that was not a fight card.
	public string WonQuestInLastPVEBattle = string.Empty;
	// Set by a win and cleared by a loss: the front end may then ask for a rating.
	public bool RatingRequestTrigger;

	// Per difficulty, quest ID to its status entry.
	Dictionary<string, Dictionary<string, object>>[] mStatusList = NewStatusList();
	// Unlocks still to be shown: feature key ("unlock_league", "clear_character_...") to league ID.
	Dictionary<string, string> mUnlockFeatures = new Dictionary<string, string>();
	// "difficulty:leagueID" to the wrestlers that joined that fight card.
	Dictionary<string, List<string>> mFightCardWrestlers = new Dictionary<string, List<string>>();

	static Dictionary<string, Dictionary<string, object>>[] NewStatusList()
	{
		Dictionary<string, Dictionary<string, object>>[] list = new Dictionary<string, Dictionary<string, object>>[LeagueData.DIFFICULTY_COUNT];
		for (int i = 0; i < list.Length; i++)
		{
			list[i] = new Dictionary<string, Dictionary<string, object>>();
		}
		return list;
	}

	public void LoadFromDict(Dictionary<string, object> dict)
	{
		if (dict == null)
		{
			return;
		}
		mStatusList = NewStatusList();
		List<List<object>> difficulties = TFUtils.LoadList<List<object>>(dict, "status_list");
		for (int d = 0; difficulties != null && d < difficulties.Count && d < mStatusList.Length; d++)
		{
			foreach (object o in difficulties[d])
			{
				Dictionary<string, object> entry = o as Dictionary<string, object>;
				if (entry != null)
				{
					mStatusList[d][TFUtils.LoadString(entry, "quest_id")] = entry;
				}
			}
		}
		LastActiveQuest = TFUtils.LoadString(dict, "last_active_quest", LastActiveQuest);
	}

	/// <summary>
	/// Asks the server for the progress; its answer replaces this one, then callback runs.
	/// </summary>
	public void RefreshPVEProgress(MessageCallback callback)
	{
		Multiplayer.Multiplayer.GetPVEProgress(SessionManager.Instance.theSession, delegate(bool success, Dictionary<string, object> dict)
		{
			if (success)
			{
				LoadFromDict(dict);
			}
			if (callback != null)
			{
				callback(success, dict);
			}
		}).Execute();
	}

	#region Quests

	/// <summary>
	/// The quest's status entry, or null. Spent plays whose refresh time has passed are given back.
	/// </summary>
	public Dictionary<string, object> GetQuestDictInStatusList(int difficulty, QuestData quest)
	{
		return quest == null ? null : Entry(difficulty, quest.ID);
	}

	Dictionary<string, object> Entry(int difficulty, string questId)
	{
		Dictionary<string, object> entry;
		if (difficulty < 0 || difficulty >= mStatusList.Length || !mStatusList[difficulty].TryGetValue(questId, out entry))
		{
			return null;
		}
		DateTime refresh;
		if (entry.ContainsKey(REFRESH_TIME) && DateTime.TryParse(TFUtils.LoadString(entry, REFRESH_TIME), out refresh) && refresh <= TFUtils.ServerTimeUtc)
		{
			entry.Remove(PLAYED);
			entry.Remove(REFRESH_TIME);
		}
		return entry;
	}

	Dictionary<string, object> GetOrAddEntry(int difficulty, string questId)
	{
		Dictionary<string, object> entry = Entry(difficulty, questId);
		if (entry == null && difficulty >= 0 && difficulty < mStatusList.Length)
		{
			entry = new Dictionary<string, object>();
			entry["quest_id"] = questId;
			entry[STARS] = -1;
			mStatusList[difficulty][questId] = entry;
		}
		return entry;
	}

	int StarsOf(int difficulty, string questId)
	{
		return TFUtils.LoadInt(Entry(difficulty, questId), STARS, -1);
	}

	/// <summary>
	/// True when the quest is open; stars is -1 until it is won (and for a closed quest).
	/// </summary>
	public bool GetQuestStarCount(int difficulty, QuestData quest, out int stars)
	{
		return ReadStars(difficulty, quest, STARS, out stars);
	}

	/// <summary>
	/// As GetQuestStarCount, with the stars that a fight card's reset leaves.
	/// </summary>
	public bool GetQuestPersistentStarCount(int difficulty, QuestData quest, out int stars)
	{
		return ReadStars(difficulty, quest, PERSISTENT_STARS, out stars);
	}

	bool ReadStars(int difficulty, QuestData quest, string key, out int stars)
	{
		stars = -1;
		if (quest == null)
		{
			return false;
		}
		Dictionary<string, object> entry = Entry(difficulty, quest.ID);
		if (entry != null)
		{
			stars = TFUtils.LoadInt(entry, key, TFUtils.LoadInt(entry, STARS, -1));
			return true;
		}
		LeagueData league = quest.League;
		if (league == null || !league.HasDifficulty(difficulty))
		{
			return false;
		}
		List<QuestData> quests = league.QuestsWithDifficulty[difficulty];
		int index = quests.FindIndex(q => q.ID == quest.ID);
		if (index == 0)
		{
			return IsLeagueUnlocked(difficulty, league);
		}
		return index > 0 && StarsOf(difficulty, quests[index - 1].ID) > 0;
	}

	/// <summary>
	/// Sets the quest's stars (-1 for opened but not won).
	/// </summary>
	public void AddQuestToCompList(int difficulty, string questId, int stars, int persistentStars = -1)
	{
		Dictionary<string, object> entry = GetOrAddEntry(difficulty, questId);
		if (entry != null)
		{
			entry[STARS] = stars;
			entry[PERSISTENT_STARS] = Math.Max(stars, persistentStars);
		}
	}

	public void AddQuestToCompList(int difficulty, QuestData quest, int stars, int persistentStars)
	{
		AddQuestToCompList(difficulty, quest.ID, stars, persistentStars);
	}

	/// <summary>
	/// For a replay-limited quest: true, with the plays left and when the spent ones come back
	/// (empty before the first play).
	/// </summary>
	public bool GetLimitedPlayInfo(int difficulty, QuestData quest, out int playCount, out string completeTimeStr)
	{
		playCount = 0;
		completeTimeStr = string.Empty;
		if (quest == null || quest.ReplayLimit <= 0)
		{
			return false;
		}
		Dictionary<string, object> entry = Entry(difficulty, quest.ID);
		playCount = Math.Max(0, quest.ReplayLimit - TFUtils.LoadInt(entry, PLAYED, 0));
		completeTimeStr = TFUtils.LoadString(entry, REFRESH_TIME, string.Empty);
		return true;
	}

	/// <summary>
	/// Records a won quest: its stars, a play of a replay-limited quest, and what the win unlocked
	/// (the league of its UnlockLeagueID, a cleared survivor story) for the screens to show.
	/// </summary>
	public void ProcessUnlocks(int difficulty, QuestData quest, int stars)
	{
		if (quest == null)
		{
			return;
		}
		mUnlockFeatures.Remove(UNLOCK_BOOK);
		mUnlockFeatures.Remove(UNLOCK_LEAGUE);
		bool wasWon = StarsOf(difficulty, quest.ID) > 0;
		bool wasComplete = IsLeagueComplete(difficulty, quest.League);
		Dictionary<string, object> entry = GetOrAddEntry(difficulty, quest.ID);
		if (entry == null)
		{
			return;
		}
		entry[STARS] = Math.Max(TFUtils.LoadInt(entry, STARS, -1), stars);
		entry[PERSISTENT_STARS] = Math.Max(TFUtils.LoadInt(entry, PERSISTENT_STARS, -1), stars);
		if (quest.ReplayLimit > 0)
		{
			entry[PLAYED] = TFUtils.LoadInt(entry, PLAYED, 0) + 1;
			if (!entry.ContainsKey(REFRESH_TIME))
			{
				entry[REFRESH_TIME] = TFUtils.ServerTimeUtc.AddHours(REPLAY_REFRESH_HOURS).ToString("yyyy-MM-dd HH:mm:ss");
			}
		}
		if (stars <= 0)
		{
			return;
		}
		if (!wasComplete && quest.League != null && quest.League.QuestLine == QuestLineEnum.Character && IsLeagueComplete(difficulty, quest.League))
		{
			mUnlockFeatures["clear_character_survivor_stories_tile"] = quest.League.ID;
			mUnlockFeatures["clear_character_reward_collected"] = quest.League.ID;
		}
		LeagueData unlocked = string.IsNullOrEmpty(quest.UnlockLeagueID) ? null : LeagueDataManager.Instance.GetData(quest.UnlockLeagueID, true);
		if (!wasWon && unlocked != null)
		{
			mUnlockFeatures[UNLOCK_LEAGUE] = unlocked.ID;
			if (unlocked.IsBook && (quest.League == null || unlocked.BookID != quest.League.BookID))
			{
				mUnlockFeatures[UNLOCK_BOOK] = unlocked.ID;
			}
		}
	}

	public bool CanSim(QuestData quest, int difficulty)
	{
		int stars;
		GetQuestPersistentStarCount(difficulty, quest, out stars);
		return stars >= SIM_STAR_COUNT;
	}

	#endregion

	#region Leagues

	public bool IsLeagueUnlocked(int difficulty, LeagueData league)
	{
		if (league == null || !league.HasDifficulty(difficulty))
		{
			return false;
		}
		if (difficulty > 0 && !IsLeagueComplete(difficulty - 1, league))
		{
			return false;
		}
		if (league.QuestsWithDifficulty[difficulty].Exists(q => Entry(difficulty, q.ID) != null))
		{
			return true;
		}
		QuestData key = QuestDataManager.Instance.GetQuestRequiredToUnlockLeague(league.ID);
		return key == null || StarsOf(difficulty, key.ID) > 0;
	}

	public bool LeagueUnlocked(int difficulty, LeagueData league)
	{
		return IsLeagueUnlocked(difficulty, league);
	}

	/// <summary>
	/// Every quest of the league won on the difficulty.
	/// </summary>
	public bool IsLeagueComplete(int difficulty, LeagueData league)
	{
		return league != null && league.HasDifficulty(difficulty) && league.QuestsWithDifficulty[difficulty].TrueForAll(q => StarsOf(difficulty, q.ID) > 0);
	}

	public bool IsLeagueCompleteAllDifficulties(LeagueData league)
	{
		bool any = false;
		for (int d = 0; league != null && d < LeagueData.DIFFICULTY_COUNT; d++)
		{
			if (league.HasDifficulty(d))
			{
				if (!IsLeagueComplete(d, league))
				{
					return false;
				}
				any = true;
			}
		}
		return any;
	}

	/// <summary>
	/// The last open league of the story line, else its first league.
	/// </summary>
	public LeagueData FindFurthestLeague(int difficulty)
	{
		List<LeagueData> leagues = LeagueDataManager.Instance.GetDatabase().FindAll(l => l.QuestLine == LeagueData.QuestLines.Story);
		LeagueData furthest = leagues.Count > 0 ? leagues[0] : null;
		foreach (LeagueData league in leagues)
		{
			if (IsLeagueUnlocked(difficulty, league))
			{
				furthest = league;
			}
		}
		return furthest;
	}

	/// <summary>
	/// The last open quest of the furthest league.
	/// </summary>
	public QuestData FindLastQuest(int difficulty)
	{
		LeagueData league = FindFurthestLeague(difficulty);
		if (league == null || !league.HasDifficulty(difficulty))
		{
			return null;
		}
		QuestData last = league.QuestsWithDifficulty[difficulty][0];
		foreach (QuestData quest in league.QuestsWithDifficulty[difficulty])
		{
			int stars;
			if (GetQuestStarCount(difficulty, quest, out stars))
			{
				last = quest;
			}
		}
		return last;
	}

	/// <summary>
	/// The league's quests and how many of them are won.
	/// </summary>
	public void LeagueQuestCompRate(int difficulty, LeagueData league, out int questTotalCount, out int compQuestsCount, bool persistent)
	{
		int starCount;
		questTotalCount = CountWins(difficulty, league, persistent, out starCount, out compQuestsCount);
	}

	/// <summary>
	/// The stars won in the league out of three a quest; lockedRewards while some are missing,
	/// starClear when every quest is won.
	/// </summary>
	public void LeagueQuestCompRate(int difficulty, LeagueData league, out int starCount, out int totalStarCount, out bool lockedRewards, out bool starClear, bool persistent)
	{
		int compQuestsCount;
		int questCount = CountWins(difficulty, league, persistent, out starCount, out compQuestsCount);
		totalStarCount = questCount * SIM_STAR_COUNT;
		lockedRewards = starCount < totalStarCount;
		starClear = questCount > 0 && compQuestsCount == questCount;
	}

	// Returns the league's quest count on the difficulty.
	int CountWins(int difficulty, LeagueData league, bool persistent, out int starCount, out int compQuestsCount)
	{
		starCount = 0;
		compQuestsCount = 0;
		List<QuestData> quests = league != null && league.HasDifficulty(difficulty) ? league.QuestsWithDifficulty[difficulty] : new List<QuestData>();
		foreach (QuestData quest in quests)
		{
			int stars;
			ReadStars(difficulty, quest, persistent ? PERSISTENT_STARS : STARS, out stars);
			if (stars > 0)
			{
				starCount += stars;
				compQuestsCount++;
			}
		}
		return quests.Count;
	}

	/// <summary>
	/// A fight card's league can be simmed when every quest has all its stars.
	/// </summary>
	public bool CanSim(LeagueData league, int difficulty)
	{
		return league != null && league.HasDifficulty(difficulty) && GetSimCount(league, difficulty) == league.QuestsWithDifficulty[difficulty].Count;
	}

	/// <summary>
	/// The quests of the league that can be simmed.
	/// </summary>
	public int GetSimCount(LeagueData league, int difficulty)
	{
		if (league == null || !league.HasDifficulty(difficulty))
		{
			return 0;
		}
		return league.QuestsWithDifficulty[difficulty].FindAll(q => CanSim(q, difficulty)).Count;
	}

	public void SetFightCardWrestlerList(int difficulty, LeagueData league, List<string> wrestlerIds)
	{
		mFightCardWrestlers[difficulty + ":" + league.ID] = new List<string>(wrestlerIds);
	}

	#endregion

	#region Unlock features

	/// <summary>
	/// The league that the unlock named by key is still to be shown for; empty when none.
	/// </summary>
	public string GetUnlockFeature(string key)
	{
		string leagueId;
		return mUnlockFeatures.TryGetValue(key, out leagueId) ? leagueId : string.Empty;
	}

	public void RemoveUnlockFeature(string key, string leagueId)
	{
		if (GetUnlockFeature(key) == leagueId)
		{
			mUnlockFeatures.Remove(key);
		}
	}

	#endregion
}
