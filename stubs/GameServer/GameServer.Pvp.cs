// Stand-in for the game server's PVP tournaments: the running tournament is the row of
// Blueprints/db_PVPSchedule.json whose Start and End (Pacific time) hold now; a player who joins it
// gets a tournament record ("pvp_player"), and each PVP match that ends goes to its battle log (and
// the attacked player's, naming the attacker for a revenge), with its rank points, division and entry
// (free play, cost, cooldown).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public static partial class GameServer
	{
		const int NO_TOURNAMENT = -70;
		const int NOT_JOINED = -71;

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
			// A revenge: the attacker that a defence's entry names, as the one opponent offered.
			handlers[2009] = (p, args, messages) =>
			{
				string attackerId = Text(args, "revenge_id", string.Empty);
				object attacker;
				if (!Players.TryGetValue(attackerId, out attacker) || !((Dictionary<string, object>)attacker).ContainsKey("pvp"))
				{
					messages.Add(Message(2009, UNKNOWN_ITEM));
					return;
				}
				// Kept for the match's end, which names the one fought.
				p["pvp_opponents"] = new List<object> { PlayerOpponent(attackerId, (Dictionary<string, object>)attacker) };
				Save();
				Dictionary<string, object> answer = new Dictionary<string, object>();
				answer["opponents"] = p["pvp_opponents"];
				messages.Add(Message(2009, OK, answer));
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
		/// A PVP match at its end: the attacker's record counts it and its rank points, and its battle
		/// log keeps it, newest first; an attacked player's record and log take it as a defence.
		/// </summary>
		static void RecordPvpFight(Dictionary<string, object> player, Dictionary<string, object> args, bool win)
		{
			object joined;
			if (!player.TryGetValue("pvp_player", out joined))
			{
				return;
			}
			Dictionary<string, object> record = (Dictionary<string, object>)joined;
			// The opponent is one that the last search (2005) offered.
			object offered;
			Dictionary<string, object> opponent = player.TryGetValue("pvp_opponents", out offered)
				? ((List<object>)offered).Find(o => Text((Dictionary<string, object>)o, "player_id", null) == Text(args, "opponent_id", string.Empty)) as Dictionary<string, object> : null;
			opponent = opponent ?? new Dictionary<string, object>();
			object found;
			Dictionary<string, object> defender = Players.TryGetValue(Text(opponent, "player_id", string.Empty), out found) ? (Dictionary<string, object>)found : null;
			Dictionary<string, object> defenderRecord = defender != null && defender.TryGetValue("pvp_player", out joined)
				&& Equals(((Dictionary<string, object>)joined)["tournament_id"], record["tournament_id"]) ? (Dictionary<string, object>)joined : null;
			int points = Convert.ToInt32(record["rank_point"]);
			int opponentPoints = defenderRecord != null ? Convert.ToInt32(defenderRecord["rank_point"]) : Number(opponent, "rank_point", 0);
			int delta = RankPointDelta(win, points, opponentPoints);
			record["battles"] = Convert.ToInt32(record["battles"]) + 1;
			record["attack_wins"] = Convert.ToInt32(record["attack_wins"]) + (win ? 1 : 0);
			record["rank_point"] = points + delta;
			record["league_id"] = Division(points + delta);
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
			List<object> team = new List<object>();
			foreach (object id in (System.Collections.IList)args["wrestler_ids"])
			{
				Dictionary<string, object> owned = ((List<object>)player["wrestlers"]).Find(w => Equals(((Dictionary<string, object>)w)["ID"], id)) as Dictionary<string, object>;
				team.Add(OpponentWrestler(id, owned == null ? 1 : Number(owned, "Level", 1)));
			}
			LogFight(player, args["wrestler_ids"], points, Text(opponent, "player_name", string.Empty), opponentPoints, opponent.ContainsKey("wrestlers") ? opponent["wrestlers"] : new List<object>(), win, false, delta);
			if (defenderRecord != null)
			{
				int defenderDelta = RankPointDelta(!win, opponentPoints, points);
				defenderRecord["rank_point"] = opponentPoints + defenderDelta;
				defenderRecord["league_id"] = Division(opponentPoints + defenderDelta);
				LogFight(defender, ((Dictionary<string, object>)defender["pvp"])["wrestlers"], opponentPoints, Text((Dictionary<string, object>)player["pvp"], "name", Convert.ToString(record["player_name"])), points, team, !win, true, defenderDelta);
				// The defence's entry names the attacker, whose defence a revenge (2009) fights.
				((Dictionary<string, object>)((List<object>)defender["battle_log"])[0])["revenge_id"] = player["ID"];
			}
		}

		/// <summary>
		/// A win gains the PVP config's fame_bonus on top of the points the opponent has more; a loss
		/// costs the bonus and the points the player has more, down to none.
		/// </summary>
		static int RankPointDelta(bool win, int points, int opponentPoints)
		{
			Dictionary<string, object> bonus = Row("db_PVPConfig.json", "Key", "fame_bonus");
			int fameBonus = bonus == null ? 5 : Number(bonus, "Value", 5);
			return win ? fameBonus + Math.Max(0, opponentPoints - points) : -Math.Min(points, fameBonus + Math.Max(0, points - opponentPoints));
		}

		// The highest division of Blueprints/db_PVPLeaderboards.json whose MinRankPoint the points reach.
		static string Division(int points)
		{
			string division = "Unranked";
			int best = -1;
			foreach (Dictionary<string, object> row in Blueprint("db_PVPLeaderboards.json"))
			{
				int min = Number(row, "MinRankPoint", 0);
				if (min <= points && min > best)
				{
					best = min;
					division = Convert.ToString(row["LeagueID"]);
				}
			}
			return division;
		}

		// One fight in the player's battle log: its own superstars' ids and points at the fight, the
		// opponent's name, points, division and team.
		static void LogFight(Dictionary<string, object> player, object wrestlers, int points, string opponentName, int opponentPoints, object opponentTeam, bool win, bool defender, int delta)
		{
			Dictionary<string, object> entry = new Dictionary<string, object>();
			entry["wrestlers"] = wrestlers;
			entry["rank_point"] = points;
			entry["opponent_name"] = opponentName;
			entry["opponent_rank_point"] = opponentPoints;
			entry["opponent_league_id"] = Division(opponentPoints);
			entry["opponent_wrestlers"] = opponentTeam;
			entry["win"] = win;
			entry["defender"] = defender;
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
