/*
 * Lets the owner pick up to val1 gems of the colour in TriggerMinVal2 to swap to TriggerMaxVal2. A
 * human owner sees the ability help panel with a confirm callback, and an AI owner has it set up
 * with the count. The puzzle then returns to play while grid-cell selection runs through the given
 * callbacks. If the count is zero or the board has no blocks of that colour, blocks are simply
 * dropped instead.
 */
using UnityEngine;
using System.Collections.Generic;


namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseGemsByColorAndSwapColor : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState state = (AbilityState) values["AbilityState"];
			PlayerState playerState = state.OwnerPlayer;
			int gemCount = (int) values["val1"];
			bool secondly = (bool) values["Secondly"];

            // Boost modifiers adjust the count before it is rated; here they are keyed on the item
            // form's CType.
            gemCount = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(playerState, gemCount, secondly, state.Item.Form.CType, GemModifier.None);

            GemType gemType = (GemType) values["TriggerMinVal2"];
			GemType gemType2 = (GemType) values["TriggerMaxVal2"];

		    bool throughBlockWall = true;
		    return _CalcPriorityForChooseGemsAndSwapColor(playerState, gemCount, gemType, throughBlockWall, gemType2);
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState state = (AbilityState) values["AbilityState"];
			string name = (string) values["AbilityName"];
			string instructions = (string) values["Instructions"];
			// These are assigned to inherited fields rather than locals, so the values outlive
			// this call while cell selection is pending.
			gemCount = (int) values["val1"];
            gemType = (GemType)values["TriggerMinVal2"];
            gemType2 = (GemType)values["TriggerMaxVal2"];
			ScriptTriggerType triggerType = (ScriptTriggerType) values["TriggerType"];
			bool secondly = (bool) values["Secondly"];
			
			// Only boostable trigger types have the count modified, and here the boost is keyed on
			// gemType2.
			if (IsBoostableAbility(triggerType))
			{
                gemCount = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(state.OwnerPlayer, gemCount, secondly, gemType2, GemModifier.None);
			}
			
			// Either check failing skips selection: a zero count, or a board with no blocks of the
			// chosen colour.
			if (gemCount > 0 && PZGameBoard.Instance.GetBlockCount(gemType, PZGameBlock.BlockColorMatchType.MatchAll, true, -1) > 0)
			{
				if (state.Owner == MisaFen.PlayerType.User)
				{
					MisaFen.Singleton<AbilityHelp>.Instance.Show(name, instructions, gemCount, ChooseGemsByColorAndSwapColor_ConfirmedCallback, false, false, false);
				}
				else
				{
					MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(gemCount);
				}
				
				PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
				SelectGridCell(gemCount, ChooseGemsByColorAndSwapColor_SelectGridCellCallback, ChooseGemsByColorAndDestroy_UpdateCallback, gemType);
			}
			else
			{
				PZGame.Instance.WaitAndDropBlocks();	
			}
		}
	}
}
