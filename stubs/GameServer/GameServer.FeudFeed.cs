// Stand-in for the game server's feud live feed: each scored feud fight, kept in the faction's
// record, sent oldest first with the feud's unified update (11000) as "live_feed".
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static partial class GameServer
	{
		/// <summary>
		/// After a scored feud fight: the player's name, the rival member whose team holds the
		/// superstars fought, whether the player won and the war score it brought. A won fight
		/// knocks that rival squad out for the rest of the brawl.
		/// </summary>
		static void RecordFeudFight(Dictionary<string, object> player, Dictionary<string, object> args, Dictionary<string, object> result)
		{
			Dictionary<string, object> faction = FactionOf(player);
			if (faction == null || !result.ContainsKey("war_score"))
			{
				return;
			}
			Dictionary<string, object> rival = FoughtRival(faction, args);
			if (rival != null && Convert.ToBoolean(args["win"]))
			{
				FeudBeaten(faction)[Convert.ToString(rival["user_id"])] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			}
			Dictionary<string, object> fight = new Dictionary<string, object>();
			fight["ally_name"] = PlayerData(player)["MultiplayerPlayerName"];
			fight["opp_name"] = rival == null ? string.Empty : rival["name"];
			fight["ally_won"] = args["win"];
			fight["war_score"] = result["war_score"];
			FeudFeed(faction).Add(fight);
		}

		/// <summary>
		/// The rival member whose squad is the superstars fought ("opponent_ids"), or null.
		/// </summary>
		static Dictionary<string, object> FoughtRival(Dictionary<string, object> faction, Dictionary<string, object> args)
		{
			List<object> fought = args["opponent_ids"] as List<object> ?? new List<object>();
			return ((List<object>)RivalMatchup(faction)["members"]).Cast<Dictionary<string, object>>()
				.FirstOrDefault(m => ((List<object>)((Dictionary<string, object>)((List<object>)m["teams"])[0])["wrestlers"]).All(w => fought.Contains(((Dictionary<string, object>)w)["ID"])));
		}

		static List<object> FeudFeed(Dictionary<string, object> faction)
		{
			object feed;
			if (!faction.TryGetValue("feud_feed", out feed))
			{
				feed = faction["feud_feed"] = new List<object>();
			}
			return (List<object>)feed;
		}
	}
}
