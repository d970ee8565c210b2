using UnityEngine;
using MisaFen;

/// <summary>
/// Moves list scroller cell: one move of a superstar, shown as a move tile.
/// </summary>
public class MoveTileCell : MultiViewScrollerData {
	public AbilityItem ability;
	public bool isPassive;

	public override string GetPrefabName() {
		return "frontEnd_tile_move";
	}
}
