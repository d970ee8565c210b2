/*
 * Holds event definitions and per-player progress for events, FTUE achievements, achievements and
 * missions, each sorted into its own list by event type. Server payloads pass through the Parse
 * methods into the last* lists. The presented* lists are a snapshot stored as JSON in PlayerPrefs
 * and reloaded through ParseRBEProgress with its flag set, so callers can read either live or
 * stored progress. Each progress parse refreshes the main menu if one exists, recounts the
 * missions badge and recomputes the daily reset time. Separate PlayerPrefs lists keep events the
 * player has seen, used for badge counts, and progress already reported to analytics.
 */
using MisaFen;
using System.Collections.Generic;
using System;
using UnityEngine;

public class RBEManager : Singleton<RBEManager>
{
    
	private static Predicate<RBEPointMethodData> nonNullPointMethodFilter;
	public List<RBEUser> presentedRBEUserData = new List<RBEUser>();
	public List<RBEUser> lastRBEUserData = new List<RBEUser>();
	public List<RBEEventData> lastRBEEvents = new List<RBEEventData>();
	public List<RBEUser> lastReportedRBEUserData = new List<RBEUser>();
	public RBELeaderboard lastRBELeaderboard;

	public bool UseDebugLeaderboard;

	[Header("Missions & Achievements")]
	public List<RBEEventData> lastFTUE_Achievements = new List<RBEEventData>();

	public List<RBEEventData> lastAchievements = new List<RBEEventData>();

	public List<RBEEventData> lastMissions = new List<RBEEventData>();

	public DateTime nextResetTime;

	public List<RBEUser> lastFTUE_AchievementUserData = new List<RBEUser>();

	public List<RBEUser> lastAchievementsUserData = new List<RBEUser>();

	public List<RBEUser> lastMissionsUserData = new List<RBEUser>();

	public List<RBEUser> presentedFTUE_AchievementUserData = new List<RBEUser>();

	public List<RBEUser> presentedAchievementsUserData = new List<RBEUser>();

	public List<RBEUser> presentedMissionsUserData = new List<RBEUser>();

    public const string presentedRBEKey = "RBEPresented";

    public const string analyticsResportedRBEKey = "RBEReported";

	/// <summary>
	/// Rebuilds all four event lists from scratch, so an event missing from this payload
	/// disappears; Individual and Faction events share lastRBEEvents.
	/// </summary>
	public void ParseRBEEvents(List<object> events)
	{
		lastRBEEvents.Clear();
		lastFTUE_Achievements.Clear();
		lastAchievements.Clear();
		lastMissions.Clear();
		
		foreach (object item in events)
		{
			Dictionary<string, object> dictionary = item as Dictionary<string, object>;
			RBEEventData rBEEventData = new RBEEventData();
			rBEEventData.SetParent(DataManagerCore<RBEEventDataManager, RBEEventData>.Instance);
			rBEEventData.Populate(dictionary);
			switch (rBEEventData.EventType)
			{
				case RBEEventType.Individual:
				case RBEEventType.Faction:
				{
					lastRBEEvents.Add(rBEEventData);
					break;
				}
				case RBEEventType.FTUE_Achievement:
				{
					lastFTUE_Achievements.Add(rBEEventData);
					break;
				}
				case RBEEventType.Achievement:
				{
					lastAchievements.Add(rBEEventData);
					break;
				}
				case RBEEventType.Mission:
				{
					lastMissions.Add(rBEEventData);
					break;
				}
			}
		}
		// SetNewFtueMission is called only for FTUE achievements that are both of the locked kind
		// and unlocked for this player; the save is written once afterwards, and only if at least
		// one call returned true.
		bool flag = false;
		foreach (RBEEventData lastFTUEAchievement in RBEManager.Instance.lastFTUE_Achievements)
		{
			if (!DataManagerCore<TutorialDataManager, TutorialState>.Instance.IsLockedFtueAchievement(lastFTUEAchievement.ID) || !DataManagerCore<TutorialDataManager, TutorialState>.Instance.IsFTUEAchievementUnlocked(lastFTUEAchievement.ID) || !Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetNewFtueMission(lastFTUEAchievement.ID))
			{
				continue;
			}
			flag = true;
		}
		if (flag)
		{
			Singleton<PlayerInfoScript>.Instance.SaveWP();
		}
		if (Singleton<MainMenuController>.HasInstance)
		{
			Singleton<MainMenuController>.Instance.UpdateRBE();
		}
	}

