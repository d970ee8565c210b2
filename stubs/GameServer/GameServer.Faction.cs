// Stand-in for the game server's factions: a player who asks for faction data without a faction
// joins the first faction that has room, or founds a new one when every faction is full; a logo of
// Blueprints/db_AllianceLogos.json is bought for the faction with its cost, and one bought or free is
// set as the faction's logo.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		const int FACTION_MAX_MEMBERS = 30;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterFaction()
		{
			handlers[240] = BuyLogo;
			handlers[250] = SetLogo;
		}

		/// <summary>
		/// Takes the logo's CostAmount of its CostCurrency and adds its Filename to the faction's
		/// "purchased_logos"; answers the new count (9000) and the purchase (240).
		/// </summary>
		static void BuyLogo(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> logo = Row("db_AllianceLogos.json", "LogoID", Convert.ToString(args["logo_id"]));
			if (logo == null || FactionOf(player) == null)
			{
				messages.Add(Message(240, UNKNOWN_ITEM));
				return;
			}
			string currency = Text(logo, "CostCurrency", "SoftCurrency");
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			if (!Pay(inventory, currency, Number(logo, "CostAmount", 0)))
			{
				messages.Add(Message(240, NOT_ENOUGH));
				return;
			}
			object logos;
			if (!FactionOf(player).TryGetValue("purchased_logos", out logos))
			{
				logos = FactionOf(player)["purchased_logos"] = new List<object>();
			}
			((List<object>)logos).Add(logo["Filename"]);
			Save();
			messages.Add(Message(9000, OK, Counts(inventory, currency)));
			messages.Add(Message(240, OK));
		}

		/// <summary>
		/// Gives the faction a logo that costs nothing or that it bought; answers the faction (250).
		/// </summary>
		static void SetLogo(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> logo = Row("db_AllianceLogos.json", "Filename", Convert.ToString(args["logo"]));
			object logos;
			if (logo == null || FactionOf(player) == null || (Number(logo, "CostAmount", 0) > 0 && !(FactionOf(player).TryGetValue("purchased_logos", out logos) && ((List<object>)logos).Contains(logo["Filename"]))))
			{
				messages.Add(Message(250, UNKNOWN_ITEM));
				return;
			}
			FactionOf(player)["logo"] = logo["Filename"];
			Save();
			messages.Add(Message(250, OK, Alliance(player)));
		}

		/// <summary>
		/// Puts the player in a faction when it has none, and keeps its "member_ids" up to date.
		/// </summary>
		static void JoinFaction(Dictionary<string, object> player)
		{
			Dictionary<string, int> counts = new Dictionary<string, int>();
			Dictionary<string, object> open = null;
			foreach (object other in Players.Values)
			{
				Dictionary<string, object> faction = FactionOf(other);
				if (faction != null)
				{
					string id = Convert.ToString(faction["alliance_id"]);
					counts[id] = (counts.ContainsKey(id) ? counts[id] : 0) + 1;
					if (open == null && counts[id] < FACTION_MAX_MEMBERS)
					{
						open = faction;
					}
				}
			}
			if (FactionOf(player) == null)
			{
				Dictionary<string, object> joined = new Dictionary<string, object>();
				joined["alliance_id"] = open != null ? open["alliance_id"] : "faction_" + (counts.Count + 1);
				joined["name"] = open != null ? open["name"] : "Faction " + (counts.Count + 1);
				joined["logo"] = open != null ? open["logo"] : string.Empty;
				joined["headline"] = open != null ? open["headline"] : string.Empty;
				joined["level"] = 1;
				joined["max_members"] = FACTION_MAX_MEMBERS;
				player["alliance"] = joined;
			}
			List<object> memberIds = new List<object>();
			object allianceId = FactionOf(player)["alliance_id"];
			foreach (KeyValuePair<string, object> pair in Players)
			{
				if (FactionOf(pair.Value) != null && Equals(FactionOf(pair.Value)["alliance_id"], allianceId))
				{
					memberIds.Add(pair.Key);
				}
			}
			FactionOf(player)["member_ids"] = memberIds;
			Save();
		}

		/// <summary>
		/// The faction's one record, kept in the record of its first member (its founder): a logo
		/// bought or a war score won shows for every member.
		/// </summary>
		static Dictionary<string, object> FactionOf(object player)
		{
			object faction;
			Dictionary<string, object> own = ((Dictionary<string, object>)player).TryGetValue("alliance", out faction) ? faction as Dictionary<string, object> : null;
			foreach (object other in Players.Values)
			{
				if (own != null && ((Dictionary<string, object>)other).TryGetValue("alliance", out faction) && faction is Dictionary<string, object> && Equals(((Dictionary<string, object>)faction)["alliance_id"], own["alliance_id"]))
				{
					return (Dictionary<string, object>)faction;
				}
			}
			return own;
		}

		/// <summary>
		/// A member's rank level (from its RankXP, as WPPlayerData counts it) and power: the talent of
		/// its superstars' forms (ATK, PWR, AGI, TEC, RES, CHT and a tenth of HP).
		/// </summary>
		static void MemberStats(Dictionary<string, object> player, Dictionary<string, object> member)
		{
			int level = RankLevel(Number(PlayerData(player), "RankXP", 0));
			int power = 0;
			foreach (Dictionary<string, object> wrestler in (List<object>)player["wrestlers"])
			{
				Dictionary<string, object> form = Row("db_Wrestlers.json", "ID", Convert.ToString(wrestler["ID"]));
				power += form == null ? 0 : Number(form, "ATK", 0) + Number(form, "PWR", 0) + Number(form, "AGI", 0) + Number(form, "TEC", 0) + Number(form, "RES", 0) + Number(form, "CHT", 0) + Number(form, "HP", 0) / 10;
			}
			member["level"] = level;
			member["power"] = power;
		}
	}
}
