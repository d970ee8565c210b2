/*
 * Lets the owner pick gems to receive the modifier in TriggerMinVal2, with TriggerMinVal3 and
 * TriggerMaxVal3 as its parameters and val1 as the count. CalcPriority passes the raw val1
 * straight to _CalcPriorityForChooseGemsAndModify without a boost. Trigger stores the count and
 * modifier settings on the instance and boosts the count for boostable triggers. It then either
 * starts gem selection or, when nothing is left to pick, drops blocks.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseGemsAndModify : AbilityTriggerScript
	{
		public ChooseGemsAndModify()
		{

		}

		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			return _CalcPriorityForChooseGemsAndModify(abilityState, (int)values["val1"], (GemModifier)values["TriggerMinVal2"], values["TriggerMinVal3"], values["TriggerMaxVal3"], false, GemType.None);
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			string abilityName = (string)values["AbilityName"];
			string instructions = (string)values["Instructions"];
			gemCount = (int)values["val1"];
			gemModifier = (GemModifier)values["TriggerMinVal2"];
			gemModifierParam1 = values["TriggerMinVal3"];
			gemModifierParam2 = values["TriggerMaxVal3"];
			gemModifierAbilityState = abilityState;

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

			bool secondly = (bool)values["Secondly"];
			if (IsBoostableAbility(triggerType))
			{
				// This boost gets GemType.None rather than the item's type, together with the
				// modifier.
				gemCount = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(abilityState.OwnerPlayer, gemCount, secondly, GemType.None, gemModifier);
			}

			// A zero or negative count skips the prompt.
			if (gemCount > 0)
			{
				if (abilityState.Owner == MisaFen.PlayerType.User)
				{
					MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, gemCount, AbilityTriggerScript.ChooseGemsAndModify_ConfirmedCallback);
				}
				else
				{
					MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(gemCount);
				}

				PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
				SelectGridCell(gemCount, AbilityTriggerScript.ChooseGemsAndModify_SelectGridCellCallback);
			}
			else
			{
				PZGame.Instance.WaitAndDropBlocks();
			}
		}
	}
}
