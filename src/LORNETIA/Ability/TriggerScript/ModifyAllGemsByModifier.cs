/*
 * Converts board gems that carry one gem modifier into another modifier for the ability's owner.
 * Both methods read the same dictionary keys: TriggerMinVal1 is the source modifier,
 * TriggerMinVal2 the target modifier, and TriggerMinVal3/TriggerMaxVal3 the bounds. CalcPriority
 * hands scoring to the shared CalcPriorityForModifyGems helper. Trigger performs the change
 * through PZGameBoard.ModifyAllGemsByModifier.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class ModifyAllGemsByModifier : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			GemModifier fromGemModifier = (GemModifier)values["TriggerMinVal1"];
			GemModifier toGemModifier = (GemModifier)values["TriggerMinVal2"];
			object minVal = values["TriggerMinVal3"];
			object maxVal = values["TriggerMaxVal3"];
			AbilityState state = values["AbilityState"] as AbilityState;

			// Passes -1 as the count and GemType.None as the color, so the estimate is not limited
			// by count or color. The source modifier goes in the last argument.
			return CalcPriorityForModifyGems(state, -1, toGemModifier, minVal, maxVal, GemType.None, fromGemModifier);
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			GemModifier fromGemModifier = (GemModifier)values["TriggerMinVal1"];
			GemModifier toGemModifier = (GemModifier)values["TriggerMinVal2"];
			object minVal = values["TriggerMinVal3"];
			object maxVal = values["TriggerMaxVal3"];
			AbilityState state = values["AbilityState"] as AbilityState;

			PZGameBoard.Instance.ModifyAllGemsByModifier(state.Owner.IntValue, fromGemModifier, toGemModifier, minVal, maxVal, state);
		}
	}
}
