// Stand-in for the game server's end of a match (8001): rolls the quest's rewards from its weight
// tables, adds them to the player's inventory and rank XP (with the rewards of each rank that the XP
// passes), and answers what was given; and the opening of a locked loot box of the last won quest
// (8005), paid at the LootOpenCost of its slot.
// A lost PVP fight answers the rank points it cost as its base entries, the defeat screen's stat losses.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		const int END_MATCH = 8001;
		// The currency row that names the PVP rank points in a lost fight's stat losses.
		const string PVP_RANK_POINTS = "PVPRankPoints";

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterPostMatch()
		{
			handlers[END_MATCH] = EndMatch;
			handlers[8005] = OpenLockedLootBox;
		}

		/// <summary>
		/// Answers {"rewards": [{"item_id", "amount"}], "base_count", "xp", "guaranteed"}, the
		/// new inventory (9001) and the wrestlers whose health it took (7002). The base tables are
		/// rolled always; on a win the loot tables of the stars won too (one a star; the others stay
		/// locked until paid for), the quest's XPReward, and its GuaranteedDrop the first time the
		/// quest is won. An event without a quest row (pvp, ff) gives nothing; a lost PVP fight lists
		/// the rank points lost, not added. The rewards of the ranks that the XP passes are added to
		/// the inventory only (the victory's rank-up popup names them).
		/// </summary>
		static void EndMatch(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			int rankPoints = PvpRankPoints(player);
			RecordMatch(player, args);
			List<object> hurt = RecordHPLost(player, args);
			int difficulty = Number(args, "difficulty", 0);
			string questId = Text(args, "quest_id", string.Empty);
			bool win = Convert.ToBoolean(args["win"]);
			Dictionary<string, object> quest = Row(difficulty == 0 ? "db_Quest.json" : "db_Quest_" + difficulty + ".json", "ID", questId);
			Dictionary<string, object> result = new Dictionary<string, object>();
			List<object> rewards = new List<object>();
			int baseCount = 0;
			int xp = 0;
			player.Remove("last_match");
			if (quest != null && Text(args, "event", string.Empty) == "pve")
			{
				rewards.AddRange(RollTables(Text(quest, "BaseRewardWeightTables", string.Empty)));
				baseCount = rewards.Count;
				if (win)
				{
					string[] lootTables = Text(quest, "WeightTables", string.Empty).Split(',');
					int stars = Math.Min(Number(args, "stars", 0), lootTables.Length);
					rewards.AddRange(RollTables(string.Join(",", lootTables, 0, stars)));
					Dictionary<string, object> lastMatch = new Dictionary<string, object>();
					lastMatch["quest_id"] = questId;
					lastMatch["difficulty"] = difficulty;
					lastMatch["opened"] = new List<object>();
					for (int i = 0; i < stars; i++)
					{
						((List<object>)lastMatch["opened"]).Add(i);
					}
					player["last_match"] = lastMatch;
					xp = Number(quest, "XPReward", 0);
					if (!player.ContainsKey("quests_won"))
					{
						player["quests_won"] = new List<object>();
					}
					List<object> won = (List<object>)player["quests_won"];
					string key = difficulty + ":" + questId;
					string drop = Text(quest, "GuaranteedDrop", string.Empty);
					if (!won.Contains(key) && drop != string.Empty)
					{
						Dictionary<string, object> guaranteed = Reward(drop);
						result["guaranteed"] = guaranteed;
						rewards.Add(guaranteed);
					}
					if (!won.Contains(key))
					{
						won.Add(key);
					}
				}
			}
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			List<object> given = new List<object>(rewards);
			given.AddRange(RankRewards(Number(PlayerData(player), "RankXP", 0), xp));
			foreach (Dictionary<string, object> reward in given)
			{
				string id = Convert.ToString(reward["item_id"]);
				inventory[id] = (inventory.ContainsKey(id) ? Convert.ToInt32(inventory[id]) : 0) + Convert.ToInt32(reward["amount"]);
			}
			if (Text(args, "event", string.Empty) == "pvp" && !win && player.ContainsKey("pvp_player"))
			{
				// A lost PVP fight's stat losses, as the base entries: the rank points it cost.
				rewards.Add(Reward(PVP_RANK_POINTS, rankPoints - PvpRankPoints(player)));
				baseCount = rewards.Count;
			}
			if (Text(args, "event", string.Empty) == "ff")
			{
				ScoreFeudMatch(player, args, result);
				RecordFeudFight(player, args, result);
			}
			PlayerData(player)["RankXP"] = Number(PlayerData(player), "RankXP", 0) + xp;
			Save();
			if (result.ContainsKey("guaranteed"))
			{
				rewards.RemoveAt(rewards.Count - 1);
			}
			result["rewards"] = rewards;
			result["base_count"] = baseCount;
			result["xp"] = xp;
			messages.Add(Message(END_MATCH, OK, result));
			messages.Add(Message(9001, OK, inventory));
			if (hurt.Count > 0)
			{
				messages.Add(Message(7002, OK, hurt));
			}
		}

		/// <summary>
		/// Opens the loot box of the slot "loot_index" of the last won quest, if it is still locked:
		/// pays the slot's LootOpenCost ("ID:Amount" a slot, db_MiscParams.json, else the game's own
		/// default), rolls the quest's loot table of that slot and adds it. Answers {"rewards"} and
		/// the new inventory (9001).
		/// </summary>
		static void OpenLockedLootBox(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> lastMatch = player.ContainsKey("last_match") ? (Dictionary<string, object>)player["last_match"] : null;
			int index = Number(args, "loot_index", -1);
			int difficulty = lastMatch == null ? 0 : Number(lastMatch, "difficulty", 0);
			Dictionary<string, object> quest = lastMatch == null ? null : Row(difficulty == 0 ? "db_Quest.json" : "db_Quest_" + difficulty + ".json", "ID", Text(lastMatch, "quest_id", string.Empty));
			string[] lootTables = quest == null ? new string[0] : Text(quest, "WeightTables", string.Empty).Split(',');
			if (index < 0 || index >= lootTables.Length || ((List<object>)lastMatch["opened"]).Exists(o => Convert.ToInt32(o) == index))
			{
				messages.Add(Message(8005, UNKNOWN_ITEM));
				return;
			}
			Dictionary<string, object> row = Row("db_MiscParams.json", "Key", "LootOpenCost");
			string[] costs = Text(row ?? new Dictionary<string, object>(), "Value", "HardCurrency:0,HardCurrency:10,HardCurrency:20").Split(',');
			string[] cost = costs[Math.Min(index, costs.Length - 1)].Trim().Split(':');
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			if (!Pay(inventory, cost[0], int.Parse(cost[1])))
			{
				messages.Add(Message(8005, NOT_ENOUGH));
				return;
			}
			List<object> rewards = RollTables(lootTables[index]);
			foreach (Dictionary<string, object> reward in rewards)
			{
				string id = Convert.ToString(reward["item_id"]);
				inventory[id] = (inventory.ContainsKey(id) ? Convert.ToInt32(inventory[id]) : 0) + Convert.ToInt32(reward["amount"]);
			}
			((List<object>)lastMatch["opened"]).Add(index);
			Save();
			Dictionary<string, object> result = new Dictionary<string, object>();
			result["rewards"] = rewards;
			messages.Add(Message(8005, OK, result));
			messages.Add(Message(9001, OK, inventory));
		}

		/// <summary>
		/// One reward of each table of the comma-separated ids of db_GachaWeights.json, each row
		/// as likely as its Weight.
		/// </summary>
		static List<object> RollTables(string tableIds)
		{
			List<object> rolled = new List<object>();
			foreach (string id in tableIds.Split(','))
			{
				Dictionary<string, object> table = id.Trim() == string.Empty ? null : Row("db_GachaWeights.json", "ID", id.Trim());
				if (table == null)
				{
					continue;
				}
				List<object> rows = (List<object>)table["Rewards"];
				int total = 0;
				foreach (Dictionary<string, object> row in rows)
				{
					total += Math.Max(0, Number(row, "Weight", 0));
				}
				int pick = total > 0 ? random.Next(total) : -1;
				foreach (Dictionary<string, object> row in rows)
				{
					pick -= Math.Max(0, Number(row, "Weight", 0));
					if (pick < 0)
					{
						rolled.Add(Reward(Text(row, "ItemID", string.Empty), Number(row, "Amount", 1)));
						break;
					}
				}
			}
			return rolled;
		}


		/// <summary>
		/// The rank level of the rank XP, as WPPlayerData.RankXpLevelDataAt counts it: level L takes
		/// 100 * (L - 1) * L / 2 (level 2 at 100, level 3 at 300), up to the last row of
		/// db_PlayerRankRewards.json.
		/// </summary>
		static int RankLevel(int xp)
		{
			int level = 1;
			while (level < Blueprint("db_PlayerRankRewards.json").Count && xp >= 100 * level * (level + 1) / 2)
			{
				level++;
			}
			return level;
		}

		/// <summary>
		/// The rewards of each rank that xp more than rankXP passes: the Reward and Token columns
		/// of its row of db_PlayerRankRewards.json.
		/// </summary>
		static List<object> RankRewards(int rankXP, int xp)
		{
			List<object> rewards = new List<object>();
			for (int level = RankLevel(rankXP) + 1; level <= RankLevel(rankXP + xp); level++)
			{
				Dictionary<string, object> row = Row("db_PlayerRankRewards.json", "Level", level.ToString());
				for (int r = 1; row != null && r < 5; r++)
				{
					foreach (string column in new[] { "Reward" + r, "Token" + r })
					{
						string entry = Text(row, column, string.Empty);
						if (entry != string.Empty)
						{
							rewards.Add(Reward(entry));
						}
					}
				}
			}
			return rewards;
		}

		static int PvpRankPoints(Dictionary<string, object> player)
		{
			object record;
			return player.TryGetValue("pvp_player", out record) ? Convert.ToInt32(((Dictionary<string, object>)record)["rank_point"]) : 0;
		}

		// A reward written "ID:Amount", else "ID" for one.
		static Dictionary<string, object> Reward(string idAmount)
		{
			string[] parts = idAmount.Split(':');
			return Reward(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 1);
		}

		static Dictionary<string, object> Reward(string itemId, int amount)
		{
			Dictionary<string, object> reward = new Dictionary<string, object>();
			reward["item_id"] = itemId;
			reward["amount"] = amount;
			return reward;
		}
	}
}
