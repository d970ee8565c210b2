using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The player's state: what is saved on the server (SaveData) and what lives for one battle
/// (StateData). DoLogin logs in to the game server; once the blueprints are loaded the player
/// record, the wrestlers, the inventory and the PVE progress are taken from the server, and IsReady turns true.
/// </summary>
public class PlayerInfoScript : Singleton<PlayerInfoScript>
{
	public const string PLAYER_ID_KEY = "PlayerID";
	public const string ANALYTICS_REPOPULATE_KEY = "AnalyticsRepopulate";

	public PlayerSaveData SaveData = new PlayerSaveData();
	public GameStateData StateData = new GameStateData();

	private Dictionary<string, object> mLoginRecord;
	private bool mLoggingIn;
	private bool mReady;

	/// <summary>
	/// False while a login is on its way, so a second login waits for it.
	/// </summary>
	public bool IsStartupPlatformIDReady
	{
		get { return !mLoggingIn; }
	}

	public bool IsReady()
	{
		return mReady;
	}

	/// <summary>
	/// Logs in with the id kept from the last login, or as a new player when there is none.
	/// </summary>
	public void DoLogin()
	{
		mLoggingIn = true;
		mReady = false;
		Multiplayer.Multiplayer.Login(PlayerPrefs.GetString(PLAYER_ID_KEY, string.Empty), null).Execute();
	}

	public void OnLoginAnswer(Dictionary<string, object> record)
	{
		mLoginRecord = record;
		PlayerPrefs.SetString(PLAYER_ID_KEY, TFUtils.LoadString(record, "ID"));
		PlayerPrefs.Save();
		StartCoroutine(LoadPlayerAfterBlueprints());
	}

	/// <summary>
	/// The player's wrestlers and items point into the blueprints, so they are read only when
	/// those tables are loaded.
	/// </summary>
	private IEnumerator LoadPlayerAfterBlueprints()
	{
		while (!WrestlerDataManager.Instance.IsLoaded || !CurrencyDataManager.Instance.IsLoaded || !WeaponCacheLimitDataManager.Instance.IsLoaded || !WeaponLevelDataManager.Instance.IsLoaded)
		{
			yield return null;
		}
		SaveData.LoadFromDict_New(mLoginRecord);

		bool wrestlersDone = false;
		bool inventoryDone = false;
		bool weaponsDone = false;
		bool progressDone = false;
		Multiplayer.Multiplayer.GetWrestlers(SessionManager.Instance.theSession, (success, dict) => { wrestlersDone = true; }).Execute();
		Multiplayer.Multiplayer.GetWeapons((success, dict) => { weaponsDone = true; }).Execute();
		CurrencyManager.Instance.RefreshCurrency((success, dict) => { inventoryDone = true; });
		SaveData.PVEProgressionData.RefreshPVEProgress((success, dict) => { progressDone = true; });
		AllianceManager.Instance.ForceNextUpdate();
		while (!wrestlersDone || !inventoryDone || !weaponsDone || !progressDone)
		{
			yield return null;
		}
		mLoggingIn = false;
		mReady = true;
	}

	public void SaveWP(MessageCallback callback = null)
	{
		Multiplayer.Multiplayer.SavePlayerData(SaveData.PlayerData.SaveToDict(), callback).Execute();
	}

	/// <summary>
	/// Tutorial progress is kept in the player record, so this is the same save; the callback
	/// runs when the server has answered.
	/// </summary>
	public void SaveWPForTutorialBlockComplete(System.Action callback = null)
	{
		SaveWP(callback == null ? null : new MessageCallback((bool success, Dictionary<string, object> dict) => callback()));
	}

	public int GetInventoryCount(string itemID)
	{
		return SaveData.ResourcesData.GetCurrencyAmount(itemID);
	}

	/// <summary>
	/// Gives the player a name of "Player" and six digits until they choose one.
	/// </summary>
	public static void GenerateNewPlayerName()
	{
		Instance.SaveData.PlayerData.PlayerName = "Player" + Random.Range(100000, 1000000);
	}

	/// <summary>
	/// Marks that the analytics properties are to be filled again at the next start.
	/// </summary>
	public static void SaveAnalyticsRepopulate(bool repopulate)
	{
		PlayerPrefs.SetInt(ANALYTICS_REPOPULATE_KEY, repopulate ? 1 : 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// 2 days 3 hours gives "2d 3h", 3 hours 5 minutes "3h 5m", below an hour "5m 9s".
	/// </summary>
	public static string BuildSeasonDaysString(int seconds)
	{
		if (seconds < 0)
		{
			seconds = 0;
		}
		int days = seconds / 86400;
		int hours = seconds % 86400 / 3600;
		int minutes = seconds % 3600 / 60;
		if (days > 0)
		{
			return days + "d " + hours + "h";
		}
		if (hours > 0)
		{
			return hours + "h " + minutes + "m";
		}
		return minutes + "m " + seconds % 60 + "s";
	}

	/// <summary>
	/// Hours, minutes and seconds: 3725 gives "01:02:05".
	/// </summary>
	public static string BuildTimerString2(int seconds)
	{
		if (seconds < 0)
		{
			seconds = 0;
		}
		return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
	}
}
