// Stand-in for the game server's healing with health packs outside battle (7006 one wrestler, 7012 a
// list). A wrestler's health is kept as the client reads it ("HP", "HPTime", "InjuredTime",
// "RecoverySeconds"); a match's end (8001) takes each listed wrestler's "hp_lost". The packs are
// counted by the client's rule (HealingManager.GetTotalNumHealthPacksRequiredForFullHP).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		const int HEAL_WRESTLER_MAX = 7006;
		const int HEAL_WRESTLER_LIST_MAX = 7012;
		// As WrestlerItem's DEFAULT_RECOVERY_SECONDS and GEAR_LEVEL_STAT_PERCENT.
		const int DEFAULT_RECOVERY_SECONDS = 3600;
		const int GEAR_LEVEL_STAT_PERCENT = 10;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterHeal()
		{
			handlers[HEAL_WRESTLER_MAX] = (player, args, messages) => Heal(player, new List<object> { args["wrestler_id"] }, HEAL_WRESTLER_MAX, messages);
			handlers[HEAL_WRESTLER_LIST_MAX] = (player, args, messages) => Heal(player, (List<object>)args["wrestler_ids"], HEAL_WRESTLER_LIST_MAX, messages);
		}

		static long NowSeconds
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}

		static Dictionary<string, object> OwnedWrestler(Dictionary<string, object> player, object id)
		{
			return ((List<object>)player["wrestlers"]).Find(w => Convert.ToString(((Dictionary<string, object>)w)["ID"]) == Convert.ToString(id)) as Dictionary<string, object>;
		}

		// Full health: the form's HP grown by level and gear, as WrestlerItem.HP.
		static int MaxHP(Dictionary<string, object> wrestler)
		{
			Dictionary<string, object> form = Row("db_Wrestlers.json", "ID", Convert.ToString(wrestler["ID"])) ?? new Dictionary<string, object>();
			int hp = Number(form, "HP", 100) * (100 + (Number(wrestler, "Level", 1) - 1) * Number(form, "StatGrowth", 10)) / 100;
			return hp * (100 + (Number(wrestler, "GearLevel", 1) - 1) * GEAR_LEVEL_STAT_PERCENT) / 100;
		}

		// As WrestlerItem.CalculateCurrentHP.
		static int CurrentHP(Dictionary<string, object> wrestler, int max)
		{
			long recovery = Number(wrestler, "RecoverySeconds", DEFAULT_RECOVERY_SECONDS);
			long injured = Number(wrestler, "InjuredTime", 0);
			if (injured != 0)
			{
				return NowSeconds >= injured + recovery ? max : 0;
			}
			int hp = Math.Max(0, Math.Min(Number(wrestler, "HP", max), max));
			long since = NowSeconds - Number(wrestler, "HPTime", 0);
			return recovery == 0 || since <= 0 ? hp : (int)Math.Min(max, hp + since * max / recovery);
		}

		static int MiscNumber(string key, int fallback)
		{
			Dictionary<string, object> row = Row("db_MiscParams.json", "Key", key);
			return row == null ? fallback : Number(row, "Value", fallback);
		}

		// As HealingManager.GetTotalNumHealthPacksRequiredForFullHP.
		static int HealthPacksForFullHP(int current, int max)
		{
			if (current >= max)
			{
				return 0;
			}
			int toHeal = max - current;
			int total = 0;
			if (current == 0)
			{
				total = MiscNumber("HealthPackRemoveInjuryCost", 1);
				toHeal++;
			}
			int perPack = MiscNumber("HealthPackHealAmount", 100);
			return total + (toHeal + perPack - 1) / perPack;
		}

		static void SetHP(Dictionary<string, object> wrestler, int hp)
		{
			wrestler["HP"] = hp;
			wrestler["HPTime"] = NowSeconds;
			wrestler["InjuredTime"] = hp == 0 ? NowSeconds : 0;
		}

		/// <summary>
		/// Takes each listed wrestler's "hp_lost" from its health (0 injures it from now); gives
		/// back those wrestlers.
		/// </summary>
		static List<object> RecordHPLost(Dictionary<string, object> player, Dictionary<string, object> args)
		{
			List<object> changed = new List<object>();
			List<object> ids = args.ContainsKey("wrestler_ids") ? args["wrestler_ids"] as List<object> : null;
			List<object> lost = args.ContainsKey("hp_lost") ? args["hp_lost"] as List<object> : null;
			for (int i = 0; ids != null && lost != null && i < ids.Count && i < lost.Count; i++)
			{
				Dictionary<string, object> wrestler = OwnedWrestler(player, ids[i]);
				if (wrestler != null)
				{
					int max = MaxHP(wrestler);
					SetHP(wrestler, Math.Max(0, CurrentHP(wrestler, max) - Convert.ToInt32(lost[i])));
					changed.Add(wrestler);
				}
			}
			return changed;
		}

		/// <summary>
		/// Heals every listed wrestler to full for the packs the client's rule counts, all or none;
		/// answers the new pack count (9000), then the wrestler (7006) or the list of them (7012).
		/// </summary>
		static void Heal(Dictionary<string, object> player, List<object> ids, int id, List<object> messages)
		{
			List<Dictionary<string, object>> wrestlers = new List<Dictionary<string, object>>();
			int packs = 0;
			foreach (object wrestlerId in ids)
			{
				Dictionary<string, object> wrestler = OwnedWrestler(player, wrestlerId);
				if (wrestler == null)
				{
					messages.Add(Message(id, UNKNOWN_ITEM));
					return;
				}
				int max = MaxHP(wrestler);
				packs += HealthPacksForFullHP(CurrentHP(wrestler, max), max);
				wrestlers.Add(wrestler);
			}
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			if (!Pay(inventory, "HealthPack", packs))
			{
				messages.Add(Message(id, NOT_ENOUGH));
				return;
			}
			foreach (Dictionary<string, object> wrestler in wrestlers)
			{
				SetHP(wrestler, MaxHP(wrestler));
			}
			Save();
			messages.Add(Message(9000, OK, new Dictionary<string, object> { { "HealthPack", Number(inventory, "HealthPack", 0) } }));
			messages.Add(id == HEAL_WRESTLER_MAX ? Message(id, OK, wrestlers[0]) : Message(id, OK, wrestlers.ConvertAll(w => (object)w)));
		}
	}
}
