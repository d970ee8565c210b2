/*
 * Delegates to the shared colour-based damage change with the All damage category, and always
 * reports base priority.
 */
using System.Collections.Generic;


namespace LORNETIA.Ability.TriggerScript
{
	public class ChangeAllDamageByColor : ChangeDamageTypeByColorAbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			return (AbilityTriggerScript.BASE_PRIORITY);
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			ChangeDamageTypeByColor(values, DamageBoostInfo.DamageType.All);
		}
	}
}
