// Stand-in for the game server's move upgrade (7009): a wrestler's move or passive ("move_id") goes up
// one level for the price of its pattern's row at its level in Blueprints/db_AbilityUpgradeCosts.json
// ("Cost1".."Cost3" "Currency:Amount", "ShardCost" of the wrestler's shards); no row, no upgrade. The
// wrestler keeps its levels in "Moves" ({move id: level}, 1 when absent).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterMoves()
		{
			handlers[7009] = UpgradeMove;
		}

		/// <summary>
		/// Pays the move's next level and raises it; answers the new counts (9000), then the wrestler (7009).
		/// </summary>
		static void UpgradeMove(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> wrestler = ((List<object>)player["wrestlers"]).Find(w => Convert.ToString(((Dictionary<string, object>)w)["ID"]) == Convert.ToString(args["wrestler_id"])) as Dictionary<string, object>;
			string moveId = Convert.ToString(args["move_id"]);
			Dictionary<string, object> move = Row("db_Abilities.json", "ID", moveId) ?? Row("db_PassiveAbilities.json", "ID", moveId);
			if (wrestler == null || move == null)
			{
				messages.Add(Message(7009, UNKNOWN_ITEM));
				return;
			}
			if (!wrestler.ContainsKey("Moves"))
			{
				wrestler["Moves"] = new Dictionary<string, object>();
			}
			Dictionary<string, object> moves = (Dictionary<string, object>)wrestler["Moves"];
			int level = Number(moves, moveId, 1);
			Dictionary<string, object> cost = Blueprint("db_AbilityUpgradeCosts.json").Find(r => Text((Dictionary<string, object>)r, "Pattern", "Default") == Text(move, "Pattern", "Default") && Number((Dictionary<string, object>)r, "Level", 1) == level) as Dictionary<string, object>;
			if (cost == null)
			{
				messages.Add(Message(7009, NOT_ALLOWED));
				return;
			}
			List<string[]> prices = new List<string[]>();
			for (int i = 1; i <= 3; i++)
			{
				if (Text(cost, "Cost" + i, "").Length > 0)
				{
					prices.Add(Text(cost, "Cost" + i, "").Split(':'));
				}
			}
			Dictionary<string, object> row = Row("db_Wrestlers.json", "ID", Convert.ToString(wrestler["ID"]));
			prices.Add(new[] { Text(row, "Shard", "Shard_" + GroupOf(row)), Convert.ToString(Number(cost, "ShardCost", 0)) });
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			Dictionary<string, object> left = new Dictionary<string, object>(inventory);
			if (!prices.TrueForAll(p => Pay(left, p[0], Convert.ToInt32(p[1]))))
			{
				messages.Add(Message(7009, NOT_ENOUGH));
				return;
			}
			Dictionary<string, object> counts = new Dictionary<string, object>();
			foreach (string[] price in prices)
			{
				inventory[price[0]] = left[price[0]];
				counts[price[0]] = left[price[0]];
			}
			moves[moveId] = level + 1;
			Save();
			messages.Add(Message(9000, OK, counts));
			messages.Add(Message(7009, OK, wrestler));
		}
	}
}
