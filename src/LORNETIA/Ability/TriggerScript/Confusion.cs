/*
 * Starts a Confusion targeting effect through the base helper with its flag false, and always
 * reports base priority.
 */
using System.Collections.Generic;


namespace LORNETIA.Ability.TriggerScript
{
	public class Confusion : TargetingEffectAbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			return (AbilityTriggerScript.BASE_PRIORITY);
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			ActivateTargetingEffect(values, TargetingEffectInfo.Types.Confusion, false);
		}
	}
}
