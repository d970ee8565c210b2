/*
 * Lets the owner pick gems to change to the gem type in TriggerMinVal2, with val1 giving the
 * count. CalcPriority boosts the count with the item's type and scores it through
 * _CalcPriorityForChooseGemsAndSwapColor. Trigger stores the count and target type on the instance
 * and, for boostable triggers, boosts with the target type instead. It then prompts the user or
 * prepares the AI and starts selection, or drops blocks when the count is not positive.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseGemsAndSwapColor : AbilityTriggerScript
	{
		public ChooseGemsAndSwapColor()
		{

		}

		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			PlayerState ownerPlayer = abilityState.OwnerPlayer;
			int gemCount = (int)values["val1"];

			bool secondly = (bool)values["Secondly"];
			gemCount = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(ownerPlayer, gemCount, secondly, abilityState.Item.Form.CType);

			return _CalcPriorityForChooseGemsAndSwapColor(ownerPlayer, gemCount, (GemType)values["TriggerMinVal2"], false, GemType.None);
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			string abilityName = (string)values["AbilityName"];
			string instructions = (string)values["Instructions"];
			gemCount = (int)values["val1"];
			// The target type is kept on the instance, like gemCount, before selection starts.
			gemType = (GemType)values["TriggerMinVal2"];

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

			bool secondly = (bool)values["Secondly"];
			if (IsBoostableAbility(triggerType))
			{
				gemCount = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(abilityState.OwnerPlayer, gemCount, secondly, gemType);
			}

			// With val1 of 0 the prompt is skipped and blocks drop instead.
			if (gemCount > 0)
			{
				if (abilityState.Owner == MisaFen.PlayerType.User)
				{
					MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, gemCount, AbilityTriggerScript.ChooseGemsAndSwapColor_ConfirmedCallback);
				}
				else
				{
					MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(gemCount);
				}

				PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
				SelectGridCell(gemCount, AbilityTriggerScript.ChooseGemsAndSwapColor_SelectGridCellCallback);
			}
			else
			{
				PZGame.Instance.WaitAndDropBlocks();
			}
		}
	}
}