	/// <summary>
	/// With _fromPlayerPref false the payload is live progress and fills the last* lists; with true
	/// it is the stored snapshot and fills the presented* lists. Only the target side is cleared.
	/// </summary>
	public void ParseRBEProgress(List<object> progresses, bool _fromPlayerPref = false)
	{
		if (!_fromPlayerPref)
		{
			lastRBEUserData.Clear();
			lastFTUE_AchievementUserData.Clear();
			lastAchievementsUserData.Clear();
			lastMissionsUserData.Clear();
		}
		else
		{
			presentedRBEUserData.Clear();
			presentedFTUE_AchievementUserData.Clear();
			presentedAchievementsUserData.Clear();
			presentedMissionsUserData.Clear();
		}
		List<RBEUser> rBEUsers = null;
		foreach (object progress in progresses)
		{
			Dictionary<string, object> dictionary = progress as Dictionary<string, object>;
			RBEUser rBEUser = new RBEUser(dictionary, null);
			RBEUser existingUser = null;
			if (rBEUser.Event == null)
			{
				continue;
			}
			switch (rBEUser.Event.EventType)
			{
				case RBEEventType.Individual:
				case RBEEventType.Faction:
				{
					if (!_fromPlayerPref)
					{
						rBEUsers = lastRBEUserData;
						// Analytics tracking runs only for live Individual or Faction progress,
						// never for snapshot reloads.
						WPAnalyticsManager.Instance.TrackRBEProgress(rBEUser);
					}
					else
					{
						rBEUsers = presentedRBEUserData;
					}
					break;
				}
				case RBEEventType.FTUE_Achievement:
				{
					if (!_fromPlayerPref)
					{
						rBEUsers = lastFTUE_AchievementUserData;
					}
					else
					{
						rBEUsers = presentedFTUE_AchievementUserData;
					}
					break;
				}
				case RBEEventType.Achievement:
				{
					if (!_fromPlayerPref)
					{
						rBEUsers = lastAchievementsUserData;
					}
					else
					{
						rBEUsers = presentedAchievementsUserData;
					}
					break;
				}
				case RBEEventType.Mission:
				{
					if (!_fromPlayerPref)
					{
						rBEUsers = lastMissionsUserData;
					}
					else
					{
						rBEUsers = presentedMissionsUserData;
					}
					break;
				}
			}
			if (rBEUsers != null)
			{
				// Entries are keyed by event ID, so a later entry for the same event replaces the
				// earlier one and duplicates in one payload collapse to the last.
				existingUser = rBEUsers.Find((RBEUser m) => m.EventID == rBEUser.Event.ID);
				if (existingUser != null)
				{
					rBEUsers.Remove(existingUser);
				}
				rBEUsers.Add(rBEUser);
			}
		}
		if (Singleton<MainMenuController>.HasInstance)
		{
			Singleton<MainMenuController>.Instance.UpdateRBE();
		}
		// The badge count reads only the last* lists, so a snapshot reload recounts the same live
		// data.
		UpdateMissionStack();
		SetNextResetTime();
	}

