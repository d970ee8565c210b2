// Stand-in for the game server's PVP tournaments: the running tournament is the row of
// Blueprints/db_PVPSchedule.json whose Start and End (Pacific time) hold now; a player who joins it
// gets a tournament record ("pvp_player"), and each PVP match that ends goes to its battle log.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public static partial class GameServer
	{
		const int NO_TOURNAMENT = -70;
		const int NOT_JOINED = -71;
		// The rank points a PVP win gives and a loss takes.
		const int RANK_POINT_DELTA = 10;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterPvp()
		{
			handlers[2001] = (p, args, messages) =>
			{
				Dictionary<string, object> tournament = RunningTournament();
				messages.Add(tournament == null ? Message(2001, NO_TOURNAMENT) : Message(2001, OK, tournament));
			};
			handlers[2003] = (p, args, messages) =>
			{
				Dictionary<string, object> tournament = RunningTournament();
				if (tournament == null)
				{
					messages.Add(Message(2003, NO_TOURNAMENT));
					return;
				}
				object joined;
				if (!p.TryGetValue("pvp_player", out joined) || Convert.ToString(((Dictionary<string, object>)joined)["tournament_id"]) != Convert.ToString(tournament["tournament_id"]))
				{
					Dictionary<string, object> record = new Dictionary<string, object>();
					record["tournament_id"] = tournament["tournament_id"];
					// A player new to the tournament starts in the lowest division.
					record["league_id"] = "Unranked";
					record["player_name"] = PlayerData(p)["MultiplayerPlayerName"];
					record["battles"] = 0;
					record["attack_wins"] = 0;
					record["rank_point"] = 0;
					p["pvp_player"] = record;
					Save();
				}
				messages.Add(Message(2003, OK, p["pvp_player"]));
			};
			// Without a tournament record the answer has no data: the client then registers the
			// player's defense (2040) and joins.
			handlers[2050] = (p, args, messages) => messages.Add(p.ContainsKey("pvp_player") ? Message(2050, OK, p["pvp_player"]) : Message(2050, OK));
			handlers[2080] = (p, args, messages) =>
			{
				Dictionary<string, object> log = new Dictionary<string, object>();
				log["entries"] = p.ContainsKey("battle_log") ? p["battle_log"] : new List<object>();
				messages.Add(Message(2080, OK, log));
			};
		}

		static Dictionary<string, object> RunningTournament()
		{
			// Pacific standard time.
			DateTime now = DateTime.UtcNow.AddHours(-8);
			foreach (Dictionary<string, object> row in Blueprint("db_PVPSchedule.json"))
			{
				DateTime start = DateTime.Parse(Text(row, "Start", "0001-01-01"), CultureInfo.InvariantCulture);
				DateTime end = DateTime.Parse(Text(row, "End", "9999-01-01"), CultureInfo.InvariantCulture);
				if (start <= now && now < end)
				{
					Dictionary<string, object> tournament = new Dictionary<string, object>();
					tournament["tournament_id"] = row["TournamentID"];
					return tournament;
				}
			}
			return null;
		}

		/// <summary>
		/// A PVP match at its end: the attacker's record counts it, and its battle log keeps it, newest first.
		/// </summary>
		static void RecordPvpFight(Dictionary<string, object> player, Dictionary<string, object> args, bool win)
		{
			object joined;
			if (!player.TryGetValue("pvp_player", out joined))
			{
				return;
			}
			Dictionary<string, object> record = (Dictionary<string, object>)joined;
			int delta = win ? RANK_POINT_DELTA : -Math.Min(RANK_POINT_DELTA, Convert.ToInt32(record["rank_point"]));
			record["battles"] = Convert.ToInt32(record["battles"]) + 1;
			record["attack_wins"] = Convert.ToInt32(record["attack_wins"]) + (win ? 1 : 0);
			record["rank_point"] = Convert.ToInt32(record["rank_point"]) + delta;
			// The fight's entry: one of the tournament's free plays while some are left, else a paid
			// tournament's entry cost; each fight starts a cooldown tournament's cooldown.
			Dictionary<string, object> tournament = Row("db_PVPSchedule.json", "TournamentID", Convert.ToString(record["tournament_id"])) ?? new Dictionary<string, object>();
			int used = Number(record, "used_free_plays", 0);
			if (used < Number(tournament, "FreePlayCount", 1))
			{
				record["used_free_plays"] = used + 1;
			}
			else if (Text(tournament, "EntryType", "Cooldown") == "Paid")
			{
				string[] cost = Text(tournament, "EntryCurrencyCost", "HardCurrency:100").Split(':');
				Pay((Dictionary<string, object>)player["inventory"], cost[0], int.Parse(cost[1]));
			}
			record["pvp_cooldown_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Number(tournament, "CooldownTime", 600);
			Dictionary<string, object> entry = new Dictionary<string, object>();
			entry["opponent_name"] = args.ContainsKey("opponent_name") ? args["opponent_name"] : string.Empty;
			entry["wrestlers"] = args["wrestler_ids"];
			entry["win"] = win;
			entry["defender"] = false;
			entry["rank_point_delta"] = delta;
			entry["battle_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			if (!player.ContainsKey("battle_log"))
			{
				player["battle_log"] = new List<object>();
			}
			((List<object>)player["battle_log"]).Insert(0, entry);
		}
	}
}
