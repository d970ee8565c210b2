using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The PVE pre-match ("frontEnd_event"): the quest's first wave as opponents, and a team of the
/// quest's size.
/// </summary>
public class PVEPrepScreenController : PreMatchController
{
	public new const string prefabName = "frontEnd_event";
	public const string INFO_QUEST = "quest";
	public const string INFO_DIFFICULTY = "difficulty";

	public QuestData Quest { get; private set; }

	public int Difficulty { get; private set; }

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		Quest = info.TryGet<QuestData>(INFO_QUEST);
		Difficulty = info.TryGet<int>(INFO_DIFFICULTY);
		return base.PushRoutine(info);
	}

	/// <summary>
	/// Backing out shows the quest info under it again with its quest, which its Go cleared.
	/// </summary>
	public override IEnumerator PopRoutine()
	{
		PVEQuestInfoTileScript info = Singleton<UIManager>.Instance.TryGetScreen<PVEQuestInfoTileScript>();
		if (info != null)
		{
			info.ReSelectCurrentSelectedQuest();
		}
		return base.PopRoutine();
	}

	protected override int TeamSize()
	{
		return Quest == null ? 1 : Quest.PlayerTeamSize;
	}

	protected override List<WrestlerItem> BuildOpponentTeam()
	{
		List<WrestlerItem> team = new List<WrestlerItem>();
		if (Quest != null)
		{
			foreach (QuestLoadoutData loadout in Quest.SetLoadouts)
			{
				if (loadout != null)
				{
					team.Add(BuildOpponentWrestler(loadout));
				}
			}
		}
		return team;
	}

	public static WrestlerItem BuildOpponentWrestler(QuestLoadoutData loadout)
	{
		return new WrestlerItem(loadout);
	}

	/// <summary>
	/// The text shown when the server refused to start or end a match.
	/// </summary>
	public static string MatchStartError(int errorCode, string bookId, int difficulty, string leagueId, string questId)
	{
		return string.Format(LORNETIALocalization.Get("!!SERVER_RESPONSE"), errorCode) + "\n" + leagueId + " / " + questId + " (" + difficulty + ")";
	}

	/// <summary>
	/// The server's wrestler updates at match start ({"id": .., "hp": ..} each) are set on the
	/// team's superstars, so the blades show the health they fight with.
	/// </summary>
	public void ConfirmWrestlerHealthFF(List<object> wrestlerUpdates)
	{
		if (wrestlerUpdates == null)
		{
			return;
		}
		foreach (object obj in wrestlerUpdates)
		{
			Dictionary<string, object> dict = obj as Dictionary<string, object>;
			if (dict == null || !dict.ContainsKey("hp"))
			{
				continue;
			}
			string id = TFUtils.LoadString(dict, "id", string.Empty);
			WrestlerItem wrestler = PlayerTeam.Find(w => w.UniqueId == id);
			if (wrestler != null)
			{
				wrestler.SetCurrentHP(TFUtils.LoadInt(dict, "hp", wrestler.HP));
			}
		}
		PopulateBlades();
	}
}
