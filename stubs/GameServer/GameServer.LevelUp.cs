// Stand-in for the game server's superstar level-up (7000): the XP items spent on a wrestler, each
// worth its db_JaegerXPCurrencyValues.json "xp", and the coins they cost by db_JaegerLevels.json
// (each level's "xp" to the next and its "r" coins per XP point), as the client prices them.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterLevelUp()
		{
			handlers[7000] = LevelUpWrestler;
		}

		/// <summary>
		/// Takes the items of args "xp" ({currency id: count}) and their coin cost, adds their XP to
		/// the wrestler and sets its level; answers the new counts (9000), then the wrestler (7000).
		/// </summary>
		static void LevelUpWrestler(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> wrestler = ((List<object>)player["wrestlers"]).Find(w => Convert.ToString(((Dictionary<string, object>)w)["ID"]) == Convert.ToString(args["wrestler_id"])) as Dictionary<string, object>;
			Dictionary<string, object> items = args["xp"] as Dictionary<string, object> ?? new Dictionary<string, object>();
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			int gained = 0;
			foreach (KeyValuePair<string, object> item in items)
			{
				Dictionary<string, object> value = Row("db_JaegerXPCurrencyValues.json", "cid", item.Key);
				if (value == null || Number(inventory, item.Key, 0) < Convert.ToInt32(item.Value))
				{
					messages.Add(Message(7000, value == null ? UNKNOWN_ITEM : NOT_ENOUGH));
					return;
				}
				gained += Number(value, "xp", 0) * Convert.ToInt32(item.Value);
			}
			if (wrestler == null || gained <= 0)
			{
				messages.Add(Message(7000, UNKNOWN_ITEM));
				return;
			}
			List<object> levels = Blueprint("db_JaegerLevels.json");
			levels.Sort((a, b) => Number((Dictionary<string, object>)a, "lvl", 0).CompareTo(Number((Dictionary<string, object>)b, "lvl", 0)));
			int xp = Number(wrestler, "XP", 0);
			float cost = 0;
			int reach = 0;
			int level = 1;
			foreach (Dictionary<string, object> row in levels)
			{
				int next = reach + Number(row, "xp", 0);
				// The XP of this level that the items buy, at the level's coins per point.
				cost += Math.Max(0, Math.Min(next, xp + gained) - Math.Max(reach, xp)) * Convert.ToSingle(row["r"]);
				reach = next;
				level += xp + gained >= reach ? 1 : 0;
			}
			if (!Pay(inventory, "SoftCurrency", (int)Math.Floor(cost)))
			{
				messages.Add(Message(7000, NOT_ENOUGH));
				return;
			}
			Dictionary<string, object> counts = Counts(inventory, "SoftCurrency");
			foreach (KeyValuePair<string, object> item in items)
			{
				Give(inventory, counts, item.Key, -Convert.ToInt32(item.Value));
			}
			wrestler["XP"] = xp + gained;
			wrestler["Level"] = level;
			Save();
			messages.Add(Message(9000, OK, counts));
			messages.Add(Message(7000, OK, wrestler));
		}
	}
}
