// Stand-in for the game server's end of a match (8001): rolls the quest's rewards from its weight
// tables, adds them to the player's inventory and rank XP, and answers what was given.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		const int END_MATCH = 8001;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterPostMatch()
		{
			handlers[END_MATCH] = EndMatch;
		}

		/// <summary>
		/// Answers {"rewards": [{"item_id", "amount"}], "base_count", "xp", "guaranteed"} and the
		/// new inventory (9001). The base tables are rolled always; on a win the loot tables too,
		/// the quest's XPReward, and its GuaranteedDrop the first time the quest is won. An event
		/// without a quest row (pvp, ff) gives nothing.
		/// </summary>
		static void EndMatch(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			RecordMatch(player, args);
			RecordHPLost(player, args);
			int difficulty = Number(args, "difficulty", 0);
			string questId = Text(args, "quest_id", string.Empty);
			bool win = Convert.ToBoolean(args["win"]);
			Dictionary<string, object> quest = Row(difficulty == 0 ? "db_Quest.json" : "db_Quest_" + difficulty + ".json", "ID", questId);
			Dictionary<string, object> result = new Dictionary<string, object>();
			List<object> rewards = new List<object>();
			int baseCount = 0;
			int xp = 0;
			if (quest != null && Text(args, "event", string.Empty) == "pve")
			{
				rewards.AddRange(RollTables(Text(quest, "BaseRewardWeightTables", string.Empty)));
				baseCount = rewards.Count;
				if (win)
				{
					rewards.AddRange(RollTables(Text(quest, "WeightTables", string.Empty)));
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
						string[] parts = drop.Split(':');
						Dictionary<string, object> guaranteed = Reward(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 1);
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
			foreach (Dictionary<string, object> reward in rewards)
			{
				string id = Convert.ToString(reward["item_id"]);
				inventory[id] = (inventory.ContainsKey(id) ? Convert.ToInt32(inventory[id]) : 0) + Convert.ToInt32(reward["amount"]);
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


		static Dictionary<string, object> Reward(string itemId, int amount)
		{
			Dictionary<string, object> reward = new Dictionary<string, object>();
			reward["item_id"] = itemId;
			reward["amount"] = amount;
			return reward;
		}
	}
}
