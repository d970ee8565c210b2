using UnityEngine;
using MisaFen;

/// <summary>
/// Moves list scroller cell: the header of a group of moves.
/// </summary>
public class MoveTileSection : MultiViewScrollerData {
	public string sectionName = string.Empty;

	public override string GetPrefabName() {
		return "frontEnd_tile_move_section";
	}
}
