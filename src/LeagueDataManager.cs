using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

/// <summary>
/// The PVE leagues, with the books they make up.
/// </summary>
public class LeagueDataManager : DataManager<LeagueDataManager, LeagueData>
{
	/// <summary>
	/// Book ID to its leagues, in table order.
	/// </summary>
	public static Dictionary<string, List<LeagueData>> BookDict = new Dictionary<string, List<LeagueData>>();

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_League.json");
	}

	protected override void OnDataAdded(LeagueData data, Dictionary<string, object> dict)
	{
		if (!data.IsBook)
			return;
		if (!BookDict.ContainsKey(data.BookID))
			BookDict.Add(data.BookID, new List<LeagueData>());
		BookDict[data.BookID].Add(data);
	}

	public override void Unload()
	{
		base.Unload();
		BookDict.Clear();
	}

	public static List<LeagueData> GetLeagueListByBookID(string bookID)
	{
		List<LeagueData> list;
		return bookID != null && BookDict.TryGetValue(bookID, out list) ? list : new List<LeagueData>();
	}

	/// <summary>
	/// The open daily league, or null.
	/// </summary>
	public static LeagueData GetCurrentDailyPvEEvent()
	{
		return Instance.GetDatabase().Find(l => l.QuestLine == QuestLineEnum.Daily && l.Active);
	}

	/// <summary>
	/// One cell per survivor story (the Character quest line) with the player's stars in it.
	/// </summary>
	public static List<CircuitTileCell> GetSurvivorStoriesProgression()
	{
		List<CircuitTileCell> cells = new List<CircuitTileCell>();
		foreach (LeagueData league in Instance.GetDatabase())
		{
			if (league.QuestLine != QuestLineEnum.Character)
				continue;
			CircuitTileCell cell = new CircuitTileCell();
			cell.League = league;
			cell.Progress.NeverPlayed = true;
			cell.Progress.TotalStars = league.Quests.Count * 3;
			for (int i = 0; i < league.Quests.Count; i++)
			{
				int stars;
				Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(0, league.Quests[i], out stars);
				if (stars < 0)
					continue;
				cell.Progress.NeverPlayed = false;
				cell.Progress.CurrentStars += stars;
				cell.Progress.BossDefeated |= i == league.Quests.Count - 1;
			}
			cell.Unlocked = league.IsLeaguePlayable();
			cell.Complete = cell.Progress.BossDefeated;
			cell.ProgressInfo = new Dictionary<string, CircuitProgressInfo>();
			CircuitProgressInfo info = new CircuitProgressInfo();
			info.League = league;
			info.Unlocked = cell.Unlocked;
			info.Progress = new Dictionary<string, StarProgress> { { league.ID, cell.Progress } };
			info.BookTotalStars = cell.Progress.TotalStars;
			info.BookCurrentStars = cell.Progress.CurrentStars;
			cell.ProgressInfo.Add("0", info);
			cells.Add(cell);
		}
		return cells;
	}

	/// <summary>
	/// The leagues of a quest line that are open now, by priority. withQuestsOnly drops leagues
	/// with no quests; onePerBook keeps only the first league of each book.
	/// </summary>
	public List<LeagueData> GetActiveEvents(bool withQuestsOnly, bool onePerBook, QuestLineEnum questLine)
	{
		List<LeagueData> list = new List<LeagueData>();
		HashSet<string> books = new HashSet<string>();
		foreach (LeagueData league in GetDatabase())
		{
			if (league.QuestLine != questLine || !league.Active)
				continue;
			if (withQuestsOnly && league.Quests.Count == 0)
				continue;
			if (onePerBook && league.IsBook && !books.Add(league.BookID))
				continue;
			list.Add(league);
		}
		list.Sort((a, b) => b.Priority.CompareTo(a.Priority));
		return list;
	}

	/// <summary>
	/// The localized name of a league, or of its book.
	/// </summary>
	public string GetLeagueNameByID(string id)
	{
		LeagueData league = GetData(id, true);
		if (league == null)
			return string.Empty;
		return LORNETIALocalization.Get(league.IsBook ? league.BookName : league.Name);
	}

	/// <summary>
	/// The talent recommended for a quest; with no quest, for the league's last quest.
	/// </summary>
	public int GetQuestPower(int difficulty, LeagueData league, QuestData quest, bool rounded)
	{
		if (quest == null && league != null && league.HasDifficulty(difficulty))
		{
			List<QuestData> quests = league.QuestsWithDifficulty[difficulty];
			quest = quests[quests.Count - 1];
		}
		return quest == null ? 0 : quest.GetRecommendedTalentScore(rounded);
	}

	/// <summary>
	/// The mean recommended talent of the league's quests at a difficulty; 0 without quests.
	/// </summary>
	public int GetAvarageLeaguePower(int difficulty, LeagueData league)
	{
		if (league == null || !league.HasDifficulty(difficulty))
			return 0;
		List<QuestData> quests = league.QuestsWithDifficulty[difficulty];
		int total = 0;
		foreach (QuestData quest in quests)
			total += quest.GetRecommendedTalentScore(false);
		return total / quests.Count;
	}

	public void LogLastSeenTime(LeagueData league)
	{
		league.LogLastSeenTime();
	}
}
