/*
 * Recolors a randomly placed rectangle of the board to one gem color, and scores the ability for
 * AI choice as the average recolor gain per place the rectangle fits. Trigger stores size and
 * color in static shared fields, boosts the size for boostable trigger types and starts
 * SwapColorRandomAreaCoroutine. The coroutine picks the spot and waits for the stamp sequence. It
 * then recolors each block, clears its stamp and plays a match effect before dropping blocks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class SwapColorRandomArea : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			PlayerState playerState = abilityState.OwnerPlayer;

			// A dimension is 1 unless both its min and max trigger values are ints, and the boost
			// below then applies to that size.
			int val1 = ((values["TriggerMinVal1"].GetType() != typeof(int)) || (values["TriggerMaxVal1"].GetType() != typeof(int))) ? 1 : (int)values["val1"];
			int val2 = ((values["TriggerMinVal2"].GetType() != typeof(int)) || (values["TriggerMaxVal2"].GetType() != typeof(int))) ? 1 : (int)values["val2"];
			GemType gemType = (GemType)values["TriggerMinVal3"];
			bool secondly = (bool)values["Secondly"];

			val1 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(playerState, val1, secondly, abilityState.Item.Form.CType, GemModifier.None);
			val2 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(playerState, val2, secondly, abilityState.Item.Form.CType, GemModifier.None);

			int priority = 0;
			int count = 0;

			PZGameBoard board = PZGameBoard.Instance;
			int height = board.gridHeight - val2 + 1;
			int width = board.gridWidth - val1 + 1;

			for (int row = 0; row < height; row++)
			{
				for (int col = 0; col < width; col++)
				{
					// count counts windows, so the summed cell scores are averaged per window.
					// With two windows whose cells add to 7 and 4, the result is 11 / 2 = 5 by
					// integer division.
					count++;

					for (int y = 0; y < val2; y++)
					{
						for (int x = 0; x < val1; x++)
						{
							// Unlike the window tally in ChooseAreaAndSwapColor, each cell is
							// scored alone. It is recolored, put into a fresh one-cell GemMatch,
							// scored, and restored from its snapshot before the next cell.
							PZGameGridCell gridCell = board.GetGridCell(col + x, row + y);
							if ((gridCell != null) && (gridCell.block != null))
							{
								var savedBlock = gridCell.block.SaveBlock();
								gridCell.block.gemType = gemType;
								GemMatch boardTally = new GemMatch(false);
								boardTally.Add(gridCell);
								boardTally.CacheAIPriority(false, playerState.GetAILookaheadLevel(), playerState.pinned, playerState.inSubmission);
								priority += boardTally.CachedAIPriority;
								boardTally.Add(gridCell);
								gridCell.block.RestoreBlock(savedBlock);
							}
						}
					}
				}
			}

			// When the area does not fit the board, no window runs and the method returns 0
			// without dividing.
			if (count > 0)
			{
				priority /= count;
			}

			return priority;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			areaXSize = (int)values["val1"];
			areaYSize = (int)values["val2"];
			gemType = (GemType)values["TriggerMinVal3"];

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];
			if (IsBoostableAbility(triggerType))
			{
				bool secondly = (bool)values["Secondly"];
				areaXSize = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(abilityState.OwnerPlayer, areaXSize, secondly, abilityState.Item.Form.CType, GemModifier.None);
				areaYSize = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(abilityState.OwnerPlayer, areaYSize, secondly, abilityState.Item.Form.CType, GemModifier.None);
			}

			MisaFen.Singleton<WPGame>.Instance.StartCoroutine(SwapColorRandomAreaCoroutine(abilityState));
		}

		private static IEnumerator SwapColorRandomAreaCoroutine(AbilityState abilityState)
		{
			List<PZGameGridCell> selectedGridCells = new List<PZGameGridCell>();
			// The bound is the number of start positions at which the area fits. A 6-tall board
			// and a 2-tall area give 5 rows.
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
					// Unlike ModifyRandomArea, the stamp sequence here always plays, and every
					// recolored block gets a match effect.
					gridCell.block.ChangeGemType(gemType);
					MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.DestroyStampsOnBoard(gridCell.block);
					MisaFen.Singleton<BattleHudVFXController>.Instance.InstantiateGemMatchFX(gridCell, PZGameBlock.DestroyType.Ability);
				}
			}
			
			PZGame.Instance.WaitAndDropBlocks();
		}
	}
}
