/*
 * Lets the owner pick gems to destroy, with val1 giving the count. It works like plain gem
 * destruction, except that scoring passes true as the shared helper's third argument and Trigger
 * needs the board to report modified gems. Both paths boost the count with ApplyDestroyGemCount,
 * Trigger only for boostable trigger types.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
	public class ChooseModifiedGemAndDestroy : AbilityTriggerScript
	{
		public ChooseModifiedGemAndDestroy()
		{

		}

		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			PlayerState ownerPlayer = abilityState.OwnerPlayer;
			int gemCount = (int)values["val1"];

			bool secondly = (bool)values["Secondly"];
			gemCount = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(ownerPlayer, gemCount, secondly, abilityState.Item.Form.CType);

			return _CalcPriorityForChooseGemsAndDestroy(ownerPlayer, gemCount, true, GemModifier.None, false, GemType.None);
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			string abilityName = (string)values["AbilityName"];
			string instructions = (string)values["Instructions"];
			// The count is stored on the instance before selection begins.
			gemCount = (int)values["val1"];

			AbilityState abilityState = values["AbilityState"] as AbilityState;

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

			bool secondly = (bool)values["Secondly"];
			if (IsBoostableAbility(triggerType))
			{
				gemCount = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(abilityState.OwnerPlayer, gemCount, secondly, abilityState.Item.Form.CType);
			}

			// Selection starts only when the count is positive and GetModifiedGemCount with these
			// arguments is above zero. If either is 0, for example when val1 is 0, blocks drop
			// instead and no prompt appears.
			if (gemCount > 0 && PZGameBoard.Instance.GetModifiedGemCount(GemModifier.None, -1) > 0)
			{
				if (abilityState.Owner == MisaFen.PlayerType.User)
				{
					MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, gemCount, AbilityTriggerScript.ChooseModifiedGemAndDestroy_ConfirmedCallback);
				}
				else
				{
					MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(gemCount);
				}

				PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play, true);
				SelectGridCell(gemCount, AbilityTriggerScript.ChooseModifiedGemAndDestroy_SelectGridCellCallback);
			}
			else
			{
				PZGame.Instance.WaitAndDropBlocks();
			}
		}
	}
}
