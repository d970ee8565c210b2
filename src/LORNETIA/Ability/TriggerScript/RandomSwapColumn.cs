using UnityEngine;
using System.Collections.Generic;
using System;


namespace LORNETIA.Ability.TriggerScript
{
	/// <summary>
	/// Swaps blocks between randomly chosen distinct columns.
	/// </summary>
	public class RandomSwapColumn : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			int columns = (int) values["val1"];
			
			// The score counts the cells affected. For example, height 7 and 2 columns give
			// BASE_PRIORITY + 14.
			return (AbilityTriggerScript.BASE_PRIORITY + (PZGameBoard.Instance.gridHeight * columns));
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			int columns = (int) values["val1"];
			
			List<PZGameGridCell> cellSwapList = new List<PZGameGridCell>();
			List<int> columnIndices = new List<int>();
			List<int> indexList = new List<int> ();

			PZGameBoard board = PZGameBoard.Instance;
			
			// Fill list of all column indices to pick from
			for (int i = 0; i < board.gridWidth; ++i)
			{
				indexList.Add (i);
			}

			// Randomly pick all columns to swap.
			for (int i = 0; i < columns && indexList.Count > 0; ++i)
			{
				int randomIndexOfIndex = LORNETIARandom.GetRandomIndex (indexList.Count);
				int randomColumnIndex = indexList[randomIndexOfIndex];

				columnIndices.Add (randomColumnIndex);			
				indexList.RemoveAt (randomIndexOfIndex);
				
				// For given column index, get cells at every row in column
				// and add to swap list.
				for (int j = 0; j < board.gridHeight; ++j)
				{
					PZGameGridCell cell = PZGameBoard.Instance.GetGridCell(randomColumnIndex, j);
			
					// Only cells that hold a block take part in the swap.
					if (cell != null && cell.block != null)
					{
						cellSwapList.Add (cell);
					}
				}
			}
			
			MisaFen.Singleton<WPGame>.Instance.StartCoroutine(AbilityTriggerScript.SwapColumnsCoroutine(state, cellSwapList, columnIndices));
		}
	}
}
