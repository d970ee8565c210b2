/*
 * Lets its owner pick up to a set number of gems of one color to destroy, and scores the ability
 * for AI choice. CalcPriority boosts the count and hands scoring to
 * _CalcPriorityForChooseGemsAndDestroy along with the color. Trigger stores count and color in
 * shared fields and boosts only for boostable trigger types. It then either starts a selection of
 * gemCount cells with select and update callbacks, or goes straight to dropping blocks.
 */
using System;
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseGemsByColorAndDestroy : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			PlayerState playerState = abilityState.OwnerPlayer;

			int val1 = (int)values["val1"];
			bool secondly = (bool)values["Secondly"];
			val1 = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(playerState, val1, secondly, abilityState.Item.Form.CType, GemModifier.None);

			return _CalcPriorityForChooseGemsAndDestroy(playerState, val1, false, GemModifier.None, true, (GemType)values["TriggerMinVal2"]);
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			string abilityName = (string)values["AbilityName"];
			string instructions = (string)values["Instructions"];
			gemCount = (int)values["val1"];
			gemType = (GemType)values["TriggerMinVal2"];

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];
			if (IsBoostableAbility(triggerType))
			{
				bool secondly = (bool)values["Secondly"];
				gemCount = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(abilityState.OwnerPlayer, gemCount, secondly, abilityState.Item.Form.CType, GemModifier.None);
			}
			
			// Selection opens only when at least one gem is to be chosen and the board holds a
			// block of that color. Otherwise WaitAndDropBlocks moves play on and no selection is
			// opened.
			if ((gemCount > 0) && (PZGameBoard.Instance.GetBlockCount(gemType, PZGameBlock.BlockColorMatchType.MatchAll, true, -1) > 0))
			{
				if (abilityState.Owner == MisaFen.PlayerType.User)
				{
					MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, gemCount, ChooseGemsByColorAndDestroy_ConfirmedCallback, false, false, false);
				}
				else
				{
					MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(gemCount);
				}

				PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);

				int blockCount = gemCount;
				Action<PZGameGridCell> selectGridCellCallback = ChooseGemsByColorAndDestroy_SelectGridCellCallback;
				Action selectGridCellUpdateCallback = ChooseGemsByColorAndDestroy_UpdateCallback;
				SelectGridCell(blockCount, selectGridCellCallback, selectGridCellUpdateCallback, gemType);
			}
			else
			{
				PZGame.Instance.WaitAndDropBlocks();
			}
		}
	}
}
