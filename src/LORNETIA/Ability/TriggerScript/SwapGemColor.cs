/*
 * Changes every gem of one color into another for the ability's owner. CalcPriority scores with
 * CalcPriorityForChangeGemColor. Trigger hands the change and the trigger type to
 * PZGameBoard.SwapGemColor.
 */
namespace LORNETIA.Ability.TriggerScript
{
	public class SwapGemColor : AbilityTriggerScript
	{
		public override int CalcPriority(System.Collections.Generic.Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			PlayerState player = state.OwnerPlayer;
			GemType fromGemType = (GemType)values["TriggerMinVal1"];
			GemType toGemType = (GemType)values["TriggerMinVal2"];

			// A count of -1 scores the whole board. fromGemType goes in the fourth argument as the
			// source color, and GemModifier.None means no modifier filter.
			return CalcPriorityForChangeGemColor(player, -1, toGemType, fromGemType, GemModifier.None);
		}

		public override void Trigger(System.Collections.Generic.Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			GemType fromGemType = (GemType)values["TriggerMinVal1"];
			GemType toGemType = (GemType)values["TriggerMinVal2"];

			ScriptTriggerType type = (ScriptTriggerType)values["TriggerType"];

			// The trigger type is passed on, and no boost is applied here.
			PZGameBoard.Instance.SwapGemColor(state, fromGemType, toGemType, type);
		}
	}
}
