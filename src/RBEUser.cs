/*
 * Models one player's state in a rules-based event, along with leaderboard rows and a small
 * event/stack record, all built from server dictionaries. RBEUser's constructor takes each field
 * from the incoming dictionary when its key is present, otherwise from an optional earlier
 * snapshot, otherwise from a default. Its query methods then read the resulting per-method
 * dictionaries and milestone list, keyed by point-method ID. Claiming a milestone is a two-step
 * exchange: a claim request, then, only on success, a progress refresh that delivers the caller's
 * stored callback. RBELeaderboard ranks rows by their server order and can pad and shuffle them
 * for debugging.
 */
using System.Collections.Generic;
using MisaFen;

public class RBEUser : RBEEntry
{
	public string EventID;
	public bool IsEventActive;
	public string Segment;
	public bool IsNew;

	/// <summary>
	/// Set by OnClickClaim and handed to the progress request only after a successful claim; a null
	/// argument to OnClickClaim leaves the earlier callback in place.
	/// </summary>
	private MessageCallback mAfterClaimCallback;

	/// <summary>
	/// Bonus method ID mapped to its completion count; GetCompletionCount reads it for Bonus
	/// entries.
	/// </summary>
	public Dictionary<string, int> CompletedBonusList = new Dictionary<string, int>();

	//Primary objectives
	public Dictionary<string, int> CompletedPrimaryObjectives = new Dictionary<string, int>();

	//Progression from bonus objectives
	public Dictionary<string, int> BonusProgression = new Dictionary<string, int>();

	//Progression from repeatable primary objectives
	public Dictionary<string, int> EventProgression = new Dictionary<string, int>();

	public List<string> ClaimableMilestonesList = new List<string>();
	/// <summary>
	/// Built from numeric milestone IDs; IDs that the milestone data manager cannot resolve are
	/// dropped, so this can hold fewer entries than the server sent.
	/// </summary>
	public List<RBEMilestoneEntry> ClaimableMilestones = new List<RBEMilestoneEntry>();

