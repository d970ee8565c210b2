// Stand-in for the game server's PVE progress: a won quest's stars are kept per difficulty in the
// player's record ("pve"), and the progress answer gives them back as the client reads them
// (WPPVEProgressionData.LoadFromDict: "status_list", one list of quest entries per difficulty).
// A win opens the next quest of its league (an entry with stars -1), the league's last quest its
// first quest one difficulty up; a replay-limited quest counts its plays ("played", "refresh_time"),
// which hard currency buys back once spent (3157, the quest's RefreshCost).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterPve()
		{
			handlers[3150] = (p, args, messages) => messages.Add(Message(3150, OK, PveProgress(p)));
			handlers[3157] = RefreshPveLimit;
		}

		static void RefreshPveLimit(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			int difficulty = Convert.ToInt32(args["difficulty"]);
			Dictionary<string, object> quest = Row(QuestTable(difficulty), "ID", Convert.ToString(args["quest_id"]));
			Dictionary<string, object> entry = quest == null ? null : PveEntry(player, Convert.ToString(args["quest_id"]), difficulty, false);
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			if (entry == null)
			{
				messages.Add(Message(3157, UNKNOWN_ITEM));
				return;
			}
			// Only a spent play is bought back.
			if (Number(entry, "played", 0) < Number(quest, "ReplayLimit", 0))
			{
				messages.Add(Message(3157, NOT_ALLOWED));
				return;
			}
			if (!Pay(inventory, "HardCurrency", Number(quest, "RefreshCost", 0)))
			{
				messages.Add(Message(3157, NOT_ENOUGH));
				return;
			}
			entry.Remove("played");
			entry.Remove("refresh_time");
			Save();
			messages.Add(Message(9000, OK, Counts(inventory, "HardCurrency")));
			messages.Add(Message(3157, OK, entry));
		}

		static string QuestTable(int difficulty)
		{
			return difficulty == 0 ? "db_Quest.json" : "db_Quest_" + difficulty + ".json";
		}

		// The quest's entry at the difficulty; with open, a new one (stars -1) when it has none.
		static Dictionary<string, object> PveEntry(Dictionary<string, object> player, string questId, int difficulty, bool open)
		{
			List<object> difficulties = (List<object>)PveProgress(player)["status_list"];
			while (open && difficulties.Count <= difficulty)
			{
				difficulties.Add(new List<object>());
			}
			List<object> entries = difficulty < difficulties.Count ? (List<object>)difficulties[difficulty] : new List<object>();
			Dictionary<string, object> entry = entries.Find(e => Convert.ToString(((Dictionary<string, object>)e)["quest_id"]) == questId) as Dictionary<string, object>;
			if (entry == null && open)
			{
				entry = new Dictionary<string, object>();
				entry["quest_id"] = questId;
				entry["stars"] = -1;
				entries.Add(entry);
			}
			return entry;
		}

		// The quest IDs of the league at the difficulty, in order.
		static List<string> LeagueQuests(string leagueId, int difficulty)
		{
			List<string> quests = new List<string>();
			foreach (Dictionary<string, object> row in Blueprint(QuestTable(difficulty)))
			{
				if (Text(row, "LeagueID", string.Empty) == leagueId && leagueId != string.Empty)
				{
					quests.Add(Text(row, "ID", string.Empty));
				}
			}
			return quests;
		}

		static void RecordPveWin(Dictionary<string, object> player, string questId, int difficulty, int stars)
		{
			Dictionary<string, object> entry = PveEntry(player, questId, difficulty, true);
			// A win is worth one star at least.
			entry["stars"] = Math.Max(Convert.ToInt32(entry["stars"]), Math.Max(1, stars));
			entry["persistent_stars"] = entry["stars"];
			PveProgress(player)["last_active_quest"] = questId;
			Dictionary<string, object> quest = Row(QuestTable(difficulty), "ID", questId) ?? new Dictionary<string, object>();
			if (entry.ContainsKey("refresh_time") && DateTime.Parse(Text(entry, "refresh_time", string.Empty)) <= DateTime.UtcNow)
			{
				entry.Remove("played");
				entry.Remove("refresh_time");
			}
			if (Number(quest, "ReplayLimit", 0) > 0)
			{
				entry["played"] = Number(entry, "played", 0) + 1;
				if (!entry.ContainsKey("refresh_time"))
				{
					entry["refresh_time"] = DateTime.UtcNow.AddHours(24).ToString("yyyy-MM-dd HH:mm:ss");
				}
			}
			string leagueId = Text(quest, "LeagueID", string.Empty);
			List<string> league = LeagueQuests(leagueId, difficulty);
			int next = league.IndexOf(questId) + 1;
			if (next > 0 && next < league.Count)
			{
				PveEntry(player, league[next], difficulty, true);
			}
			else if (next > 0 && league.TrueForAll(id => Number(PveEntry(player, id, difficulty, false) ?? new Dictionary<string, object>(), "stars", -1) > 0) && LeagueQuests(leagueId, difficulty + 1).Count > 0)
			{
				PveEntry(player, LeagueQuests(leagueId, difficulty + 1)[0], difficulty + 1, true);
			}
		}

		static Dictionary<string, object> PveProgress(Dictionary<string, object> player)
		{
			if (!player.ContainsKey("pve"))
			{
				Dictionary<string, object> fresh = new Dictionary<string, object>();
				fresh["status_list"] = new List<object>();
				fresh["last_active_quest"] = string.Empty;
				player["pve"] = fresh;
			}
			return (Dictionary<string, object>)player["pve"];
		}

		/// <summary>
		/// The end of a match: a PVE win keeps the quest's best stars at its difficulty (the client
		/// then opens the next quest, and the league its UnlockLeagueID names); a PVP match goes to
		/// the player's battle log; a win earns the points of the ranked events that count it.
		/// </summary>
		static void RecordMatch(Dictionary<string, object> player, Dictionary<string, object> args)
		{
			bool win = Convert.ToBoolean(args["win"]);
			RecordRBEPoints(player, args, win);
			if (Convert.ToString(args["event"]) == "pvp")
			{
				RecordPvpFight(player, args, win);
			}
			else if (Convert.ToString(args["event"]) == "pve" && win && Row("db_Quest.json", "ID", Convert.ToString(args["quest_id"])) != null)
			{
				RecordPveWin(player, Convert.ToString(args["quest_id"]), Convert.ToInt32(args["difficulty"]), Convert.ToInt32(args["stars"]));
			}
		}
	}
}
