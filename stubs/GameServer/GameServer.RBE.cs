// Stand-in for the game server's ranked events: the events of Blueprints/db_RBEEvents.json that run
// now (between StartTime and EndTime, UTC) and the player's progress in each, its score and its rank
// among the players who scored in the event. A won fight that an event's point methods name
// (CompletionType1 "WinPVE" or "WinPVP") earns the method's Score every CompletionCount wins; each
// milestone of the event's segment that the points reach is claimed once (3403) for its rewards.
// The event's leaderboard (3404): the players who scored in it, best first, with their factions; a
// faction event's, the factions of those players, their members' points summed.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public static partial class GameServer
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterRBE()
		{
			handlers[3401] = RBEProgress;
			handlers[3403] = ClaimRBEMilestones;
			handlers[3404] = RBELeaderboard;
		}

		/// <summary>
		/// Answers {"eventID", "lb": [{"user_id", "name", "score", and the player's faction: "alliance_id",
		/// "alliance_name", "alliance_symbol", "members", "level", "max_count"}]}: the players with points
		/// in the event ("event_id"), most points first (equal points keep the order the players were stored in);
		/// for a faction event, the factions of those players, each once with its members' points summed.
		/// </summary>
		static void RBELeaderboard(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			string eventId = Text(args, "event_id", string.Empty);
			List<object> others = new List<object>(Players.Values).FindAll(p => RBEScore(p, eventId) > 0);
			others.Sort((a, b) => RBEScore(b, eventId).CompareTo(RBEScore(a, eventId)));
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["eventID"] = eventId;
			answer["lb"] = others.ConvertAll(p =>
			{
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry["user_id"] = ((Dictionary<string, object>)p)["ID"];
				entry["name"] = Text(PlayerData(p), "MultiplayerPlayerName", string.Empty);
				entry["score"] = RBEScore(p, eventId);
				// The player's faction, from its record: the faction event's tile names it.
				Dictionary<string, object> faction = FactionOf(p);
				if (faction != null)
				{
					entry["alliance_id"] = faction["alliance_id"];
					entry["alliance_name"] = faction["name"];
					entry["alliance_symbol"] = faction["logo"];
					entry["members"] = ((List<object>)faction["member_ids"]).Count;
					entry["level"] = faction["level"];
					entry["max_count"] = faction["max_members"];
				}
				return (object)entry;
			});
			// A faction event ranks the factions: one row a faction, its members' points summed.
			Dictionary<string, object> row = Row("db_RBEEvents.json", "EventID", eventId);
			if (row != null && Text(row, "EventType", string.Empty) == "Faction")
			{
				List<object> factions = new List<object>();
				foreach (Dictionary<string, object> entry in ((List<object>)answer["lb"]).FindAll(e => ((Dictionary<string, object>)e).ContainsKey("alliance_id")))
				{
					Dictionary<string, object> same = (Dictionary<string, object>)factions.Find(f => Equals(((Dictionary<string, object>)f)["alliance_id"], entry["alliance_id"]));
					if (same != null)
					{
						same["score"] = Convert.ToInt32(same["score"]) + Convert.ToInt32(entry["score"]);
					}
					else
					{
						factions.Add(entry);
					}
				}
				factions.Sort((a, b) => Convert.ToInt32(((Dictionary<string, object>)b)["score"]).CompareTo(Convert.ToInt32(((Dictionary<string, object>)a)["score"])));
				answer["lb"] = factions;
			}
			messages.Add(Message(3404, OK, answer));
		}

		/// <summary>
		/// Answers {"events": the running event rows, "progress": [{"eventID", "score", "rank"}]};
		/// asked for one event ("event_id"), it answers them all, as the client keeps only the last list.
		/// </summary>
		static void RBEProgress(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			List<object> events = new List<object>();
			List<object> progress = new List<object>();
			foreach (Dictionary<string, object> row in Blueprint("db_RBEEvents.json"))
			{
				string id = Text(row, "EventID", string.Empty);
				if (!Running(row))
				{
					continue;
				}
				events.Add(row);
				Dictionary<string, object> user = new Dictionary<string, object>();
				user["eventID"] = id;
				user["score"] = RBEScore(player, id);
				user["rank"] = RBERank(player, id);
				user["segment"] = Text(RBESegment(row), "SegmentID", string.Empty);
				user["claimable_milestones"] = ClaimableMilestones(player, row).ConvertAll(m => (object)Number(m, "ID", 0));
				progress.Add(user);
			}
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["events"] = events;
			answer["progress"] = progress;
			messages.Add(Message(3401, OK, answer));
		}

		static bool Running(Dictionary<string, object> row)
		{
			DateTime now = DateTime.UtcNow;
			return Convert.ToBoolean(row.ContainsKey("active") ? row["active"] : true)
				&& DateTime.Parse(Text(row, "StartTime", "0001-01-01"), CultureInfo.InvariantCulture) <= now
				&& now < DateTime.Parse(Text(row, "EndTime", "9999-12-31"), CultureInfo.InvariantCulture);
		}

		// The player's points in the event, kept under "rbe" in its record.
		static int RBEScore(object player, string eventId)
		{
			object rbe, score;
			return ((Dictionary<string, object>)player).TryGetValue("rbe", out rbe) && ((Dictionary<string, object>)rbe).TryGetValue(eventId, out score) ? Convert.ToInt32(score) : 0;
		}

		// 1 + the players with more points; 0 (unranked) without points.
		static int RBERank(Dictionary<string, object> player, string eventId)
		{
			int score = RBEScore(player, eventId);
			if (score <= 0)
			{
				return 0;
			}
			int rank = 1;
			foreach (object other in Players.Values)
			{
				if (RBEScore(other, eventId) > score)
				{
					rank++;
				}
			}
			return rank;
		}

		// The player's record of an event kind ("rbe" points, "rbe_wins" completions, "rbe_claimed").
		static Dictionary<string, object> RBERecord(Dictionary<string, object> player, string kind)
		{
			if (!player.ContainsKey(kind))
			{
				player[kind] = new Dictionary<string, object>();
			}
			return (Dictionary<string, object>)player[kind];
		}

		/// <summary>
		/// A won match counts for each running event whose point method group names its kind of win.
		/// </summary>
		static void RecordRBEPoints(Dictionary<string, object> player, Dictionary<string, object> args, bool win)
		{
			string completion = "Win" + Text(args, "event", string.Empty).ToUpperInvariant();
			if (!win)
			{
				return;
			}
			foreach (Dictionary<string, object> row in Blueprint("db_RBEEvents.json"))
			{
				Dictionary<string, object> group = Row("db_RBEPointMethodGroups.json", "PointMethodGroupID", Text(row, "PointMethodGroup", string.Empty));
				if (!Running(row) || group == null)
				{
					continue;
				}
				string eventId = Text(row, "EventID", string.Empty);
				foreach (string methodId in Text(group, "PointMethods", string.Empty).Split(','))
				{
					Dictionary<string, object> method = Row("db_RBEPointMethods.json", "PointMethodID", methodId.Trim());
					if (method == null || Text(method, "CompletionType1", string.Empty) != completion)
					{
						continue;
					}
					Dictionary<string, object> wins = RBERecord(player, "rbe_wins");
					string key = eventId + ":" + methodId.Trim();
					int count = (wins.ContainsKey(key) ? Convert.ToInt32(wins[key]) : 0) + 1;
					wins[key] = count;
					if (count % Math.Max(1, Number(method, "CompletionCount", 1)) == 0)
					{
						RBERecord(player, "rbe")[eventId] = RBEScore(player, eventId) + Number(method, "Score", 0);
					}
				}
			}
		}

		// The event's segment: the first row of its segment group.
		static Dictionary<string, object> RBESegment(Dictionary<string, object> row)
		{
			return Row("db_RBESegments.json", "RBESegmentGroupID", Text(row, "RBESegmentGroup", string.Empty)) ?? new Dictionary<string, object>();
		}

		// The milestones of the event's segment that its points reach and that the player has not claimed.
		static List<Dictionary<string, object>> ClaimableMilestones(Dictionary<string, object> player, Dictionary<string, object> row)
		{
			string eventId = Text(row, "EventID", string.Empty);
			string milestoneId = Text(RBESegment(row), "MilestoneID", string.Empty);
			object claimed;
			List<object> done = RBERecord(player, "rbe_claimed").TryGetValue(eventId, out claimed) ? (List<object>)claimed : new List<object>();
			return Blueprint("db_RBEMilestones.json").ConvertAll(m => (Dictionary<string, object>)m)
				.FindAll(m => Text(m, "RBEMilestoneID", string.Empty) == milestoneId && Number(m, "MilestonePoints", 0) <= RBEScore(player, eventId)
					&& !done.Exists(c => Convert.ToString(c) == Text(m, "ID", string.Empty)));
		}

		/// <summary>
		/// Gives the rewards ("Item:amount,...") of every milestone to claim in the event and marks
		/// them claimed; answers the new counts (9000), then 3403.
		/// </summary>
		static void ClaimRBEMilestones(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> row = Row("db_RBEEvents.json", "EventID", Text(args, "event_id", string.Empty));
			List<Dictionary<string, object>> milestones = row == null ? new List<Dictionary<string, object>>() : ClaimableMilestones(player, row);
			if (milestones.Count == 0)
			{
				messages.Add(Message(3403, UNKNOWN_ITEM));
				return;
			}
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			Dictionary<string, object> counts = new Dictionary<string, object>();
			Dictionary<string, object> claimed = RBERecord(player, "rbe_claimed");
			if (!claimed.ContainsKey(Text(row, "EventID", string.Empty)))
			{
				claimed[Text(row, "EventID", string.Empty)] = new List<object>();
			}
			foreach (Dictionary<string, object> milestone in milestones)
			{
				foreach (string reward in Text(milestone, "MilestoneRewards", string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = reward.Split(':');
					Give(inventory, counts, parts[0].Trim(), parts.Length > 1 ? int.Parse(parts[1]) : 1);
				}
				((List<object>)claimed[Text(row, "EventID", string.Empty)]).Add(Text(milestone, "ID", string.Empty));
			}
			Save();
			messages.Add(Message(9000, OK, counts));
			messages.Add(Message(3403, OK));
		}
	}
}
