using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using MisaFen;

namespace LORNETIA.Ability.TriggerScript
{
    public class ChooseAreaAndModify : AbilityTriggerScript
    {
        /*
            val1, val2:         area size
            TriggerMinVal3:     gem modifier
            TriggerMinVal4:     1st parameter for modifier
            TriggerMaxVal4:     2nd parameter for modifier
         */
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			PlayerState ownerState = state.OwnerPlayer;
			PlayerState targetPlayer = WPGame.Instance.GetCurrentTarget(state);

			int areaX = (values["TriggerMinVal1"].GetType() == typeof(int) && values["TriggerMaxVal1"].GetType() == typeof(int)) ? (int)values["val1"] : 1;
			int areaY = (values["TriggerMinVal2"].GetType() == typeof(int) && values["TriggerMaxVal2"].GetType() == typeof(int)) ? (int)values["val2"] : 1;
			GemModifier gemModifier = (GemModifier)values["TriggerMinVal3"];
			System.Object param0 = values["TriggerMinVal4"];
			System.Object param1 = values["TriggerMaxVal4"];
			AbilityState abilityStateThisAbility = (AbilityState)values["AbilityState"];
			bool bSecondly = (bool)values["Secondly"];

            // Apply for boost.
			areaX = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(ownerState, areaX, bSecondly, abilityStateThisAbility.Item.Form.CType, gemModifier);
			areaY = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(ownerState, areaY, bSecondly, abilityStateThisAbility.Item.Form.CType, gemModifier);
			
			int best = 0;
			PZGameBoard board = PZGameBoard.Instance;
			List<SortItem> sortList = new List<SortItem>();
			for (int y = 0; y < board.gridHeight - areaY + 1; y++)
			{
				for (int x = 0; x < board.gridWidth - areaX + 1; x++)
				{
					var backup = new PZGameBoard.SavedBlockInfo[areaX * areaY];
					// Change gem modifier and backup before.
					for (int sy = 0; sy < areaY; sy++)
					{
						for (int sx = 0; sx < areaX; sx++)
						{
							var cell = board.GetGridCell(x + sx, y + sy);
		                    if (cell != null && cell.block != null)
							{
								backup[sy * areaX + sx] = cell.block.SaveBlock();
		            			cell.block.SetGemModifier(gemModifier, param0, param1, abilityStateThisAbility, state.Owner.IntValue);
							}
						}
					}

					// Calculate modifier priority.
					int priority = 0;
					for (int sy = 0; sy < areaY; sy++)
					{
						for (int sx = 0; sx < areaX; sx++)
						{
							var cell = board.GetGridCell(x + sx, y + sy);
		                    if (cell != null && cell.block != null)
							{
								priority += CalcGemModifierPriority(ownerState, targetPlayer, cell, ownerState.pinned, ownerState.inSubmission);
							}
						}
					}

					// Restore saved blocks.
					for (int sy = 0; sy < areaY; sy++)
					{
						for (int sx = 0; sx < areaX; sx++)
						{
							var cell = board.GetGridCell(x + sx, y + sy);
		                    if (cell != null && cell.block != null)
							{
			            		cell.block.RestoreBlock(backup[sy * areaX + sx]);
							}
						}
					}

					SortItem item = new SortItem();
					item.priority = priority;
					item.param = y;
					sortList.Add(item);
				}
			}

			// Just few from the alive priorities.
			sortList.Sort(CompareSortItems);
			best = sortList.Count > 0 ? sortList[0].priority : 0;
			int numBest = 1;
			for (int i = 1; i < numBest; i++) {
				if (i >= sortList.Count)
					break;
				best += sortList[i].priority;
			}

			// Add estimated priority.
			var list = MisaFen.Singleton<PZGameBoard>.Instance.GetPossibleMatchList();
			GemMatch match = (list != null && list.Count > 0 && list[0] != null && list[0].Count > 0) ? list[0][0] : null;
			if (match != null) {
				best += match.CachedAIPriority;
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
			AbilityTriggerScript.gemModifier = (GemModifier)values["TriggerMinVal3"];
			AbilityTriggerScript.gemModifierParam1 = values["TriggerMinVal4"];
			AbilityTriggerScript.gemModifierParam2 = values["TriggerMaxVal4"];
			AbilityTriggerScript.gemModifierAbilityState = state;
            ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];
            if (IsBoostableAbility(triggerType))
            {
                bool bSecondly = (bool)values["Secondly"];
				AbilityTriggerScript.areaXSize = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(state.OwnerPlayer, AbilityTriggerScript.areaXSize, bSecondly, state.Item.Form.CType, AbilityTriggerScript.gemModifier);
				AbilityTriggerScript.areaYSize = MisaFen.Singleton<BoostController>.Instance.ApplyModGemAreaCount(state.OwnerPlayer, AbilityTriggerScript.areaYSize, bSecondly, state.Item.Form.CType, AbilityTriggerScript.gemModifier);
            }

            if (state.Owner == PlayerType.User)
            {
                MisaFen.Singleton<AbilityHelp>.Instance.Show(name, desc, 1, ChooseAreaAndModify_ConfirmedCallback, false, false, true);
            }
            else
            {
                MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(numSelections);
            }

            PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
            SelectGridCell(numSelections, ChooseAreaAndModify_SelectGridCellCallback, null, GemType.None);
        }
    }
}
