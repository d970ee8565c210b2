/*
 * When a gem match holds at least val1 gems of the colour in TriggerMinVal2, this applies the
 * TriggerMaxVal2 modifier to one random board gem. It passes the owner's index and the
 * TriggerMinVal3/TriggerMaxVal3 value range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace LORNETIA.Ability.TriggerScript
{
	public class AddModifierOnMatch : AbilityTriggerScript
	{
		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			int number = (int) values["val1"];
			GemType gemType = (GemType) values["TriggerMinVal2"];
			GemModifier modifier = (GemModifier) values["TriggerMaxVal2"];
			object minValue = (object)values["TriggerMinVal3"];
			object maxValue = (object)values["TriggerMaxVal3"];
		    AbilityState abilityState = values["AbilityState"] as AbilityState;
		    GemMatch gemMatch = (GemMatch) values["GemMatch"];

			// The count only includes gems whose modifier is None.
			int count = gemMatch.GetGemCount(gemType, GemModifier.None, -1);

			// Example: with val1 = 4, a match of five gems of that colour gives 5 >= 4, so one gem
			// is modified; a match of three does nothing.
			if (count >= number)
			{
                int quantity = 1;
                PZGameBoard.Instance.ModifyRandomGems(state.Owner.IntValue, quantity, modifier, minValue, maxValue, abilityState, true, GemType.None, GemType.None, true, (Action)null);
			}
		}
		
		public override int CalcPriority(Dictionary<string, object> values)
		{
			return (AbilityTriggerScript.BASE_PRIORITY);
		}
	}
}
