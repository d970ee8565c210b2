/*
 * Lets its owner pick one cell and recolors an area there to a set gem color, and scores the
 * ability by trying that recolor at every place the area fits. CalcPriority boosts the area size,
 * recolors each window in place, scores it with a GemMatch and then puts the blocks back. Trigger
 * applies the same boost only for boostable trigger types and stores size and color in shared
 * fields. It then starts a one-cell selection handled by
 * ChooseAreaAndSwapColor_SelectGridCellCallback.
 */
using System;
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseAreaAndSwapColor : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			PlayerState playerState = abilityState.OwnerPlayer;

			int val1 = ((values["TriggerMinVal1"].GetType() != typeof(int)) || (values["TriggerMaxVal1"].GetType() != typeof(int))) ? 1 : (int)values["val1"];
			int val2 = ((values["TriggerMinVal2"].GetType() != typeof(int)) || (values["TriggerMaxVal2"].GetType() != typeof(int))) ? 1 : (int)values["val2"];
			GemType gemType = (GemType)values["TriggerMinVal3"];
			bool secondly = (bool)values["Secondly"];

			val1 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(playerState, val1, secondly, abilityState.Item.Form.CType, GemModifier.None);
			val2 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(playerState, val2, secondly, abilityState.Item.Form.CType, GemModifier.None);

			PZGameBoard board = PZGameBoard.Instance;
			var sortItems = new List<SortItem>();
			// Windows start at every row and column where a val2-tall, val1-wide area still fits.
			// On an 8 by 8 board a 3 by 2 area gives 7 rows by 6 columns, so 42 windows. If the
			// area is larger than the board, no window runs and the result is 0.
			for (int row = 0; row < board.gridHeight - val2 + 1; row++)
			{
				for (int col = 0; col < board.gridWidth - val1 + 1; col++)
				{
					GemMatch boardTally = new GemMatch(false);
					// There is one snapshot slot per cell of the window, indexed y * val1 + x. A
					// cell without a block keeps a null slot and is skipped again on restore.
					var savedBlocks = new PZGameBoard.SavedBlockInfo[val1 * val2];
					for (int y = 0; y < val2; y++)
					{
						for (int x = 0; x < val1; x++)
						{
							PZGameGridCell gridCell = board.GetGridCell(col + x, row + y);
							if ((gridCell != null) && (gridCell.block != null))
							{
								savedBlocks[y * val1 + x] = gridCell.block.SaveBlock();
								gridCell.block.gemType = gemType;
								boardTally.Add(gridCell);
							}
						}
					}

					// The tally holds every recolored block of the window, so the cached priority
					// scores the window as a whole while the board still shows the new color.
					boardTally.CacheAIPriority(false, playerState.GetAILookaheadLevel(), playerState.pinned, playerState.inSubmission);

					for (int y = 0; y < val2; y++)
					{
						for (int x = 0; x < val1; x++)
						{
							PZGameGridCell gridCell = board.GetGridCell(col + x, row + y);
							if ((gridCell != null) && (gridCell.block != null))
							{
								// Restoring after scoring means each window is judged against the
								// real board, not against an earlier window's recolor.
								gridCell.block.RestoreBlock(savedBlocks[y * val1 + x]);
							}
						}
					}

					SortItem sortItem = new SortItem();
					sortItem.priority = boardTally.CachedAIPriority;
					sortItems.Add(sortItem);
				}
			}

			sortItems.Sort(CompareSortItems);
			int priority = 0;
			int priorityDepth = 1;
			// With priorityDepth 1, only the first entry after sorting with CompareSortItems
			// counts. A larger depth sums that many leading entries and stops early if the list
			// runs short.
			for (int i = 0; i < priorityDepth; i++)
			{
				if (i >= sortItems.Count)
				{
					break;
				}
				priority += sortItems[i].priority;
			}

			return priority;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			string abilityName = (string)values["AbilityName"];
			string instructions = (string)values["Instructions"];
			areaXSize = ((values["TriggerMinVal1"].GetType() != typeof(int)) || (values["TriggerMaxVal1"].GetType() != typeof(int))) ? 1 : (int)values["val1"];
			areaYSize = ((values["TriggerMinVal2"].GetType() != typeof(int)) || (values["TriggerMaxVal2"].GetType() != typeof(int))) ? 1 : (int)values["val2"];
			int selectBlockCount = 1;
			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];
			if (IsBoostableAbility(triggerType))
			{
				bool secondly = (bool)values["Secondly"];
				areaXSize = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(abilityState.OwnerPlayer, areaXSize, secondly, abilityState.Item.Form.CType, GemModifier.None);
				areaYSize = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(abilityState.OwnerPlayer, areaYSize, secondly, abilityState.Item.Form.CType, GemModifier.None);
			}

			if (abilityState.Owner == MisaFen.PlayerType.User)
			{
				MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, selectBlockCount, ChooseAreaAndSwapColor_ConfirmedCallback, false, false, true);
			}
			else
			{
				MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(selectBlockCount);
			}

			gemType = (GemType)values["TriggerMinVal3"];
			PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);

			int blockCount = selectBlockCount;
			Action<PZGameGridCell> selectGridCellCallback = ChooseAreaAndSwapColor_SelectGridCellCallback;
			SelectGridCell(blockCount, selectGridCellCallback, null, GemType.None);
		}
	}
}
