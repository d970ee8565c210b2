using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Leaderboard of the current feud: one row per faction, best first, and the members of the
/// player's faction by war score, highest first. Its prize button opens the prize popup over it.
/// </summary>
public class FactionFeudLeaderboardController : PopupContentScreen
{
	public const string PREFAB_NAME = "frontEnd_factionfeud_leaderboard";

	[SerializeField]
	private ScrollerController scroller;

	[SerializeField]
	private ScrollerController memberScroller;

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

		List<FactionFeudLeaderboardMemberTileCell> memberCells = new List<FactionFeudLeaderboardMemberTileCell>();
		FactionFeudMatchup matchup = Singleton<FactionFeudManager>.Instance.curAllianceMatchup;
		if (matchup != null)
		{
			List<FactionFeudMember> members = new List<FactionFeudMember>(matchup.members);
			members.Sort((a, b) => b.warScore.CompareTo(a.warScore));
			for (int i = 0; i < members.Count; i++)
			{
				FactionFeudLeaderboardMemberTileCell cell = new FactionFeudLeaderboardMemberTileCell();
				cell.Entry = members[i];
				cell.DataPopulateCallback = PopulateMemberTile;
				memberCells.Add(cell);
			}
		}
		memberScroller.SetData(memberCells.ToArray());
		memberScroller.Reset();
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

	/// <summary>
	/// Shows one member's row as the lineup tiles show it, with the war score in place of the
	/// multiplier.
	/// </summary>
	private void PopulateMemberTile(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView view, ScrollerDataBase data, GameObject go)
	{
		go.GetComponent<FactionFeudMemberLineupTileScript>().Populate(((FactionFeudLeaderboardMemberTileCell)data).Entry, -1, true, false, false, true);
	}

	/// <summary>
	/// Opens what each rank wins: the trophies and prizes of the feud's tiers.
	/// </summary>
	public void OnClickPrizes()
	{
		Singleton<UIManager>.Instance.QueuePush(FactionFeudPrizePopupController.prefabName, new UIScreen.ScreenInfo());
	}
}
