/*
 * Lets its owner pick one grid cell and shuffles an area there, and scores the ability for AI
 * choice from the area size alone. Trigger stores the area size in shared fields and sets up the
 * help panel for a user or the AI. It then puts the puzzle into play and starts a one-cell
 * selection whose pick goes to ChooseAreaAndShuffle_SelectGridCellCallback.
 */
using System;
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseAreaAndShuffle : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			// A dimension falls back to 1 unless both its min and max trigger values are ints. For
			// example, val1 3 and val2 2 give BASE_PRIORITY + 6.
			int val1 = ((values["TriggerMinVal1"].GetType() != typeof(int)) || (values["TriggerMaxVal1"].GetType() != typeof(int))) ? 1 : (int)values["val1"];
			int val2 = ((values["TriggerMinVal2"].GetType() != typeof(int)) || (values["TriggerMaxVal2"].GetType() != typeof(int))) ? 1 : (int)values["val2"];
			return BASE_PRIORITY + val1 * val2;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			string abilityName = (string)values["AbilityName"];
			string instructions = (string)values["Instructions"];
			areaXSize = ((values["TriggerMinVal1"].GetType() != typeof(int)) || (values["TriggerMaxVal1"].GetType() != typeof(int))) ? 1 : (int)values["val1"];
			areaYSize = ((values["TriggerMinVal2"].GetType() != typeof(int)) || (values["TriggerMaxVal2"].GetType() != typeof(int))) ? 1 : (int)values["val2"];
			int selectBlockCount = 1;
			if (abilityState.Owner == MisaFen.PlayerType.User)
			{
				MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, selectBlockCount, ChooseAreaAndShuffle_ConfirmedCallback, false, false, true);
			}
			else
			{
				MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(selectBlockCount);
			}

			PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);

			int blockCount = selectBlockCount;
			Action<PZGameGridCell> selectGridCellCallback = ChooseAreaAndShuffle_SelectGridCellCallback;
			SelectGridCell(blockCount, selectGridCellCallback, null, GemType.None);
		}
	}
}
