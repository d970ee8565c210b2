// Stand-in for the game server's PVP leaderboard (2070): the players who joined the running
// tournament, best rank points first, with their place, name (as sent with their defense, 2040)
// and points.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		const int PVP_LEADERBOARD = 2070;
		const int PVP_LEADERBOARD_SIZE = 50;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterPvpRanking()
		{
			handlers[PVP_LEADERBOARD] = (p, args, messages) =>
			{
				Dictionary<string, object> tournament = RunningTournament();
				if (tournament == null)
				{
					messages.Add(Message(PVP_LEADERBOARD, NO_TOURNAMENT));
					return;
				}
				List<Dictionary<string, object>> records = new List<Dictionary<string, object>>();
				foreach (Dictionary<string, object> player in Players.Values)
				{
					object joined, defense;
					if (player.TryGetValue("pvp_player", out joined) && Convert.ToString(((Dictionary<string, object>)joined)["tournament_id"]) == Convert.ToString(tournament["tournament_id"]))
					{
						Dictionary<string, object> record = new Dictionary<string, object>((Dictionary<string, object>)joined);
						if (player.TryGetValue("pvp", out defense))
						{
							record["player_name"] = Text((Dictionary<string, object>)defense, "name", Convert.ToString(record["player_name"]));
						}
						records.Add(record);
					}
				}
				// Equal points keep the order the players were stored in.
				records.Sort((a, b) => Convert.ToInt32(b["rank_point"]).CompareTo(Convert.ToInt32(a["rank_point"])));
				List<object> top = new List<object>();
				for (int i = 0; i < records.Count && i < PVP_LEADERBOARD_SIZE; i++)
				{
					Dictionary<string, object> entry = new Dictionary<string, object>();
					entry["rank"] = i + 1;
					entry["player_name"] = records[i]["player_name"];
					entry["rank_point"] = records[i]["rank_point"];
					top.Add(entry);
				}
				Dictionary<string, object> board = new Dictionary<string, object>();
				board["players"] = top;
				messages.Add(Message(PVP_LEADERBOARD, OK, board));
			};
		}
	}
}
