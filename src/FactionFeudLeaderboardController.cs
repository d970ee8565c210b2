using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Leaderboard of the current feud: one row per faction, best first.
/// </summary>
public class FactionFeudLeaderboardController : PopupContentScreen
{
	public const string PREFAB_NAME = "frontEnd_factionFeud_leaderboard";

	[SerializeField]
	private ScrollerController scroller;

	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		SetTitle("!!FF_LEADERBOARD");
		List<FactionFeudLeaderboardFactionTileCell> cells = new List<FactionFeudLeaderboardFactionTileCell>();
		List<FactionFeudLeaderboardEntryData> entries = Singleton<FactionFeudManager>.Instance.curFactionFeudLeaderBoard;
		if (entries != null)
		{
			foreach (FactionFeudLeaderboardEntryData entry in entries)
			{
				FactionFeudLeaderboardFactionTileCell cell = new FactionFeudLeaderboardFactionTileCell();
				cell.FF_Entry = entry;
				cells.Add(cell);
			}
		}
		cells.Sort((a, b) => a.FF_Entry.rank.CompareTo(b.FF_Entry.rank));
		scroller.SetData(cells.ToArray());
		scroller.Reset();
		return base.PushRoutine(info);
	}
}
