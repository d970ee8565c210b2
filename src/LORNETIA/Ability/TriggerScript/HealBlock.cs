/*
 * Starts a HealBlock recurring effect for val2 turns, with the first flag false, the second true
 * and both trailing arguments null, at base priority.
 */
using System.Collections.Generic;


namespace LORNETIA.Ability.TriggerScript
{
	public class HealBlock : RecurringEffectAbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			return (AbilityTriggerScript.BASE_PRIORITY);
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			int numberOfTurns = (int) values["val2"];
			
			ActivateRecurringEffect(values,
			                        RecurringEffectInfo.Types.HealBlock,
			                        false,
			                        numberOfTurns,
			                        true,
			                        null,
			                        null);
		}
	}
}
