using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Holds the state of the running faction feud as the server last reported it (the feud, the two
/// sides of the current and previous brawl, the player's lineup and the leaderboard) and what the
/// player has already seen of it.
/// </summary>
public class FactionFeudManager : Singleton<FactionFeudManager>
{
	public enum State
	{
		None,
		Upcoming,
		Active,
		Brawling,
		Finished
	}

	public enum UnifiedUpdateCallbackFlag
	{
		None,
		Routing_FeudHub
	}

	private const string LAST_SEEN_KEY = "FactionFeudLastSeen_";
	private const string START_SEEN_KEY = "FactionFeudStartSeen_";
	private const string ANIM_SEEN_KEY = "FactionFeudAnimSeen_";

	public FactionFeudData curFactionFeud;
	public FactionFeudData prevFactionFeud;
	public FactionFeudMatchup curAllianceMatchup;
	public FactionFeudMatchup curOpponentMatchup;
	public FactionFeudMatchup curPendingMatchup;
	public FactionFeudMatchup prevAllianceMatchup;
	public FactionFeudMatchup prevOpponentMatchup;
	public FactionFeudMember curPlayerRoster;
	public List<FactionFeudLeaderboardEntryData> curFactionFeudLeaderBoard;
	// The feud's fights, oldest first, as the hub's live feed shows them.
	public List<LiveFeedData> curLiveFeed = new List<LiveFeedData>();
	public State curState = State.None;

	/// <summary>
	/// Raised after each update from the server has been taken in.
	/// </summary>
	public event Action OnFactionFeudUnifiedUpdate;

	private HashSet<string> notifiedFeudIDs = new HashSet<string>();

	// The war screen step last queued, so that it is not queued twice before it marks itself shown.
	private string queuedWarAnim;

	/// <summary>
	/// Seconds left to attack in the current brawl: the brawl's war timer from its start, but never
	/// past the feud's end. Without a brawl it is the time left in the feud.
	/// </summary>
	public double warTimeLeftInFeud
	{
		get
		{
			if (curFactionFeud == null)
				return 0;
			DateTime end = curFactionFeud.endTime;
			if (curAllianceMatchup != null && curAllianceMatchup.isActive)
			{
				DateTime brawlEnd = curAllianceMatchup.startTime.AddMinutes(curFactionFeud.warTimer);
				if (brawlEnd < end)
					end = brawlEnd;
			}
			return Math.Max(0, (end - TFUtils.ServerTimeUtc).TotalSeconds);
		}
	}

	/// <summary>
	/// warTimeLeftInFeud as hours, minutes and seconds, e.g. "1:05:09".
	/// </summary>
	public string warTimeLeftInFeudInString
	{
		get
		{
			TimeSpan left = TimeSpan.FromSeconds(Math.Ceiling(warTimeLeftInFeud));
			return string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
		}
	}

	/// <summary>
	/// Asks the server for the feud's state; ProcessUnifiedUpdate takes the answer.
	/// </summary>
	public void UnifiedUpdate(UnifiedUpdateCallbackFlag flag)
	{
		StartCoroutine(Singleton<ICMultiplayer>.Instance.QueueUnifiedUpdate(flag));
	}

	/// <summary>
	/// Takes in the server's feud state: "feud_id" and "prev_feud_id" (rows of the feud table),
	/// "state" (a State name), the matchups "alliance", "opponent", "pending", "prev_alliance" and
	/// "prev_opponent", the player's own "roster", the "leaderboard" list, best first, and the
	/// "live_feed" of fights, oldest first.
	/// </summary>
	public void ProcessUnifiedUpdate(Dictionary<string, object> data)
	{
		curFactionFeud = FindFeud(TFUtils.LoadString(data, "feud_id", string.Empty));
		prevFactionFeud = FindFeud(TFUtils.LoadString(data, "prev_feud_id", string.Empty));
		string state = TFUtils.LoadString(data, "state", string.Empty);
		curState = Enum.IsDefined(typeof(State), state) ? (State)Enum.Parse(typeof(State), state) : State.None;
		curAllianceMatchup = LoadMatchup(data, "alliance");
		curOpponentMatchup = LoadMatchup(data, "opponent");
		curPendingMatchup = LoadMatchup(data, "pending");
		prevAllianceMatchup = LoadMatchup(data, "prev_alliance");
		prevOpponentMatchup = LoadMatchup(data, "prev_opponent");
		Dictionary<string, object> roster = TFUtils.LoadDict(data, "roster");
		curPlayerRoster = roster == null ? null : new FactionFeudMember(roster);

		List<object> board = data.ContainsKey("leaderboard") ? data["leaderboard"] as List<object> : null;
		if (board != null)
		{
			curFactionFeudLeaderBoard = new List<FactionFeudLeaderboardEntryData>();
			for (int i = 0; i < board.Count; i++)
				curFactionFeudLeaderBoard.Add(new FactionFeudLeaderboardEntryData((Dictionary<string, object>)board[i], i + 1));
			int myRank = GetMyFactionRank();
			curFactionFeudLeaderBoard.ForEach(e => e.playerRank = myRank);
		}

		List<object> feed = data.ContainsKey("live_feed") ? data["live_feed"] as List<object> : null;
		if (feed != null)
		{
			curLiveFeed = feed.ConvertAll(f => LoadLiveFeed((Dictionary<string, object>)f));
		}

		if (OnFactionFeudUnifiedUpdate != null)
			OnFactionFeudUnifiedUpdate();
	}

	private FactionFeudData FindFeud(string id)
	{
		return string.IsNullOrEmpty(id) ? null : DataManagerCore<FactionFeudDataManager, FactionFeudData>.Instance.GetData(id, true);
	}

	private LiveFeedData LoadLiveFeed(Dictionary<string, object> dict)
	{
		LiveFeedData lfd = new LiveFeedData();
		lfd.allyName = TFUtils.LoadString(dict, "ally_name", string.Empty);
		lfd.oppName = TFUtils.LoadString(dict, "opp_name", string.Empty);
		lfd.allyPortraitPath = TFUtils.LoadString(dict, "ally_portrait", string.Empty);
		lfd.oppPortraitPath = TFUtils.LoadString(dict, "opp_portrait", string.Empty);
		lfd.isAllyWinner = TFUtils.LoadBool(dict, "ally_won", false);
		lfd.warScorePlus = TFUtils.LoadInt(dict, "war_score", 0);
		return lfd;
	}

	private FactionFeudMatchup LoadMatchup(Dictionary<string, object> data, string key)
	{
		Dictionary<string, object> dict = TFUtils.LoadDict(data, key);
		return dict == null ? null : new FactionFeudMatchup(dict);
	}

	/// <summary>
	/// "FeudHub" routes to the feud hub once the update arrives; anything else routes nowhere.
	/// </summary>
	public UnifiedUpdateCallbackFlag ConvertRoutingStringToFlag(string routing)
	{
		return routing == "FeudHub" ? UnifiedUpdateCallbackFlag.Routing_FeudHub : UnifiedUpdateCallbackFlag.None;
	}

	/// <summary>
	/// The 1-based rank of the player's faction on the current leaderboard, or -1.
	/// </summary>
	public int GetMyFactionRank()
	{
		if (curFactionFeudLeaderBoard == null || Singleton<AllianceManager>.Instance.PlayerAlliance == null)
			return -1;
		string myID = Singleton<AllianceManager>.Instance.PlayerAlliance.ID;
		int index = curFactionFeudLeaderBoard.FindIndex(e => e.ID == myID);
		return index < 0 ? -1 : index + 1;
	}

	public void LogLastSeenTime(FactionFeudData feud)
	{
		PlayerPrefs.SetString(LAST_SEEN_KEY + feud.ID, TFUtils.ServerTimeUtc.Ticks.ToString());
	}

	/// <summary>
	/// When the player last looked at this feud, or DateTime.MinValue if never.
	/// </summary>
	public DateTime GetLastSeenTime(FactionFeudData feud)
	{
		long ticks;
		if (long.TryParse(PlayerPrefs.GetString(LAST_SEEN_KEY + feud.ID, string.Empty), out ticks))
			return new DateTime(ticks, DateTimeKind.Utc);
		return DateTime.MinValue;
	}

	public bool HasSeenStartNotification(string feudID)
	{
		return PlayerPrefs.GetInt(START_SEEN_KEY + feudID, 0) == 1;
	}

	public void SeenFeudStartNotification(string feudID)
	{
		PlayerPrefs.SetInt(START_SEEN_KEY + feudID, 1);
	}

	/// <summary>
	/// Announces a feud's start once per session with its message to all players; the badge stays
	/// until it is marked seen.
	/// </summary>
	public void ShowFeudStartNotification(string feudID)
	{
		FactionFeudData feud = FindFeud(feudID);
		if (feud != null && notifiedFeudIDs.Add(feudID))
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get(feud.Name), LORNETIALocalization.Get(feud.MassMessage));
	}

	/// <summary>
	/// Shows the feud's next step not yet shown on the war screen, which marks it shown (the
	/// Show...Anim steps below): the feud's end once none runs, else the last brawl's end, else the
	/// current brawl's matchmaking. A brawl goes by its side's team and start; a step is queued once.
	/// </summary>
	public void ShowWarAnims()
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		string step;
		if (curFactionFeud == null && prevFactionFeud != null)
		{
			step = "FeudEnd" + prevFactionFeud.ID;
			info.Add(FactionFeudWarAnimsScript.infoWarAnimMode, FactionFeudWarAnimsScript.WarAnimModes.END_OF_FEUD);
			info.Add(FactionFeudWarAnimsScript.infoFeudID, prevFactionFeud.ID);
		}
		else if (prevAllianceMatchup != null && PlayerPrefs.GetInt(ANIM_SEEN_KEY + "EndBrawl" + BrawlID(prevAllianceMatchup), 0) == 0)
		{
			step = "EndBrawl" + BrawlID(prevAllianceMatchup);
			info.Add(FactionFeudWarAnimsScript.infoWarAnimMode, FactionFeudWarAnimsScript.WarAnimModes.END_OF_BRAWL);
			info.Add(FactionFeudWarAnimsScript.infoBrawlID, BrawlID(prevAllianceMatchup));
		}
		else if (curAllianceMatchup != null && curOpponentMatchup != null)
		{
			step = "MatchMake" + BrawlID(curAllianceMatchup);
			info.Add(FactionFeudWarAnimsScript.infoWarAnimMode, FactionFeudWarAnimsScript.WarAnimModes.OPPONENT_FOUND);
			info.Add(FactionFeudWarAnimsScript.infoBrawlID, BrawlID(curAllianceMatchup));
		}
		else
		{
			return;
		}
		if (PlayerPrefs.GetInt(ANIM_SEEN_KEY + step, 0) == 0 && step != queuedWarAnim)
		{
			queuedWarAnim = step;
			Singleton<UIManager>.Instance.QueuePush(FactionFeudWarAnimsScript.prefabName, info);
		}
	}

	private static string BrawlID(FactionFeudMatchup side)
	{
		return side.teamID + "_" + side.startTime.Ticks;
	}

	public void ShowEndBrawlAnim(string brawlID)
	{
		PlayerPrefs.SetInt(ANIM_SEEN_KEY + "EndBrawl" + brawlID, 1);
	}

	public void ShowFeudEndAnim(string feudID)
	{
		PlayerPrefs.SetInt(ANIM_SEEN_KEY + "FeudEnd" + feudID, 1);
	}

	public void ShowBrawlMatchMakeAnim(string brawlID)
	{
		PlayerPrefs.SetInt(ANIM_SEEN_KEY + "MatchMake" + brawlID, 1);
	}

	public void StartFactionFeudPrepTutorial()
	{
		Singleton<TutorialController>.Instance.StartTutorialBlock("FactionFeudPrep");
	}

	public void StartFactionFeudOpenTutorial()
	{
		Singleton<TutorialController>.Instance.StartTutorialBlock("FactionFeudOpen");
	}
}
