/*
 * Has the owner choose columns to shuffle. A human sees the help panel with its first flag set,
 * and an AI owner gets the count. The game then returns to play, and grid-cell selection hands
 * each pick to the shuffle-column callback.
 */
using UnityEngine;
using System.Collections.Generic;


namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseShuffleColumn : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			int columns = (int) values["val1"];
			
			// Priority grows with the cells affected: a board 8 high with val1 = 2 adds 16 to the
			// base.
			return (AbilityTriggerScript.BASE_PRIORITY + (PZGameBoard.Instance.gridHeight * columns));
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			string name = (string) values["AbilityName"];
			string instructions = (string) values["Instructions"];
			// val1 is used only when both trigger bounds are boxed ints; otherwise exactly one
			// column is chosen.
			int columns = (values["TriggerMinVal1"].GetType() == typeof(int)
			            && values["TriggerMaxVal1"].GetType() == typeof(int)
			            ? (int)values["val1"] : 1);
			
			if (state.Owner == MisaFen.PlayerType.User)
			{
				MisaFen.Singleton<AbilityHelp>.Instance.Show(name, instructions, columns, ChooseShuffleColumn_ConfirmedCallback, true, false, false);
			}
			else
			{
				MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(columns);
			}
			
			PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
			SelectGridCell(columns, ChooseShuffleColumn_SelectGridCellCallback, null, GemType.None);
		}
	}
}
