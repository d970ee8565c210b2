// Stand-in for the game server's feud join: a member joins the running brawl with a lineup and a
// feud token of the feud's CostCurrencies (CostAmt of it); the boost of that token
// (Blueprints/db_FactionFeudTokenBoosts.json) then runs for the member's side for the brawl.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static partial class GameServer
	{
		const int FEUD_JOIN = 11001;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterFeudJoin()
		{
			handlers[FEUD_JOIN] = JoinFeud;
		}

		/// <summary>
		/// Takes "token_id" and "wrestler_ids"; answers the join (11001), the token's new count (9000)
		/// and the feud's state (11000).
		/// </summary>
		static void JoinFeud(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> feud = Blueprint("db_FactionWars.json").Cast<Dictionary<string, object>>().FirstOrDefault(r => FeudTime(r, "StartTime") <= DateTime.UtcNow && DateTime.UtcNow < FeudTime(r, "EndTime"));
			string token = Text(args, "token_id", string.Empty);
			Dictionary<string, object> inventory = (Dictionary<string, object>)player["inventory"];
			if (feud == null || FactionOf(player) == null || !Text(feud, "CostCurrencies", string.Empty).Split(',').Contains(token))
			{
				messages.Add(Message(FEUD_JOIN, UNKNOWN_ITEM));
				return;
			}
			if (!Pay(inventory, token, Number(feud, "CostAmt", 1)))
			{
				messages.Add(Message(FEUD_JOIN, NOT_ENOUGH));
				return;
			}
			FeudTokens(FactionOf(player))[Convert.ToString(player["ID"])] = token;
			player["feud_team"] = args["wrestler_ids"];
			Save();
			messages.Add(Message(FEUD_JOIN, OK));
			messages.Add(Message(9000, OK, Counts(inventory, token)));
			UnifiedUpdate(player, args, messages);
		}

		// The tokens the faction's members joined this brawl with, by member id.
		static Dictionary<string, object> FeudTokens(Dictionary<string, object> faction)
		{
			object tokens;
			if (!faction.TryGetValue("feud_tokens", out tokens))
			{
				tokens = faction["feud_tokens"] = new Dictionary<string, object>();
			}
			return (Dictionary<string, object>)tokens;
		}

		/// <summary>
		/// The side's "user_tokens" and its "active_boosts": each joined token's boost, once a member.
		/// </summary>
		static void AddTokenBoosts(Dictionary<string, object> matchup, Dictionary<string, object> faction)
		{
			Dictionary<string, object> boosts = new Dictionary<string, object>();
			foreach (object token in FeudTokens(faction).Values)
			{
				Dictionary<string, object> row = Row("db_FactionFeudTokenBoosts.json", "FactionFeudTokenID", Convert.ToString(token));
				string boost = row == null ? string.Empty : Text(row, "BoostID", string.Empty);
				if (boost != string.Empty)
				{
					boosts[boost] = (boosts.ContainsKey(boost) ? Convert.ToInt32(boosts[boost]) : 0) + 1;
				}
			}
			matchup["user_tokens"] = FeudTokens(faction);
			matchup["active_boosts"] = boosts;
		}
	}
}
