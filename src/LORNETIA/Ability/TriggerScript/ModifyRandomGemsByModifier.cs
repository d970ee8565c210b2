/*
 * Changes a number of random gems from one modifier to another, for the owner. CalcPriority always
 * boosts the count with the form's CType and fromGemModifier. It then scores with fromGemModifier
 * in the modifier argument and toGemModifier last. Trigger boosts only for boostable trigger
 * types, and it uses GemType.None and toGemModifier. It then hands the count, the target modifier
 * and the source modifier to PZGameBoard.ModifyRandomGems.
 */
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class ModifyRandomGemsByModifier : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			int count = (int)values["val1"];
			GemModifier fromGemModifier = (GemModifier)values["TriggerMinVal2"];
			GemModifier toGemModifier = (GemModifier)values["TriggerMaxVal2"];
			object minVal = values["TriggerMinVal3"];
			object maxVal = values["TriggerMaxVal3"];
			AbilityState state = values["AbilityState"] as AbilityState;
			bool isSecond = (bool)values["Secondly"];

			// This boost is applied whatever the trigger type. Trigger, by contrast, checks
			// IsBoostableAbility first.
			count = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(state.OwnerPlayer, count, isSecond, state.Item.Form.CType, fromGemModifier);

			return CalcPriorityForModifyGems(state, count, fromGemModifier, minVal, maxVal, GemType.None, toGemModifier);
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			int count = (int)values["val1"];
			GemModifier fromGemModifier = (GemModifier)values["TriggerMinVal2"];
			GemModifier toGemModifier = (GemModifier)values["TriggerMaxVal2"];
			object minVal = values["TriggerMinVal3"];
			object maxVal = values["TriggerMaxVal3"];
			AbilityState state = values["AbilityState"] as AbilityState;

			ScriptTriggerType type = (ScriptTriggerType)values["TriggerType"];
			bool isSecond = (bool)values["Secondly"];
			if (IsBoostableAbility(type))
				count = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(state.OwnerPlayer, count, isSecond, GemType.None, toGemModifier);

			// The last argument, fromGemModifier, limits the change to gems that already carry
			// that modifier.
			PZGameBoard.Instance.ModifyRandomGems(state.Owner.IntValue, count, toGemModifier, minVal, maxVal, state, fromGemModifier);
		}
	}
}
