/*
 * Row counterpart of column destruction. CalcPriority scores each row as one GemMatch and sums the
 * best picks. Trigger works out the pick count, prompts the user or prepares the AI, and starts
 * selection with the row callbacks. The count is 1 unless TriggerMinVal1 and TriggerMaxVal1 both
 * hold ints, in which case val1 is used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseRowAndDestroy : AbilityTriggerScript
	{
		public ChooseRowAndDestroy()
		{

		}

		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			PlayerState ownerPlayer = abilityState.OwnerPlayer;
			int maxSelectAmount = (values["TriggerMinVal1"].GetType() != typeof(int) || values["TriggerMaxVal1"].GetType() != typeof(int)) ? 1 : (int)values["val1"];

			// 보스토를 적용
			bool secondly = (bool)values["Secondly"];
			// Scoring uses ApplyDestroyGemCount on every call, while Trigger uses
			// ApplyDestroyGemLineCount and only for boostable trigger types.
			maxSelectAmount = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(ownerPlayer, maxSelectAmount, secondly, abilityState.Item.Form.CType);

			PZGameBoard gameBoard = PZGameBoard.Instance;

			// 각 행의 우선순위 합계를 계산
			List<SortItem> sortItem = new List<SortItem>();
			// Rows run over gridHeight, so GetGridCell takes the cell index first and the row
			// index second, the reverse of the column scripts.
			for (int gridIndex = 0; gridIndex < gameBoard.gridHeight; ++gridIndex)
			{
				GemMatch match = new GemMatch(false);
				List<PZGameBlock> gemList = new List<PZGameBlock>();
				for (int cellIndex = 0; cellIndex < gameBoard.gridWidth; ++cellIndex)
				{
					PZGameGridCell cell = gameBoard.GetGridCell(cellIndex, gridIndex);
					if (cell != null && cell.block != null)
					{
						match.Add(cell);
					}
				}

				match.CacheAIPriority(false, ownerPlayer.GetAILookaheadLevel(), ownerPlayer.pinned, ownerPlayer.inSubmission, gemList);

				SortItem item = new SortItem();
				item.priority = match.CachedAIPriority;
				item.param = gridIndex;

				sortItem.Add(item);
			}

			sortItem.Sort(CompareSortItems);

			int totalPriority = 0;
			// On a board 8 cells high with 2 picks, only the first 2 of the 8 sorted row scores
			// are summed; picks beyond the row count stop the loop.
			for (int i = 0; i < maxSelectAmount; ++i)
			{
				if (i >= sortItem.Count)
				{
					break;
				}
				totalPriority += sortItem[i].priority;
			}

			return totalPriority;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			string abilityName = (string)values["AbilityName"];
			string instructions = (string)values["Instructions"];
			int maxSelectAmount = (values["TriggerMinVal1"].GetType() != typeof(int) || values["TriggerMaxVal1"].GetType() != typeof(int)) ? 1 : (int)values["val1"];

			AbilityState abilityState = values["AbilityState"] as AbilityState;

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

			// 보스토를 적용
			bool secondly = (bool)values["Secondly"];
			if (IsBoostableAbility(triggerType))
			{
				maxSelectAmount = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemLineCount(abilityState.OwnerPlayer, maxSelectAmount, secondly, abilityState.Item.Form.CType);
			}

			if (abilityState.Owner == MisaFen.PlayerType.User)
			{
				// This call passes false, true where the column script passes a single true, so
				// the prompt gets different options from the column case.
				MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, maxSelectAmount, AbilityTriggerScript.ChooseRowAndDestroy_ConfirmedCallback, false, true);
			}
			else
			{
				MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(maxSelectAmount);
			}

			PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
			SelectGridCell(maxSelectAmount, AbilityTriggerScript.ChooseRowAndDestroy_SelectGridCellCallback);
		}
	}
}
