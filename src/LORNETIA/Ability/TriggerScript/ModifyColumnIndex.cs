/*
 * Puts one gem modifier on every eligible block in column val1. CalcPriority tries each change for
 * real: it saves the block, applies the modifier, scores the cell, and restores the block, so the
 * board ends as it began. It then adds the cached AI priority of the best possible match. Trigger
 * leaves the actual change to PZGameBoard.ModifyGemsInColumn.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
	public class ModifyColumnIndex : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			PlayerState player = state.OwnerPlayer;
			PlayerState target = WPGame.Instance.GetCurrentTarget(state);
			int columnIndex = (int)values["val1"];
			GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];
			object minVal = values["TriggerMinVal3"];
			object maxVal = values["TriggerMaxVal3"];

			PZGameBoard board = global::PZGameBoard.Instance;
			int priority = 0;
			// Walks every row of the chosen column. GetGridCell may return null, so that case is
			// checked below.
			for (int y = 0; y < board.gridHeight; ++y)
			{
				PZGameGridCell gridCell = board.GetGridCell(columnIndex, y);
				// Skips blocks that cannot take this modifier and blocks already marked to change
				// or be destroyed.
				if (gridCell != null &&
				    gridCell.block != null &&
				    gridCell.block.CanReceiveGemModifier(gemModifier) &&
				    !gridCell.block.willChangeOrBeDestroyed)
				{
					// A block only counts if its modifier differs or it has no modifier for this
					// player, so blocks already in the target state add nothing.
					if (gridCell.block.gemModifier != gemModifier ||
						(int)gridCell.block.GetGemModifier(player.Type.IntValue) == (int)GemModifier.None)
					{
						// SaveBlock and RestoreBlock must stay paired around SetGemModifier.
						// Without the restore, the AI estimate would leave a real modifier on the
						// board.
						global::PZGameBoard.SavedBlockInfo savedBlock = gridCell.block.SaveBlock();
						gridCell.block.SetGemModifier(gemModifier, minVal, maxVal, state, state.Owner.IntValue);
						priority += CalcGemModifierPriority(player, target, gridCell, player.pinned, player.inSubmission);
						gridCell.block.RestoreBlock(savedBlock);
					}
				}
			}

			// Only the first match of the first list is used, and only when both lists are
			// non-empty.
			List<List<GemMatch>> matchList = board.GetPossibleMatchList();
			GemMatch match = matchList != null &&
			                 matchList.Count > 0 &&
			                 matchList[0] != null &&
			                 matchList[0].Count > 0
				? matchList[0][0]
				: null;
			if (match != null)
				priority += match.CachedAIPriority;

			return priority;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			int columnIndex = (int)values["val1"];
			GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];
			object minVal = values["TriggerMinVal3"];
			object maxVal = values["TriggerMaxVal3"];
			AbilityState state = values["AbilityState"] as AbilityState;

			PZGameBoard.Instance.ModifyGemsInColumn(state.Owner.IntValue, columnIndex, gemModifier, minVal, maxVal, state);
		}
	}
}
