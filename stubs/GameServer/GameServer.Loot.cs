// Stand-in for the game server's loot: gacha draws (6000) and their details (6005), grab bags on
// sale (6505) and their opening (6500). Draws are made by weight from the blueprints that the
// client reads too: db_GachaEvents.json with db_GachaWeights.json, db_GrabBags.json with
// db_BagPools.json.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterLoot()
		{
			handlers[6000] = OpenGacha;
			handlers[6005] = (player, args, messages) => messages.Add(Message(6005, OK, GachaDetails()));
			handlers[6505] = (player, args, messages) => messages.Add(Message(6505, OK, BagsOnSale(player)));
			handlers[6500] = OpenGrabBag;
		}

		/// <summary>
		/// One record a gacha event: always available, nothing claimed, its loot table's rewards.
		/// </summary>
		static List<object> GachaDetails()
		{
			List<object> details = new List<object>();
			foreach (Dictionary<string, object> row in Blueprint("db_GachaEvents.json"))
			{
				List<object> rewards = new List<object>();
				Dictionary<string, object> table = Row("db_GachaWeights.json", "ID", Text(row, "WeightTableID", string.Empty));
				foreach (Dictionary<string, object> entry in table == null ? new List<object>() : (List<object>)table["Rewards"])
				{
					rewards.Add(new Dictionary<string, object> { { "item", entry["ItemID"] }, { "amount", Number(entry, "Amount", 1) } });
				}
				details.Add(new Dictionary<string, object> { { "ID", row["ID"] }, { "New", 0 }, { "Available", 1 }, { "Value", 0 }, { "Timestamp", 0 }, { "Claimed", 0 }, { "Rewards", rewards } });
			}
			return details;
		}

		/// <summary>
		/// Takes amount times the event's Cost of its Currency and draws amount rewards from its
		/// weight table; answers the new counts (9000) and the rewards, {item, amount} each (6000).
		/// </summary>
		static void OpenGacha(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> gacha = Row("db_GachaEvents.json", "ID", Convert.ToString(args["event_id"]));
			Dictionary<string, object> table = gacha == null ? null : Row("db_GachaWeights.json", "ID", Text(gacha, "WeightTableID", string.Empty));
			int amount = Convert.ToInt32(args["amount"]);
			if (table == null || amount <= 0 || Draw((List<object>)table["Rewards"], e => Number((Dictionary<string, object>)e, "Weight", 0)) == null)
			{
				messages.Add(Message(6000, UNKNOWN_ITEM));
				return;
			}
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			string currency = Text(gacha, "Currency", "HardCurrency");
			if (!Pay(inventory, currency, Number(gacha, "Cost", 0) * amount))
			{
				messages.Add(Message(6000, NOT_ENOUGH));
				return;
			}
			Dictionary<string, object> counts = Counts(inventory, currency);
			List<object> rewards = new List<object>();
			List<object> entries = (List<object>)table["Rewards"];
			for (int i = 0; i < amount; i++)
			{
				Dictionary<string, object> entry = (Dictionary<string, object>)Draw(entries, e => Number((Dictionary<string, object>)e, "Weight", 0));
				string item = Convert.ToString(entry["ItemID"]);
				int count = Number(entry, "Amount", 1);
				Give(inventory, counts, item, count);
				rewards.Add(new Dictionary<string, object> { { "item", item }, { "amount", count } });
			}
			HandOnSkins(player, inventory, counts, messages);
			Save();
			messages.Add(Message(9000, OK, counts));
			messages.Add(Message(6000, OK, rewards));
		}

		/// <summary>
		/// The bags of db_GrabBags.json with the stock the player has left of each (no "BagStock":
		/// unlimited).
		/// </summary>
		static List<object> BagsOnSale(Dictionary<string, object> player)
		{
			List<object> bags = new List<object>();
			foreach (Dictionary<string, object> row in Blueprint("db_GrabBags.json"))
			{
				Dictionary<string, object> bag = new Dictionary<string, object>();
				bag["bag_id"] = row["BagID"];
				bag["stock_limit"] = Number(row, "BagStock", 0);
				bag["remaining_stock"] = BagStock(player, row);
				bags.Add(bag);
			}
			return bags;
		}

		static int BagStock(Dictionary<string, object> player, Dictionary<string, object> bag)
		{
			int limit = Number(bag, "BagStock", 0);
			object bought;
			Dictionary<string, object> boughtBags = player.TryGetValue("bags_bought", out bought) ? (Dictionary<string, object>)bought : null;
			int count = boughtBags != null && boughtBags.ContainsKey(Convert.ToString(bag["BagID"])) ? Convert.ToInt32(boughtBags[Convert.ToString(bag["BagID"])]) : 0;
			return limit <= 0 ? int.MaxValue : limit - count;
		}

		/// <summary>
		/// Buys count bags for their "BagCost" ("currency:price") while stock lasts, and opens
		/// them: each draws a pull count by its PullCountWeight_N, then that many items, each from a
		/// pool drawn among the bag's BagPool_N and an item drawn by its weight in that pool
		/// (db_BagPools.json: "item:amount" and a weight column a pool). Answers the new counts
		/// (9000) and the items, with the stock left (6500).
		/// </summary>
		static void OpenGrabBag(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> bag = Row("db_GrabBags.json", "BagID", Convert.ToString(args["bag_id"]));
			int count = Convert.ToInt32(args["count"]);
			if (bag == null || count <= 0)
			{
				messages.Add(Message(6500, UNKNOWN_ITEM));
				return;
			}
			if (BagStock(player, bag) < count)
			{
				messages.Add(Message(6500, NOT_ENOUGH));
				return;
			}
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			string[] cost = Text(bag, "BagCost", string.Empty).Split(':');
			if (!Pay(inventory, cost[0], cost.Length > 1 ? Convert.ToInt32(cost[1]) * count : 0))
			{
				messages.Add(Message(6500, NOT_ENOUGH));
				return;
			}
			object bought;
			if (!player.TryGetValue("bags_bought", out bought))
			{
				player["bags_bought"] = bought = new Dictionary<string, object>();
			}
			Dictionary<string, object> boughtBags = (Dictionary<string, object>)bought;
			string bagId = Convert.ToString(bag["BagID"]);
			boughtBags[bagId] = (boughtBags.ContainsKey(bagId) ? Convert.ToInt32(boughtBags[bagId]) : 0) + count;
			int stock = BagStock(player, bag);

			Dictionary<string, object> counts = Counts(inventory, cost[0]);
			List<object> items = new List<object>();
			for (int b = 0; b < count; b++)
			{
				int pulls = Number(bag, "PullCount_" + Draw(Numbered(bag, "PullCountWeight_"), n => Number(bag, "PullCountWeight_" + n, 0)), 1);
				List<object> pools = Numbered(bag, "BagPool_").ConvertAll(n => (object)Text(bag, "BagPool_" + n, string.Empty));
				for (int i = 0; i < pulls; i++)
				{
					string pool = (string)Draw(pools, p => Blueprint("db_BagPools.json").Exists(r => Number((Dictionary<string, object>)r, (string)p, 0) > 0) ? 1 : 0);
					Dictionary<string, object> row = (Dictionary<string, object>)Draw(Blueprint("db_BagPools.json"), r => Number((Dictionary<string, object>)r, pool, 0));
					string[] reward = Convert.ToString(row["ItemID"]).Split(':');
					int amount = reward.Length > 1 ? Convert.ToInt32(reward[1]) : 1;
					Give(inventory, counts, reward[0], amount);
					items.Add(new Dictionary<string, object> { { "bag_id", bagId }, { "remaining_stock", stock }, { "item_id", reward[0] }, { "amount", amount } });
				}
			}
			// Each item's balance is what the player holds of it after the whole opening.
			HandOnSkins(player, inventory, counts, messages);
			items.ForEach(item => ((Dictionary<string, object>)item)["balance"] = Number(inventory, Convert.ToString(((Dictionary<string, object>)item)["item_id"]), 0));
			Save();
			messages.Add(Message(9000, OK, counts));
			messages.Add(Message(6500, OK, items));
		}

		// The numbers n (1, 2, ...) for which the row has a column prefix + n.
		static List<object> Numbered(Dictionary<string, object> row, string prefix)
		{
			List<object> numbers = new List<object>();
			for (int n = 1; row.ContainsKey(prefix + n); n++)
			{
				numbers.Add(n);
			}
			return numbers;
		}

		// One of the entries, each as often as its weight among all; null when no weight is above 0.
		static object Draw(List<object> entries, Func<object, int> weightOf)
		{
			int total = 0;
			entries.ForEach(e => total += Math.Max(0, weightOf(e)));
			int roll = total > 0 ? random.Next(total) : -1;
			foreach (object entry in entries)
			{
				roll -= Math.Max(0, weightOf(entry));
				if (roll < 0 && weightOf(entry) > 0)
				{
					return entry;
				}
			}
			return null;
		}

		/// <summary>
		/// A skin given (db_Skins.json) is held by its superstar group's wrestlers, in their "Skins",
		/// not counted in the inventory; answers the wrestlers that took one (7002).
		/// </summary>
		static void HandOnSkins(Dictionary<string, object> player, Dictionary<string, object> inventory, Dictionary<string, object> counts, List<object> messages)
		{
			List<object> changed = new List<object>();
			foreach (Dictionary<string, object> skin in Blueprint("db_Skins.json"))
			{
				string id = Text(skin, "ID", string.Empty);
				if (!inventory.Remove(id))
				{
					continue;
				}
				counts.Remove(id);
				foreach (Dictionary<string, object> wrestler in (List<object>)player["wrestlers"])
				{
					if (GroupOf(Row("db_Wrestlers.json", "ID", Text(wrestler, "ID", string.Empty))) != Text(skin, "SSGroup", string.Empty))
					{
						continue;
					}
					if (!wrestler.ContainsKey("Skins"))
					{
						wrestler["Skins"] = new List<object>();
					}
					if (!((List<object>)wrestler["Skins"]).Contains(id))
					{
						((List<object>)wrestler["Skins"]).Add(id);
					}
					changed.Add(wrestler);
				}
			}
			if (changed.Count > 0)
			{
				messages.Add(Message(7002, OK, changed));
			}
		}

		static void Give(Dictionary<string, object> inventory, Dictionary<string, object> counts, string itemId, int amount)
		{
			inventory[itemId] = (inventory.ContainsKey(itemId) ? Convert.ToInt32(inventory[itemId]) : 0) + amount;
			counts[itemId] = inventory[itemId];
		}
	}
}
