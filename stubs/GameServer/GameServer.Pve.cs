// Stand-in for the game server's PVE progress: a won quest's stars are kept per difficulty in the
// player's record ("pve"), and the progress answer gives them back as the client reads them
// (WPPVEProgressionData.LoadFromDict: "status_list", one list of quest entries per difficulty).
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
		}

		static void RecordPveWin(Dictionary<string, object> player, string questId, int difficulty, int stars)
		{
			Dictionary<string, object> progress = PveProgress(player);
			List<object> difficulties = (List<object>)progress["status_list"];
			while (difficulties.Count <= difficulty)
			{
				difficulties.Add(new List<object>());
			}
			List<object> entries = (List<object>)difficulties[difficulty];
			Dictionary<string, object> entry = entries.Find(e => Convert.ToString(((Dictionary<string, object>)e)["quest_id"]) == questId) as Dictionary<string, object>;
			if (entry == null)
			{
				entry = new Dictionary<string, object>();
				entry["quest_id"] = questId;
				entry["stars"] = -1;
				entries.Add(entry);
			}
			// A win is worth one star at least.
			entry["stars"] = Math.Max(Convert.ToInt32(entry["stars"]), Math.Max(1, stars));
			entry["persistent_stars"] = entry["stars"];
			progress["last_active_quest"] = questId;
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