	/// <summary>
	/// Each value comes from dict if the key exists, else from previousData, else a default; for
	/// example, with no "score" key, a previous Score of 40 gives 40, and no previous data gives 0.
	/// </summary>
	public RBEUser(Dictionary<string, object> dict, RBEUser previousData = null)
	{
		EventID = TFUtils.LoadString(dict, "eventID", previousData == null ? string.Empty : previousData.EventID);
		Segment = TFUtils.LoadString(dict, "segment", previousData == null ? string.Empty : previousData.Segment);

		Score = TFUtils.LoadInt(dict, "score", previousData == null ? 0 : previousData.Score);
		Rank = TFUtils.LoadInt(dict, "rank", previousData == null ? 0 : previousData.Rank);

		if (dict.ContainsKey("event_active"))
		{
			IsEventActive = TFUtils.LoadBool(dict, "event_active", true);
		}
		else if(previousData != null)
		{
			IsEventActive = previousData.IsEventActive;
		}
		else
		{
			// Reads the Event property, which looks up by EventID, so this must run after EventID
			// is loaded.
			IsEventActive = (Event != null) && Event.IsActive;
		}

		if (dict.ContainsKey("name"))
		{
			UserName = TFUtils.LoadString(dict, "name", string.Empty);
		}
		else if (previousData != null)
		{
			UserName = previousData.UserName;
		}
		else
		{
			// Without a name or earlier snapshot, the record is labelled with the local player's
			// name.
			UserName = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.PlayerName;
		}

		UserId = TFUtils.LoadString(dict, "user_id", previousData == null ? string.Empty : previousData.UserId);



		// Each value is turned into text and parsed with int.TryParse, so "12" gives 12 and "abc"
		// gives 0; if the key exists but is not a dictionary, progression stays empty and previous
		// data is not used.
		Dictionary<string, int> progression = BonusProgression;
		if (dict.ContainsKey("bonus_points"))
		{
			if (dict["bonus_points"] is Dictionary<string, object> bProgression)
			{
				foreach (KeyValuePair<string, object> p in bProgression)
				{
					int ptValue = 0;
					int.TryParse(p.Value.ToString(), out ptValue);

					if (progression.ContainsKey(p.Key))
					{
						progression[p.Key] = progression[p.Key] + ptValue;
					}
					else
					{
						progression.Add(p.Key, ptValue);
					}
				}
			}
		}
		else if (previousData != null)
		{
			foreach (KeyValuePair<string, int> p in previousData.BonusProgression)
			{
				progression[p.Key] = p.Value;
			}
		}

		if (dict.ContainsKey("claimable_milestones"))
        {
			if(dict["claimable_milestones"] is List<object> claimableList)
            {
				foreach(var claim in claimableList)
                {
					// Convert.ToInt32 throws on an item that is not numeric, which aborts the
					// whole constructor.
					var milestoneEntry = RBEMilestoneDataManager.Instance.GetMilestoneEntryOfNumberID(System.Convert.ToInt32(claim));
					if(milestoneEntry != null)
                    {
						ClaimableMilestones.Add(milestoneEntry);
					}
				}
            }
        }
		else if(previousData != null)
        {
			// Reuses the same milestone entry objects as the earlier snapshot rather than new
			// ones.
			ClaimableMilestones.AddRange(previousData.ClaimableMilestones);
		}

		//LOAD COMPLETIONS
		{
			Dictionary<string, int> nCompList = CompletedBonusList;
			if (dict.ContainsKey("bonus_completions"))
			{
				if (dict["bonus_completions"] is Dictionary<string, object> bCompletion)
				{
					foreach (KeyValuePair<string, object> p in bCompletion)
					{
						int count = 0;
						int.TryParse(p.Value.ToString(), out count);

						if (nCompList.ContainsKey(p.Key))
						{
							nCompList[p.Key] = nCompList[p.Key] + count;
						}
						else
						{
							nCompList.Add(p.Key, count);
						}
					}
				}
			}
			else if (previousData != null)
			{
				foreach (KeyValuePair<string, int> p in previousData.CompletedBonusList)
				{
					nCompList[p.Key] = p.Value;
				}
			}
		}

		//LOAD PROGRESSION
		{
			Dictionary<string, int> pList = EventProgression;
			if (dict.ContainsKey("event_points"))
			{
				if (dict["event_points"] is Dictionary<string, object> event_points)
				{
					foreach (KeyValuePair<string, object> p in event_points)
					{
						int ptValue = 0;
						int.TryParse(p.Value.ToString(), out ptValue);

						if (pList.ContainsKey(p.Key))
						{
							pList[p.Key] = pList[p.Key] + ptValue;
						}
						else
						{
							pList.Add(p.Key, ptValue);
						}
					}
				}
			}
			else if (previousData != null)
			{
				foreach (KeyValuePair<string, int> p in previousData.EventProgression)
				{
					pList[p.Key] = p.Value;
				}
			}
		}

		//LOAD PRIMARY COMPLETIONS
		{
			Dictionary<string, int> cpList = CompletedPrimaryObjectives;
			if (dict.ContainsKey("event_completions"))
			{
				if (dict["event_completions"] is Dictionary<string, object> event_points)
				{
					foreach (KeyValuePair<string, object> p in event_points)
					{
						int ptValue = 0;
						int.TryParse(p.Value.ToString(), out ptValue);

						if (cpList.ContainsKey(p.Key))
						{
							cpList[p.Key] = cpList[p.Key] + ptValue;
						}
						else
						{
							cpList.Add(p.Key, ptValue);
						}
					}
				}
			}
			else if (previousData != null)
			{
				foreach (KeyValuePair<string, int> p in previousData.CompletedPrimaryObjectives)
				{
					cpList[p.Key] = p.Value;
				}
			}
            else
            {
				// With neither a completions key nor earlier data, primary completions are seeded
				// from EventProgression, so the progression block above must run first.
				foreach (KeyValuePair<string, int> p in this.EventProgression)
				{
					cpList[p.Key] = p.Value;
				}
			}
		}
	}

