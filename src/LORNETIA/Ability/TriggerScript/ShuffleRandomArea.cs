/*
 * Shuffles a randomly placed rectangle of the board, with a priority taken from the area size
 * alone. Trigger stores the unboosted size in static shared fields and starts
 * ShuffleRandomAreaCoroutine. The coroutine picks the spot, plays and then clears stamps on its
 * blocks, shuffles that rectangle and finally drops blocks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class ShuffleRandomArea : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			// Each dimension is 1 unless both its min and max trigger values are ints, so a 2 by 4
			// area scores BASE_PRIORITY + 8.
			int val1 = ((values["TriggerMinVal1"].GetType() != typeof(int)) || (values["TriggerMaxVal1"].GetType() != typeof(int))) ? 1 : (int)values["val1"];
			int val2 = ((values["TriggerMinVal2"].GetType() != typeof(int)) || (values["TriggerMaxVal2"].GetType() != typeof(int))) ? 1 : (int)values["val2"];
			return BASE_PRIORITY + val1 * val2;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			areaXSize = (int)values["val1"];
			areaYSize = (int)values["val2"];
			MisaFen.Singleton<WPGame>.Instance.StartCoroutine(ShuffleRandomAreaCoroutine(abilityState));
		}

		private static IEnumerator ShuffleRandomAreaCoroutine(AbilityState abilityState)
		{
			List<PZGameGridCell> selectedGridCells = new List<PZGameGridCell>();
			int col = LORNETIARandom.GetRandomIndex(PZGameBoard.Instance.gridWidth - areaXSize + 1);
			int row = LORNETIARandom.GetRandomIndex(PZGameBoard.Instance.gridHeight - areaYSize + 1);
			for (int y = 0; y < areaYSize; y++)
			{
				for (int x = 0; x < areaXSize; x++)
				{
					PZGameGridCell gridCell = PZGameBoard.Instance.GetGridCell(col + x, row + y);
					if ((gridCell != null) && (gridCell.block != null))
					{
						selectedGridCells.Add(gridCell);
					}
				}
			}

			yield return MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.StartCoroutine(MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false, false, false));

			for (int i = 0; i < selectedGridCells.Count; i++)
			{
				var gridCell = selectedGridCells[i];
				if ((gridCell != null) && (gridCell.block != null))
				{
					MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.DestroyStampsOnBoard(gridCell.block);
				}
			}

			// The shuffle reads areaXSize and areaYSize again after the stamp wait. Those shared
			// fields must not change while the stamp sequence runs, or the shuffled rectangle
			// would differ from the stamped one.
			int xOffset = col;
			int yOffset = row;
			int xSize = areaXSize;
			int ySize = areaYSize;
			// WaitAndDropBlocks runs only once the shuffle coroutine has finished.
			yield return MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.StartCoroutine(PZGameBoard.Instance.ShuffleCoroutine(null, xOffset, yOffset, xSize, ySize, false, false, null));

			PZGame.Instance.WaitAndDropBlocks();
		}
	}
}
