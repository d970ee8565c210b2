/*
 * Lets the owner pick columns whose gems receive the modifier from TriggerMinVal2, with
 * TriggerMinVal3 and TriggerMaxVal3 as its parameters. CalcPriority tries the modifier on every
 * column in turn, scores the modified cells, and restores the blocks. It then sums the best
 * columns and adds the score of the board's first possible match. Trigger stores the modifier
 * settings on the instance, applies the line-count boost for boostable triggers, prompts the user
 * or prepares the AI, and starts column selection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseColumnAndModify : AbilityTriggerScript
	{
		public ChooseColumnAndModify()
		{

		}

		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			PlayerState ownerPlayer = abilityState.OwnerPlayer;
			PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);

			int maxSelectAmount = (values["TriggerMinVal1"].GetType() != typeof(int) || values["TriggerMaxVal1"].GetType() != typeof(int)) ? 1 : (int)values["val1"];
			GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];
			object gemModifierParam1 = values["TriggerMinVal3"];
			object gemModifierParam2 = values["TriggerMaxVal3"];

			// 보스토를 적용
			bool secondly = (bool)values["Secondly"];
			// Unlike Trigger, scoring applies this boost without checking the trigger type.
			maxSelectAmount = MisaFen.Singleton<BoostController>.Instance.ApplyModGemLineCount(ownerPlayer, maxSelectAmount, secondly, abilityState.Item.Form.CType, gemModifier);

			int priority;
			PZGameBoard gameBoard = PZGameBoard.Instance;

			// 각 열의 우선순위 합계를 계산
			List<SortItem> sortItem = new List<SortItem>();
			for (int gridIndex = 0; gridIndex < gameBoard.gridWidth; ++gridIndex)
			{
				// Snapshots are indexed by row so the restore pass below can return each occupied
				// cell's block to its saved state; without that pass, scoring would leave every
				// column modified.
				PZGameBoard.SavedBlockInfo[] savedBlocks = new PZGameBoard.SavedBlockInfo[gameBoard.gridHeight];
				for (int cellIndex = 0; cellIndex < gameBoard.gridHeight; ++cellIndex)
				{
					PZGameGridCell cell = gameBoard.GetGridCell(gridIndex, cellIndex);
					if (cell != null && cell.block != null)
					{
						savedBlocks[cellIndex] = cell.block.SaveBlock();
						cell.block.SetGemModifier(gemModifier, gemModifierParam1, gemModifierParam2, abilityState, abilityState.Owner.IntValue, false);
					}
				}

				priority = 0;
				for (int cellIndex = 0; cellIndex < gameBoard.gridHeight; ++cellIndex)
				{
					PZGameGridCell cell = gameBoard.GetGridCell(gridIndex, cellIndex);
					if (cell != null && cell.block != null)
					{
						// Each occupied cell is scored while the whole column carries the
						// modifier.
						priority += CalcGemModifierPriority(ownerPlayer, currentTarget, cell, ownerPlayer.pinned, ownerPlayer.inSubmission);
					}
				}

				// 원상 복구
				for (int cellIndex = 0; cellIndex < gameBoard.gridHeight; ++cellIndex)
				{
					PZGameGridCell cell = gameBoard.GetGridCell(gridIndex, cellIndex);
					if (cell != null && cell.block != null)
					{
						cell.block.RestoreBlock(savedBlocks[cellIndex]);
					}
				}

				SortItem item = new SortItem();
				item.priority = priority;
				item.param = gridIndex;

				sortItem.Add(item);
			}

			sortItem.Sort(CompareSortItems);

			priority = 0;
			// If CompareSortItems places the column scores as 50, 30, 10 and maxSelectAmount is 2,
			// the sum before the match bonus is 80.
			for (int i = 0; i < maxSelectAmount; ++i)
			{
				if (i >= sortItem.Count)
				{
					break;
				}
				priority += sortItem[i].priority;
			}

			// 특성을 적용한 상태에서 캐스케이드 점수구함
			List<List<GemMatch>> possibleMatchList = gameBoard.GetPossibleMatchList();
			// Only the first match of the first list counts, and only when both lists are non-null
			// and non-empty; otherwise nothing is added.
			GemMatch newMatch = (possibleMatchList != null && possibleMatchList.Count > 0 && possibleMatchList[0] != null && possibleMatchList[0].Count > 0) ? possibleMatchList[0][0] : null;
			if (newMatch != null)
			{
				priority += newMatch.CachedAIPriority;
			}

			return priority;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			string abilityName = (string)values["AbilityName"];
			string instructions = (string)values["Instructions"];
			int maxSelectAmount = (values["TriggerMinVal1"].GetType() != typeof(int) || values["TriggerMaxVal1"].GetType() != typeof(int)) ? 1 : (int)values["val1"];
			// These are kept in members rather than locals and set before SelectGridCell is
			// called, so they outlive this method.
			gemModifier = (GemModifier)values["TriggerMinVal2"];
			gemModifierParam1 = values["TriggerMinVal3"];
			gemModifierParam2 = values["TriggerMaxVal3"];
			gemModifierAbilityState = abilityState;

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

			// 보스토를 적용
			bool secondly = (bool)values["Secondly"];
			if (IsBoostableAbility(triggerType))
			{
				maxSelectAmount = MisaFen.Singleton<BoostController>.Instance.ApplyModGemLineCount(abilityState.OwnerPlayer, maxSelectAmount, secondly, abilityState.Item.Form.CType, gemModifier);
			}

			if (abilityState.Owner == MisaFen.PlayerType.User)
			{
				MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, maxSelectAmount, AbilityTriggerScript.ChooseColumnAndModify_ConfirmedCallback, true);
			}
			else
			{
				MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(maxSelectAmount);
			}

			PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
			SelectGridCell(maxSelectAmount, AbilityTriggerScript.ChooseColumnAndModify_SelectGridCellCallback);
		}
	}
}
