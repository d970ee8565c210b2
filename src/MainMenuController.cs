using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// The front end's main menu: on start it puts the main menu root (MainMenuStackRoot) at the
/// bottom of the screen stack, and isPopulated tells when it is shown; back from a battle it goes
/// on to the return location that the post-match stored, or else to the map of the quest fought.
/// It also works out the stars of the PVE leagues for their tiles, keeps the missions badge up to
/// date with the events, and retries loading a rewarded video until one is ready.
/// </summary>
public class MainMenuController : Singleton<MainMenuController>
{
	// Stars a quest can win.
	public const int STARS_PER_QUEST = 3;

	// Tries, and seconds between them, of loading a rewarded video.
	public int AdvertLoadRetries = 3;
	public float AdvertLoadRetrySeconds = 5f;

	public bool isPopulated { get; private set; }

	Coroutine mAdvertRetry;
	Action<bool> mAdvertCallbacks;

	IEnumerator Start()
	{
		while (!Singleton<UIManager>.Instance.InitDone)
		{
			yield return null;
		}
		if (Singleton<UIManager>.Instance.TryGetScreen<MainMenuStackRoot>() == null)
		{
			Singleton<UIManager>.Instance.QueuePush(MainMenuStackRoot.prefabName, new UIScreen.ScreenInfo());
		}
		while (Singleton<UIManager>.Instance.TryGetScreen<MainMenuStackRoot>() == null)
		{
			yield return null;
		}
		UpdateRBE();
		isPopulated = true;
		// Back from a battle, the front end goes on to where the post-match left it to return.
		SceneFlowManager flow = LORNETIASingleton<SceneFlowManager>.Instance;
		SceneFlowManager.ReturnLocation returnLocation = flow.GetReturnLocation();
		flow.SetReturnLocation(SceneFlowManager.ReturnLocation.NotSet);
		if (returnLocation == SceneFlowManager.ReturnLocation.Pvp)
		{
			new RedirectToPVP().Go();
		}
		else if (returnLocation == SceneFlowManager.ReturnLocation.Roster)
		{
			new RedirectToRoster().Go();
		}
		else if (returnLocation == SceneFlowManager.ReturnLocation.NotSet && flow.GetPreviousScene() == SceneFlowManager.Scene.Battle)
		{
			// Back from a quest's battle, the map of its chapter (PVP and feud quests have no league).
			QuestData quest = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
			if (quest != null && quest.League != null)
			{
				new RedirectToQuest(quest, quest.Difficulty).Go();
			}
		}
	}

	/// <summary>
	/// Fills the cell with the player's stars in its league (for a book, in each league of the
	/// book): ProgressInfo per difficulty the league has ("0", "1", ...), and Progress with the
	/// totals at the difficulty the player plays the book on. With countNewQuests the cell also
	/// counts the quests that are open but not won yet.
	/// </summary>
	public void GetStarProgress(CircuitTileCell cell, bool countNewQuests = true)
	{
		LeagueData league = cell.League;
		if (league == null)
		{
			return;
		}
		WPPVEProgressionData progression = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData;
		List<LeagueData> leagues = league.IsBook ? LeagueDataManager.GetLeagueListByBookID(league.BookID) : new List<LeagueData> { league };
		int playedDifficulty = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetBookDifficulty(league);

		cell.ProgressInfo = new Dictionary<string, CircuitProgressInfo>();
		cell.Progress = new StarProgress();
		cell.Progress.NeverPlayed = true;
		cell.Unlocked = false;
		cell.TotalNewQuestStackCount = 0;
		for (int difficulty = 0; difficulty < LeagueData.DIFFICULTY_COUNT; difficulty++)
		{
			CircuitProgressInfo info = new CircuitProgressInfo();
			info.League = league;
			info.Progress = new Dictionary<string, StarProgress>();
			foreach (LeagueData l in leagues)
			{
				if (!l.HasDifficulty(difficulty))
				{
					continue;
				}
				StarProgress stars = LeagueStars(progression, l, difficulty, countNewQuests ? info : null);
				info.Progress[l.ID] = stars;
				info.BookTotalStars += stars.TotalStars;
				info.BookCurrentStars += stars.CurrentStars;
				info.Unlocked |= progression.IsLeagueUnlocked(difficulty, l);
			}
			if (info.Progress.Count == 0)
			{
				continue;
			}
			cell.ProgressInfo.Add(difficulty.ToString(), info);
			cell.Unlocked |= info.Unlocked;
			cell.TotalNewQuestStackCount += info.NewQuestStackCount;
			if (difficulty == playedDifficulty || (difficulty == 0 && !league.HasDifficulty(playedDifficulty)))
			{
				cell.Progress.TotalStars = info.BookTotalStars;
				cell.Progress.CurrentStars = info.BookCurrentStars;
				foreach (StarProgress stars in info.Progress.Values)
				{
					cell.Progress.NeverPlayed &= stars.NeverPlayed;
				}
				StarProgress last;
				cell.Progress.BossDefeated = info.Progress.TryGetValue(leagues[leagues.Count - 1].ID, out last) && last.BossDefeated;
			}
		}
	}

