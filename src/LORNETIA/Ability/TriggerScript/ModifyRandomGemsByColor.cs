/*
 * Puts a gem modifier on a number of random gems of one color, for the owner. CalcPriority always
 * passes the count through BoostController.ApplyModGemCount, using the ability form's CType as the
 * color. Trigger boosts only when IsBoostableAbility allows it, and it uses fromGemType. Both then
 * use the same modifier and bounds.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
	public class ModifyRandomGemsByColor : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			int count = (int)values["val1"];
			GemType fromGemType = (GemType)values["TriggerMinVal2"];
			GemModifier gemModifier = (GemModifier)values["TriggerMaxVal2"];
			object minVal = values["TriggerMinVal3"];
			object maxVal = values["TriggerMaxVal3"];
			bool isSecond = (bool)values["Secondly"];

			count = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(state.OwnerPlayer, count, isSecond, state.Item.Form.CType, gemModifier);

			// The color filter goes in the sixth argument, and GemModifier.None means there is no
			// source modifier to match.
			return CalcPriorityForModifyGems(state, count, gemModifier, minVal, maxVal, fromGemType, GemModifier.None);
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			int count = (int)values["val1"];
			GemType fromGemType = (GemType)values["TriggerMinVal2"];
			GemModifier gemModifier = (GemModifier)values["TriggerMaxVal2"];
			object minVal = values["TriggerMinVal3"];
			object maxVal = values["TriggerMaxVal3"];
			AbilityState state = values["AbilityState"] as AbilityState;

			ScriptTriggerType type = (ScriptTriggerType)values["TriggerType"];
			bool isSecond = (bool)values["Secondly"];
			if (IsBoostableAbility(type))
				count = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(state.OwnerPlayer, count, isSecond, fromGemType, gemModifier);

			// The count may be the boosted one. fromGemType picks which gems qualify, and
			// GemType.None fills the last color slot.
			PZGameBoard.Instance.ModifyRandomGems(state.Owner.IntValue, count, gemModifier, minVal, maxVal, state, false, fromGemType, GemType.None);
		}
	}
}