	/// <summary>
	/// Merges changed entries into the live lists without clearing them, so events absent from this
	/// payload keep their progress. The type comes from the event data manager by eventID, and
	/// unknown IDs are skipped.
	/// </summary>
	public void ParsePartialUpdatedRBEProgress(List<object> progresses)
	{
		List<RBEUser> rBEUsers = null;
		foreach (object progress in progresses)
		{
			Dictionary<string, object> dictionary = progress as Dictionary<string, object>;
			string str = TFUtils.LoadString(dictionary, "eventID", string.Empty);
			RBEEventData data = DataManagerCore<RBEEventDataManager, RBEEventData>.Instance.GetData(str, true);
			if (data == null)
			{
				continue;
			}
			switch (data.EventType)
			{
				case RBEEventType.Individual:
				case RBEEventType.Faction:
				{
					rBEUsers = lastRBEUserData;
					break;
				}
				case RBEEventType.FTUE_Achievement:
				{
					rBEUsers = lastFTUE_AchievementUserData;
					break;
				}
				case RBEEventType.Achievement:
				{
					rBEUsers = lastAchievementsUserData;
					break;
				}
				case RBEEventType.Mission:
				{
					rBEUsers = lastMissionsUserData;
					break;
				}
			}
			if (rBEUsers != null)
			{
				RBEUser existingUser = rBEUsers.Find((RBEUser m) => m.EventID == str);
				if (existingUser != null)
				{
					rBEUsers.Remove(existingUser);
				}
				// The replaced entry, or null for a new event, goes to the constructor with the
				// partial dictionary.
				RBEUser rBEUser = new RBEUser(dictionary, existingUser);
				rBEUsers.Add(rBEUser);
			}
		}
		if (Singleton<MainMenuController>.HasInstance)
		{
			Singleton<MainMenuController>.Instance.UpdateRBE();
		}
		UpdateMissionStack();
		SetNextResetTime();
	}

