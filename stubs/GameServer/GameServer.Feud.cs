// Stand-in for the game server's faction feud: the running feud of Blueprints/db_FactionWars.json,
// the player's faction brawling a rival faction of two members, each member bringing one team of
// superstars, the war scores kept in the faction's record, and the leaderboard of every faction. A
// brawl lasts the feud's WarTimer minutes from its start (kept in the faction's record); a rival
// squad beaten in it stays down until the next brawl.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
	public static partial class GameServer
	{
		const int FEUD_UNIFIED_UPDATE = 11000;
		const int FEUD_TEAM_SIZE = 3;
		static readonly string[] RivalNames = { "Bo", "Cy" };

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterFeud()
		{
			handlers[FEUD_UNIFIED_UPDATE] = UnifiedUpdate;
		}

		/// <summary>
		/// Answers the feud's state as FactionFeudManager.ProcessUnifiedUpdate reads it: "feud_id" (the
		/// row running now), "prev_feud_id" (the last that ended), "state", the matchups "alliance"
		/// and "opponent", the player's "roster" and the "leaderboard", best first. A player without a
		/// faction, or with no feud running, gets only the feud ids.
		/// </summary>
		static void UnifiedUpdate(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			Dictionary<string, object> feud = null;
			DateTime prevEnd = DateTime.MinValue;
			foreach (Dictionary<string, object> row in Blueprint("db_FactionWars.json"))
			{
				DateTime start = FeudTime(row, "StartTime");
				DateTime end = FeudTime(row, "EndTime");
				if (start <= DateTime.UtcNow && DateTime.UtcNow < end)
				{
					feud = row;
				}
				else if (end <= DateTime.UtcNow && end > prevEnd)
				{
					prevEnd = end;
					answer["prev_feud_id"] = row["FactionWarID"];
				}
			}
			Dictionary<string, object> faction = FactionOf(player);
			if (feud != null && faction != null)
			{
				answer["feud_id"] = feud["FactionWarID"];
				answer["state"] = "Brawling";
				StartBrawlIfOver(faction, feud);
				object prev;
				if (faction.TryGetValue("prev_brawl", out prev))
				{
					answer["prev_alliance"] = ((Dictionary<string, object>)prev)["alliance"];
					answer["prev_opponent"] = ((Dictionary<string, object>)prev)["opponent"];
				}
				Dictionary<string, object> alliance = AllianceMatchup(faction);
				answer["alliance"] = alliance;
				answer["opponent"] = RivalMatchup(faction);
				answer["roster"] = ((List<object>)alliance["members"]).Find(m => Equals(((Dictionary<string, object>)m)["user_id"], player["ID"]));
				answer["leaderboard"] = FeudLeaderboard();
				answer["live_feed"] = FeudFeed(faction);
			}
			messages.Add(Message(FEUD_UNIFIED_UPDATE, OK, answer));
		}

		/// <summary>
		/// A feud fight ("ff") scores as the running feud's rows of db_FactionWarsScoring.json say:
		/// OutValue for each InValue of damage dealt, of opponents left without HP, and for each four
		/// or five gem match; the sum times the db_FactionWarMultipliers row of the team's talent.
		/// The score goes to the player's war score; result gets "war_score" and "score_breakdown".
		/// </summary>
		static void ScoreFeudMatch(Dictionary<string, object> player, Dictionary<string, object> args, Dictionary<string, object> result)
		{
			Dictionary<string, object> feud = Blueprint("db_FactionWars.json").Cast<Dictionary<string, object>>().FirstOrDefault(r => FeudTime(r, "StartTime") <= DateTime.UtcNow && DateTime.UtcNow < FeudTime(r, "EndTime"));
			Dictionary<string, object> faction = FactionOf(player);
			if (feud == null || faction == null)
			{
				return;
			}
			int damage = 0;
			foreach (object dealt in ((Dictionary<string, object>)args["damage"]).Values)
			{
				damage += Convert.ToInt32(dealt);
			}
			int defeated = ((List<object>)args["opponent_hps"]).Count(hp => Convert.ToDouble(hp) <= 0);
			Dictionary<string, object> breakdown = new Dictionary<string, object>();
			int sum = 0;
			foreach (Dictionary<string, object> row in Blueprint("db_FactionWarsScoring.json"))
			{
				if (Text(row, "FactionFeudScoringID", string.Empty) != Text(feud, "FactionFeudScoringID", string.Empty))
				{
					continue;
				}
				int per = Math.Max(1, Number(row, "InValue", 1));
				string parameter = Text(row, "Parameter", string.Empty);
				string key = parameter == "FW_Damage" ? "damage_score" : parameter == "FW_DefeatOpponent" ? "ss_defeat_score" : "match_" + per + "_score";
				int count = parameter == "FW_Damage" ? damage / per : parameter == "FW_DefeatOpponent" ? defeated / per : Number(args, per == 4 ? "four_matches" : "five_matches", 0);
				breakdown[key] = count * Number(row, "OutValue", 0);
				sum += count * Number(row, "OutValue", 0);
			}
			int talent = Number(args, "talent_before", 0);
			Dictionary<string, object> multiplier = Blueprint("db_FactionWarMultipliers.json").Cast<Dictionary<string, object>>().FirstOrDefault(r => Number(r, "MinTalent", 0) <= talent && talent <= Number(r, "MaxTalent", int.MaxValue));
			double factor = multiplier == null ? 1 : Convert.ToDouble(multiplier["Multiplier"], CultureInfo.InvariantCulture);
			breakdown["score_multiplier"] = factor;
			int score = (int)Math.Round(sum * factor);
			// A won fight scores for the player, a lost one for the rival squad's member (its defence).
			Dictionary<string, object> rival = FoughtRival(faction, args);
			string scorer = Convert.ToBoolean(args["win"]) || rival == null ? Convert.ToString(player["ID"]) : Convert.ToString(rival["user_id"]);
			FeudScores(faction)[scorer] = FeudScore(faction, scorer) + score;
			result["war_score"] = score;
			result["score_breakdown"] = breakdown;
		}

		/// <summary>
		/// Starts a new brawl, with every rival squad standing and no token joined, when the faction
		/// has none or its last one is over; the last one's two sides are kept as "prev_brawl".
		/// </summary>
		static void StartBrawlIfOver(Dictionary<string, object> faction, Dictionary<string, object> feud)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			if (!faction.ContainsKey("brawl_start") || now >= Convert.ToInt64(faction["brawl_start"]) + Number(feud, "WarTimer", 60) * 60L)
			{
				if (faction.ContainsKey("brawl_start"))
				{
					Dictionary<string, object> prev = new Dictionary<string, object>();
					prev["alliance"] = AllianceMatchup(faction);
					prev["opponent"] = RivalMatchup(faction);
					faction["prev_brawl"] = prev;
				}
				faction["brawl_start"] = now;
				faction["feud_beaten"] = new Dictionary<string, object>();
				faction["feud_tokens"] = new Dictionary<string, object>();
				Save();
			}
		}

		// The rival squads beaten in this brawl: member id to the time (unix seconds) it was beaten.
		static Dictionary<string, object> FeudBeaten(Dictionary<string, object> faction)
		{
			object beaten;
			if (!faction.TryGetValue("feud_beaten", out beaten))
			{
				beaten = faction["feud_beaten"] = new Dictionary<string, object>();
			}
			return (Dictionary<string, object>)beaten;
		}

		static DateTime FeudTime(Dictionary<string, object> row, string key)
		{
			return DateTime.SpecifyKind(DateTime.ParseExact(Text(row, key, "2000-01-01 00:00:00"), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTimeKind.Utc);
		}

		// The faction's war scores by member id, kept in its record.
		static Dictionary<string, object> FeudScores(Dictionary<string, object> faction)
		{
			object scores;
			if (!faction.TryGetValue("feud_scores", out scores))
			{
				scores = faction["feud_scores"] = new Dictionary<string, object>();
			}
			return (Dictionary<string, object>)scores;
		}

		static int FeudScore(Dictionary<string, object> faction, string memberId)
		{
			object score;
			return FeudScores(faction).TryGetValue(memberId, out score) ? Convert.ToInt32(score) : 0;
		}

		static Dictionary<string, object> AllianceMatchup(Dictionary<string, object> faction)
		{
			List<object> members = new List<object>();
			foreach (KeyValuePair<string, object> pair in Players)
			{
				if (FactionOf(pair.Value) != null && Equals(FactionOf(pair.Value)["alliance_id"], faction["alliance_id"]))
				{
					List<object> wrestlers = (List<object>)((Dictionary<string, object>)pair.Value)["wrestlers"];
					// The lineup the member joined with, else its first superstars.
					object team;
					if (((Dictionary<string, object>)pair.Value).TryGetValue("feud_team", out team))
					{
						wrestlers = wrestlers.FindAll(w => ((List<object>)team).Contains(((Dictionary<string, object>)w)["ID"]));
					}
					members.Add(FeudMember(pair.Key, Convert.ToString(PlayerData(pair.Value)["MultiplayerPlayerName"]), wrestlers.GetRange(0, Math.Min(FEUD_TEAM_SIZE, wrestlers.Count)), FeudScore(faction, pair.Key)));
				}
			}
			Dictionary<string, object> matchup = Matchup(faction["alliance_id"], faction["name"], members, faction);
			AddTokenBoosts(matchup, faction);
			return matchup;
		}

		// The rival: two members, each with its own squad, the next superstars of the wrestler table
		// (the starters first) in turn; a squad beaten in this brawl has its superstars down
		// (injured when beaten).
		static Dictionary<string, object> RivalMatchup(Dictionary<string, object> faction)
		{
			List<object> rows = Blueprint("db_Wrestlers.json").OrderByDescending(row => Convert.ToBoolean(((Dictionary<string, object>)row).ContainsKey("Starter") && Convert.ToBoolean(((Dictionary<string, object>)row)["Starter"]))).ToList();
			List<object> members = new List<object>();
			for (int r = 0; r < RivalNames.Length; r++)
			{
				string id = "rival_" + RivalNames[r];
				List<object> squad = new List<object>();
				for (int i = 0; i < FEUD_TEAM_SIZE; i++)
				{
					Dictionary<string, object> wrestler = new Dictionary<string, object>();
					wrestler["ID"] = ((Dictionary<string, object>)rows[(r * FEUD_TEAM_SIZE + i) % rows.Count])["ID"];
					wrestler["Level"] = 1;
					if (FeudBeaten(faction).ContainsKey(id))
					{
						wrestler["InjuredTime"] = FeudBeaten(faction)[id];
					}
					squad.Add(wrestler);
				}
				members.Add(FeudMember(id, RivalNames[r], squad, FeudScore(faction, id)));
			}
			return Matchup("rival_" + faction["alliance_id"], "Rival " + faction["name"], members, faction);
		}

		static Dictionary<string, object> FeudMember(string id, string name, List<object> wrestlers, int warScore)
		{
			Dictionary<string, object> team = new Dictionary<string, object>();
			team["team_id"] = id + "_1";
			team["wrestlers"] = wrestlers;
			Dictionary<string, object> member = new Dictionary<string, object>();
			member["user_id"] = id;
			member["name"] = name;
			member["war_score"] = warScore;
			member["teams"] = new List<object> { team };
			return member;
		}

		static Dictionary<string, object> Matchup(object teamId, object name, List<object> members, Dictionary<string, object> faction)
		{
			int total = 0;
			members.ForEach(m => total += Convert.ToInt32(((Dictionary<string, object>)m)["war_score"]));
			Dictionary<string, object> matchup = new Dictionary<string, object>();
			matchup["team_id"] = teamId;
			matchup["name"] = name;
			matchup["level"] = 1;
			matchup["war_score"] = total;
			matchup["is_active"] = true;
			matchup["start_time"] = faction.ContainsKey("brawl_start") ? faction["brawl_start"] : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			matchup["members"] = members;
			return matchup;
		}

		/// <summary>
		/// Every faction and its rival, by the sum of their members' war scores, best first.
		/// </summary>
		static List<object> FeudLeaderboard()
		{
			Dictionary<string, Dictionary<string, object>> factions = new Dictionary<string, Dictionary<string, object>>();
			foreach (object other in Players.Values)
			{
				Dictionary<string, object> faction = FactionOf(other);
				if (faction != null)
				{
					factions[Convert.ToString(faction["alliance_id"])] = faction;
				}
			}
			List<object> board = new List<object>();
			foreach (Dictionary<string, object> faction in factions.Values)
			{
				board.Add(BoardEntry(AllianceMatchup(faction)));
				board.Add(BoardEntry(RivalMatchup(faction)));
			}
			return board.OrderByDescending(e => Convert.ToInt32(((Dictionary<string, object>)e)["score"])).ToList();
		}

		static Dictionary<string, object> BoardEntry(Dictionary<string, object> matchup)
		{
			Dictionary<string, object> entry = new Dictionary<string, object>();
			entry["alliance_id"] = matchup["team_id"];
			entry["name"] = matchup["name"];
			entry["level"] = matchup["level"];
			entry["member_count"] = ((List<object>)matchup["members"]).Count;
			entry["score"] = matchup["war_score"];
			return entry;
		}
	}
}
