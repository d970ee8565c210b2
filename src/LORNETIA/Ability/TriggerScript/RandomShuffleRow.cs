using UnityEngine;
using System.Collections.Generic;
using System;


namespace LORNETIA.Ability.TriggerScript
{
	/// <summary>
	/// Shuffles blocks in randomly chosen distinct rows.
	/// </summary>
	public class RandomShuffleRow : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			int rows = (int) values["val1"];

			// The score grows by the cells each row holds. For example, width 8 and 2 rows give
			// BASE_PRIORITY + 16.
			return (AbilityTriggerScript.BASE_PRIORITY + (PZGameBoard.Instance.gridWidth * rows));
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			int rows = (int)values["val1"];
			
			List<PZGameGridCell> cellSwapList = new List<PZGameGridCell>();
			List<int> rowIndices = new List<int>();
			List<int> indexList = new List<int> ();

			PZGameBoard board = PZGameBoard.Instance;
			
			// Fill list of all row indices to pick from
			for (int i = 0; i < board.gridHeight; ++i)
			{
				indexList.Add (i);
			}

			// Randomly pick all rows to swap.
			for (int i = 0; i < rows && indexList.Count > 0; ++i)
			{
				int randomIndexOfIndex = LORNETIARandom.GetRandomIndex (indexList.Count);
				int randomRowIndex = indexList[randomIndexOfIndex];

				rowIndices.Add (randomRowIndex);			
				indexList.RemoveAt (randomIndexOfIndex);
				
				// For given row index, get cells at every column in row
				// and add to swap list.
				for (int j = 0; j < board.gridWidth; ++j)
				{
					PZGameGridCell cell = PZGameBoard.Instance.GetGridCell(j, randomRowIndex);
			
					// Empty cells are left out, so only real blocks get shuffled.
					if (cell != null && cell.block != null)
					{
						cellSwapList.Add (cell);
					}
				}
			}
			
			MisaFen.Singleton<WPGame>.Instance.StartCoroutine(AbilityTriggerScript.ShuffleRowsCoroutine(state, cellSwapList, rowIndices));
		}
	}
}
