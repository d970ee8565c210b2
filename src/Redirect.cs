/*
 * Turns a URI whose host reads dat.action.<keyword> into a Redirect object that can later open the
 * matching game screen. CreateFromUri checks the host, drops the leading slash of the path, maps
 * the keyword to a case number through a lazily built table, and builds one subclass, using
 * ParseLeagueQuestDifficulty or ParseRequirementWrestlerId where the path carries ids. Callers
 * then use IsAvailableForRBE to ask whether the target can be opened and Go to open it; both
 * answer through a bool callback passed to Invoke, which ignores a null callback. Several
 * subclasses wait for a server reply or a coroutine first, so their callback can fire after Go or
 * IsAvailableForRBE has returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MisaFen;

/// <summary>
/// Base class for redirects
/// </summary>
public abstract class Redirect
{
	#region Static Functions
	/// <summary>
	/// Keyword-to-case table, built on the first URI that passes the host check and kept for later
	/// calls; the switch below depends on these numbers, so a new keyword needs both an entry here
	/// and a case there.
	/// </summary>
	static Dictionary<string, int> redirectTypeDict;

	/// <summary>
	/// Create a redirect  from a Uri object
	/// </summary>
	/// <param name="uri">parsed uri object</param>
	/// <returns></returns>
	public static Redirect CreateFromUri(Uri uri)
	{
		// Stays null when the keyword is unknown or when an "rbe" path names no known event, so
		// the caller gets null in those cases.
		Redirect redirect = null;

		// For a host such as "dat.action.quests" the parts are "dat", "action" and "quests"; a
		// host with more than three parts also passes, and only the third part is read.
		string[] hosts = uri.Host.Split('.');
		// hosts.Length must be 3 => dat.action.**redirect_type**
		// hosts[0] must be dat && hosts[1] must be action
		if (hosts.Length < 3 || hosts[0] != "dat" || hosts[1] != "action")
		{
			// Returns before the table is built, so a URI that does not match costs no setup.
			return null;
		}

		// LocalPath starts with a slash, e.g. "/quest=q1/difficulty=2"; dropping it leaves
		// "quest=q1/difficulty=2", and a bare "/" becomes an empty string that the cases below
		// treat as "no parameters".
		string localPath = uri.LocalPath;
		if (localPath[0] == '/')
		{
			localPath = localPath.Substring(1);
		}

		// game pages to redirect to
		if (redirectTypeDict == null)
		{
			// The capacity of 18 matches the 18 keywords added below, numbered 0 to 17.
			redirectTypeDict = new Dictionary<string, int>(18);
			redirectTypeDict.Add("book", 0);
			redirectTypeDict.Add("rivalries", 1);
			redirectTypeDict.Add("road", 2);
			redirectTypeDict.Add("quests", 3);
			redirectTypeDict.Add("fightcard", 4);
			redirectTypeDict.Add("mission", 5);
			redirectTypeDict.Add("missions", 6);
			redirectTypeDict.Add("pvedaily", 7);
			redirectTypeDict.Add("roster", 8);
			redirectTypeDict.Add("rosterweapons", 9);
			redirectTypeDict.Add("alliance", 10);
			redirectTypeDict.Add("gacha", 11);
			redirectTypeDict.Add("store", 12);
			redirectTypeDict.Add("factionwar", 13);
			redirectTypeDict.Add("offer", 14);
			redirectTypeDict.Add("grabbag", 15);
			redirectTypeDict.Add("rbe", 16);
			redirectTypeDict.Add("dailyreward", 17);
		}
		int value;
		// Lookup uses the default string comparer, so the keyword must match the table exactly,
		// including case.
		if (redirectTypeDict.TryGetValue(hosts[2], out value))
		{
			switch (value)
			{
				case 0:
					redirect = new RedirectToBattleHub();
					break;
				case 1:
					redirect = new RedirectToPVP();
					break;
				case 2:
					// "road" opens mode select in PVE mode, while "mission" below opens it in LTE
					// mode and "missions" opens the missions screen.
					redirect = new RedirectToModeSelect(ModeSelectPVEController.Mode.PVE);
					break;
				case 3:
				{
					LeagueData league; QuestData quest; int difficulty;
					ParseLeagueQuestDifficulty(localPath, out league, out quest, out difficulty);
					// With no quest found, the redirect falls back to the league alone; if that is
					// null too, the mode-select redirect gets a null mode and reports itself
					// unavailable.
					if (quest == null)
					{
						redirect = new RedirectToModeSelect(league);
					}
					else
					{
						redirect = new RedirectToQuest(quest, difficulty, league);
					}
					break;
				}
				case 4:
				{	
					// just ignore the remaining parameters from notification? rarely exist
					LeagueData league2; QuestData quest2; int difficulty2;
					ParseLeagueQuestDifficulty(localPath, out league2, out quest2, out difficulty2);
					// Quest and difficulty are parsed but only the league reaches the fight card
					// redirect.
					redirect = new RedirectToFightCard(isDaily: false, league: league2);
					break;
				}
				case 5:
					redirect = new RedirectToModeSelect(ModeSelectPVEController.Mode.LTE);
					break;
				case 6:
					// The whole remaining path becomes the tab name. A value that does not parse
					// opens the missions screen on its default tab.
					redirect = new RedirectToMissions(localPath);
					break;
				case 7:
					// The daily fight card takes no league here; its league is looked up from the
					// current daily PvE event when the redirect runs.
					redirect = new RedirectToFightCard(isDaily: true);
					break;
				case 8:
					// "roster" or "roster/required=%@"
					string requirement; string wrestlerOrGroupId;
					// For "required=tag" the requirement is "tag" and no id is set, so the roster
					// opens filtered; for "w12" the id is set and the character hub opens instead.
					ParseRequirementWrestlerId(localPath, out requirement, out wrestlerOrGroupId);
					if (string.IsNullOrEmpty(wrestlerOrGroupId))
					{
						redirect = new RedirectToRoster(requirement);
					}
					else
					{
						redirect = new RedirectToCharacterHub(wrestlerOrGroupId);
					}
					break;
				case 9:
					redirect = new RedirectToRosterWeapons();
					break;
				case 10:
					redirect = new RedirectToAlliance();
					break;
				case 11:
					// "gacha" or "gacha/%@"
					redirect = new RedirectToGacha(localPath);
					break;
				case 12:
					// The store redirect always opens on the Offers tab, whatever the path holds.
					redirect = new RedirectToStore(StoreMain.TabType.Offers);
					break;
				case 13:
					// "factionwar" "factionfeud"
					redirect = new RedirectToFactionFeud();
					break;
				case 14:
					// "offer" or "offer/%@"
					redirect = new RedirectToOffer(localPath);
					break;
				case 15:
					// "grabbag" or "grabbag/%@"
					redirect = new RedirectToGrabBag(localPath);
					break;
				case 16:
					// "rbe/%@"
					if (!string.IsNullOrEmpty(localPath)) 
					{
						// An unknown event id leaves the redirect null, so the whole call returns
						// null.
						RBEEventData rbeEvent = RBEEventDataManager.Instance.GetData(localPath);	
						if (rbeEvent != null)
						{
							redirect = new RedirectToRBE(rbeEvent);	
						}
					}
					break;
				case 17:
					// "dailyreward"
					redirect = new RedirectToDailyReward();
					break;
				default:
					break;
			}
		}

		return redirect;
	}

	/// <summary>
	/// Removes every occurrence of the key, not only a leading one, and decodes only "%20"; e.g.
	/// "league=Big%20One" with key "league=" gives "Big One", and other escapes stay as written.
	/// </summary>
	private static string StripKey(string input, string key)
	{
		var stripped = input.Replace(key, string.Empty);
		stripped = stripped.Replace("%20", " ");
		return stripped;
	}

	/// <summary>
	/// Parse a Uri's LocalPath and search for any kind of league, quest, or difficulty parameters
	/// Weak Blueprint Parser. will require modification if blueprint modified (6.30.2016)
	/// Parse all information they gave us, pick the minimum content to redirect, which is one of LeagueData/Quest/Difficulty. If failed, try to check Requirement/WrestlerId data
	/// but if this is the case, we need to change parser -> redirection  function.
	/// Does not support PvE Daily league id yet
	/// </summary>
	/// <param name="localPath"></param>
	/// <param name="league"></param>
	/// <param name="quest"></param>
	/// <param name="difficulty"></param>
	public static void ParseLeagueQuestDifficulty(string localPath, out LeagueData league, out QuestData quest,
		out int difficulty)
	{
		// Difficulty stays 0 unless a "difficulty=" segment is present.
		difficulty = 0;

		string lid = null;
		string qid = null;
		string bid = null;

		// Each slash-separated segment is either key=value or a bare id; a later segment of the
		// same kind overwrites an earlier one.
		string[] pathParts = localPath.Split(new char[] { '/' });

		string strippedPath = string.Empty;

		foreach (string part in pathParts)
		{
			if (string.IsNullOrEmpty(part)) continue;

			// The key is matched anywhere inside the segment, and keys are tried in the order
			// quest, league, book, difficulty.
			strippedPath = "quest=";
			if (part.IndexOf(strippedPath) >= 0)
			{
				qid = StripKey(part, strippedPath);
				continue;
			}
			strippedPath = "league=";
			if (part.IndexOf(strippedPath) >= 0)
			{
				lid = StripKey(part, strippedPath);
				// A league id also becomes the book id unless one is already set, so the book
				// fallback below can try it; a later "book=" segment still overwrites it.
				if (string.IsNullOrEmpty(bid))
				{
					bid = lid;
				}
				continue;
			}
			strippedPath = "book=";
			if (part.IndexOf(strippedPath) >= 0)
			{
				bid = StripKey(part, strippedPath);
				continue;
			}
			strippedPath = "difficulty=";
			if (part.IndexOf(strippedPath) >= 0)
			{
				string diffStr = StripKey(part, strippedPath);
				// Input difficulty is one-based: "difficulty=3" gives 2 and "difficulty=1" gives
				// 0, while a value that fails to parse is read as 0 and clamped to 0 by the next
				// line.
				if(!string.IsNullOrEmpty(diffStr)) int.TryParse(diffStr, out difficulty);
				difficulty = Math.Max(difficulty - 1, 0);
				continue;
			}
			
			// if reaching here, first check LeagueId, then FightCardId
			if (LeagueDataManager.Instance.GetData(part)  != null)
			{
				// Bare segments are tried as a league id first, then as a fight card id, then as a
				// book id; a segment matching none is ignored.
				lid = part;
				continue;
			}
			if (FightCardDataManager.Instance.GetData(part) != null)
			{
				// A fight card id stands for the card's league.
				lid = FightCardDataManager.Instance.GetData(part).LeagueID;
				// A fight card id stands in for its league, so "fc7" sets lid to that card's
				// LeagueID.
				continue;
			}
			var leagueOfBook = LeagueDataManager.GetLeagueListByBookID(part);
			if (leagueOfBook != null)
			{
				bid = part;
				continue;
			}
		}

		// broke it down so we can do sanity checks to ensure the LeagueData matches correct Quest
		// sometimes quest match for league 1, but dat action says league 2. ex) quest=l1w8q300&league=l2
		quest = null;
		league = null;
		// League resolution order: the found quest's own league wins, then the league id, then the
		// first league of the book. For "quest=q1/league=l2" where q1 belongs to l1, the league is
		// l1.
		if (!string.IsNullOrEmpty(qid))
		{
			// The quest lookup uses the zero-based difficulty, so a quest id with no entry at that
			// difficulty leaves quest null and the league id is used instead.
			quest = QuestDataManager.Instance.GetDataWithDifficulty(qid, difficulty);
			if (quest != null)
			{
				league = quest.League;
			}
		}
		if ( (league == null) && !string.IsNullOrEmpty(lid))
		{
			league = LeagueDataManager.Instance.GetData(lid);
		}
		if ( (league == null) && !string.IsNullOrEmpty(bid))
		{
			// if league not found, try bookId. bookId is usually 'pve_lql' or other options.
			league = LeagueDataManager.GetLeagueListByBookID(bid)[0];
		}
	}



	/// <summary>
	/// Splits the path on slashes; a "required=" segment sets the requirement and any other
	/// non-empty segment sets the id, the last one winning. E.g. "required=tag/w12" gives
	/// requirement "tag" and id "w12".
	/// </summary>
	public static void ParseRequirementWrestlerId(string localPath, out string requirement, out string wrestlerOrGroupId)
	{
		// Both outputs stay null for an empty path.
		requirement = wrestlerOrGroupId = null;

		string[] pathParts = localPath.Split(new char[] { '/' });
		string strippedPath;
		foreach (string part in pathParts)
		{
			if (string.IsNullOrEmpty(part)) continue;

			strippedPath = "required=";
			if (part.IndexOf(strippedPath) >= 0)
			{
				requirement = StripKey(part, strippedPath);
				continue;
			}

			wrestlerOrGroupId = part;
		}
	}
	#endregion //Static Functions

	#region Member Functions
	/// <summary>
	/// Try redirect to the relevant target. If success, callback with true
	/// </summary>
	public abstract void Go(Action<bool> callback = null);

	/// <summary>
	/// O(network). Check if it's actually available. Override me if available
	/// </summary>
	/// <param name="callback"></param>
	public virtual void IsAvailableForRBE(Action<bool> callback)
	{
		// Default answer is true at once, with no check and no waiting.
		Invoke(callback, true);
	}

	/// <summary>
	/// Single place where results are reported; a null callback is skipped, so callers may omit it.
	/// </summary>
	protected void Invoke(Action<bool> callback, bool isSuccess)
	{
		if (callback != null)
			callback(isSuccess);
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect To War Feud
/// </summary>
public class RedirectToFactionFeud : Redirect
{
	#region Member Functions
	public RedirectToFactionFeud() : base()
	{
	}

	public override void IsAvailableForRBE(Action<bool> callback)
	{
		// The check runs as a coroutine on the MainThread singleton, so the callback fires on a
		// later frame.
		Singleton<MainThread>.Instance.StartCoroutine(IsAvailableCoroutine(callback));
	}

	private System.Collections.IEnumerator IsAvailableCoroutine(Action<bool> callback)
	{
		// Asks the feud manager to refresh with no routing flag, then polls each frame until
		// ICMultiplayer is no longer blocked before reading the state.
		Singleton<FactionFeudManager>.Instance.UnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag.None);
		while (Singleton<ICMultiplayer>.Instance.IsBlocked()) yield return null;
		// The feud counts as available in every state except Finished and Upcoming.
		Invoke(callback, Singleton<FactionFeudManager>.Instance.curState != FactionFeudManager.State.Finished
			&& Singleton<FactionFeudManager>.Instance.curState != FactionFeudManager.State.Upcoming);
	}

	public override void Go(Action<bool> callback = null)
	{
		// Navigation is left to the feud manager through the routing flag; success is reported
		// right away, before any screen appears.
		Singleton<FactionFeudManager>.Instance.UnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag.Routing_FeudHub);
		Invoke(callback, isSuccess: true);
	}
	#endregion //Member Functions
}


/// <summary>
/// Redirect to Gacha.
/// </summary>
public class RedirectToGacha : Redirect
{
	#region Member Variables
	/// <summary>
	/// Cached detail info, filled by IsAvailableForRBE and re-read by Go.
	/// </summary>
	GachaDetailInfo gachaInfo;
	string gachaId;
	GachaEventStatus eventStatusOverride;
	#endregion //Member Variables

	#region Member Functions
	public RedirectToGacha(string gachaId, GachaEventStatus eventStatus = null)
	{
		this.gachaId = gachaId;
		this.eventStatusOverride = eventStatus;
	}

	GachaEventStatus GetEventStatus()
	{
		// A status passed to the constructor wins; otherwise the current event with the same ID is
		// used, or null when none is running.
		return eventStatusOverride ?? 
			GachaEventDataManager.Instance.GetCurrentEvents()
				.Find((m) => m.Event.ID == gachaId);
	}

	public override void IsAvailableForRBE(Action<bool> callback)
	{
		// An empty id counts as available because Go then opens the main gacha screen.
		if (string.IsNullOrEmpty(gachaId))
		{
			Invoke(callback, true);
			return;
		}

		// With no running event the answer is false at once, without fetching details.
		var evt = GetEventStatus();
		if (evt == null)
		{
			Invoke(callback, false);
		}
		else if (gachaInfo == null)
		{
			gachaInfo = Singleton<GachaManager>.Instance.Exist(gachaId);
			if (gachaInfo == null)
			{
				// Details not held locally are requested from the server, and the answer comes in
				// the reply: true only if the details exist afterwards.
				Singleton<GachaManager>.Instance.GetGachaDetails(new MessageCallback((success, ret) =>
				{
					if (success)
					{
						gachaInfo = Singleton<GachaManager>.Instance.Exist(gachaId);
					}
					Invoke(callback, gachaInfo != null);
				}));
			}
			else
			{
				Invoke(callback, true);
			}
		}
		else
		{
			Invoke(callback, true);
		}
	}

	public override void Go(Action<bool> callback = null)
	{
		if (string.IsNullOrEmpty(gachaId))
		{
			Singleton<UIManager>.Instance.QueuePush("frontEnd_gacha_main", new UIScreen.ScreenInfo());
			Invoke(callback, true);
		}
		else
		{
			// Go re-reads the details each time rather than relying on the cache from
			// IsAvailableForRBE.
			gachaInfo = Singleton<GachaManager>.Instance.Exist(gachaId);
			if (gachaInfo == null)
			{
				Singleton<GachaManager>.Instance.GetGachaDetails(new MessageCallback((success, ret) =>
				{
					if (success)
					{
						gachaInfo = Singleton<GachaManager>.Instance.Exist(gachaId);
						Invoke(callback, GoImpl());
					}
					else
					{
						Invoke(callback, false);
					}
				}));
			}
			else
			{
				Invoke(callback, GoImpl());
			}
		}
	}

	/// <summary>
	/// Pushes the details screen only when both the event status and the detail info are present;
	/// otherwise it returns false and no screen is queued.
	/// </summary>
	bool GoImpl()
	{
		var evt = GetEventStatus();
		if (evt != null && gachaInfo != null)
		{
			var data = new UIScreen.ScreenInfo();
			data.Add("eventStatus", evt);
			data.Add("eventInfo", gachaInfo);
			Singleton<UIManager>.Instance.QueuePush("frontEnd_gacha_details", data);
			return true;
		}
		else
		{
			return false;
		}
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to specific rbe event. Dat.action.rbe/%@
/// </summary>
public class RedirectToRBE : Redirect
{
	#region Member Variables
	RBEEventData rbeEvent;
	#endregion //Member Variables

	#region Member Functions
	/// <summary>
	/// Redirect to specific rbe event
	/// </summary>
	/// <param name="rbeEvent"></param>
	public RedirectToRBE(RBEEventData rbeEvent) : base()
	{
		this.rbeEvent = rbeEvent;
	}

	public override void Go(Action<bool> callback = null)
	{
		// With no event set, Go does nothing and the callback is never called.
		if (rbeEvent != null)
		{
			// Event progress is fetched first; the reply opens the event screen and reports true
			// whether or not the request succeeded.
			var get = Multiplayer.Multiplayer.GetRulesBasedEventProgress(Singleton<SessionManager>.Instance.theSession, rbeEvent.ID, new MessageCallback(
				(success, ret) =>
				{
					GoImpl();
					Invoke(callback, true);
				}));
			// The block is set up before Execute sends the request.
			Singleton<ICMultiplayer>.Instance.BlockTillMessage(3401, null, get);
			get.Execute();
		}
	}

	void GoImpl()
	{
		var data = new UIScreen.ScreenInfo();
		data.Add("event", rbeEvent);
		Singleton<UIManager>.Instance.QueuePush("frontEnd_rbe_event_details", data);
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect To Missions
/// </summary>
public class RedirectToMissions : Redirect
{
	#region Member Variables
	MissionMainController.MissionTab tab;
	#endregion //Member Variables

	#region Member Functions
	public RedirectToMissions(string localPath) : base()
	{
		// Starts from None so an empty or unparsable path opens the default tab.
		this.tab = MissionMainController.MissionTab.None;
		if (!string.IsNullOrEmpty(localPath))
		{
			try
			{
				// Matching ignores case, and Enum.Parse also accepts a numeric string, e.g. "2"
				// gives the tab with value 2.
				tab = (MissionMainController.MissionTab)Enum.Parse(typeof(MissionMainController.MissionTab), localPath, ignoreCase: true);
			}
			catch (ArgumentException)
			{
				tab = MissionMainController.MissionTab.None;
			}
		}
	}

	public RedirectToMissions(MissionMainController.MissionTab tab = MissionMainController.MissionTab.None) : base()
	{
		this.tab = tab;
	}

	public override void Go(Action<bool> callback = null)
	{
		var data = new UIScreen.ScreenInfo();
		data.Add("startTabType", tab);
		Singleton<UIManager>.Instance.QueuePush("frontEnd_mission_main", data);
		Invoke(callback, isSuccess: true);
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to Daily Login if it is available.
/// </summary>
public class RedirectToDailyReward : Redirect
{
	#region Member Functions
	public RedirectToDailyReward() : base()
	{
	}

	public override void Go(Action<bool> callback = null)
	{
		// Success is reported as soon as the screen is queued.
		Singleton<UIManager>.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_daily_reward"), null);
		Invoke(callback, isSuccess: true);
	}
	#endregion Member Functions
}

/// <summary>
/// Redirect to quest.
/// </summary>
public class RedirectToQuest : Redirect
{
	#region Member Variables
	QuestData quest;
	LeagueData league;
	int difficulty;
	#endregion

	#region Member Functions
	/// <summary>
	/// Redirect to quest on battle mode
	/// </summary>
	/// <param name="quest"></param>
	/// <param name="difficulty"></param>
	/// <param name="league"></param>
	public RedirectToQuest(QuestData quest, int difficulty, LeagueData league = null) : base()
	{
		this.quest = quest;
		this.difficulty = difficulty;
		// Without an explicit league the quest's own league is used.
		this.league = (league == null && quest != null) ? quest.League : league;
	}

	public override void IsAvailableForRBE(Action<bool> callback)
	{
		// Availability checks only that the league exists and is active; the quest is not checked.
		Invoke(callback, league != null && league.Active);
	}

	public override void Go(Action<bool> callback = null)
	{
		// Both quest and league are needed; the difficulty is passed to the map screen as given.
		if (league != null && quest != null)
		{
			var data = new UIScreen.ScreenInfo();
			data.Add("MenuType", MenuType.PVECylinderMap);
			data.Add("League", league);
			data.Add("TargetQuest", quest);
			data.Add("Difficulty", difficulty);
			Singleton<UIManager>.Instance.QueuePush("frontEnd_cylinder", data);
			Invoke(callback, true);
		}
		else
		{
			Invoke(callback, false);
		}
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to Fight Card.
/// </summary>
public class RedirectToFightCard : Redirect
{
	#region Member Variables
	LeagueData league;
	bool isDaily;
	FightCard fightCardOverride;
	#endregion //Member Variables

	#region Member Functions
	/// <summary>
	/// Redirect to daily/non-daily fightcard.
	/// </summary>
	public RedirectToFightCard(bool isDaily, LeagueData league = null) : base()
	{
		this.isDaily = isDaily;
		this.league = league;
	}

	/// <summary>
	/// Redirect to Current Fight card with provided info.
	/// </summary>
	public RedirectToFightCard(FightCard fightCard) : base()
	{
		this.fightCardOverride = fightCard;
	}

	/// <summary>
	/// Chooses the card: an override wins; otherwise the league id comes from the current daily PvE
	/// event when isDaily is set, or from the given league, and the first current fight card with
	/// that league id is returned, or null.
	/// </summary>
	FightCard GetFightCard()
	{
		FightCard ret;
		if (fightCardOverride != null)
		{
			ret = fightCardOverride;
		}
		else
		{
			string lid = null;
			if (isDaily)
			{
				LeagueData ld = LeagueDataManager.GetCurrentDailyPvEEvent();
				if (ld != null)
				{
					lid = ld.ID;
				}
			}
			else if (league != null)
			{
				lid = league.ID;
			}

			ret = Singleton<FightCardManager>.Instance
					.GetCurrentFightCards(false)
					.Find(c => c.League.ID == lid);
		}

		return ret;
	}

	public override void IsAvailableForRBE(Action<bool> callback)
	{
		Invoke(callback, GetFightCard() != null);
	}

	public override void Go(Action<bool> callback = null)
	{
		FightCard fightCard = GetFightCard();
		if (fightCard != null)
		{
			var data = new UIScreen.ScreenInfo();
			data.Add("FightCard", fightCard);
			Singleton<UIManager>.Instance.QueuePush("frontEnd_fight_card_hub", data);
			Invoke(callback, true);
		}
		else
		{
			Invoke(callback, false);
		}
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to PvP Screen.
/// </summary>
public class RedirectToPVP : Redirect
{
	#region Member Functions
	public RedirectToPVP() : base()
	{
	}

	public override void Go(Action<bool> callback = null)
	{
		Singleton<UIManager>.Instance.QueuePush("frontEnd_pvp_hub", null);
		Invoke(callback, isSuccess: true);
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to offer modal
/// </summary>
public class RedirectToOffer : Redirect
{
	#region Member Variables
	OffersData offer;
	#endregion //Member Variables

	#region Member Functions
	/// <summary>
	/// Redirect to store and show/buy an offer from store
	/// </summary>
	/// <param name="offerId"></param>
	public RedirectToOffer(string offerId)
	{
		// The offer is looked up once, when the redirect is built; an unknown id leaves it null.
		offer = OffersDataManager.Instance.GetData(offerId);
	}

	public RedirectToOffer(OffersData offer)
	{
		this.offer = offer;
	}

	public override void Go(Action<bool> callback = null)
	{
		if (offer != null)
		{
			StoreMain.OpenOfferModal(offer.ID);
			Invoke(callback, true);
		}
		else
		{
			Invoke(callback, false);
		}
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to GrabBag. Dat.action/grabbag or grabbag/%@
/// </summary>
public class RedirectToGrabBag : Redirect
{
	#region Member Variables
	string grabBagId;
	/// <summary>
	/// Whether Go asks the server for a fresh bag list before searching; true by default, so URI
	/// redirects always refresh.
	/// </summary>
	bool refreshGrabBags;
	GrabBagInfo grabBagInfo;
	#endregion //Member Variables

	#region Member Functions
	/// <summary>
	/// Redirect to specific grabbag via GrabBag id
	/// </summary>
	/// <param name="grabBagId"></param>
	public RedirectToGrabBag(string grabBagId, bool refreshGrabBags = true)
	{
		this.grabBagId = grabBagId;
		this.refreshGrabBags = refreshGrabBags;
	}

	public RedirectToGrabBag(GrabBagInfo grabBagInfo)
	{
		this.grabBagInfo = grabBagInfo;
	}

	public override void Go(Action<bool> callback = null)
	{
		// Without an id or a ready info object there is nothing to open.
		if (string.IsNullOrEmpty(grabBagId) && grabBagInfo == null)
		{
			Invoke(callback, false);
			return;
		}
		if (grabBagInfo != null)
		{
			GoImpl();
			Invoke(callback, true);
		}
		else if (refreshGrabBags)
		{
			// The bag list is refreshed from the server with the Currency filter, and the search
			// runs in the reply whether or not the request succeeded, so a failed refresh can
			// still match an older list.
			Singleton<GrabBagManager>.Instance.RequestPurchasableBags(
				GrabBagManager.RequestBagsFilter.Currency, (success) =>
				{
					Invoke(callback, FindGrabBagAndGo(grabBagId));
				}
			);
		}
		else
		{
			Invoke(callback, FindGrabBagAndGo(grabBagId));
		}
	}

	bool FindGrabBagAndGo(string grabBagId)
	{
		var offers = Singleton<GrabBagManager>.Instance.purchaseableGrabBags;

		GrabBag purchaseableBag;
		// The purchasable bags are keyed by id; a miss reports false and opens nothing.
		if (offers != null && offers.TryGetValue(grabBagId, out purchaseableBag))
		{
			grabBagInfo = new GrabBagInfo();
			grabBagInfo.SetAvailableGrabBag(purchaseableBag);
			grabBagInfo.GeneratePool();
			GoImpl();
			// Cleared only after GoImpl has read it, so a later Go on the same id builds a fresh
			// info instead of taking the direct path above.
			grabBagInfo = null;
			return true;
		}

		return false;
	}

	void GoImpl()
	{
		var data = new UIScreen.ScreenInfo();
		
		data.Add("grabbag", grabBagInfo);
		data.Add("isTest", false);
		Singleton<UIManager>.Instance.QueuePush("frontEnd_grabBag", data);
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to battle hub.
/// </summary>
public class RedirectToBattleHub : Redirect
{
	#region Member Functions
	public RedirectToBattleHub() : base()
	{
	}

	public override void Go(Action<bool> callback = null)
	{
		Singleton<UIManager>.Instance.QueuePush("frontEnd_battle", null);
		Invoke(callback, isSuccess: true);
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to channel select for pve or lte.
/// </summary>
public class RedirectToModeSelect : Redirect
{
	#region Member Variables
	ModeSelectPVEController.Mode? mode;
	LeagueData league;
	#endregion //Member Variables

	#region Member Functions
	/// <summary>
	/// Redirect to channel select screen
	/// </summary>
	public RedirectToModeSelect(LeagueData league = null)
	{
		this.league = league;
		// A league with QuestLine 0 gets mode value 0 and any other gets 1, cast to the enum; no
		// league gives a null mode, which makes IsAvailableForRBE report false.
		this.mode = league == null ? null : (ModeSelectPVEController.Mode?)(league.QuestLine==0?0:1);
	}

	/// <summary>
	/// Redirect to channel select with mode
	/// </summary>
	public RedirectToModeSelect(ModeSelectPVEController.Mode mode)
	{
		// This constructor leaves the league null, so no league is focused.
		this.mode = mode;
	}

	public override void IsAvailableForRBE(Action<bool> callback)
	{
		Invoke(callback, this.mode != null);
	}

	public override void Go(Action<bool> callback = null)
	{
		var data = new UIScreen.ScreenInfo();
		// The screen always gets both keys, with null values when mode or league is unset.
		data.Add("mode", mode);
		data.Add("focusLeague", league);
		Singleton<UIManager>.Instance.QueuePush("frontEnd_battle_pve", data);
		Invoke(callback, true);
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to WrestlerArchive.
/// </summary>
public class RedirectToRoster : Redirect
{
	#region Member Variables
	string requirement;
	#endregion //Member Variables

	#region Member Functions
	/// <summary>
	/// Redirect to RosterMain with filter 'requirement'.
	/// </summary>
	/// <param name="requirement"></param>
	public RedirectToRoster(string requirement = null) : base()
	{
		this.requirement = requirement;
	}

	public override void Go(Action<bool> callback = null)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		// A requirement switches the roster into requirement mode, passed as the enum name string;
		// without one the hub opens normally.
		if (!string.IsNullOrEmpty(requirement))
		{
			info.Add("RequiredSS", requirement);
			info.Add("Mode", RosterInventoryController.MenuMode.InventoryWithRequirements.ToString());
		}
		RosterHubController.PushRosterHub(info);
		Invoke(callback, isSuccess: true);
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to WeaponArchive.
/// </summary>
public class RedirectToRosterWeapons : Redirect
{
	#region Member Functions
	/// <summary>
	/// Redirect to WeaponArchive.
	/// </summary>
	public RedirectToRosterWeapons() : base()
	{
	}

	public override void Go(Action<bool> callback = null)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		// Opens the roster hub with tab index 1 selected.
		info.Add("default_tab", 1);
		RosterHubController.PushRosterHub(info);
		Invoke(callback, isSuccess: true);
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to Character Hub/Barber
/// </summary>
public class RedirectToCharacterHub : Redirect
{
	#region Member Variables
	string groupId;
	#endregion //Member Variables

	#region Member Functions
	/// <summary>
	/// Redirect to character hub. Wrestler Instance
	/// </summary>
	/// <param name="wrestlerOrGroupId"></param>
	public RedirectToCharacterHub(string wrestlerOrGroupId) : base()
	{ 
		// The id is tried as a group id first, then as a wrestler id whose group is used; an
		// unknown id leaves groupId null and Go reports false.
		if (SSGroupDataManager.Instance.GetData(wrestlerOrGroupId) == null)
		{
			WrestlerData wd = WrestlerDataManager.Instance.GetData(wrestlerOrGroupId);
			this.groupId = (wd == null) ? null : wd.GroupID;
		}
		else
		{
			this.groupId = wrestlerOrGroupId;
		}
	}

	public override void Go(Action<bool> callback = null)
	{
		// Go tries, in order: an owned wrestler of the group, an owned poster, enough shards to
		// unlock the base wrestler, then the group's poster in the data tables; the first match
		// decides the screen, and none gives false.
		SSGroupData data = SSGroupDataManager.Instance.GetData(groupId);
		if (data == null)
		{
			Invoke(callback, false);
			return;
		}

		WrestlerData ssWrestlerBase = SSGroupDataManager.Instance.GetData(groupId).BaseWrestler;
		WrestlerItem wi; PosterData pd;
		if ((wi = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(groupId)) != null)
		{
			Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.SetCurrentWrestler(wi);
			var screenInfo = new UIScreen.ScreenInfo();
			screenInfo.Add("wrestler", wi);
			Singleton<UIManager>.Instance.QueuePush("frontEnd_roster_ss", screenInfo);
			Singleton<GlobalBGScreenFadeController>.Instance.DarkenPanel(null, 0.2f);
			Invoke(callback, true);
		}
		else if ((pd = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetPosterDataByGroupId(groupId)) != null)
		{
			ActivatePromoteController.Show(ActivatePromoteController.Mode.PosterActivate, pd.WrestlerID);
			Invoke(callback, true);
		}
		else if (Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(ssWrestlerBase.ShardType.ID) 
				>= ssWrestlerBase.UnlockShardCost)
		{
			ActivatePromoteController.Show(ActivatePromoteController.Mode.Activate, ssWrestlerBase.ID);
			Invoke(callback, true);
		}
		else if ((pd = PosterDataManager.Instance.GetPosterBySSGroupId(groupId)) != null)
		{
			var screenInfo = new UIScreen.ScreenInfo();
			screenInfo.Add("poster", pd);
			Singleton<UIManager>.Instance.QueuePush("frontEnd_poster_detail", screenInfo);
			Invoke(callback, true);
		}
		else
		{
			Invoke(callback, false);
		}
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to Alliance main. Dat.action.alliance.
/// </summary>
public class RedirectToAlliance : Redirect
{
	#region Member Functions
	public RedirectToAlliance() : base()
	{
	}

	public override void IsAvailableForRBE(Action<bool> callback)
	{
		// The alliance counts as available once its bottom menu is unlocked.
		Invoke(callback, Singleton<BottomMenuController>.Instance.IsMenuUnlocked(MenuType.Alliance));
	}

	public override void Go(Action<bool> callback = null)
	{
		if (!Singleton<BottomMenuController>.Instance.IsMenuUnlocked(MenuType.Alliance))
		{
			Invoke(callback, false);
			return;
		}

		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		// Success is reported once the screen has been queued.
		string mainName = Singleton<AllianceManager>.Instance.PlayerAlliance.hasRealAllianceName() ? "frontEnd_allianceMain" : "frontEnd_allianceNoAlliance";
		Singleton<UIManager>.Instance.QueuePush(mainName, info);
		Invoke(callback, true);
	}
	#endregion //Member Functions
}

/// <summary>
/// Redirect to StoreMain. Dat.action.store.
/// </summary>
public class RedirectToStore : Redirect
{
	#region Member Variables
	StoreMain.TabType tabType;
	#endregion //Member Variables

	#region Member Functions
	/// <summary>
	/// Redirect to StoreMain.
	/// </summary>
	public RedirectToStore(StoreMain.TabType tabType = StoreMain.TabType.Offers) : base()
	{
		this.tabType = tabType;
	}

	public override void Go(Action<bool> callback = null)
	{
		// The store always opens with the default offer sort.
		StoreMain.Show(tabType, StoreMain.OfferSortType.Default);
		Invoke(callback, true);
	}
	#endregion //Member Functions
}
