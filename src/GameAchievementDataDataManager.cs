using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

/// <summary>
/// The game achievements and the player's count toward each, kept in PlayerPrefs; a daily
/// achievement's count is kept per day, so it starts again at 0 the next day.
/// </summary>
public class GameAchievementDataDataManager : DataManager<GameAchievementDataDataManager, GameAchievementData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_GameAchievements.json");
	}

	string ProgressKey(GameAchievementData data)
	{
		string key = "Achievement_" + data.ID;
		return data.ResetType == AchievementResetType.Daily ? key + "_" + TFUtils.ServerTimeUtc.ToString("yyyyMMdd") : key;
	}

	public int GetProgress(GameAchievementData data)
	{
		return PlayerPrefs.GetInt(ProgressKey(data), 0);
	}

	public bool IsUnlocked(GameAchievementData data)
	{
		return GetProgress(data) >= data.Target;
	}

	/// <summary>
	/// Adds amount to the count of every achievement of the condition not yet unlocked, and logs
	/// the ones it unlocks.
	/// </summary>
	public void SetAchievement(AchievementConditionType condition, int amount)
	{
		foreach (GameAchievementData data in DatabaseArray)
		{
			if (data.Condition != condition || IsUnlocked(data))
			{
				continue;
			}
			PlayerPrefs.SetInt(ProgressKey(data), GetProgress(data) + amount);
			if (IsUnlocked(data))
			{
				Debug.Log("Achievement unlocked: " + data.ID);
			}
		}
	}
}
