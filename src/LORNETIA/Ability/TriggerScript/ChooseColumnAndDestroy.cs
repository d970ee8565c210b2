/*
 * Lets the owner pick board columns to destroy. CalcPriority scores each column for the AI and
 * sums the best picks. Trigger works out how many columns may be picked, shows the help prompt to
 * a user or prepares the AI, then hands selection to SelectGridCell with the column callbacks. The
 * count is 1 unless both TriggerMinVal1 and TriggerMaxVal1 hold ints, in which case val1 is used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseColumnAndDestroy : AbilityTriggerScript
	{
		public ChooseColumnAndDestroy()
		{

		}

		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			PlayerState ownerPlayer = abilityState.OwnerPlayer;
			int maxSelectAmount = (values["TriggerMinVal1"].GetType() != typeof(int) || values["TriggerMaxVal1"].GetType() != typeof(int)) ? 1 : (int)values["val1"];

			bool secondly = (bool)values["Secondly"];
			// Scoring boosts with ApplyDestroyGemCount on every call, whereas Trigger uses
			// ApplyDestroyGemLineCount and only for boostable trigger types.
			maxSelectAmount = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(ownerPlayer, maxSelectAmount, secondly, abilityState.Item.Form.CType);

			PZGameBoard gameBoard = PZGameBoard.Instance;

			// 각 열의 우선순위 합계를 계산
			List<SortItem> sortItem = new List<SortItem>();
			for (int gridIndex = 0; gridIndex < gameBoard.gridWidth; ++gridIndex)
			{
				// Each column's occupied cells go into one GemMatch, whose cached AI priority
				// becomes that column's score; param keeps the column index.
				GemMatch match = new GemMatch(false);
				for (int cellIndex = 0; cellIndex < gameBoard.gridHeight; ++cellIndex)
				{
					PZGameGridCell cell = gameBoard.GetGridCell(gridIndex, cellIndex);
					if (cell != null && cell.block != null)
					{
						match.Add(cell);
					}
				}

				match.CacheAIPriority(false, ownerPlayer.GetAILookaheadLevel(), ownerPlayer.pinned, ownerPlayer.inSubmission);

				SortItem item = new SortItem();
				item.priority = match.CachedAIPriority;
				item.param = gridIndex;

				sortItem.Add(item);
			}

			sortItem.Sort(CompareSortItems);

			int totalPriority = 0;
			// Sums the first maxSelectAmount entries in CompareSortItems order; with 3 picks on a
			// 2-column board the loop stops after 2.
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
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			string abilityName = (string)values["AbilityName"];
			string instructions = (string)values["Instructions"];
			int maxSelectAmount = (values["TriggerMinVal1"].GetType() != typeof(int) || values["TriggerMaxVal1"].GetType() != typeof(int)) ? 1 : (int)values["val1"];

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

			bool secondly = (bool)values["Secondly"];
			if (IsBoostableAbility(triggerType))
			{
				maxSelectAmount = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemLineCount(abilityState.OwnerPlayer, maxSelectAmount, secondly, abilityState.Item.Form.CType);
			}

			// The prompt or AI setup is prepared before the puzzle enters Play and selection
			// starts.
			if (abilityState.Owner == MisaFen.PlayerType.User)
			{
				MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, maxSelectAmount, AbilityTriggerScript.ChooseColumnAndDestroy_ConfirmedCallback, true);
			}
			else
			{
				MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(maxSelectAmount);
			}

			PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
			SelectGridCell(maxSelectAmount, AbilityTriggerScript.ChooseColumnAndDestroy_SelectGridCellCallback);
		}
	}
}
