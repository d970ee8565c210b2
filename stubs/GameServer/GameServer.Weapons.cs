// Stand-in for the game server's weapon cache: the player's weapons ({"UID", "ID", "XP"}, kept in its
// record; a new player gets one of each row of Blueprints/db_Weapons.json marked "Starter"), equipping
// one on a wrestler, dropping one, levelling one up by using others up, and expanding the cache.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static partial class GameServer
	{
		const int NOT_ALLOWED = -33;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterWeapons()
		{
			handlers[12100] = (p, args, messages) => messages.Add(Message(12100, OK, Weapons(p)));
			handlers[12101] = EquipWeapon;
			handlers[12102] = DropWeapon;
			handlers[12103] = UpgradeWeapon;
			handlers[12104] = IncreaseWeaponLimit;
		}

		static List<object> Weapons(Dictionary<string, object> player)
		{
			if (!player.ContainsKey("weapons"))
			{
				List<object> weapons = new List<object>();
				foreach (Dictionary<string, object> row in Blueprint("db_Weapons.json"))
				{
					object starter;
					if (row.TryGetValue("Starter", out starter) && Convert.ToBoolean(starter))
					{
						Dictionary<string, object> weapon = new Dictionary<string, object>();
						weapon["UID"] = Guid.NewGuid().ToString("N");
						weapon["ID"] = row["ID"];
						weapon["XP"] = 0;
						weapons.Add(weapon);
					}
				}
				player["weapons"] = weapons;
			}
			return (List<object>)player["weapons"];
		}

		static Dictionary<string, object> Weapon(Dictionary<string, object> player, object uid)
		{
			return Weapons(player).Find(w => Equals(((Dictionary<string, object>)w)["UID"], Convert.ToString(uid))) as Dictionary<string, object>;
		}

		/// <summary>
		/// Takes the weapon off every wrestler that carries it; answers the wrestlers changed.
		/// </summary>
		static List<object> Unequip(Dictionary<string, object> player, string uid)
		{
			List<object> changed = new List<object>();
			foreach (Dictionary<string, object> wrestler in (List<object>)player["wrestlers"])
			{
				List<object> carried = wrestler.ContainsKey("Weapons") ? (List<object>)wrestler["Weapons"] : new List<object>();
				if (carried.RemoveAll(id => Convert.ToString(id) == uid) > 0)
				{
					changed.Add(wrestler);
				}
			}
			return changed;
		}

		/// <summary>
		/// Only a wrestler of the weapon's colour may carry it; it replaces what the wrestler carried,
		/// and leaves any other wrestler.
		/// </summary>
		static void EquipWeapon(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			string uid = Convert.ToString(args["weapon_id"]);
			Dictionary<string, object> weapon = Weapon(player, uid);
			Dictionary<string, object> wrestler = ((List<object>)player["wrestlers"]).Find(w => Convert.ToString(((Dictionary<string, object>)w)["ID"]) == Convert.ToString(args["wrestler_id"])) as Dictionary<string, object>;
			Dictionary<string, object> weaponRow = weapon == null ? null : Row("db_Weapons.json", "ID", Convert.ToString(weapon["ID"]));
			Dictionary<string, object> wrestlerRow = wrestler == null ? null : Row("db_Wrestlers.json", "ID", Convert.ToString(wrestler["ID"]));
			if (weaponRow == null || wrestlerRow == null)
			{
				messages.Add(Message(12101, UNKNOWN_ITEM));
				return;
			}
			if (!string.Equals(Text(weaponRow, "Color", "None"), Text(wrestlerRow, "Class", "None"), StringComparison.OrdinalIgnoreCase))
			{
				messages.Add(Message(12101, NOT_ALLOWED));
				return;
			}
			List<object> changed = Unequip(player, uid);
			wrestler["Weapons"] = new List<object> { uid };
			if (!changed.Contains(wrestler))
			{
				changed.Add(wrestler);
			}
			Save();
			messages.Add(Message(7002, OK, changed));
			messages.Add(Message(12101, OK));
		}

		static void DropWeapon(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			string uid = Convert.ToString(args["weapon_id"]);
			Dictionary<string, object> weapon = Weapon(player, uid);
			if (weapon == null)
			{
				messages.Add(Message(12102, UNKNOWN_ITEM));
				return;
			}
			Weapons(player).Remove(weapon);
			List<object> changed = Unequip(player, uid);
			Save();
			if (changed.Count > 0)
			{
				messages.Add(Message(7002, OK, changed));
			}
			messages.Add(Message(12102, OK));
		}

		/// <summary>
		/// The weapon gains the XpValue and the XP of each weapon used up (a copy of itself times the
		/// misc param DuplicateWeaponXPMultiplier), up to its MaxLevel, for the soft
		/// currency that db_WeaponLevels.json's ModifierCurve asks per XP at each level. Equipped or
		/// unknown weapons can't be used up; without the currency nothing changes.
		/// </summary>
		static void UpgradeWeapon(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> weapon = Weapon(player, args["weapon_id"]);
			Dictionary<string, object> row = weapon == null ? null : Row("db_Weapons.json", "ID", Convert.ToString(weapon["ID"]));
			List<object> consumed = args["consumed"] as List<object> ?? new List<object>();
			List<Dictionary<string, object>> used = consumed.ConvertAll(uid => Weapon(player, uid));
			if (row == null || used.Count == 0 || used.Contains(null) || used.Contains(weapon))
			{
				messages.Add(Message(12103, UNKNOWN_ITEM));
				return;
			}
			foreach (Dictionary<string, object> wrestler in (List<object>)player["wrestlers"])
			{
				if (wrestler.ContainsKey("Weapons") && ((List<object>)wrestler["Weapons"]).Exists(id => consumed.Contains(id)))
				{
					messages.Add(Message(12103, NOT_ALLOWED));
					return;
				}
			}
			int gain = 0;
			foreach (Dictionary<string, object> u in used)
			{
				int xp = Number(Row("db_Weapons.json", "ID", Convert.ToString(u["ID"])), "XpValue", 0) + Convert.ToInt32(u["XP"]);
				gain += Equals(u["ID"], weapon["ID"]) ? (int)(xp * DuplicateWeaponXPMultiplier()) : xp;
			}
			string curve = Text(row, "XpCurve", "xp");
			string modifier = Text(row, "ModifierCurve", "r");
			List<object> levels = Blueprint("db_WeaponLevels.json");
			int xpNow = Convert.ToInt32(weapon["XP"]);
			float cost = 0f;
			int reach = 0;
			// Level by level: the XP gained inside each level costs that level's rate.
			for (int level = 1; level <= levels.Count && level < Number(row, "MaxLevel", 1); level++)
			{
				Dictionary<string, object> levelRow = (Dictionary<string, object>)levels[level - 1];
				int from = Math.Max(xpNow, reach);
				reach += Convert.ToInt32(levelRow.ContainsKey(curve) ? levelRow[curve] : levelRow["xp"]);
				int to = Math.Min(xpNow + gain, reach);
				if (to > from)
				{
					cost += (to - from) * Convert.ToSingle(levelRow.ContainsKey(modifier) ? levelRow[modifier] : levelRow["r"]);
				}
			}
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			if (!Pay(inventory, "SoftCurrency", (int)Math.Floor(cost)))
			{
				messages.Add(Message(12103, NOT_ENOUGH));
				return;
			}
			weapon["XP"] = Math.Min(xpNow + gain, reach);
			Weapons(player).RemoveAll(w => used.Contains((Dictionary<string, object>)w));
			Save();
			messages.Add(Message(9000, OK, Counts(inventory, "SoftCurrency")));
			messages.Add(Message(12100, OK, Weapons(player)));
			messages.Add(Message(12103, OK, weapon));
		}

		static float DuplicateWeaponXPMultiplier()
		{
			Dictionary<string, object> row = Row("db_MiscParams.json", "Key", "DuplicateWeaponXPMultiplier");
			return row == null ? 1f : Convert.ToSingle(row["Value"]);
		}

		/// <summary>
		/// Grows the cache to the next size of db_WeaponCacheLimit.json for its HCCost of hard
		/// currency; answers the new size {"WeaponInventorySpace"}.
		/// </summary>
		static void IncreaseWeaponLimit(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			List<object> rows = Blueprint("db_WeaponCacheLimit.json");
			// A player that never grew the cache has the smallest size.
			int now = Number(PlayerData(player), "WeaponInventorySpace", rows.ConvertAll(r => Number((Dictionary<string, object>)r, "Limit", 0)).DefaultIfEmpty(0).Min());
			Dictionary<string, object> next = null;
			foreach (Dictionary<string, object> row in rows)
			{
				int limit = Number(row, "Limit", 0);
				if (limit > now && (next == null || limit < Number(next, "Limit", 0)))
				{
					next = row;
				}
			}
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			if (next == null || !Pay(inventory, "HardCurrency", Number(next, "HCCost", 0)))
			{
				messages.Add(Message(12104, next == null ? NOT_ALLOWED : NOT_ENOUGH));
				return;
			}
			PlayerData(player)["WeaponInventorySpace"] = next["Limit"];
			Save();
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["WeaponInventorySpace"] = next["Limit"];
			messages.Add(Message(9000, OK, Counts(inventory, "HardCurrency")));
			messages.Add(Message(12104, OK, answer));
		}
	}
}
