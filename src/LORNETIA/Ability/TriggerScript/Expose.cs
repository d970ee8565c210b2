/*
 * Starts an Expose recurring effect whose value slot holds the amount from val2, with the turn
 * count from val3 as the final argument, at base priority.
 */
using System.Collections.Generic;


namespace LORNETIA.Ability.TriggerScript
{
	public class Expose : RecurringEffectAbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			return (AbilityTriggerScript.BASE_PRIORITY);
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			int exposeAmount = (int)values["val2"];
			int turnCount = (int)values["val3"];

			ActivateRecurringEffect(values,
			                        RecurringEffectInfo.Types.Expose,
			                        false,
			                        exposeAmount,
			                        false,
			                        null,
			                        turnCount);
		}
	}
}
