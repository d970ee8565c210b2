using System;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// The player's record on the server: names, rank, experience flags and the ban the server set.
/// </summary>
[Serializable]
public class WPPlayerData
{
	public enum BanStatus
	{
		None,
		TempBan,
		PermaBan
	}

	public enum BanType
	{
		None,
		EntireApp,
		ChatOnly,
		TournamentOnly,
		TournamentAndChat
	}

	public string ID = string.Empty;
	public string Name = string.Empty;
	public string PlayerName = string.Empty;
	public string MultiplayerPlayerName = string.Empty;
	public int RankXP;
	public int PreMatchRankXP;
	public int SessionCountForTutorial;
	public bool PlayerDataLoaded;

	public bool UserBanned;
	// The server names the kind of ban "status" and its length "type"; the fields keep its names.
	public BanType UserBanStatus;
	public BanStatus UserBanType;
	public DateTime UserBannedUntil = DateTime.MinValue;
	public string UserBanReason;

	// Rank XP a rank level needs over the one before: level L takes RANK_XP_STEP * (L - 1) more.
	public const int RANK_XP_STEP = 100;
	const string LAST_RANKUP_TIME = "last_rankup_time";

	// Chat times (server seconds) of the newest message seen, for the unread counters.
	public uint ChatLastReceivedAt;
	public uint FactionFeudChatLastReceivedAt;
	public List<string> SelectedConsumableIDs = new List<string>();
	// Superstar groups waiting for the faction's help with healing.
	public List<string> HealRequestedSS = new List<string>();
	public List<BoostItem> ActiveBoosts = new List<BoostItem>();
	public List<GameNoticeNode> Notices = new List<GameNoticeNode>();
	// Hard currency of the largest purchase and of all purchases.
	public int HighestPurchase;
	public int TotalPurchase;
	public string FirstPlayTime = string.Empty;

	// Sent with a user id when the player blocks or unblocks that user.
	public event Action<string> onBlockUser;
	public event Action<string> onUnblockUser;

	// Named counters: a key that is present has been experienced, its value counts how often.
	private Dictionary<string, int> mExperience = new Dictionary<string, int>();
	// Blocked users by id, with their names.
	private Dictionary<string, string> mBlockedUsers = new Dictionary<string, string>();
	private Dictionary<string, int> mBookDifficulty = new Dictionary<string, int>();
	private HashSet<string> mSeenWeapons = new HashSet<string>();
	private HashSet<string> mFavoriteWeapons = new HashSet<string>();
	// Times each store package was bought.
	private Dictionary<string, int> mPurchases = new Dictionary<string, int>();
	private Dictionary<string, object> mAnalyticsProperties = new Dictionary<string, object>();
	// FTUE missions newly reached, with whether their banner was shown.
	private Dictionary<string, bool> mNewFtueMissions = new Dictionary<string, bool>();
	private DateTime mLastFTEStepTime = DateTime.MinValue;

	public bool GetExperience(string key, out int value)
	{
		return mExperience.TryGetValue(key, out value);
	}

	public bool IsExperienced(string key)
	{
		return mExperience.ContainsKey(key);
	}

	public void SetExperience(string key, int value = 1)
	{
		mExperience[key] = value;
	}

	public void ClearExperience(string key)
	{
		mExperience.Remove(key);
	}

	/// <summary>
	/// Adds amount to the counter and returns the new count.
	/// </summary>
	public int AccumulateExperience(string key, int amount)
	{
		int value;
		mExperience.TryGetValue(key, out value);
		mExperience[key] = value + amount;
		return value + amount;
	}

	/// <summary>
	/// A rank up is sent to analytics with the time since the last one (0 for the first one seen),
	/// and leaves the new rank's notice for the victory screen's rank-up popup.
	/// </summary>
	public void SetPlayerRankXP(int rankXP, WPAnalyticsTransaction transaction)
	{
		int oldRank = GetPlayerRank();
		RankXP = rankXP;
		if (GetPlayerRank() > oldRank)
		{
			object last;
			DateTime now = TFUtils.ServerTimeUtc;
			double seconds = TryGetAnalyticsProperty(LAST_RANKUP_TIME, out last) ? (now - (DateTime)last).TotalSeconds : 0;
			SetAnalyticsProperty(LAST_RANKUP_TIME, now);
			WPAnalyticsManager.Instance.TrackPlayerLevelup(GetPlayerRank(), seconds);
			RankupRewardNoticeNode.CreateRankupRewardNotice(GetPlayerRank());
		}
	}

	#region Rank

