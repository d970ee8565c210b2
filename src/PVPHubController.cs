/*
 * Drives the PVP hub menus: each click handler either pushes a screen directly or first sends a
 * server request through Multiplayer.Multiplayer and pushes the screen from its callback. Entering
 * the hub is a chain of callbacks: load tournaments if none are cached, ensure a player name,
 * fetch PVP data, register a default defensive team for a first-time player, join the tournament,
 * refetch PVP data, fetch the battle log, and finally push the hub screen. Each chain step is sent
 * with Execute after BlockTillMessage registers it, so the UI waits on it. Deep-link flags are
 * stored in fields because the screen is pushed later, from a callback. The class also builds a
 * custom Pacific time zone from a JSON file, on first request only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using MisaFen;
using Multiplayer;
using MiniJSON;

/// <summary>   root controller for PVPhub. Handles method controller for pvphub screens,
/// includes "onClick" as well as their "context vars" that are handled by this controller </summary>
public class PVPHubController : Singleton<PVPHubController>
{
	public PVPTournamentEntry ActiveTournament;
	public WPBattleLog BattleLog { get; set; }
	public WPOpponentData SelectedOpponent;
	public WPOpponentData RevengeOpponent;
	public List<WPOpponentData> RequestedOpponents;

	/// <summary>
	/// Set by OnClickRivalries and read only at the end of the entry chain, when the hub screen is
	/// pushed.
	/// </summary>
	MenuType deepLinkJumpLocation;

	bool deepLink_Leaderboard;
	bool deepLink_LeaderboardReward;
	bool deepLink_Fame;

	TimeZoneInfo pacificTimeZone;


	protected override void OnDestroy()
	{
		base.OnDestroy();
	}


	void Start()
	{
	}


	public void OnClickRivalries(MenuType deeplinkJump = MenuType.None)
	{
		// A player banned from tournaments gets the ban's message instead of the hub.
		if (!UserSuspensionManager.Instance.BlockTournamentAccessIfRequested())
		{
			// On this path the method returns before deepLinkJumpLocation is set, so no request
			// chain starts.
			return;
		}
		if (BottomMenuController.Instance.IsMenuUnlocked(MenuType.PVPHub))
		{
			deepLinkJumpLocation = deeplinkJump;
			if (ICMultiplayer.lastActiveTournamentEntry == null)
			{
				var toMessage_gt = Multiplayer.Multiplayer.GetTournaments(SessionManager.Instance.theSession, null);
				// The callback runs OnClickPVPEnter once the tournament list arrives, so the hub
				// opens even when nothing was cached.
				ICMultiplayer.Instance.BlockTillMessage(2001, (int messType) => {
					OnClickPVPEnter();
					return true;
					},
			toMessage_gt);

				toMessage_gt.Execute();
			}
			else
			{

				// A cached tournament entry skips the tournament request and goes straight to
				// entry.
				OnClickPVPEnter();


			}
		}
		else
		{
			BottomMenuController.Instance.HandleOnClickLockedMenu(MenuType.PVPHub);
		}
	}

	public void OnClickLeaderboard(bool deeplink)
	{
		// No server data is fetched here; the flag is passed straight to the leaderboard screen.
		deepLink_Leaderboard = deeplink;
		UIScreen.ScreenInfo screeninfo = new UIScreen.ScreenInfo();
		screeninfo.Add("DeepLinkJump", deepLink_Leaderboard);

		UIManager.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_pvp_leaderboard"), screeninfo);

	}

	public void OnClickFameReward(bool deeplink)
	{
		// Stored in a field because OnGetPVPDataForFameReward reads it after the request returns.
		deepLink_Fame = deeplink;
		Multiplayer.Multiplayer.ExecuteBlockingGetPVPData(SessionManager.Instance.theSession, OnGetPVPDataForFameReward);
	}

	void OnGetPVPDataForFameReward(bool success, Dictionary<string, System.Object> dict)
	{
		// A successful request with no player data is treated as a failure too, since the rewards
		// screen needs that data.
		if (!success || ICMultiplayer.lastTournamentPlayerData == null)
		{
			SimplePopupController.Instance.ShowMessage(LORNETIALocalization.Get("!!ERR_FAILED_GET_PVPDATA"), LORNETIALocalization.Get("!!ERR_FAILED_GET_PVPDATA"));
			LORNETIADebug.LogCriticalError("GetPVP Fail - Get PVPdata failed");
			return;
		}

		UIScreen.ScreenInfo screeninfo = new UIScreen.ScreenInfo();
		screeninfo.Add("DeepLinkJump", deepLink_Fame);

		UIManager.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_pvp_milestone_rewards"), screeninfo);
	}

	public void OnClickLeaderboardReward(bool deeplink)
	{
		// Stored in a field because OnGetPVPDataForLeaderboard reads it after the request returns.
		deepLink_LeaderboardReward = deeplink;
		Multiplayer.Multiplayer.ExecuteBlockingGetPVPData(SessionManager.Instance.theSession, OnGetPVPDataForLeaderboard);
	}

	void OnGetPVPDataForLeaderboard(bool success, Dictionary<string, System.Object> dict)
	{
		if (!success || ICMultiplayer.lastTournamentPlayerData == null)
		{
			SimplePopupController.Instance.ShowMessage(LORNETIALocalization.Get("!!ERR_FAILED_GET_PVPDATA"), LORNETIALocalization.Get("!!ERR_FAILED_GET_PVPDATA"));
			LORNETIADebug.LogCriticalError("GetPVP Fail - Get PVPdata failed");
			return;
		}

		UIScreen.ScreenInfo screeninfo = new UIScreen.ScreenInfo();
		screeninfo.Add("DeepLinkJump", deepLink_LeaderboardReward);

		UIManager.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_pvp_leaderboard_rewards"), screeninfo);
	}

	public void OnClickBattleLog()
	{
		GetLatestBattleLog();
	}

	public void OnClickRewardTile(RewardEntry entry)
	{
		// Entries with no rewarded item are ignored, so no reward modal opens.
		if (entry.ItemRewarded == null)
		{
			return;
		}
		InventoryModalsScript.ShowReward(entry, false);
	}

	public void OnClickPVPEnter()
	{
		// Refreshes the field from the shared cache on every entry, so a re-entry after name input
		// sees the current tournament.
		ActiveTournament = ICMultiplayer.lastActiveTournamentEntry;
		if (ActiveTournament == null)
		{
			string title = LORNETIALocalization.Get("!!NO_ACTIVE_TOURN_TITLE");
			string desc = LORNETIALocalization.Get("!!NO_ACTIVE_TOURN_DESC");

			SimplePopupController.Instance.ShowMessage(title, desc, true);
		}
		else
		{
			PlayerInfoScript.Instance.StateData.SetActiveQuest(ActiveTournament.Quest, ActiveTournament.Quest.League);

			if (string.IsNullOrEmpty(PlayerInfoScript.Instance.SaveData.PlayerData.MultiplayerPlayerName))
			{
				// Passes this method as the completion callback, so entry restarts once a name is
				// set and passes the name check the second time.
				TutorialController.Instance.Func_ShowNameEntry(true, OnClickPVPEnter, null);
			}
			else
			{
				// The response dictionary is dropped; OnGetPVPData reads the result from
				// ICMultiplayer's cached player data instead.
				Multiplayer.Multiplayer.ExecuteBlockingGetPVPData(SessionManager.Instance.theSession, (bool _success, Dictionary<string, System.Object> _dict) => OnGetPVPData(_success));
			}
		}
	}


	public void OnGetPVPData(bool success)
	{
		if (!success)
		{

			// A failed fetch ends the chain here with no popup.
			return;
		}

		// No player data means no PVP record yet, so a defensive team is chosen and sent before
		// joining; OnSetPVP then calls JoinTournament.
		if (ICMultiplayer.lastTournamentPlayerData == null)
		{
			FillDefaultDefensive(false);
			SetPVPData(OnSetPVP);
		}
		else
		{
			JoinTournament();
		}

	}

	public void FillDefaultDefensive(bool allowServerUpdate = false)
	{
		var lastDefense = PlayerInfoScript.Instance.SaveData.MultiplayerData.GetDefensiveTeam();
		var initialDefensiveTeam = PlayerInfoScript.Instance.SaveData.ResourcesData.Wrestlers;

		// A saved team shorter than DEFENSIVE_TEAM_SIZE is replaced by the first wrestlers in
		// roster order; if the roster is smaller, the team stays short.
		if (lastDefense.Count < WPMultiplayerData.DEFENSIVE_TEAM_SIZE)
		{
			lastDefense = new List<WrestlerItem>();
			foreach (var witem in initialDefensiveTeam)
			{
				lastDefense.Add(witem);
				if (lastDefense.Count >= WPMultiplayerData.DEFENSIVE_TEAM_SIZE)
				{
					break;
				}
			}
		}
		else
		{
			// A full-size team keeps its members and only null slots are filled. Example with size
			// 3: saved [A, null, C] and roster [A, B, C, D] gives [A, B, C], because A is already
			// present and B is the first roster wrestler not in the team by UniqueId.
			for (int q = 0; q < lastDefense.Count; q++)
			{
				if (lastDefense[q] == null)
				{
					foreach (var witem in initialDefensiveTeam)
					{
						if (!lastDefense.Exists(w => { return w != null && w.UniqueId == witem.UniqueId; }))
						{
							lastDefense[q] = witem;
							break;
						}
					}
				}
			}
		}
		// allowServerUpdate is passed through; OnGetPVPData passes false and then sends the team
		// itself via SetPVPData.
		PlayerInfoScript.Instance.SaveData.MultiplayerData.SetDefensiveTeam(lastDefense, allowServerUpdate);
	}

	void OnNameInput()
	{
		string name = SimplePopupController.Instance.GetInputValue();

		// set name
		PlayerInfoScript.Instance.SaveData.PlayerData.MultiplayerPlayerName = name;
		WPAnalyticsManager.Instance.SetProperty("player_name", name);

		// Sends the new name with the defensive team, then OnSetPVP joins the tournament.
		SetPVPData(OnSetPVP);
	}

	void JoinTournament()
	{
		var toMessage_jt_pvpDat = Multiplayer.Multiplayer.JoinTournament(SessionManager.Instance.theSession, OnJoinTournament);
		ICMultiplayer.Instance.BlockTillMessage(2003, null, toMessage_jt_pvpDat);
		toMessage_jt_pvpDat.Execute();
	}

	void OnJoinTournament(bool success, Dictionary<string, object> dict)
	{
		if (success)
		{
			// Joining succeeded, so PVP data is fetched again before the battle log.
			GetPVPDataAfterSet();
		}
		else
		{
			SimplePopupController.Instance.ShowMessage(LORNETIALocalization.Get("!!ERR_FAILED_JOIN_TOURN"), LORNETIALocalization.Get("!!ERR_CODE_111"), true);
			LORNETIADebug.LogCriticalError("Failed to Join Tournament - Error code 111");
		}
	}


	void GetPVPDataAfterSet()
	{
		var toMessage_gtd_gpvp = Multiplayer.Multiplayer.GetPVPData(SessionManager.Instance.theSession, OnGetPVPAfterSet);
		ICMultiplayer.Instance.BlockTillMessage(2050, null, toMessage_gtd_gpvp);
		toMessage_gtd_gpvp.Execute();
	}

	void OnGetPVPAfterSet(bool success, Dictionary<string, object> dict)
	{

		// Both a success flag and cached player data are needed to continue to the battle log.
		if (success && ICMultiplayer.lastTournamentPlayerData != null)
		{
			GetBattleLogAfterPVPGet();

		}
		else
		{
			SimplePopupController.Instance.ShowMessage(LORNETIALocalization.Get("!!ERR_FAILED_GET_PVPDATA"), LORNETIALocalization.Get("!!ERR_CODE_111"), true);
			LORNETIADebug.LogCriticalError("Failed to GET PVPDATA - Error code 111");
		}
	}


	void GetBattleLogAfterPVPGet()
	{
		var toMessage_gbl = Multiplayer.Multiplayer.GetBattleLog(SessionManager.Instance.theSession, OnGetBattleLogAfterPVPGet);
		ICMultiplayer.Instance.BlockTillMessage(2080, null, toMessage_gbl);
		toMessage_gbl.Execute();
	}

	void OnGetBattleLogAfterPVPGet(bool success, Dictionary<string, object> dict)
	{

		if (success)
		{
			UIScreen.ScreenInfo screeninfo = new UIScreen.ScreenInfo();
			screeninfo.Add("DeepLinkJump", deepLinkJumpLocation);

			// The hub screen is pushed only here, after all chain steps have succeeded.
			UIManager.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_pvp_hub"), screeninfo);
		}
		else
		{
			SimplePopupController.Instance.ShowMessage(LORNETIALocalization.Get("!!ERR_FAILED_GET_PVPDATA"), LORNETIALocalization.Get("!!ERR_CODE_111"), true);
			LORNETIADebug.LogCriticalError("Failed to GET PVPDATA - Error code 111");
		}
	}

	public bool SetPVPData(MessageCallback callback = null, bool doBlockTillMessage = true)
	{
		var name = PlayerInfoScript.Instance.SaveData.PlayerData.MultiplayerPlayerName;
		// With no name nothing is sent and the callback never runs; callers can check the false
		// result.
		if (string.IsNullOrEmpty(name))
		{
			return false;
		}
		var talentSum = PlayerInfoScript.Instance.SaveData.MultiplayerData.TotalTalentOfDefensiveSS;
		// override bot wrestlers
		var wrestlers = DetachedSingleton<MPDebug>.Instance.SerializeBots(PlayerInfoScript.Instance.SaveData.MultiplayerData.GetDefensiveTeam());

		var toMessage_SPVP = Multiplayer.Multiplayer.SetPVPData(SessionManager.Instance.theSession, name, wrestlers, talentSum, callback);
		// Passing false sends the request without blocking the UI.
		if (doBlockTillMessage == true)
		{
			ICMultiplayer.Instance.BlockTillMessage(2040, null, toMessage_SPVP);
		}
		toMessage_SPVP.Execute();
		return true;
	}


	void OnSetPVP(bool success, Dictionary<string, object> dict)
	{
		// On failure the entry chain stops with no message.
		if (success)
		{
			JoinTournament();
		}
	}

	void OnNameInputCancel()
	{

	}


	public void MenuShowFunc()
	{
	}



	void GetLatestBattleLog()
	{
		var toMessage_gbl = Multiplayer.Multiplayer.GetBattleLog(SessionManager.Instance.theSession, OnBattleLog);
		ICMultiplayer.Instance.BlockTillMessage(2080, null, toMessage_gbl);
		toMessage_gbl.Execute();
	}

	void OnBattleLog(bool success, Dictionary<string, object> dict)
	{
		if (!success)
		{
			// On failure the battle log screen is not pushed.
			SimplePopupController.Instance.ShowMessage(LORNETIALocalization.Get("!!ERR_BATTLE_LOG_TITLE"), LORNETIALocalization.Get("!!ERR_BATTLE_LOG_DESC"));
			LORNETIADebug.LogCriticalError("Get Battle Log Fail - Get Battle Log failed");
			return;
		}

		UIManager.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_pvp_battle_log"), null);
	}

	/// <summary>
	/// get seconds until the tournament ends using authoratative args
	/// </summary>
	/// <param name="entry"></param>
	/// <returns> <para>zero if tourn already ended</para><para>seconds remainder otherwise</para></returns>
	public int SecondsUntilTournamentEnd(PVPTournamentEntry entry)
	{
		// Server time is used instead of the device clock.
		var now = TFUtils.ServerTimeUtc.UnixTimestamp();

		var end = 0u;
		if (entry != null)
		{
			end = entry.TournamentEndTime.UnixTimestamp();
		}
		else
		{
			return 0;
		}

		// Example: end 1000 and now 400 returns 600; end 1000 and now 1000 or later returns 0.
		if (now >= end)
		{
			return 0;
		}

		return (int)end - (int)now;
	}

	/// <summary>
	/// read adjustment jsons already in the streaming assets and build the pacific time zone from them
	/// </summary>
	void ReadPDTAdjustmentRules()
	{
		// create timezone info
		string ruleJson = string.Empty;
		string ruleStr = TFUtils.GetStreamingAssetsFile("PDTAdjustmentRules.json");
		// A path with a URL scheme is read through SQSettings.getJsonPath, since File.ReadAllText
		// only takes file paths.
		if (ruleStr.Contains("://"))
		{
			//use unity web request in android if applicable
			ruleJson = SQSettings.getJsonPath(ruleStr);
		}
		else
		{
			// desktop os
			ruleJson = System.IO.File.ReadAllText(ruleStr);
		}

		Dictionary<string, System.Object> dictAdjustRules = MiniJSON.Json.Deserialize(ruleJson) as Dictionary<string, System.Object>;
		List<TimeZoneInfo.AdjustmentRule> adList = new List<TimeZoneInfo.AdjustmentRule>();

		// Each top-level value that is itself a JSON object becomes one adjustment rule; other
		// values are skipped.
		foreach (string s in dictAdjustRules.Keys)
		{
			var t = dictAdjustRules[s];
			if (t.GetType() == typeof(Dictionary<string, System.Object>))
			{
				Dictionary<string, System.Object> ruleDict = t as Dictionary<string, System.Object>;

				DateTime startTime = DateTime.Parse(ruleDict["DateStart"] as string, CultureInfo.InvariantCulture);
				DateTime endTime = DateTime.Parse(ruleDict["DateEnd"] as string, CultureInfo.InvariantCulture);
				// DaylightDelta must be in a TimeSpan.Parse format, for example "01:00:00" for one
				// hour.
				TimeSpan daylightDelta = TimeSpan.Parse(ruleDict["DaylightDelta"] as string);

				TimeZoneInfo.TransitionTime startTransition = new TimeZoneInfo.TransitionTime();
				TimeZoneInfo.TransitionTime endTransition = new TimeZoneInfo.TransitionTime();

				t = ruleDict["DaylightTransitionStart"];
				// A transition value that is not a JSON object leaves the default TransitionTime
				// in place.
				if (t.GetType() == typeof(Dictionary<string, System.Object>))
				{
					startTransition = ReadTransitionTime(t as Dictionary<string, System.Object>);
				}

				t = ruleDict["DaylightTransitionEnd"];
				if (t.GetType() == typeof(Dictionary<string, System.Object>))
				{
					endTransition = ReadTransitionTime(t as Dictionary<string, System.Object>);
				}

				var a = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(startTime, endTime, daylightDelta, startTransition, endTransition);
				adList.Add(a);
			}
		}
		// Base offset is UTC-8, and daylight saving stays enabled so the rules read above take
		// effect.
		pacificTimeZone = TimeZoneInfo.CreateCustomTimeZone("Whiplash Pacific Time Zone", new TimeSpan(-8, 0, 0), "Whiplash Pacific Time Zone", "Whiplash Pacific Standard Time", "Whiplash Pacific Daylight Time", adList.ToArray(), false);
	}

	TimeZoneInfo.TransitionTime ReadTransitionTime(Dictionary<string, System.Object> dict)
	{
		TimeZoneInfo.TransitionTime transition = new TimeZoneInfo.TransitionTime();

		// All fields arrive as JSON strings and are parsed here; "0" means a floating rule, any
		// other number a fixed date.
		var fixedRule = int.Parse(dict["IsFixedDateRule"] as string) != 0;

		var timeOfDay = DateTime.Parse(dict["TimeOfDay"] as string, CultureInfo.InvariantCulture);
		var month = int.Parse(dict["Month"] as string);

		if (fixedRule)
		{
			// A fixed rule uses Month and Day, for example month 3 and day 10 gives March 10.
			var day = int.Parse(dict["Day"] as string);
			transition = TimeZoneInfo.TransitionTime.CreateFixedDateRule(timeOfDay, month, day);
		}
		else
		{
			// A floating rule uses Month, Week and DayOfWeek; the day name is matched
			// case-insensitively, so "sunday" and "Sunday" both work.
			var week = int.Parse(dict["Week"] as string);
			var dayOfWeek = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), dict["DayOfWeek"] as string, true);
			transition = TimeZoneInfo.TransitionTime.CreateFloatingDateRule(timeOfDay, month, week, dayOfWeek);
		}

		return transition;
	}

	public TimeZoneInfo GetPacificTimeZone()
	{
		// Built lazily on the first call and cached in the field, so the JSON file is read only
		// once.
		if (pacificTimeZone == null)
		{
			ReadPDTAdjustmentRules();
		}
		return pacificTimeZone;
	}
}