	public RBEEventData Event
    {
        get
        {
			// Recomputed on every access: the manager's recent events are searched first, then the
			// event data manager; the result can be null.
			var eventData = Singleton<RBEManager>.Instance.lastRBEEvents.Find(m => m.ID == this.EventID);
            if (eventData == null)
            {
				eventData = RBEEventDataManager.Instance.GetData(EventID, true);
            }

			return eventData;
        }
    }

	/// <summary>
	/// Completed or null entries give 0; with currentCompletionOnly, progress is taken modulo
	/// CompletionCount, e.g. 7 points with a count of 3 gives 1, which requires a nonzero
	/// CompletionCount.
	/// </summary>
	public int GetProgressPoints(RBEPointMethodEntry entry, bool currentCompletionOnly)
    {
		if (entry == null || entry.Completed)
		{
			return 0;
		}

		int progress = 0;

		if (entry.MethodType == RBEPointMethodType.Primary)
		{
			EventProgression.TryGetValue(entry.PointMethodID, out progress);

			if(currentCompletionOnly)
				progress %= entry.Data.CompletionCount;
		}
		else if (entry.MethodType == RBEPointMethodType.Bonus)
		{
			BonusProgression.TryGetValue(entry.PointMethodID, out progress);
		}

		return progress;

	}

	public int GetCompletionsScore(RBEPointMethodEntry entry)
	{
		if (entry == null || entry.Completed)
		{
			return 0;
		}

		int completions = GetCompletionCount(entry);
		// For example, 4 completions at a Score of 25 give 100.
		int score = completions * entry.Data.Score;
		return score;
	}

	public int GetCompletionCount(RBEPointMethodEntry entry)
	{
		if (entry == null || entry.Completed)
		{
			return 0;
		}

		int count = 0;

		if (entry.MethodType == RBEPointMethodType.Primary)
		{
			CompletedPrimaryObjectives.TryGetValue(entry.PointMethodID, out count);
		}
		else if (entry.MethodType == RBEPointMethodType.Bonus)
		{
			CompletedBonusList.TryGetValue(entry.PointMethodID, out count);
		}

		return count;
	}

	/// <summary>
	/// Primary entries come from the event's method group and bonus entries from BonusProgression;
	/// completed bonuses are appended with Completed set only when no entry, primary or bonus,
	/// already uses that ID.
	/// </summary>
	public List<RBEPointMethodEntry> GetAllMethodList(bool addCompletedBonuses = false)
	{
		List<RBEPointMethodEntry> list = new List<RBEPointMethodEntry>();

		RBEEventData rbeEvent = Event;

		if (rbeEvent != null)
		{
			foreach (RBEPointMethodData m in rbeEvent.PointMethodGroup.MethodEntries)
			{
				RBEPointMethodEntry entry = new RBEPointMethodEntry(m.ID, RBEPointMethodType.Primary, false);
				list.Add(entry);
			}
		}

		foreach (KeyValuePair<string, int> m in BonusProgression)
		{
			RBEPointMethodEntry entry = new RBEPointMethodEntry(m.Key, RBEPointMethodType.Bonus, false);
			list.Add(entry);
		}

		if (addCompletedBonuses)
		{
			foreach (KeyValuePair<string, int> p in CompletedBonusList)
			{
				var pMethod = list.Find(o => o.PointMethodID == p.Key);

				if (pMethod == null)
				{
					RBEPointMethodEntry entry = new RBEPointMethodEntry(p.Key, RBEPointMethodType.Bonus, true);
					list.Add(entry);
				}
			}
		}

		return list;
	}

	/// <summary>
	/// Returns the entry with the lowest MilestonePoint; ties keep the first, and points at or
	/// above the 1000000 start value are never chosen, so an empty list gives null.
	/// </summary>
	public RBEMilestoneEntry GetNextClaimable()
	{
		RBEMilestoneEntry result = null;

		int claimableMilstone = 1000000;

		foreach (RBEMilestoneEntry claimable in ClaimableMilestones)
		{
			if (claimable.MilestonePoint < claimableMilstone)
			{
				claimableMilstone = claimable.MilestonePoint;
				result = claimable;
			}

		}

		return result;
	}

