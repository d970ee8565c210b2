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

	// Named counters: a key that is present has been experienced, its value counts how often.
	private Dictionary<string, int> mExperience = new Dictionary<string, int>();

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

	public void SetPlayerRankXP(int rankXP, WPAnalyticsTransaction transaction)
	{
		RankXP = rankXP;
	}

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
		PlayerDataLoaded = true;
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
		return dict;
	}
}
