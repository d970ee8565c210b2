using System;
using System.Collections.Generic;
using System.Globalization;
using MisaFen;
using UnityEngine;

/// <summary>
/// One PVE league (a chapter, an event or a survivor story), optionally part of a book of leagues.
/// Its quests are added per difficulty as the quest tables load.
/// </summary>
public class LeagueData : LoadableData
{
	public const int DIFFICULTY_COUNT = 3;

	/// <summary>
	/// The story line is the main quest line.
	/// </summary>
	public static class QuestLines
	{
		public const QuestLineEnum Story = QuestLineEnum.Main;
	}

	private const string LAST_SEEN_KEY = "LeagueLastSeen_";

	public string Name { get; private set; }
	public string BookID { get; private set; }
	public string BookName { get; private set; }
	public string BookDescription { get; private set; }
	public string BookTexture { get; private set; }
	public RewardEntry[] BookFeatureItems { get; private set; }
	public int Priority { get; private set; }
	public QuestLineEnum QuestLine { get; private set; }
	public DateTime StartTime { get; private set; }
	public DateTime EndTime { get; private set; }

	/// <summary>
	/// The superstar groups that a survivor story needs the player to own.
	/// </summary>
	public string[] LeagueRequirements { get; private set; }

	public List<QuestData>[] QuestsWithDifficulty { get; private set; }

	public LeagueData()
	{
		QuestsWithDifficulty = new List<QuestData>[DIFFICULTY_COUNT];
		for (int i = 0; i < DIFFICULTY_COUNT; i++)
			QuestsWithDifficulty[i] = new List<QuestData>();
	}

	public bool IsBook { get { return !string.IsNullOrEmpty(BookID); } }

	/// <summary>
	/// A league that a fight card plays.
	/// </summary>
	public bool IsFightCard { get { return QuestLine == QuestLineEnum.FightCard; } }

	/// <summary>
	/// A limited-time event league (the Event quest line of the events tab).
	/// </summary>
	public bool LimitedTimeLeague { get { return QuestLine == QuestLineEnum.Event; } }

	/// <summary>
	/// The quests of the first difficulty, in table order.
	/// </summary>
	public List<QuestData> Quests { get { return QuestsWithDifficulty[0]; } }

	/// <summary>
	/// Open when no dates are set, or from the start time until the end time.
	/// </summary>
	public bool Active
	{
		get
		{
			DateTime now = TFUtils.ServerTimeUtc;
			return (StartTime == DateTime.MinValue || StartTime <= now) && (EndTime == DateTime.MinValue || now < EndTime);
		}
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "LeagueID", TFUtils.LoadString(dict, "ID", string.Empty));
		Name = TFUtils.LoadString(dict, "Name", string.Empty);
		BookID = TFUtils.LoadString(dict, "BookID", string.Empty);
		BookName = TFUtils.LoadString(dict, "BookName", string.Empty);
		BookDescription = TFUtils.LoadString(dict, "BookDescription", string.Empty);
		BookTexture = TFUtils.LoadString(dict, "BookTexture", string.Empty);
		Priority = TFUtils.LoadInt(dict, "Priority", 0);
		QuestLineEnum line;
		QuestLine = Enum.TryParse(TFUtils.LoadString(dict, "QuestLine", "Main"), out line) ? line : QuestLineEnum.Main;
		DateTime time;
		StartTime = DateTime.TryParse(TFUtils.LoadString(dict, "StartTime", string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.None, out time) ? DateTime.SpecifyKind(time, DateTimeKind.Utc) : DateTime.MinValue;
		EndTime = DateTime.TryParse(TFUtils.LoadString(dict, "EndTime", string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.None, out time) ? DateTime.SpecifyKind(time, DateTimeKind.Utc) : DateTime.MinValue;
		string requirements = TFUtils.LoadString(dict, "LeagueRequirements", string.Empty);
		LeagueRequirements = string.IsNullOrEmpty(requirements) ? null : requirements.Split(',');

		List<RewardEntry> items = new List<RewardEntry>();
		foreach (string item in TFUtils.LoadString(dict, "BookFeatureItems", string.Empty).Split(','))
		{
			if (string.IsNullOrEmpty(item))
				continue;
			string[] parts = item.Split(':');
			items.Add(new RewardEntry(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 1, 0, -1));
		}
		BookFeatureItems = items.ToArray();
	}

	/// <summary>
	/// Called by a quest as it takes its difficulty.
	/// </summary>
	public void AddQuest(QuestData quest, int difficulty)
	{
		if (difficulty >= 0 && difficulty < DIFFICULTY_COUNT && !QuestsWithDifficulty[difficulty].Contains(quest))
			QuestsWithDifficulty[difficulty].Add(quest);
	}

	public bool HasDifficulty(int difficulty)
	{
		return difficulty >= 0 && difficulty < DIFFICULTY_COUNT && QuestsWithDifficulty[difficulty].Count > 0;
	}

	/// <summary>
	/// Seconds until the league closes; 0 when it has closed or never closes.
	/// </summary>
	public uint GetTimeLeft()
	{
		if (EndTime == DateTime.MinValue)
			return 0;
		return (uint)Math.Max(0, (EndTime - TFUtils.ServerTimeUtc).TotalSeconds);
	}

	/// <summary>
	/// New while the player has not looked at it since it opened.
	/// </summary>
	public bool IsNew()
	{
		return GetLastSeenTime() < StartTime || (StartTime == DateTime.MinValue && GetLastSeenTime() == DateTime.MinValue);
	}

	public void LogLastSeenTime()
	{
		PlayerPrefs.SetString(LAST_SEEN_KEY + ID, TFUtils.ServerTimeUtc.Ticks.ToString());
	}

	private DateTime GetLastSeenTime()
	{
		long ticks;
		return long.TryParse(PlayerPrefs.GetString(LAST_SEEN_KEY + ID, string.Empty), out ticks) ? new DateTime(ticks, DateTimeKind.Utc) : DateTime.MinValue;
	}

	/// <summary>
	/// A survivor story can be played when the player owns a superstar of every required group.
	/// </summary>
	public bool IsLeaguePlayable()
	{
		if (LeagueRequirements == null)
			return true;
		foreach (string groupId in LeagueRequirements)
		{
			if (Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(groupId) == null)
				return false;
		}
		return true;
	}

	/// <summary>
	/// New while no quest of it has been played.
	/// </summary>
	public bool IsNewSurvivorStory()
	{
		foreach (QuestData quest in Quests)
		{
			int stars;
			Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(0, quest, out stars);
			if (stars >= 0)
				return false;
		}
		return true;
	}

	/// <summary>
	/// True when the story is playable and needs one of the given superstar groups.
	/// </summary>
	public bool CanStartSurvivorStory(string[] groupIds)
	{
		return IsLeaguePlayable() && LeagueRequirements != null && Array.Exists(LeagueRequirements, g => Array.IndexOf(groupIds, g) >= 0);
	}
}