	/// <summary>
	/// Returns the first entry whose point is not below the running minimum in list order: [10, 20]
	/// gives 20, [20, 10, 30] gives 30, and an empty or single-entry list gives null.
	/// </summary>
	public RBEMilestoneEntry GetNextNextClaimable()
    {
		int claimableMilstone = 1000000;

		foreach (RBEMilestoneEntry claimable in ClaimableMilestones)
		{
			if (claimable.MilestonePoint < claimableMilstone)
			{
				claimableMilstone = claimable.MilestonePoint;
			}
			else
            {
				return claimable;
            }
		}

		return null;
	}

	public RBEMilestoneEntry GetLastClaimed()
	{
		RBEMilestoneEntry result = null;
		var nClaimable = GetNextClaimable();
		// Needs Event to be non-null and a segment entry matching Segment; otherwise the calls
		// below hit a null reference.
		var segmentEntry = this.Event.SegmentData.SegmentEntries.Find(m => m.SegmentID == Segment);
		if (nClaimable != null)
		{
			// The milestone before the next claimable point; when nothing is claimable, the one
			// before the current Score.
			return segmentEntry.MilestoneReward.GetPreviousMilestoneEntry(nClaimable.MilestonePoint);
		}

		result = segmentEntry.MilestoneReward.GetPreviousMilestoneEntry(Score);

		return result;
	}

	public int GetNumUncollectedMilestones()
	{
		int claimableMilestones = 0;

		claimableMilestones = ClaimableMilestones.Count;

		return claimableMilestones;
	}

	public void OnClickClaim(MessageCallback callback)
	{
		if (callback != null)
		{
			mAfterClaimCallback = callback;
		}

		var req = Multiplayer.Multiplayer.ClaimRulesBasedEventMilestoneReward(Singleton<SessionManager>.Instance.theSession, Event.ID, OnClickClaimCallback);
		// Registers the block for the claim message code before the request executes, so the wait
		// is in place when the reply arrives.
		Singleton<ICMultiplayer>.Instance.BlockTillMessage((int)EMessageCode.RULES_BASED_EVENT_CLAIM_MILESTONE_REWARD, null, req);
		req.Execute();
	}

	private void OnClickClaimCallback(bool success, Dictionary<string, object> dict)
	{
		// A failed claim does nothing further: no refresh is requested and the stored callback is
		// not invoked.
		if (success)
		{
			var req = Multiplayer.Multiplayer.GetRulesBasedEventsProgress(Singleton<SessionManager>.Instance.theSession, mAfterClaimCallback);
			Singleton<ICMultiplayer>.Instance.BlockTillMessage((int)EMessageCode.RULES_BASED_EVENT_PROGRESS, null, req);
			req.Execute();
		}
	}
}

/// <summary>
/// Plain row data shared by leaderboard rows and RBEUser; the alliance fields are only filled by
/// RBELeaderboard.
/// </summary>
public class RBEEntry
{
	public string UserName;
	public string UserId;
	public int Rank;
	public int Score;
	public string AllianceName;
	public string AllianceID;
	public string AllianceSymbol;
	public int AllianceMembers;
	public int AllianceLevel;
	public int AllianceMaxCount;
}

public class RBEStack
{
	public string UserName;
	public string eventID;
	public string eventEnd;

	/// <summary>
	/// A missing "UserName" key falls back to the local player's name; missing event keys become
	/// empty strings.
	/// </summary>
	public RBEStack(Dictionary<string, object> dict)
	{
		eventID = TFUtils.LoadString(dict, "eventID", string.Empty);

		if (dict.ContainsKey("UserName"))
		{
			UserName = TFUtils.LoadString(dict, "UserName", string.Empty);
		}
		else
		{
			UserName = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.PlayerName;
		}

		eventEnd = TFUtils.LoadString(dict, "eventEnd", string.Empty);
	}

