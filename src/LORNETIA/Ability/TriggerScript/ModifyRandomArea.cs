/*
 * Applies a gem modifier to a randomly placed rectangle of the board, and scores the ability for
 * AI choice as the average modifier gain over every place the rectangle fits. Trigger stores size,
 * modifier, its parameters and the ability state in static shared fields, boosts the size for
 * boostable trigger types, and starts ModifyRandomAreaCoroutine on the WPGame singleton. The
 * coroutine reads those fields, so they must keep this ability's values until it ends. It picks
 * the spot, stamps when visible, applies the modifier cell by cell, then drops blocks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class ModifyRandomArea : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			PlayerState playerState = abilityState.OwnerPlayer;
			PlayerState playerStateCurTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);

			int val1 = (int)values["val1"];
			int val2 = (int)values["val2"];
			GemModifier gemModifier = (GemModifier)values["TriggerMinVal3"];
			var gemModifierParam1 = values["TriggerMinVal4"];
			var gemModifierParam2 = values["TriggerMaxVal4"];
			var gemModifierAbilityState = values["AbilityState"] as AbilityState;
			bool secondly = (bool)values["Secondly"];

			val1 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(playerState, val1, secondly, abilityState.Item.Form.CType, gemModifier);
			val2 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(playerState, val2, secondly, abilityState.Item.Form.CType, gemModifier);

			int priority = 0;
			int count = 0;

			PZGameBoard board = PZGameBoard.Instance;
			int height = board.gridHeight - val2 + 1;
			int width = board.gridWidth - val1 + 1;

			// count tallies windows, not cells, so the result is the summed gain of all windows
			// divided by the number of windows. For example, three windows scoring 4, 0 and 5 give
			// 9 / 3 = 3.
			for (int row = 0; row < height; row++)
			{
				for (int col = 0; col < width; col++)
				{
					count++;

					for (int y = 0; y < val2; y++)
					{
						for (int x = 0; x < val1; x++)
						{
							PZGameGridCell gridCell = board.GetGridCell(col + x, row + y);
							// Only blocks that would change are tried. A cell whose modifier for
							// this owner already equals gemModifier, or that cannot take it, adds
							// nothing.
							if ((gridCell != null) && (gridCell.block != null) && (gridCell.block.GetGemModifierForOwner(abilityState.Owner.IntValue) != gemModifier) && (gridCell.block.CanReceiveGemModifier(gemModifier)))
							{
								// The modifier is applied for real to score the cell, then the
								// snapshot puts the block back before the next cell.
								var savedBlock = gridCell.block.SaveBlock();
								gridCell.block.SetGemModifier(gemModifier, gemModifierParam1, gemModifierParam2, gemModifierAbilityState, abilityState.Owner.IntValue, false);
								priority += CalcGemModifierPriority(playerState, playerStateCurTarget, gridCell, playerState.pinned, playerState.inSubmission);
								gridCell.block.RestoreBlock(savedBlock);
							}
						}
					}
				}
			}

			// If the area is wider or taller than the board, no window runs and count stays 0. The
			// division is then skipped and 0 is returned.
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
			gemModifier = (GemModifier)values["TriggerMinVal3"];
			gemModifierParam1 = values["TriggerMinVal4"];
			gemModifierParam2 = values["TriggerMaxVal4"];
			gemModifierAbilityState = abilityState;

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];
			if (IsBoostableAbility(triggerType))
			{
				bool secondly = (bool)values["Secondly"];
				areaXSize = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(abilityState.OwnerPlayer, areaXSize, secondly, abilityState.Item.Form.CType, gemModifier);
				areaYSize = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(abilityState.OwnerPlayer, areaYSize, secondly, abilityState.Item.Form.CType, gemModifier);
			}

			MisaFen.Singleton<WPGame>.Instance.StartCoroutine(ModifyRandomAreaCoroutine(abilityState));
		}

		private static IEnumerator ModifyRandomAreaCoroutine(AbilityState abilityState)
		{
			var playerType = abilityState.Owner;
			List<PZGameGridCell> selectedGridCells = new List<PZGameGridCell>();
			// The bound counts the start positions where the area still fits. An 8-wide board and
			// a 3-wide area give 6 columns.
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

			// The stamp sequence plays only when the modifier is visible to the owner, and the
			// coroutine waits for it before changing any block.
			if (GemModifierDataManager.IsGemModifierVisible(gemModifier, playerType.IntValue))
			{
				yield return MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.StartCoroutine(MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false, false, false));
			}

			for (int i = 0; i < selectedGridCells.Count; i++)
			{
				var gridCell = selectedGridCells[i];
				// Cells are checked again because the board may have changed during the yielded
				// stamp sequence.
				if ((gridCell != null) && (gridCell.block != null))
				{
					// When PZGameBoard.SetGemModifier returns false and the modifier is visible, a
					// match effect plays on the cell. Stamps are cleared in either case.
					if(!PZGameBoard.Instance.SetGemModifier(playerType.IntValue, gridCell, gemModifier, gemModifierParam1, gemModifierParam2, gemModifierAbilityState))
					{
						if(GemModifierDataManager.IsGemModifierVisible(gemModifier, playerType.IntValue))
						{
							MisaFen.Singleton<BattleHudVFXController>.Instance.InstantiateGemMatchFX(gridCell, PZGameBlock.DestroyType.Ability);
						}
					}

					MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.DestroyStampsOnBoard(gridCell.block);
				}
			}
			
			// Blocks drop only after every selected cell has been handled.
			PZGame.Instance.WaitAndDropBlocks();
		}
	}
}
