/*
 * Lets the owner pick individual gems to destroy, with val1 as the count. CalcPriority boosts the
 * count and defers to the shared _CalcPriorityForChooseGemsAndDestroy with its third argument set
 * to false. Trigger boosts the count only for boostable trigger types. If at least one gem remains
 * to pick, Trigger starts selection with both a selection callback and an update callback.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseGemsAndDestroy : AbilityTriggerScript
	{
		public ChooseGemsAndDestroy()
		{

		}

		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			PlayerState ownerPlayer = abilityState.OwnerPlayer;
			int gemCount = (int)values["val1"];

			bool secondly = (bool)values["Secondly"];
			gemCount = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(ownerPlayer, gemCount, secondly, abilityState.Item.Form.CType);

			return _CalcPriorityForChooseGemsAndDestroy(ownerPlayer, gemCount, false, GemModifier.None, false, GemType.None);
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			string abilityName = (string)values["AbilityName"];
			string instructions = (string)values["Instructions"];
			// The count is stored on the instance rather than in a local, before selection begins.
			gemCount = (int)values["val1"];

			AbilityState abilityState = values["AbilityState"] as AbilityState;

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

			bool secondly = (bool)values["Secondly"];
			if (IsBoostableAbility(triggerType))
			{
				gemCount = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(abilityState.OwnerPlayer, gemCount, secondly, abilityState.Item.Form.CType);
			}

			// A count of 0 or below, such as val1 of 0, skips selection entirely and lets blocks
			// drop instead.
			if (gemCount > 0)
			{
				if (abilityState.Owner == MisaFen.PlayerType.User)
				{
					MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, gemCount, AbilityTriggerScript.ChooseGemsAndDestroy_ConfirmedCallback);
				}
				else
				{
					MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(gemCount);
				}

				PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
				SelectGridCell(gemCount, AbilityTriggerScript.ChooseGemsAndDestroy_SelectGridCellCallback, AbilityTriggerScript.ChooseGemsAndDestroy_UpdateCallback);
			}
			else
			{
				PZGame.Instance.WaitAndDropBlocks();
			}
		}
	}
}