	public RBEStack(string eventID, string eventEnd)
	{
		this.eventID = eventID;
		this.eventEnd = eventEnd;

		UserName = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.PlayerName;
	}
}

public class RBELeaderboard
{
	public string EventID;
	public List<RBEEntry> LeaderboardEntries = new List<RBEEntry>();

	/// <summary>
	/// Bounds for debug name length; UnityEngine.Random.Range excludes the int maximum, so names
	/// have 3 to 9 characters.
	/// </summary>
	private int min = 3;
	private int max = 10;
	private const string glyphs = "abcdefghijklmnopqrstuvwxyz0123456789";

	public RBELeaderboard(Dictionary<string, object> dict)
	{
		EventID = TFUtils.LoadString(dict, "eventID", string.Empty);
		// "lb" must be present and be a list, or the indexer throws or board is null.
		var board = dict["lb"] as List<object>;

		for (int i = 0; i < board.Count; i++)
		{
			var item = board[i] as Dictionary<string, object>;
			RBEEntry entry = new RBEEntry();

			entry.UserName = TFUtils.LoadString(item, "name", string.Empty);
			entry.UserId = TFUtils.LoadString(item, "user_id", string.Empty);
			entry.Score = TFUtils.LoadInt(item, "score", 0);
			// Rank is the 1-based position in the server list, so the server's order is taken as
			// the ranking.
			entry.Rank = i + 1;

			entry.AllianceID = TFUtils.LoadString(item, "alliance_id", string.Empty);
			entry.AllianceName = TFUtils.LoadString(item, "alliance_name", string.Empty);
			entry.AllianceSymbol = TFUtils.TryLoadString(item, "alliance_symbol");
			entry.AllianceMembers = item.ContainsKey("members") ? TFUtils.LoadInt(item, "members") : 0;
			// Level is read as a float and truncated toward zero, e.g. 4.9 becomes 4.
			entry.AllianceLevel = item.ContainsKey("level") ? (int)TFUtils.LoadFloat(item, "level") : 0;
			entry.AllianceMaxCount = item.ContainsKey("max_count") ? TFUtils.LoadInt(item, "max_count") : 0;

			LeaderboardEntries.Add(entry);
		}

		if (Singleton<RBEManager>.Instance.UseDebugLeaderboard)
		{
			// Pads the board with generated rows up to 20; a board with 20 or more rows gets none.
			for (int i = board.Count; i < 20; i++)
			{
                RBEEntry entry = CreateDummyBoardEntry(i + 1);
				LeaderboardEntries.Add(entry);
			}

			//Randomize
			for (int i = 0; i < 20; i++)
			{
				RBEEntry entry = LeaderboardEntries[i];
				// Gives each of the first 20 rows a score from 0 to 99, replacing real scores;
				// rows beyond 20 keep theirs.
				int rand = UnityEngine.Random.Range(0, 100);
				entry.Score = rand;
			}

			// Sorts by score in descending order; List.Sort is not stable, so rows with equal
			// scores may appear in any order before re-ranking.
			LeaderboardEntries.Sort((a, b) => b.Score.CompareTo(a.Score));

			for (int i = 0; i < LeaderboardEntries.Count; i++)
			{
				RBEEntry entry = LeaderboardEntries[i];
				entry.Rank = i + 1;
			}
		}
    }

	private RBEEntry CreateDummyBoardEntry(int n)
	{
		RBEEntry entry = new RBEEntry();
		entry.UserName = RandomName();
		entry.Rank = n;
		entry.Score = 1;
		return entry;
	}

	private string RandomName()
	{
		string name = string.Empty;

		int numChars = UnityEngine.Random.Range(min, max);

		for(int i = 0; i < numChars; i++)
        {
			// Each character is picked uniformly from the 36 lowercase letters and digits.
			name += glyphs[UnityEngine.Random.Range(0, glyphs.Length)];
        }

		return name;
	}
}
