// Stand-in for the game server's skin choice (7020): a wrestler wears a look of its superstar group
// (Blueprints/db_SkinVisuals.json), the default one or one whose skin (db_Skins.json "SkinVisual") it
// holds in "Skins"; the wrestler keeps the look in "Skin".
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterSkins()
		{
			handlers[7020] = WearSkin;
		}

		/// <summary>
		/// Answers the wrestler (7002), then 7020.
		/// </summary>
		static void WearSkin(Dictionary<string, object> player, Dictionary<string, object> args, List<object> messages)
		{
			Dictionary<string, object> wrestler = ((List<object>)player["wrestlers"]).Find(w => Convert.ToString(((Dictionary<string, object>)w)["ID"]) == Convert.ToString(args["wrestler_id"])) as Dictionary<string, object>;
			string visualId = Convert.ToString(args["skin_visual"]);
			Dictionary<string, object> visual = Row("db_SkinVisuals.json", "ID", visualId);
			if (wrestler == null || visual == null || Text(visual, "SSGroup", string.Empty) != GroupOf(Row("db_Wrestlers.json", "ID", Convert.ToString(wrestler["ID"]))))
			{
				messages.Add(Message(7020, UNKNOWN_ITEM));
				return;
			}
			Dictionary<string, object> skin = Row("db_Skins.json", "SkinVisual", visualId);
			if (skin != null && !(wrestler.ContainsKey("Skins") && ((List<object>)wrestler["Skins"]).Contains(skin["ID"])))
			{
				messages.Add(Message(7020, NOT_ALLOWED));
				return;
			}
			wrestler["Skin"] = visualId;
			Save();
			messages.Add(Message(7002, OK, new List<object> { wrestler }));
			messages.Add(Message(7020, OK));
		}
	}
}
