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
				cell.DataPopulateCallback = PopulateTile;
				cells.Add(cell);
			}
		}
		cells.Sort((a, b) => a.FF_Entry.rank.CompareTo(b.FF_Entry.rank));
		scroller.SetData(cells.ToArray());
		scroller.Reset();
		return base.PushRoutine(info);
	}

	/// <summary>
	/// Shows one faction's row: its name, members of the feud's maximum, rank, level and war score.
	/// </summary>
	private void PopulateTile(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView view, ScrollerDataBase data, GameObject go)
	{
		FactionFeudLeaderboardEntryData entry = ((FactionFeudLeaderboardFactionTileCell)data).FF_Entry;
		FactionFeudData feud = Singleton<FactionFeudManager>.Instance.curFactionFeud ?? Singleton<FactionFeudManager>.Instance.prevFactionFeud;
		FactionFeudLeaderboardTierInfo tierInfo = new FactionFeudLeaderboardTierInfo();
		tierInfo.DebugPopulate(entry.name, entry.membercount, feud == null ? 0 : feud.maxMember, entry.rank, entry.level, entry.score);
		go.GetComponent<FactionFeudLeaderboardFactionTileScript>().Populate(tierInfo);
	}
}