	/// <summary>
	/// Counts claimable milestones that carry at least one reward; FTUE achievements not yet
	/// unlocked add nothing. One user with three claimable milestones, one rewardless, adds 2. A
	/// null list gives 0.
	/// </summary>
	private int GetClaimableMissionCount(List<RBEUser> _list)
	{
		int num = 0;
		if (_list == null)
		{
			return num;
		}
		foreach (RBEUser item in _list)
		{
			if (item.Event.EventType == RBEEventType.FTUE_Achievement && !DataManagerCore<TutorialDataManager, TutorialState>.Instance.IsFTUEAchievementUnlocked(item.Event.ID))
			{
				continue;
			}
			if (item.ClaimableMilestones != null)
			{
				foreach (RBEMilestoneEntry claimableMilestone in item.ClaimableMilestones)
				{
					if (claimableMilestone.RewardEntries.Count <= 0)
					{
						continue;
					}
					num++;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// FTUE achievements always count toward the badge; missions and achievements count only once
	/// their menus are unlocked. The total is pushed only when a StackCountManager exists.
	/// </summary>
	private void UpdateMissionStack()
	{
		int claimableMissionCount = 0;
		claimableMissionCount += GetClaimableMissionCount(lastFTUE_AchievementUserData);
		if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsFeatureUnlocked(MenuType.Missions))
		{
			claimableMissionCount += GetClaimableMissionCount(lastMissionsUserData);
		}
		if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsFeatureUnlocked(MenuType.Achievements))
		{
			claimableMissionCount += GetClaimableMissionCount(lastAchievementsUserData);
		}
		if (Singleton<StackCountManager>.HasInstance)
		{
			Singleton<StackCountManager>.Instance.Set(StackCountType.Stack_Missions, claimableMissionCount);
		}
	}

	/// <summary>
	/// True if any FTUE achievement has something to claim or its score is still below its target
	/// milestone. Achievements with no user entry are skipped.
	/// </summary>
	public bool IsFTUE_AchievementAvailable()
	{
		foreach (RBEEventData lastFTUEAchievement in lastFTUE_Achievements)
		{
			RBEUser item = lastFTUE_AchievementUserData.Find((RBEUser m) => m.EventID == lastFTUEAchievement.ID);
			if (item == null)
			{
				continue;
			}
			if (item.ClaimableMilestones != null && item.ClaimableMilestones.Count > 0)
			{
				return true;
			}
			string str = string.Empty;
			int score = item.Score;
			int milestonePoint = 0;
			RBEPointMethodData data = lastFTUEAchievement.PointMethodGroup.MethodEntries.Find((RBEPointMethodData pm) => pm != null);
			str = item.Segment;
			RBEMilestoneEntry milestoneEntry = null;
			// Uses the segment entry matching the player's segment, falling back to the first
			// entry.
			RBESegmentEntry segmentEntry = lastFTUEAchievement.SegmentData.SegmentEntries.Find((RBESegmentEntry m) => m.SegmentID == str);
			if (segmentEntry == null)
			{
				segmentEntry = lastFTUEAchievement.SegmentData.SegmentEntries[0];
			}
			if (segmentEntry != null)
			{
				RBEMilestoneData milestoneReward = segmentEntry.MilestoneReward;
				if (milestoneReward != null)
				{
					// The target is the next threshold above the score, else the highest below it,
					// else the first. With thresholds 10, 20, 30, a score of 15 targets 20 and
					// returns true; a score of 30 falls back to 20 and does not.
					milestoneEntry = milestoneReward.GetNextMilestoneEntry(score);
					if (milestoneEntry == null)
					{
						milestoneEntry = milestoneReward.GetPreviousMilestoneEntry(score);
					}
					if (milestoneEntry == null && milestoneReward.MilestoneEntries != null && milestoneReward.MilestoneEntries.Count > 0)
					{
						milestoneEntry = milestoneReward.MilestoneEntries[0];
					}
					if (milestoneEntry != null)
					{
						milestonePoint = milestoneEntry.MilestonePoint;
					}
				}
			}
			if (score < milestonePoint)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Takes today's reset hour in server UTC and moves it forward a day at a time until it is not
	/// in the past. With hour 5 and server time 07:30, the result is 05:00 tomorrow; at 04:00 it is
	/// 05:00 today.
	/// </summary>
	private void SetNextResetTime()
	{
		DateTime serverTimeUtc = TFUtils.ServerTimeUtc;
		nextResetTime = new DateTime(serverTimeUtc.Year, serverTimeUtc.Month, serverTimeUtc.Day, MiscParams.DailyMissionResetTimeInUTC, 0, 0);
		TimeSpan ticks = nextResetTime - serverTimeUtc;
		while (ticks.Ticks < (long)0)
		{
			nextResetTime = nextResetTime.AddDays(1);
			ticks = nextResetTime - serverTimeUtc;
		}
	}

	/// <summary>
	/// Defaults to lastRBEUserData. All entries with this event ID are removed first, so a null
	/// progress just deletes the event's entry.
	/// </summary>
	public void ParseSingleRBEProgress(string eventId, Dictionary<string, object> progress, List<RBEUser> list = null)
	{
		if (list == null)
		{
			list = lastRBEUserData;
		}
		if (list == null)
		{
			return;
		}
		list.RemoveAll((RBEUser p) => string.Equals(p.EventID, eventId));
		if (progress != null)
		{
			RBEUser rBEUser = new RBEUser(progress, null);
			list.Add(rBEUser);
		}
		if (Singleton<MainMenuController>.HasInstance)
		{
			Singleton<MainMenuController>.Instance.UpdateRBE();
		}
		UpdateMissionStack();
		SetNextResetTime();
	}

	public void ParseRBELeaderboards(Dictionary<string, object> dict)
	{
		lastRBELeaderboard = new RBELeaderboard(dict);
	}

	public RBEUser GetRBEUser(string eventID)
	{
		RBEUser rBEUser = lastRBEUserData.Find((RBEUser m) => m.EventID == eventID);
		return rBEUser;
	}

	public RBEUser GetPresentedRBEUser(string eventID)
	{
		// An empty snapshot triggers a load from PlayerPrefs, so the first call fills it lazily;
		// an empty stored snapshot reloads on every call.
		if (presentedRBEUserData.Count == 0)
		{
			LoadRBEProgressionFromPlayerPref();
		}
		RBEUser rBEUser = presentedRBEUserData.Find((RBEUser m) => m.EventID == eventID);
		return rBEUser;
	}

	/// <summary>
	/// Builds one entry per live event, keeping its presented entry where one exists and the live
	/// one otherwise; presented entries for events not in the live list are dropped.
	/// </summary>
	public void FillEmptyProgressionsToPlayerPref()
	{
		List<RBEUser> rBEUsers = new List<RBEUser>();
		using (List<RBEUser>.Enumerator enumerator = lastRBEUserData.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				RBEUser user = enumerator.Current;
				RBEUser rBEUser = user;
				RBEUser presentedUser = presentedRBEUserData.Find((RBEUser m) => m.EventID == user.EventID);
				if (presentedUser != null)
				{
					rBEUser = presentedUser;
				}
				rBEUsers.Add(rBEUser);
			}
		}
		WriteToPlayerPref(rBEUsers);
	}

	/// <summary>
	/// An empty eventID takes live progress for every event; an ID takes it only for that event,
	/// others keeping presented entries. Saving B with live A and B and stored A leaves A stored
	/// and B live.
	/// </summary>
	public void SaveRBEProgressionToPlayerPref(string eventID = "")
	{
		List<RBEUser> rBEUsers = new List<RBEUser>();
		using (List<RBEUser>.Enumerator enumerator = lastRBEUserData.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				RBEUser user = enumerator.Current;
				bool isRequestedEvent = eventID == string.Empty || user.EventID == eventID;
				RBEUser rBEUser = user;
				if (!isRequestedEvent)
				{
					RBEUser presentedUser = presentedRBEUserData.Find((RBEUser m) => m.EventID == user.EventID);
					if (presentedUser != null)
					{
						rBEUser = presentedUser;
					}
				}
				rBEUsers.Add(rBEUser);
			}
		}
		WriteToPlayerPref(rBEUsers);
	}

	/// <summary>
	/// Reloads right after writing, so presentedRBEUserData is rebuilt as new objects from exactly
	/// what was stored.
	/// </summary>
	private void WriteToPlayerPref(List<RBEUser> usersToUpdate)
	{
		List<object> objs = new List<object>();
		foreach (RBEUser rBEUser in usersToUpdate)
		{
			objs.Add(GetUserDict(rBEUser));
		}
		string json = MiniJSON.Json.Serialize(objs);
		PlayerPrefs.SetString("RBEPresented", json);
		LoadRBEProgressionFromPlayerPref();
	}

	private void WriteReportedRBEToPlayerPref(List<RBEUser> usersToUpdate)
	{
		List<object> objs = new List<object>();
		foreach (RBEUser rBEUser in usersToUpdate)
		{
			objs.Add(GetUserDict(rBEUser));
		}
		string json = MiniJSON.Json.Serialize(objs);
		PlayerPrefs.SetString("RBEReported", json);
		LoadReportedRBEProgressionFromPlayerPref();
	}

	/// <summary>
	/// Both stored lists are built from these dictionaries and read back by passing each to the
	/// RBEUser constructor, so these key names are the stored format.
	/// </summary>
	private Dictionary<string, object> GetUserDict(RBEUser _usr)
	{
		Dictionary<string, object> strs = new Dictionary<string, object>();
		strs.Add("eventID", _usr.EventID);
		strs.Add("name", _usr.UserName);
		strs.Add("event_active", _usr.IsEventActive);
		strs.Add("event_points", _usr.EventProgression);
		strs.Add("event_completions", _usr.CompletedPrimaryObjectives);
		strs.Add("bonus_points", _usr.BonusProgression);
		strs.Add("bonus_completions", _usr.CompletedBonusList);
		strs.Add("claimable_milestones", _usr.ClaimableMilestonesList);
		strs.Add("score", _usr.Score);
		strs.Add("rank", _usr.Rank);
		return strs;
	}

	public void LoadReportedRBEProgressionFromPlayerPref()
	{
		// Clears first, so a missing key or empty string leaves the reported list empty; entries
		// whose event can't be resolved are skipped.
		lastReportedRBEUserData.Clear();
		if (PlayerPrefs.HasKey("RBEReported"))
		{
			string str = PlayerPrefs.GetString("RBEReported");
			if (!string.IsNullOrEmpty(str))
			{
				List<object> objs = (List<object>)MiniJSON.Json.Deserialize(str);
				foreach (object obj in objs)
				{
					Dictionary<string, object> dictionary = obj as Dictionary<string, object>;
					RBEUser rBEUser = new RBEUser(dictionary, null);
					if (rBEUser.Event == null)
					{
						continue;
					}
					lastReportedRBEUserData.Add(rBEUser);
				}
			}
		}
	}

	public RBEUser GetReportedRBEProgression(string _event_id)
	{
		return lastReportedRBEUserData.Find((RBEUser m) => m.EventID == _event_id);
	}

	/// <summary>
	/// Keeps one reported entry per event ID, then persists the whole list, which reloads it.
	/// </summary>
	public void UpdateReportedRBEProgression(RBEUser _usr)
	{
		RBEUser rBEUser = null;
		rBEUser = lastReportedRBEUserData.Find((RBEUser m) => m.EventID == _usr.Event.ID);
		if (rBEUser != null)
		{
			lastReportedRBEUserData.Remove(rBEUser);
		}
		lastReportedRBEUserData.Add(_usr);
		WriteReportedRBEToPlayerPref(lastReportedRBEUserData);
	}

	/// <summary>
	/// With no key, SaveRBEProgressionToPlayerPref writes live data and, via WriteToPlayerPref,
	/// re-enters this method, which now finds the key; the outer call then parses the same string
	/// again.
	/// </summary>
	public void LoadRBEProgressionFromPlayerPref()
	{
		if (!PlayerPrefs.HasKey("RBEPresented"))
		{
			SaveRBEProgressionToPlayerPref(string.Empty);
		}
		string str = PlayerPrefs.GetString("RBEPresented");
		List<object> objs = (List<object>)MiniJSON.Json.Deserialize(str);
		ParseRBEProgress(objs, true);
		// Only the first entry's name is checked; if it belongs to another player, the snapshot is
		// overwritten with live data and parsed again.
		if (presentedRBEUserData.Count > 0)
		{
			RBEUser item = presentedRBEUserData[0];
			if (item != null && item.UserName != Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.PlayerName)
			{
				List<object> liveObjs = new List<object>();
				foreach (RBEUser liveUser in lastRBEUserData)
				{
					liveObjs.Add(GetUserDict(liveUser));
				}
				PlayerPrefs.SetString("RBEPresented", MiniJSON.Json.Serialize(liveObjs));
				str = PlayerPrefs.GetString("RBEPresented");
				objs = (List<object>)MiniJSON.Json.Deserialize(str);
				ParseRBEProgress(objs, true);
			}
		}
	}

	public void DeleteRBEProgressionFromPlayerPref()
	{
		PlayerPrefs.DeleteKey("RBEPresented");
	}

	/// <summary>
	/// Shows at most one toast per call, for the first event whose definition is now inactive but
	/// was active when stored; every such event is still marked inactive and saved.
	/// </summary>
	public void EventEndToast()
	{
		bool flag = false;
		// Iterates a copy because each save reloads and refills presentedRBEUserData.
		List<RBEUser> rBEUsers = new List<RBEUser>(presentedRBEUserData);
		using (List<RBEUser>.Enumerator enumerator = rBEUsers.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				RBEUser user = enumerator.Current;
				if (user == null)
				{
					continue;
				}
				RBEEventData rBEEventData = lastRBEEvents.Find((RBEEventData m) => m.ID == user.EventID);
				if (rBEEventData == null)
				{
					continue;
				}
				if (!rBEEventData.IsActive && user.IsEventActive)
				{
					if (!flag)
					{
						string msg = string.Format(LORNETIALocalization.Get("!!RBE_EVENT_END"), LORNETIALocalization.Get(user.Event.EventName));
						ToastController.ShowSimpleText(msg, "whiplash://dat.Action.rbe/" + user.EventID);
						flag = true;
					}
					user.IsEventActive = false;
					// This writes the event's entry from lastRBEUserData into the snapshot,
					// leaving the others as stored.
					SaveRBEProgressionToPlayerPref(user.EventID);
				}
			}
		}
	}

	/// <summary>
	/// Reads the stored snapshot, not live progress; 0 when the event has no entry.
	/// </summary>
	public int GetProgressScore(string eventId)
	{
		RBEUser rBEUser = presentedRBEUserData.Find((RBEUser m) => m.EventID == eventId);
		if (rBEUser != null)
		{
			return rBEUser.Score;
		}
		return 0;
	}

	#region RBEStack
	
	/// <summary>
	/// Events the player has seen, each with event ID, end time as a Unix-timestamp string and
	/// player name; persisted as JSON under RBEStack.
	/// </summary>
	public List<RBEStack> shownRBEStack = new List<RBEStack>();
	
	/// <summary>
	/// Reloads the seen list, dropping ended records, then each live event adds the larger of its
	/// uncollected milestones and 1 if running and unseen. An unseen running event with 2
	/// uncollected adds 2, with none 1; a seen one with none 0.
	/// </summary>
	public int GetCurrentRBEStackCount()
    {
        LoadRBEStackFromPlayerPref();
        int num = 0;
        for (int i = 0; i < RBEManager.Instance.lastRBEEvents.Count; i++)
        {
            int unseenCount = 0;
            int uncollectedCount = 0;
            RBEUser rBEUser = RBEManager.Instance.GetRBEUser(RBEManager.Instance.lastRBEEvents[i].ID);
            if ((rBEUser != null) && (rBEUser.GetNumUncollectedMilestones() > 0))
            {
                uncollectedCount = rBEUser.GetNumUncollectedMilestones();
            }
            bool flag = true;
            int index = 0;
            while (index < this.shownRBEStack.Count)
            {
                if (this.shownRBEStack[index].eventID == RBEManager.Instance.lastRBEEvents[i].ID)
                {
                    // Matching on end time too means an event ID returning with a new end time
                    // counts as unseen again.
                    if (this.shownRBEStack[index].eventEnd == UnityExtensions.UnixTimestamp(RBEManager.Instance.lastRBEEvents[i].EndTime).ToString())
                    {
                        flag = false;
                    }
                }
                index++;
            }
            uint eventEnd = UnityExtensions.UnixTimestamp(RBEManager.Instance.lastRBEEvents[i].EndTime);
            uint now = UnityExtensions.UnixTimestamp(TFUtils.ServerTimeUtc);
            if (eventEnd > now)
            {
                if (flag == true)
                {
                    unseenCount = Mathf.Max(unseenCount, 1);
                }
            }
            num += Mathf.Max(unseenCount, uncollectedCount);
        }
        return num;
    }

	/// <summary>
	/// Returns uncollected milestones when above 0, else -1 if no seen record has this ID, whatever
	/// its end time, else 0. Reads shownRBEStack without reloading.
	/// </summary>
	public int GetRBEStackCountForEvent(string eventID)
	{
		int num = 1;
		int uncollectedCount = 0;
		foreach (RBEStack rBEStack in shownRBEStack)
		{
			if (rBEStack.eventID != eventID)
			{
				continue;
			}
			num = 0;
			break;
		}
		RBEUser rBEUser = GetRBEUser(eventID);
		if (rBEUser != null)
		{
			uncollectedCount = rBEUser.GetNumUncollectedMilestones();
		}
		if (uncollectedCount > 0)
		{
			return uncollectedCount;
		}
		if (num > 0)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Adds a record only if none matches both ID and end time, so duplicates are not stored.
	/// </summary>
	public void ShownEventUpdateRBEStack(string eventID, string endTime)
	{
		foreach (RBEStack rBEStack in Singleton<RBEManager>.Instance.shownRBEStack)
		{
			if (rBEStack.eventID != eventID || !(rBEStack.eventEnd == endTime))
			{
				continue;
			}
			return;
		}
		RBEStack newStack = new RBEStack(eventID, endTime);
		shownRBEStack.Add(newStack);
		SaveRBEStackToPlayerPref();
	}

	public void SaveRBEStackToPlayerPref(string eventID = "")
	{
		List<RBEStack> rBEStacks = new List<RBEStack>();
		foreach (RBEStack rBEStack in shownRBEStack)
		{
			RBEStack stackToSave = rBEStack;
			rBEStacks.Add(stackToSave);
		}
		WriteRBEStackToPlayerPref(rBEStacks);
	}

	/// <summary>
	/// Reloading after the write also drops records whose end time has passed.
	/// </summary>
	private void WriteRBEStackToPlayerPref(List<RBEStack> stacksToSave)
	{
		List<object> objs = new List<object>();
		foreach (RBEStack rBEStack in stacksToSave)
		{
			Dictionary<string, object> strs = new Dictionary<string, object>();
			strs.Add("UserName", rBEStack.UserName);
			strs.Add("eventID", rBEStack.eventID);
			strs.Add("eventEnd", rBEStack.eventEnd);
			objs.Add(strs);
		}
		string json = MiniJSON.Json.Serialize(objs);
		PlayerPrefs.SetString("RBEStack", json);
		LoadRBEStackFromPlayerPref();
	}
	
	/// <summary>
	/// A missing key is first filled with an empty list, so a first run parses an empty array.
	/// </summary>
	public void LoadRBEStackFromPlayerPref()
	{
		if (!PlayerPrefs.HasKey("RBEStack"))
		{
			WriteRBEStackToPlayerPref(new List<RBEStack>());
		}
		string str = PlayerPrefs.GetString("RBEStack");
		List<object> objs = (List<object>)MiniJSON.Json.Deserialize(str);
		shownRBEStack.Clear();
		foreach (object obj in objs)
		{
			Dictionary<string, object> dictionary = obj as Dictionary<string, object>;
			RBEStack rBEStack = new RBEStack(dictionary);
			bool flag = false;
			int num = 0;
			int now = 0;
			// Records whose end time is not a whole number or lies before the current server time
			// are dropped.
			int.TryParse(UnityExtensions.UnixTimestamp(TFUtils.ServerTimeUtc).ToString(), out now);
			if (!int.TryParse(rBEStack.eventEnd, out num))
			{
				flag = true;
			}
			if (!flag && num < now)
			{
				flag = true;
			}
			if (flag)
			{
				continue;
			}
			shownRBEStack.Add(rBEStack);
		}
		// Only the first record's name is checked; if it belongs to another player the stored key
		// is deleted, so the next load starts empty.
		if (shownRBEStack.Count > 0)
		{
			RBEStack item = shownRBEStack[0];
			if (item.UserName != Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.PlayerName)
			{
				DeleteRBEStackFromPlayerPref();
			}
		}
	}

	public void DeleteRBEStackFromPlayerPref()
	{
		PlayerPrefs.DeleteKey("RBEStack");
	}

	#endregion
	
	private bool mUseForceEventEnd;
	
	public void DebugSetEventEndDate()
	{
		mUseForceEventEnd = true;
	}
}
