// Stand-in for the game server's ranked events: the events of Blueprints/db_RBEEvents.json that run
// now (between StartTime and EndTime, UTC) and the player's progress in each, its score and its rank
// among the players who scored in the event.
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
	}
}
