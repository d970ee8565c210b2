// Stand-in for the game server's superstar gear: equipping a gear piece in a slot of the wrestler's
// gear level (its row of Blueprints/db_JaegerGear.json: "gid" the group, "a0" the level, "b<slot>" the
// piece "Currency:Amount", "d<slot>" its unlock "level:N", "cost" the upgrade's price), raising the gear
// level once every slot of it is filled, and crafting a piece from its recipe's parts (db_Recipes.json).
// The wrestler keeps "GearLevel" and "GearSlots".
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterGear()
		{
			handlers[12000] = EquipGear;
			handlers[12001] = UpgradeGearLevel;
			handlers[12002] = Craft;
		}

		// The wrestler's record, its gear row for its gear level, and its filled slots.
		static Dictionary<string, object> GearWrestler(Dictionary<string, object> player, object id, out Dictionary<string, object> tier, out List<object> slots)
		{
			Dictionary<string, object> wrestler = ((List<object>)player["wrestlers"]).Find(w => Convert.ToString(((Dictionary<string, object>)w)["ID"]) == Convert.ToString(id)) as Dictionary<string, object>;
			tier = null;
			slots = null;
			if (wrestler == null)
			{
				return null;
			}
			string group = GroupOf(Row("db_Wrestlers.json", "ID", Convert.ToString(id)));
			int level = Number(wrestler, "GearLevel", 1);
			tier = Blueprint("db_JaegerGear.json").Find(r => Text((Dictionary<string, object>)r, "gid", "") == group && Number((Dictionary<string, object>)r, "a0", 0) == level) as Dictionary<string, object>;
			if (!wrestler.ContainsKey("GearSlots"))
			{
				wrestler["GearSlots"] = new List<object>();
			}
			slots = (List<object>)wrestler["GearSlots"];
			return wrestler;
		}

		static bool Filled(List<object> slots, int slot)
		{
			return slot < slots.Count && Convert.ToBoolean(slots[slot]);
		}

		/// <summary>
		/// Takes the slot's piece from the inventory, once the wrestler's level unlocks the slot.
		/// </summary>
		static void EquipGear(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> tier;
			List<object> slots;
			Dictionary<string, object> wrestler = GearWrestler(player, args["jaeger_id"], out tier, out slots);
			int slot = Convert.ToInt32(args["slot"]);
			string[] piece = tier == null ? null : Text(tier, "b" + slot, "").Split(':');
			if (piece == null || piece[0].Length == 0)
			{
				messages.Add(Message(12000, UNKNOWN_ITEM));
				return;
			}
			string[] unlock = Text(tier, "d" + slot, "").Split(':');
			if (Filled(slots, slot) || unlock[0] == "level" && Number(wrestler, "Level", 1) < Convert.ToInt32(unlock[1]))
			{
				messages.Add(Message(12000, NOT_ALLOWED));
				return;
			}
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			// The counts this answer changes, as a partial inventory.
			Dictionary<string, object> changed = new Dictionary<string, object>();
			int need = piece.Length > 1 ? Convert.ToInt32(piece[1]) : 1;
			if (!Pay(inventory, piece[0], need))
			{
				messages.Add(Message(12000, NOT_ENOUGH));
				return;
			}
			while (slots.Count <= slot)
			{
				slots.Add(false);
			}
			slots[slot] = true;
			changed[piece[0]] = inventory[piece[0]];
			Save();
			messages.Add(Message(7002, OK, new List<object> { wrestler }));
			messages.Add(Message(9000, OK, changed));
			messages.Add(Message(12000, OK));
		}

		/// <summary>
		/// Every slot of the gear level filled: pays the level's cost, and the next level starts empty.
		/// </summary>
		static void UpgradeGearLevel(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> tier;
			List<object> slots;
			Dictionary<string, object> wrestler = GearWrestler(player, args["jaeger_id"], out tier, out slots);
			if (tier == null)
			{
				messages.Add(Message(12001, UNKNOWN_ITEM));
				return;
			}
			// The last level names no cost: there is nothing above it.
			if (!tier.ContainsKey("cost"))
			{
				messages.Add(Message(12001, NOT_ALLOWED));
				return;
			}
			for (int i = 0; tier.ContainsKey("b" + i); i++)
			{
				if (!Filled(slots, i))
				{
					messages.Add(Message(12001, NOT_ALLOWED));
					return;
				}
			}
			string[] cost = Text(tier, "cost", "").Split(':');
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			if (!Pay(inventory, cost[0], Convert.ToInt32(cost[1])))
			{
				messages.Add(Message(12001, NOT_ENOUGH));
				return;
			}
			wrestler["GearLevel"] = Number(wrestler, "GearLevel", 1) + 1;
			wrestler["GearSlots"] = new List<object>();
			Save();
			messages.Add(Message(7002, OK, new List<object> { wrestler }));
			messages.Add(Message(9000, OK, Counts(inventory, cost[0])));
			messages.Add(Message(12001, OK));
		}

		/// <summary>
		/// Makes one of "currency_id" from its recipe's ingredients; answers the new counts (9000),
		/// then 12002.
		/// </summary>
		static void Craft(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> recipe = Row("db_Recipes.json", "ProductID", Convert.ToString(args["currency_id"]));
			if (recipe == null)
			{
				messages.Add(Message(12002, UNKNOWN_ITEM));
				return;
			}
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			Dictionary<string, object> left = new Dictionary<string, object>(inventory);
			List<string[]> parts = new List<string>(Text(recipe, "Ingredients", "").Split(',')).ConvertAll(p => p.Trim().Split(':'));
			if (!parts.TrueForAll(p => Pay(left, p[0], p.Length > 1 ? Convert.ToInt32(p[1]) : 1)))
			{
				messages.Add(Message(12002, NOT_ENOUGH));
				return;
			}
			Dictionary<string, object> counts = new Dictionary<string, object>();
			foreach (string[] part in parts)
			{
				inventory[part[0]] = left[part[0]];
				counts[part[0]] = left[part[0]];
			}
			Give(inventory, counts, Text(recipe, "ProductID", ""), 1);
			Save();
			messages.Add(Message(9000, OK, counts));
			messages.Add(Message(12002, OK));
		}
	}
}
