// Stand-in for the game server's war score of a faction war match (its part of the 8001 answer).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static partial class GameServer
	{
		/// <summary>
		/// For an "ff" match adds "war_score" and "score_breakdown" to the answer, scored by the
		/// rows of the running feud's scoring table: damage per InValue, opponents defeated, and
		/// four and five gem matches, each times its OutValue; the multiplier is 1.
		/// </summary>
		static void WarScore(Dictionary<string, object> args, Dictionary<string, object> result)
		{
			if (Text(args, "event", string.Empty) != "ff")
			{
				return;
			}
			DateTime now = DateTime.UtcNow;
			Dictionary<string, object> feud = Blueprint("db_FactionWars.json").Cast<Dictionary<string, object>>()
				.FirstOrDefault(r => DateTime.Parse(Text(r, "StartTime", "")) <= now && now < DateTime.Parse(Text(r, "EndTime", "")));
			string scoringId = feud == null ? "Default" : Text(feud, "FactionFeudScoringID", "Default");
			int damage = args["damage"] is Dictionary<string, object> ? ((Dictionary<string, object>)args["damage"]).Values.Sum(v => Convert.ToInt32(v)) : 0;
			int defeated = args["opponent_hps"] is List<object> ? ((List<object>)args["opponent_hps"]).Count(h => Convert.ToDouble(h) <= 0) : 0;
			Dictionary<string, object> breakdown = new Dictionary<string, object>();
			breakdown["score_multiplier"] = 1;
			foreach (Dictionary<string, object> row in Blueprint("db_FactionWarsScoring.json").Cast<Dictionary<string, object>>().Where(r => Text(r, "FactionFeudScoringID", "") == scoringId))
			{
				int inValue = Math.Max(1, Number(row, "InValue", 1));
				int outValue = Number(row, "OutValue", 0);
				switch (Text(row, "Parameter", ""))
				{
					case "FW_Damage": breakdown["damage_score"] = damage / inValue * outValue; break;
					case "FW_DefeatOpponent": breakdown["ss_defeat_score"] = defeated / inValue * outValue; break;
					case "FW_GemMatchBonus": breakdown["match_" + inValue + "_score"] = Number(args, inValue == 4 ? "four_matches" : "five_matches", 0) * outValue; break;
				}
			}
			result["war_score"] = breakdown.Where(p => p.Key != "score_multiplier").Sum(p => Convert.ToInt32(p.Value));
			result["score_breakdown"] = breakdown;
		}
	}
}
