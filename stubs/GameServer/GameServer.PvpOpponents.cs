// Stand-in for the game server's PVP opponent search: the defensive teams that other players
// registered (2040), and where too few are found, bots of Blueprints/db_PVPBotConfig.json.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		const int OPPONENT_COUNT = 3;
		const int PVP_TEAM_SIZE = 5;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterPvpOpponents()
		{
			handlers[2005] = (p, args, messages) =>
			{
				List<object> opponents = new List<object>();
				foreach (KeyValuePair<string, object> pair in Players)
				{
					Dictionary<string, object> other = (Dictionary<string, object>)pair.Value;
					if (opponents.Count < OPPONENT_COUNT && other != p && other.ContainsKey("pvp"))
					{
						opponents.Add(PlayerOpponent(pair.Key, other));
					}
				}
				while (opponents.Count < OPPONENT_COUNT)
				{
					opponents.Add(BotOpponent(opponents.Count + 1));
				}
				// Kept for the match's end, which names the one fought.
				p["pvp_opponents"] = opponents;
				Save();
				Dictionary<string, object> answer = new Dictionary<string, object>();
				answer["opponents"] = opponents;
				messages.Add(Message(2005, OK, answer));
			};
		}

		// The player's defense: its registered wrestlers at the levels it has them.
		static Dictionary<string, object> PlayerOpponent(string id, Dictionary<string, object> player)
		{
			Dictionary<string, object> pvp = (Dictionary<string, object>)player["pvp"];
			List<object> team = new List<object>();
			foreach (object wrestlerId in (List<object>)pvp["wrestlers"])
			{
				Dictionary<string, object> owned = ((List<object>)player["wrestlers"]).Find(w => Equals(((Dictionary<string, object>)w)["ID"], wrestlerId)) as Dictionary<string, object>;
				if (owned != null)
				{
					team.Add(OpponentWrestler(owned["ID"], Number(owned, "Level", 1)));
				}
			}
			object record;
			Dictionary<string, object> opponent = new Dictionary<string, object>();
			opponent["player_id"] = id;
			opponent["player_name"] = pvp["name"];
			opponent["rank_point"] = player.TryGetValue("pvp_player", out record) ? ((Dictionary<string, object>)record)["rank_point"] : 0;
			opponent["wrestlers"] = team;
			return opponent;
		}

		// A bot: superstars whose group and rarity the bot config allows, each at a level up to its
		// group's MaxLevel.
		static Dictionary<string, object> BotOpponent(int number)
		{
			List<object> team = new List<object>();
			foreach (Dictionary<string, object> row in Blueprint("db_Wrestlers.json"))
			{
				Dictionary<string, object> config = Row("db_PVPBotConfig.json", "SSGroupID", GroupOf(row));
				int rarity = Number(row, "Rarity", 1);
				if (config != null && rarity >= Number(config, "MinRarity", 0) && rarity <= Number(config, "MaxRarity", 0))
				{
					team.Insert(random.Next(team.Count + 1), OpponentWrestler(row["ID"], random.Next(1, Number(config, "MaxLevel", 1) + 1)));
				}
			}
			Dictionary<string, object> opponent = new Dictionary<string, object>();
			opponent["player_id"] = "bot_" + number;
			opponent["player_name"] = "Bot " + number;
			opponent["wrestlers"] = team.GetRange(0, Math.Min(PVP_TEAM_SIZE, team.Count));
			return opponent;
		}

		static Dictionary<string, object> OpponentWrestler(object id, int level)
		{
			Dictionary<string, object> wrestler = new Dictionary<string, object>();
			wrestler["ID"] = id;
			wrestler["level"] = level;
			return wrestler;
		}
	}
}
