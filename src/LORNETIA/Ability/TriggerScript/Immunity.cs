/*
 * Starts an Immunity recurring effect for val2 turns, with both boolean flags true and both
 * trailing arguments null, at base priority.
 */
using System.Collections.Generic;


namespace LORNETIA.Ability.TriggerScript
{
	public class Immunity : RecurringEffectAbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			return (AbilityTriggerScript.BASE_PRIORITY);
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			int numberOfTurns = (int) values["val2"];
			
			ActivateRecurringEffect(values,
			                        RecurringEffectInfo.Types.Immunity,
			                        true,
			                        numberOfTurns,
			                        true,
			                        null,
			                        null);
		}
	}
}
