// Stand-in for the game server's battle answers: reviving a fallen wrestler in a battle, paid in hard
// currency at the price that the "ResurrectionCost<rarity>" row of Blueprints/db_MiscParams.json sets
// for the revive count (the game's own default when the row is missing).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterBattle()
		{
			handlers[8002] = ResurrectForBattle;
		}

		static void ResurrectForBattle(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> wrestler = Row("db_Wrestlers.json", "ID", Convert.ToString(args["wrestler_id"]));
			if (wrestler == null)
			{
				messages.Add(Message(8002, UNKNOWN_ITEM));
				return;
			}
			Dictionary<string, object> row = Row("db_MiscParams.json", "Key", "ResurrectionCost" + Number(wrestler, "Rarity", 1));
			string[] costs = Text(row ?? new Dictionary<string, object>(), "Value", "10,20,40").Split(',');
			int price = Convert.ToInt32(costs[Math.Min(Convert.ToInt32(args["count"]), costs.Length - 1)].Trim());
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			if (!Pay(inventory, "HardCurrency", price))
			{
				messages.Add(Message(8002, NOT_ENOUGH));
				return;
			}
			Save();
			messages.Add(Message(9000, OK, Counts(inventory, "HardCurrency")));
			messages.Add(Message(8002, OK));
		}
	}
}
