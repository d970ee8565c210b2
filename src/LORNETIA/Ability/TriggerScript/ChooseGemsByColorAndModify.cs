/*
 * Lets its owner pick a number of gems of one color and applies a gem modifier to them, and scores
 * the ability for AI choice. CalcPriority boosts the count by the modifier and hands scoring to
 * _CalcPriorityForChooseGemsAndModify with the modifier, its two raw parameters and the color.
 * Trigger copies count, color, modifier, parameters and owning ability state into shared fields.
 * It then either starts a gemCount selection or drops blocks at once.
 */
using System;
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseGemsByColorAndModify : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			int val1 = (int)values["val1"];
			GemModifier gemModifier = (GemModifier)values["TriggerMaxVal2"];
			bool secondly = (bool) values["Secondly"];
			val1 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(abilityState.OwnerPlayer, val1, secondly, abilityState.Item.Form.CType, gemModifier);

			return _CalcPriorityForChooseGemsAndModify(abilityState, val1, gemModifier, values["TriggerMinVal3"], values["TriggerMaxVal3"], true, (GemType)values["TriggerMinVal2"]);
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			string abilityName = (string)values["AbilityName"];
			string instructions = (string)values["Instructions"];
			gemCount = (int)values["val1"];
			gemType = (GemType)values["TriggerMinVal2"];
			gemModifier = (GemModifier)values["TriggerMaxVal2"];
			// The two modifier parameters are kept as the raw objects from the values map, with no
			// cast.
			gemModifierParam1 = values["TriggerMinVal3"];
			gemModifierParam2 = values["TriggerMaxVal3"];
			gemModifierAbilityState = abilityState;

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];
			bool secondly = (bool) values["Secondly"];
			if (IsBoostableAbility(triggerType))
			{
				gemCount = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(abilityState.OwnerPlayer, gemCount, secondly, GemType.None, gemModifier);
			}

			// A selection opens only when gemCount is above zero and at least one block of gemType
			// is on the board. A boost that brings the count to zero falls through to
			// WaitAndDropBlocks.
			if ((gemCount > 0) && (PZGameBoard.Instance.GetBlockCount(gemType, PZGameBlock.BlockColorMatchType.MatchAll, true, -1) > 0))
			{
				if (abilityState.Owner == MisaFen.PlayerType.User)
				{
					MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, gemCount, ChooseGemsByColorAndModify_ConfirmedCallback, false, false, false);
				}
				else
				{
					MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(gemCount);
				}

				PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);

				int blockCount = gemCount;
				Action<PZGameGridCell> selectGridCellCallback = ChooseGemsByColorAndModify_SelectGridCellCallback;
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
