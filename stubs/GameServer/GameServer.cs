// Stand-in for the game server: answers the client's messages in the same process. Players are kept
// in a JSON file under Application.persistentDataPath; a new player gets the wrestlers marked
// "Starter" in Blueprints/db_Wrestlers.json and the "StartAmount" of each row of Blueprints/db_Currency.json.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GameServer
{
	public static partial class GameServer
	{
		// The answers that the server's other files give, by message id: each takes the player, the
		// message's arguments and the list of messages to answer with. Those files fill it from a
		// module initializer.
		static readonly Dictionary<int, Action<Dictionary<string, object>, Dictionary<string, object>, List<object>>> handlers =
			new Dictionary<int, Action<Dictionary<string, object>, Dictionary<string, object>, List<object>>>();

		const int OK = 0;
		const int UNKNOWN_MESSAGE = -1;
		const int NOT_LOGGED_IN = -2;
		const int NAME_TAKEN = -60;
		const int NOT_ENOUGH = -30;
		const int UNKNOWN_ITEM = -31;
		const int ALREADY_OWNED = -32;

		// The helps that a heal request needs.
		const int HEAL_HELPS = 3;

		static Dictionary<string, object> players;
		// Announcements for every player; kept while the process runs.
		static List<object> broadcasts = new List<object>();
		// The draws of loot and rewards; Reload starts it again, so that a run can be played again.
		static System.Random random = new System.Random();
		static ulong lastTs;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "GameServer.json"); }
		}

		static Dictionary<string, object> Players
		{
			get
			{
				if (players == null)
				{
					players = File.Exists(FilePath)
						? (Dictionary<string, object>)MiniJSON.Json.Deserialize(File.ReadAllText(FilePath))
						: new Dictionary<string, object>();
				}
				return players;
			}
		}

		/// <summary>
		/// Forgets the loaded players, so the next message reads the file again, and starts the draws
		/// again from the same seed.
		/// </summary>
		public static void Reload()
		{
			players = null;
			random = new System.Random(0);
		}

		/// <summary>
		/// Takes {"op", "player", "args"} and answers {"messages": [{"id", "error", "data"}]}.
		/// </summary>
		public static string Handle(string requestJson)
		{
			Dictionary<string, object> request = (Dictionary<string, object>)MiniJSON.Json.Deserialize(requestJson);
			int op = Convert.ToInt32(request["op"]);
			Dictionary<string, object> args = request["args"] as Dictionary<string, object> ?? new Dictionary<string, object>();
			List<object> messages = new List<object>();
			if (op == 1)
			{
				string id = Convert.ToString(args["player_id"]);
				bool isNew = string.IsNullOrEmpty(id) || !Players.ContainsKey(id);
				if (isNew)
				{
					id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString("N") : id;
					Players[id] = NewPlayer(id);
					Save();
				}
				Dictionary<string, object> record = new Dictionary<string, object>(PlayerData(Players[id]));
				record["is_new"] = isNew;
				messages.Add(Message(op, OK, record));
				return Answer(messages);
			}
			object player;
			if (request["player"] == null || !Players.TryGetValue(Convert.ToString(request["player"]), out player))
			{
				messages.Add(Message(op, NOT_LOGGED_IN));
				return Answer(messages);
			}
			Dictionary<string, object> p = (Dictionary<string, object>)player;
			p["last_online"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			switch (op)
			{
				case 17:
					string name = Convert.ToString(args["name"]);
					if (NameTaken(name, Convert.ToString(p["ID"])))
					{
						messages.Add(Message(op, NAME_TAKEN, FreeName(name, Convert.ToString(p["ID"]))));
						break;
					}
					PlayerData(p)["MultiplayerPlayerName"] = name;
					PlayerData(p)["Name"] = name;
					Save();
					messages.Add(Message(op, OK, name));
					break;
				case 20:
					foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)args["player_data"])
					{
						PlayerData(p)[pair.Key] = pair.Value;
					}
					Save();
					messages.Add(Message(op, OK));
					break;
				case 3082:
					Dictionary<string, object> fresh = NewPlayer(Convert.ToString(p["ID"]));
					p["wrestlers"] = fresh["wrestlers"];
					p["inventory"] = fresh["inventory"];
					Save();
					messages.Add(Message(op, OK));
					break;
				case 7004:
					Dictionary<string, object> wrestlers = new Dictionary<string, object>();
					wrestlers["wrestler_data"] = MiniJSON.Json.Serialize(p["wrestlers"]);
					messages.Add(Message(op, OK, wrestlers));
					break;
				case 9001:
					messages.Add(Message(op, OK, p["inventory"]));
					break;
				case 2040:
					// The player's PvP defense, as others will see it.
					p["pvp"] = args;
					Save();
					messages.Add(Message(op, OK));
					break;
				case 9010:
					int error = ConvertCurrency(p, Convert.ToString(args["store_id"]), Convert.ToInt32(args["amount"]));
					messages.Add(Message(op, error));
					if (error == OK)
					{
						Save();
						messages.Add(Message(9001, OK, p["inventory"]));
					}
					break;
				case 2060:
					Dictionary<string, object> notifies = new Dictionary<string, object>();
					notifies["user_notifies"] = Newer(Notifies(p), Convert.ToUInt64(args["notify_ts"]));
					notifies["broadcasts"] = Newer(broadcasts, Convert.ToUInt64(args["broadcast_ts"]));
					notifies["ts"] = Math.Max(LastTs((List<object>)notifies["user_notifies"]), LastTs((List<object>)notifies["broadcasts"]));
					messages.Add(Message(op, OK, notifies));
					break;
				case 2061:
					List<object> acked = (List<object>)args["notify_ids"];
					Notifies(p).RemoveAll(n => acked.Contains(((Dictionary<string, object>)n)["id"]));
					Save();
					messages.Add(Message(op, OK));
					break;
				case 4003:
					// A help request goes to the player's faction chat as the player's own entry.
					string wrestlerId = Convert.ToString(args["wrestler_id"]);
					if (!((List<object>)p["wrestlers"]).Exists(w => Convert.ToString(((Dictionary<string, object>)w)["ID"]) == wrestlerId))
					{
						messages.Add(Message(op, UNKNOWN_ITEM));
						break;
					}
					Dictionary<string, object> help = new Dictionary<string, object>();
					help["UserId"] = p["ID"];
					help["userName"] = PlayerData(p)["MultiplayerPlayerName"];
					help["wrestlerId"] = wrestlerId;
					help["progressCurrent"] = 0;
					help["progressMax"] = HEAL_HELPS;
					help["timeSubmission"] = Convert.ToInt64(args["submit_time"]);
					messages.Add(Message(op, OK));
					messages.Add(Message(4000, OK, help));
					break;
				case 7007:
				case 7013:
					int added = AddWrestler(p, op, args, messages);
					if (added != OK)
					{
						messages.Add(Message(op, added));
						break;
					}
					Save();
					break;
				case 7014:
					int promoted = PromoteWrestler(p, Convert.ToString(args["wrestler_id"]), messages);
					messages.Insert(0, Message(op, promoted));
					if (promoted == OK)
					{
						Save();
					}
					break;
				case 200:
					JoinFaction(p);
					messages.Add(Message(op, OK, Alliance(p)));
					break;
				default:
					Action<Dictionary<string, object>, Dictionary<string, object>, List<object>> handler;
					if (handlers.TryGetValue(op, out handler))
					{
						handler(p, args, messages);
						break;
					}
					messages.Add(Message(op, UNKNOWN_MESSAGE));
					break;
			}
			return Answer(messages);
		}

		/// <summary>
		/// Buys amount of the store row's "to" currency in whole packs of CurrencyCountTo, each pack
		/// paid with CurrencyCountFrom of its "from" currency.
		/// </summary>
		static int ConvertCurrency(Dictionary<string, object> player, string storeId, int amount)
		{
			Dictionary<string, object> row = Blueprint("db_Store.json").Find(r => Convert.ToString(((Dictionary<string, object>)r)["ID"]) == storeId) as Dictionary<string, object>;
			object from, to;
			if (row == null || !row.TryGetValue("CurrencyConvertFrom", out from) || !row.TryGetValue("CurrencyConvertTo", out to))
			{
				return UNKNOWN_ITEM;
			}
			int countFrom = Convert.ToInt32(row["CurrencyCountFrom"]);
			int countTo = Math.Max(1, Convert.ToInt32(row["CurrencyCountTo"]));
			int packs = Math.Max(1, (amount + countTo - 1) / countTo);
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			int have = inventory.ContainsKey((string)from) ? Convert.ToInt32(inventory[(string)from]) : 0;
			if (have < packs * countFrom)
			{
				return NOT_ENOUGH;
			}
			inventory[(string)from] = have - packs * countFrom;
			inventory[(string)to] = (inventory.ContainsKey((string)to) ? Convert.ToInt32(inventory[(string)to]) : 0) + packs * countTo;
			return OK;
		}

		/// <summary>
		/// Gives the player a wrestler of a group it has none of: 7013 activates the wrestler_id row
		/// for its UnlockShardCost of the group's shards, 7007 recruits the wrestler of the poster_id
		/// row of db_Poster.json for one of that poster. Answers the new counts (9000) and the
		/// wrestler (op).
		/// </summary>
		static int AddWrestler(Dictionary<string, object> player, int op, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> row;
			string payId;
			int price;
			if (op == 7007)
			{
				Dictionary<string, object> poster = Row("db_Poster.json", "PosterID", Convert.ToString(args["poster_id"]));
				row = poster == null ? null : Row("db_Wrestlers.json", "ID", Convert.ToString(poster["WrestlerToUnlock"]));
				payId = poster == null ? null : Convert.ToString(poster["PosterID"]);
				price = 1;
			}
			else
			{
				row = Row("db_Wrestlers.json", "ID", Convert.ToString(args["wrestler_id"]));
				payId = row == null ? null : Text(row, "Shard", "Shard_" + GroupOf(row));
				price = row == null ? 0 : Number(row, "UnlockShardCost", 0);
			}
			if (row == null)
			{
				return UNKNOWN_ITEM;
			}
			List<object> wrestlers = (List<object>)player["wrestlers"];
			if (wrestlers.Exists(w => GroupOf(Row("db_Wrestlers.json", "ID", Convert.ToString(((Dictionary<string, object>)w)["ID"]))) == GroupOf(row)))
			{
				return ALREADY_OWNED;
			}
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			if (!Pay(inventory, payId, price))
			{
				return NOT_ENOUGH;
			}
			Dictionary<string, object> wrestler = new Dictionary<string, object>();
			wrestler["ID"] = row["ID"];
			wrestler["Level"] = 1;
			wrestler["XP"] = 0;
			wrestler["StartedRarity"] = Number(row, "Rarity", 1);
			wrestlers.Add(wrestler);
			messages.Add(Message(9000, OK, Counts(inventory, payId)));
			messages.Add(Message(op, OK, wrestler));
			return OK;
		}

		/// <summary>
		/// Turns the owned wrestler into its group's row of the next rarity, for its
		/// PromotionShardCost of the group's shards, keeping its progress. Answers the new counts
		/// (9000), the removal of the old row (7003) and the promoted wrestler (7002).
		/// </summary>
		static int PromoteWrestler(Dictionary<string, object> player, string wrestlerId, List<object> messages)
		{
			Dictionary<string, object> wrestler = ((List<object>)player["wrestlers"]).Find(w => Convert.ToString(((Dictionary<string, object>)w)["ID"]) == wrestlerId) as Dictionary<string, object>;
			Dictionary<string, object> row = Row("db_Wrestlers.json", "ID", wrestlerId);
			if (wrestler == null || row == null)
			{
				return UNKNOWN_ITEM;
			}
			int rarity = Number(row, "Rarity", 1);
			Dictionary<string, object> next = Blueprint("db_Wrestlers.json").Find(r => GroupOf((Dictionary<string, object>)r) == GroupOf(row) && Number((Dictionary<string, object>)r, "Rarity", 1) == rarity + 1) as Dictionary<string, object>;
			if (next == null)
			{
				return UNKNOWN_ITEM;
			}
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			string shardId = Text(row, "Shard", "Shard_" + GroupOf(row));
			if (!Pay(inventory, shardId, Number(row, "PromotionShardCost", 0)))
			{
				return NOT_ENOUGH;
			}
			if (!wrestler.ContainsKey("StartedRarity"))
			{
				wrestler["StartedRarity"] = rarity;
			}
			wrestler["ID"] = next["ID"];
			Dictionary<string, object> removed = new Dictionary<string, object>();
			removed["ID"] = wrestlerId;
			messages.Add(Message(9000, OK, Counts(inventory, shardId)));
			messages.Add(Message(7003, OK, removed));
			messages.Add(Message(7002, OK, new List<object> { wrestler }));
			return OK;
		}

		/// <summary>
		/// The player's faction ("alliance", its founder's record) and its "members": each player
		/// whose record names the same alliance_id. Empty for a player without a faction.
		/// </summary>
		static Dictionary<string, object> Alliance(Dictionary<string, object> player)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			Dictionary<string, object> alliance = FactionOf(player);
			if (alliance == null)
			{
				return answer;
			}
			object id = alliance["alliance_id"];
			long power = 0;
			List<object> members = new List<object>();
			foreach (KeyValuePair<string, object> pair in Players)
			{
				object other;
				if (((Dictionary<string, object>)pair.Value).TryGetValue("alliance", out other) && other != null && Equals(((Dictionary<string, object>)other)["alliance_id"], id))
				{
					Dictionary<string, object> member = new Dictionary<string, object>();
					member["user_id"] = pair.Key;
					member["name"] = PlayerData(pair.Value)["MultiplayerPlayerName"];
					member["role"] = members.Count == 0 ? "Leader" : "Member";
					member["last_online"] = ((Dictionary<string, object>)pair.Value).TryGetValue("last_online", out other) ? other : 0;
					MemberStats((Dictionary<string, object>)pair.Value, member);
					power += Convert.ToInt32(member["power"]);
					members.Add(member);
				}
			}
			alliance["power"] = power;
			answer["alliance"] = alliance;
			answer["members"] = members;
			return answer;
		}

		/// <summary>
		/// Takes price of the item from the inventory; false, and nothing taken, when it holds less.
		/// </summary>
		static bool Pay(Dictionary<string, object> inventory, string itemId, int price)
		{
			int have = inventory.ContainsKey(itemId) ? Convert.ToInt32(inventory[itemId]) : 0;
			if (have < price)
			{
				return false;
			}
			inventory[itemId] = have - price;
			return true;
		}

		// {itemId: count}, as a partial inventory answer gives it.
		static Dictionary<string, object> Counts(Dictionary<string, object> inventory, string itemId)
		{
			Dictionary<string, object> counts = new Dictionary<string, object>();
			counts[itemId] = inventory[itemId];
			return counts;
		}

		static Dictionary<string, object> Row(string fileName, string key, string id)
		{
			return Blueprint(fileName).Find(r => Convert.ToString(((Dictionary<string, object>)r)[key]) == id) as Dictionary<string, object>;
		}

		// The superstar group of a wrestler row: its GroupID, else its ID.
		static string GroupOf(Dictionary<string, object> row)
		{
			return row == null ? null : Text(row, "GroupID", Convert.ToString(row["ID"]));
		}

		static string Text(Dictionary<string, object> row, string key, string fallback)
		{
			object value;
			return row.TryGetValue(key, out value) && value != null ? Convert.ToString(value) : fallback;
		}

		static int Number(Dictionary<string, object> row, string key, int fallback)
		{
			object value;
			return row.TryGetValue(key, out value) && value != null ? Convert.ToInt32(value) : fallback;
		}

		/// <summary>
		/// Leaves a notification for the player, shown until acknowledged. notify holds "notify_id"
		/// (a WPNotification.NotifyType name) and the fields of its type; its "id" and "ts" are set
		/// here. An unknown player gets nothing.
		/// </summary>
		public static void Notify(string playerId, Dictionary<string, object> notify)
		{
			object player;
			if (Players.TryGetValue(playerId, out player))
			{
				Notifies(player).Add(Stamp(notify));
				Save();
			}
		}

		/// <summary>
		/// An announcement for every player, like Notify.
		/// </summary>
		public static void Broadcast(Dictionary<string, object> notify)
		{
			broadcasts.Add(Stamp(notify));
		}

		/// <summary>
		/// A timestamp in seconds, later than every one given before, so no fetch misses it.
		/// </summary>
		static Dictionary<string, object> Stamp(Dictionary<string, object> notify)
		{
			lastTs = Math.Max(lastTs + 1, (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			Dictionary<string, object> stamped = new Dictionary<string, object>(notify);
			stamped["id"] = Guid.NewGuid().ToString("N");
			stamped["ts"] = lastTs;
			return stamped;
		}

		static List<object> Notifies(object player)
		{
			Dictionary<string, object> p = (Dictionary<string, object>)player;
			if (!p.ContainsKey("notifies"))
			{
				p["notifies"] = new List<object>();
			}
			return (List<object>)p["notifies"];
		}

		static List<object> Newer(List<object> notifies, ulong ts)
		{
			return notifies.FindAll(n => Convert.ToUInt64(((Dictionary<string, object>)n)["ts"]) > ts);
		}

		static ulong LastTs(List<object> notifies)
		{
			ulong last = 0;
			foreach (Dictionary<string, object> n in notifies)
			{
				last = Math.Max(last, Convert.ToUInt64(n["ts"]));
			}
			return last;
		}

		static Dictionary<string, object> PlayerData(object player)
		{
			return (Dictionary<string, object>)((Dictionary<string, object>)player)["player_data"];
		}

		static bool NameTaken(string name, string askingId)
		{
			foreach (KeyValuePair<string, object> pair in Players)
			{
				object taken;
				if (pair.Key != askingId && PlayerData(pair.Value).TryGetValue("MultiplayerPlayerName", out taken) && Convert.ToString(taken) == name)
				{
					return true;
				}
			}
			return false;
		}

		static string FreeName(string name, string askingId)
		{
			int n = 1;
			while (NameTaken(name + n, askingId))
			{
				n++;
			}
			return name + n;
		}

		static Dictionary<string, object> NewPlayer(string id)
		{
			Dictionary<string, object> playerData = new Dictionary<string, object>();
			playerData["ID"] = id;
			playerData["Name"] = string.Empty;
			playerData["MultiplayerPlayerName"] = string.Empty;
			playerData["RankXP"] = 0;

			List<object> wrestlers = new List<object>();
			foreach (Dictionary<string, object> row in Blueprint("db_Wrestlers.json"))
			{
				object starter;
				if (row.TryGetValue("Starter", out starter) && Convert.ToBoolean(starter))
				{
					Dictionary<string, object> wrestler = new Dictionary<string, object>();
					wrestler["ID"] = row["ID"];
					wrestler["Level"] = 1;
					wrestler["XP"] = 0;
					wrestlers.Add(wrestler);
				}
			}
			Dictionary<string, object> inventory = new Dictionary<string, object>();
			foreach (Dictionary<string, object> row in Blueprint("db_Currency.json"))
			{
				object amount;
				inventory[Convert.ToString(row["ID"])] = row.TryGetValue("StartAmount", out amount) ? Convert.ToInt32(amount) : 0;
			}

			Dictionary<string, object> player = new Dictionary<string, object>();
			player["ID"] = id;
			player["player_data"] = playerData;
			player["wrestlers"] = wrestlers;
			player["inventory"] = inventory;
			return player;
		}

		static List<object> Blueprint(string fileName)
		{
			string path = Path.Combine(Application.dataPath, "Blueprints", fileName);
			return File.Exists(path) ? (List<object>)MiniJSON.Json.Deserialize(File.ReadAllText(path)) : new List<object>();
		}

		static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, MiniJSON.Json.Serialize(Players));
		}

		static Dictionary<string, object> Message(int id, int error, params object[] data)
		{
			Dictionary<string, object> message = new Dictionary<string, object>();
			message["id"] = id;
			message["error"] = error;
			message["data"] = new List<object>(data);
			return message;
		}

		static string Answer(List<object> messages)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["messages"] = messages;
			return MiniJSON.Json.Serialize(answer);
		}
	}
}