	private static int RankMaxLevel
	{
		get { return Math.Max(1, PlayerRankRewardsDataManager.Instance.GetDatabase().Count); }
	}

	private static int XPToReachRank(int level)
	{
		return RANK_XP_STEP * (level - 1) * level / 2;
	}

	/// <summary>
	/// Where xp stands on the rank levels: level 2 takes 100, level 3 300, level 4 600 ...
	/// </summary>
	public XPLevelData RankXpLevelDataAt(int xp)
	{
		XPLevelData data = new XPLevelData();
		data.mCurrentXP = xp;
		data.mMaxLevel = RankMaxLevel;
		data.mCurrentLevel = 1;
		while (data.mCurrentLevel < data.mMaxLevel && xp >= XPToReachRank(data.mCurrentLevel + 1))
		{
			data.mCurrentLevel++;
		}
		data.mIsAtMaxLevel = data.mCurrentLevel >= data.mMaxLevel;
		data.mXPToReachCurrentLevel = XPToReachRank(data.mCurrentLevel);
		data.mXPToReachMaxLevel = Math.Max(0, XPToReachRank(data.mMaxLevel) - xp);
		if (data.mIsAtMaxLevel)
		{
			data.mXPToPassCurrentLevel = Int32.MaxValue;
			data.mRemainingXPToLevelUp = Int32.MaxValue;
			data.mTotalXPInCurrentLevel = RANK_XP_STEP * (data.mCurrentLevel - 1);
			data.mXPEarnedWithinCurrentLevel = data.mTotalXPInCurrentLevel;
			data.mPercentThroughCurrentLevel = 1f;
		}
		else
		{
			data.mXPToPassCurrentLevel = XPToReachRank(data.mCurrentLevel + 1);
			data.mTotalXPInCurrentLevel = data.mXPToPassCurrentLevel - data.mXPToReachCurrentLevel;
			data.mRemainingXPToLevelUp = data.mXPToPassCurrentLevel - xp;
			data.mXPEarnedWithinCurrentLevel = xp - data.mXPToReachCurrentLevel;
			data.mPercentThroughCurrentLevel = (float)data.mXPEarnedWithinCurrentLevel / data.mTotalXPInCurrentLevel;
		}
		return data;
	}

	public XPLevelData RankXpLevelData
	{
		get { return RankXpLevelDataAt(RankXP); }
	}

	public int GetPlayerRank()
	{
		return RankXpLevelData.mCurrentLevel;
	}

