/*
 * Has the owner choose rows to shuffle. A human sees the help panel with its second flag set, and
 * an AI owner gets the count. The game then returns to play, and grid-cell selection hands each
 * pick to the shuffle-row callback.
 */
using UnityEngine;
using System.Collections.Generic;


namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseShuffleRow : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			int rows = (int) values["val1"];
			
			// Priority grows with the cells affected: a board 7 wide with val1 = 2 adds 14 to the
			// base.
			return (AbilityTriggerScript.BASE_PRIORITY + (PZGameBoard.Instance.gridWidth * rows));
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			string name = (string) values["AbilityName"];
			string instructions = (string) values["Instructions"];
			// val1 is used only when both trigger bounds are boxed ints; otherwise exactly one row
			// is chosen.
			int rows = (values["TriggerMinVal1"].GetType() == typeof(int)
			            && values["TriggerMaxVal1"].GetType() == typeof(int)
			            ? (int)values["val1"] : 1);
			
			if (state.Owner == MisaFen.PlayerType.User)
			{
				MisaFen.Singleton<AbilityHelp>.Instance.Show(name, instructions, rows, ChooseShuffleRow_ConfirmedCallback, false, true, false);
			}
			else
			{
				MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(rows);
			}
			
			PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
			SelectGridCell(rows, ChooseShuffleRow_SelectGridCellCallback, null, GemType.None);
		}
	}
}