	// The stars won in one league at one difficulty; newQuests, when given, counts its quests that
	// are open but not won.
	static StarProgress LeagueStars(WPPVEProgressionData progression, LeagueData league, int difficulty, CircuitProgressInfo newQuests)
	{
		StarProgress progress = new StarProgress();
		progress.NeverPlayed = true;
		List<QuestData> quests = league.QuestsWithDifficulty[difficulty];
		progress.TotalStars = quests.Count * STARS_PER_QUEST;
		for (int i = 0; i < quests.Count; i++)
		{
			int stars;
			bool open = progression.GetQuestStarCount(difficulty, quests[i], out stars);
			if (stars < 0)
			{
				if (open && newQuests != null)
				{
					newQuests.NewQuestStackCount++;
				}
				continue;
			}
			progress.NeverPlayed = false;
			progress.CurrentStars += stars;
			progress.BossDefeated |= i == quests.Count - 1 && stars > 0;
		}
		return progress;
	}

	/// <summary>
	/// The missions badge counts the events not seen yet and their milestones not collected.
	/// </summary>
	public void UpdateRBE()
	{
		if (Singleton<RBEManager>.HasInstance && StackCountManager.HasInstance)
		{
			StackCountManager.Instance.Set(StackCountType.Stack_Missions, Singleton<RBEManager>.Instance.GetCurrentRBEStackCount());
		}
	}

	/// <summary>
	/// Asks the ad network for a rewarded video, again every AdvertLoadRetrySeconds up to
	/// AdvertLoadRetries times, until one is ready; callback then gets true, or false when none
	/// came. A call while the tries run only adds its callback to them.
	/// </summary>
	public void StartAdvertLoadRetryCoroutine(Action<bool> callback)
	{
		mAdvertCallbacks += callback;
		if (mAdvertRetry == null)
		{
			mAdvertRetry = StartCoroutine(AdvertLoadRetry());
		}
	}

	IEnumerator AdvertLoadRetry()
	{
		WPAdsManager ads = LORNETIASingleton<WPAdsManager>.Instance;
		bool loaded = ads.IsRewardedVideoAvailable();
		for (int i = 0; i < AdvertLoadRetries && !loaded; i++)
		{
			if (i > 0)
			{
				yield return new WaitForSeconds(AdvertLoadRetrySeconds);
			}
			bool answered = false;
			ads.LoadRewardedVideo(delegate(bool success)
			{
				loaded = success;
				answered = true;
			});
			while (!answered)
			{
				yield return null;
			}
		}
		mAdvertRetry = null;
		Action<bool> callbacks = mAdvertCallbacks;
		mAdvertCallbacks = null;
		if (callbacks != null)
		{
			callbacks(loaded);
		}
	}
}