	/// <summary>
	/// The rank rose from oldLevel to newLevel; with giveRewards the rewards of each rank passed
	/// are added to the inventory.
	/// </summary>
	public bool CheckForLevelUp(int oldLevel, int newLevel, bool giveRewards)
	{
		if (newLevel <= oldLevel)
		{
			return false;
		}
		if (giveRewards)
		{
			for (int level = oldLevel + 1; level <= newLevel; level++)
			{
				PlayerRankRewardsData rewards = PlayerRankRewardsDataManager.Instance.GetRewardData(level);
				if (rewards == null)
				{
					continue;
				}
				foreach (RewardEntry reward in rewards.Rewards)
				{
					PlayerInfoScript.Instance.SaveData.ResourcesData.AddCurrencyToInventoryLocal(reward.GetItemID(), reward.Amount, WPAnalyticsTransaction.IGNORE);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// A screen or mode opens at the rank the rank rewards name for it.
	/// </summary>
	public bool IsFeatureUnlocked(MenuType feature)
	{
		return GetPlayerRank() >= PlayerRankRewardsDataManager.Instance.GetModeUnlockedLevel(feature);
	}

	public void RemoveNotice(GameNoticeNode notice)
	{
		Notices.Remove(notice);
	}

	#endregion

	#region PVE

	public int GetBookDifficulty(string bookId)
	{
		int difficulty;
		return bookId != null && mBookDifficulty.TryGetValue(bookId, out difficulty) ? difficulty : 0;
	}

	public int GetBookDifficulty(LeagueData league)
	{
		return league == null ? 0 : GetBookDifficulty(league.BookID);
	}

	public void SetBookDifficulty(string bookId, int difficulty)
	{
		mBookDifficulty[bookId] = difficulty;
	}

	public string GetGameDifficultyAnalyticsText()
	{
		return PlayerInfoScript.Instance.StateData.GetCurrentQuestDifficulty().ToString();
	}

	#endregion

	#region Blocked users and chat

	public bool IsUserBlocked(string userId)
	{
		return userId != null && mBlockedUsers.ContainsKey(userId);
	}

	public void BlockUser(string userId, string name)
	{
		mBlockedUsers[userId] = name;
		if (onBlockUser != null)
		{
			onBlockUser(userId);
		}
	}

	public void UnblockUser(string userId)
	{
		if (mBlockedUsers.Remove(userId) && onUnblockUser != null)
		{
			onUnblockUser(userId);
		}
	}

	public bool FindBlockedUserName(string userId, out string name)
	{
		return mBlockedUsers.TryGetValue(userId, out name);
	}

	public Dictionary<string, string>.Enumerator GetBlockedUsersEnumerator()
	{
		return mBlockedUsers.GetEnumerator();
	}

	public void ResetFactionFeudChatStackCounter()
	{
		StackCountManager.Instance.Set(StackCountType.stack_FactionFeudChat, 0);
	}

	public void ResetAllianceChatStackCounter()
	{
		StackCountManager.Instance.Set(StackCountType.Stack_AllianceChat, 0);
	}

	/// <summary>
	/// The badge of the superstar group (badgeKey "SSBadge_Move" or "SSBadge_Trainer") is seen.
	/// </summary>
	public void ClearSSBadgeStackInfo(string badgeKey, string ssGroupId)
	{
		ClearExperience(badgeKey + "_" + ssGroupId);
	}

	#endregion

	#region Weapons

	public bool IsWeaponNew(string weaponUid)
	{
		return !mSeenWeapons.Contains(weaponUid);
	}

	public void SetWeaponNotNewStatus(string weaponUid)
	{
		mSeenWeapons.Add(weaponUid);
	}

	/// <summary>
	/// Forgets a weapon that is gone.
	/// </summary>
	public void ClearWeaponNotNewStatus(string weaponUid)
	{
		mSeenWeapons.Remove(weaponUid);
		mFavoriteWeapons.Remove(weaponUid);
	}

	public bool IsFavoriteWeapon(string weaponUid)
	{
		return mFavoriteWeapons.Contains(weaponUid);
	}

	public void SetFavoriteWeapon(string weaponUid, bool favorite)
	{
		if (favorite)
		{
			mFavoriteWeapons.Add(weaponUid);
		}
		else
		{
			mFavoriteWeapons.Remove(weaponUid);
		}
	}

	#endregion

	#region Purchases, analytics and FTUE

	public void AccumulatePurchaseTracker(string packageId)
	{
		int count;
		mPurchases.TryGetValue(packageId, out count);
		mPurchases[packageId] = count + 1;
	}

	public List<string> GetPurchasedIDs()
	{
		return new List<string>(mPurchases.Keys);
	}

	public bool IsAnalyticsPropertyExist(string name)
	{
		return mAnalyticsProperties.ContainsKey(name);
	}

	public void SetAnalyticsProperty(string name, object value)
	{
		mAnalyticsProperties[name] = value;
	}

	public bool TryGetAnalyticsProperty(string name, out object value)
	{
		return mAnalyticsProperties.TryGetValue(name, out value);
	}

	public void ClearAnalyticsProperty(string name)
	{
		mAnalyticsProperties.Remove(name);
	}

	/// <summary>
	/// Seconds since the last tutorial step was tracked (SetTimeForFTE), 0 before the first.
	/// </summary>
	public double GetTimeSinceLastFTEComplete
	{
		get { return mLastFTEStepTime == DateTime.MinValue ? 0 : (TFUtils.ServerTimeUtc - mLastFTEStepTime).TotalSeconds; }
	}

	public void SetTimeForFTE()
	{
		mLastFTEStepTime = TFUtils.ServerTimeUtc;
	}

	/// <summary>
	/// Records a newly reached FTUE mission; false when it was already recorded.
	/// </summary>
	public bool SetNewFtueMission(string missionId)
	{
		if (mNewFtueMissions.ContainsKey(missionId))
		{
			return false;
		}
		mNewFtueMissions[missionId] = false;
		return true;
	}

	/// <summary>
	/// Reached and its banner not yet shown.
	/// </summary>
	public bool IsNewFtueMission(string missionId)
	{
		bool shown;
		return mNewFtueMissions.TryGetValue(missionId, out shown) && !shown;
	}

	public void SetNewFtueMissionPresentationComplete(string missionId)
	{
		mNewFtueMissions[missionId] = true;
	}

	#endregion

	public void LoadFromDict(Dictionary<string, object> dict)
	{
		LoadFromDict_New(dict);
	}

	public void LoadFromDict_New(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID", string.Empty);
		Name = TFUtils.LoadString(dict, "Name", string.Empty);
		PlayerName = TFUtils.LoadString(dict, "PlayerName", string.Empty);
		MultiplayerPlayerName = TFUtils.LoadString(dict, "MultiplayerPlayerName", string.Empty);
		RankXP = TFUtils.LoadInt(dict, "RankXP", 0);
		SessionCountForTutorial = TFUtils.LoadInt(dict, "SessionCountForTutorial", 0);

		UserBanned = TFUtils.LoadInt(dict, "UserBanned", 0) != 0;
		UserBanStatus = (BanType)TFUtils.LoadInt(dict, "UserBanStatus", 0);
		UserBanType = (BanStatus)TFUtils.LoadInt(dict, "UserBanType", 0);
		UserBannedUntil = TFUtils.ServerTimestamp(TFUtils.LoadLong(dict, "UserBannedUntil", 0) * 1000);
		UserBanReason = TFUtils.LoadString(dict, "UserBanReason", string.Empty);

		mExperience.Clear();
		Dictionary<string, object> experience = TFUtils.LoadDict(dict, "Experience");
		if (experience != null)
		{
			foreach (KeyValuePair<string, object> pair in experience)
			{
				mExperience[pair.Key] = Convert.ToInt32(pair.Value);
			}
		}
		LoadDict(dict, "BlockedUsers", mBlockedUsers, v => Convert.ToString(v));
		LoadDict(dict, "BookDifficulty", mBookDifficulty, v => Convert.ToInt32(v));
		LoadDict(dict, "Purchases", mPurchases, v => Convert.ToInt32(v));
		LoadDict(dict, "NewFtueMissions", mNewFtueMissions, v => Convert.ToBoolean(v));
		mSeenWeapons = new HashSet<string>(TFUtils.LoadList<string>(dict, "SeenWeapons") ?? new List<string>());
		mFavoriteWeapons = new HashSet<string>(TFUtils.LoadList<string>(dict, "FavoriteWeapons") ?? new List<string>());
		SelectedConsumableIDs = TFUtils.LoadList<string>(dict, "SelectedConsumables") ?? new List<string>();
		HighestPurchase = TFUtils.LoadInt(dict, "HighestPurchase", 0);
		TotalPurchase = TFUtils.LoadInt(dict, "TotalPurchase", 0);
		FirstPlayTime = TFUtils.LoadString(dict, "FirstPlayTime", string.Empty);
		PlayerDataLoaded = true;
	}

	private static void LoadDict<T>(Dictionary<string, object> dict, string key, Dictionary<string, T> into, Func<object, T> convert)
	{
		into.Clear();
		Dictionary<string, object> loaded = TFUtils.LoadDict(dict, key);
		if (loaded != null)
		{
			foreach (KeyValuePair<string, object> pair in loaded)
			{
				into[pair.Key] = convert(pair.Value);
			}
		}
	}

	private static Dictionary<string, object> SaveDict<T>(Dictionary<string, T> from)
	{
		Dictionary<string, object> saved = new Dictionary<string, object>();
		foreach (KeyValuePair<string, T> pair in from)
		{
			saved[pair.Key] = pair.Value;
		}
		return saved;
	}

	/// <summary>
	/// What the client may change of the record; the ban is the server's own.
	/// </summary>
	public Dictionary<string, object> SaveToDict()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["Name"] = Name;
		dict["PlayerName"] = PlayerName;
		dict["MultiplayerPlayerName"] = MultiplayerPlayerName;
		dict["RankXP"] = RankXP;
		dict["SessionCountForTutorial"] = SessionCountForTutorial;
		Dictionary<string, object> experience = new Dictionary<string, object>();
		foreach (KeyValuePair<string, int> pair in mExperience)
		{
			experience[pair.Key] = pair.Value;
		}
		dict["Experience"] = experience;
		dict["BlockedUsers"] = SaveDict(mBlockedUsers);
		dict["BookDifficulty"] = SaveDict(mBookDifficulty);
		dict["Purchases"] = SaveDict(mPurchases);
		dict["NewFtueMissions"] = SaveDict(mNewFtueMissions);
		dict["SeenWeapons"] = new List<string>(mSeenWeapons);
		dict["FavoriteWeapons"] = new List<string>(mFavoriteWeapons);
		dict["SelectedConsumables"] = new List<string>(SelectedConsumableIDs);
		dict["HighestPurchase"] = HighestPurchase;
		dict["TotalPurchase"] = TotalPurchase;
		dict["FirstPlayTime"] = FirstPlayTime;
		return dict;
	}
}
