using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using MisaFen;

namespace LORNETIA.Ability.TriggerScript
{
    public class ChooseAreaAndDestroy : AbilityTriggerScript
    {
        /*
            val1, val2:     area size
         */
		public override int CalcPriority(Dictionary<string, object> values)
		{

			AbilityState state = values["AbilityState"] as AbilityState;
			PlayerState ownerState = state.OwnerPlayer;

			int areaX = (values["TriggerMinVal1"].GetType() == typeof(int) && values["TriggerMaxVal1"].GetType() == typeof(int)) ? (int)values["val1"] : 1;
			int areaY = (values["TriggerMinVal2"].GetType() == typeof(int) && values["TriggerMaxVal2"].GetType() == typeof(int)) ? (int)values["val2"] : 1;
			bool bSecondly = (bool)values["Secondly"];

            // Apply for boost.
			areaX = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(ownerState, areaX, bSecondly, state.Item.Form.CType, GemModifier.None);
			areaY = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(ownerState, areaY, bSecondly, state.Item.Form.CType, GemModifier.None);
			
			PZGameBoard board = PZGameBoard.Instance;
			List<SortItem> sortList = new List<SortItem>();
			for (int y = 0; y < board.gridHeight - areaY + 1; y++)
			{
				for (int x = 0; x < board.gridWidth - areaX + 1; x++)
				{
					GemMatch match = new GemMatch(false);
					List<PZGameBlock> gems = new List<PZGameBlock>();
					for (int sy = 0; sy < areaY; sy++)
					{
						for (int sx = 0; sx < areaX; sx++)
						{
							var cell = board.GetGridCell(x + sx, y + sy);
		                    if (cell != null && cell.block != null)
							{
								match.Add(cell);
							}
						}
					}

					match.CacheAIPriority(false, ownerState.GetAILookaheadLevel(), ownerState.pinned, ownerState.inSubmission, gems);

					SortItem item = new SortItem();
					item.priority = match.CachedAIPriority;
					item.param = y;
					sortList.Add(item);
				}
			}

			// Just few from the alive priorities.
			sortList.Sort(CompareSortItems);
			int best = 0;
			int min = Mathf.Min(1, sortList.Count);
			for (int i = 0; i < min; i++) {
				if (i >= sortList.Count)
					break;
				best += sortList[i].priority;
			}

			return best;
		}
        
        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState state = values["AbilityState"] as AbilityState;
            string name = (string)values["AbilityName"];
            string desc = (string)values["Instructions"];

			AbilityTriggerScript.areaXSize = (values["TriggerMinVal1"].GetType() == typeof(int) && values["TriggerMaxVal1"].GetType() == typeof(int)) ? (int)values["val1"] : 1;
			AbilityTriggerScript.areaYSize = (values["TriggerMinVal2"].GetType() == typeof(int) && values["TriggerMaxVal2"].GetType() == typeof(int)) ? (int)values["val2"] : 1;
            int numSelections = 1;
            ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];
            if (IsBoostableAbility(triggerType))
            {
                bool bSecondly = (bool)values["Secondly"];
				AbilityTriggerScript.areaXSize = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemAreaCount(state.OwnerPlayer, AbilityTriggerScript.areaXSize, bSecondly, state.Item.Form.CType, GemModifier.None);
				AbilityTriggerScript.areaYSize = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemAreaCount(state.OwnerPlayer, AbilityTriggerScript.areaYSize, bSecondly, state.Item.Form.CType, GemModifier.None);
            }

            if (state.Owner == PlayerType.User)
            {
                MisaFen.Singleton<AbilityHelp>.Instance.Show(name, desc, 1, ChooseAreaAndDestroy_ConfirmedCallback, false, false, true);
            }
            else
            {
                MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(numSelections);
            }

            PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
            SelectGridCell(numSelections, ChooseAreaAndDestroy_SelectGridCellCallback, null, GemType.None);
        }
    }
}
