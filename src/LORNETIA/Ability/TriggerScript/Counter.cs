/*
 * Starts a Counter recurring effect with its flag true, at base priority. It passes -1 in the
 * value slot named isPercentValue and the turn count from val2 as the final argument.
 */
using System.Collections.Generic;


namespace LORNETIA.Ability.TriggerScript
{
	public class Counter : RecurringEffectAbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			return (AbilityTriggerScript.BASE_PRIORITY);
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			const int isPercentValue = -1;
			int turnCount = (int)values["val2"];

			ActivateRecurringEffect(values,
			                        RecurringEffectInfo.Types.Counter,
			                        true,
			                        isPercentValue,
			                        false,
			                        null,
			                        turnCount);
		}
	}
}
