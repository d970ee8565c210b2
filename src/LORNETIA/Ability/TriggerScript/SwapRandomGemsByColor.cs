/*
 * Changes val1 random gems of one color (TriggerMinVal2) into another (TriggerMaxVal2).
 * CalcPriority always boosts the count using the form's CType. Trigger boosts using the target
 * color, and only when IsBoostableAbility allows it. Both pass the source color so only gems of
 * that color qualify.
 */
namespace LORNETIA.Ability.TriggerScript
{
	public class SwapRandomGemsByColor : AbilityTriggerScript
	{
		public override int CalcPriority(System.Collections.Generic.Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			PlayerState player = state.OwnerPlayer;
			int count = (int)values["val1"];
			GemType fromGemType = (GemType)values["TriggerMinVal2"];
			GemType toGemType = (GemType)values["TriggerMaxVal2"];
			bool isSecond = (bool)values["Secondly"];
			count = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(player, count, isSecond, state.Item.Form.CType, GemModifier.None);

			// The target color is the third argument and the source color the fourth. No modifier
			// filter is used.
			return CalcPriorityForChangeGemColor(player, count, toGemType, fromGemType, GemModifier.None);
		}

		public override void Trigger(System.Collections.Generic.Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			int count = (int)values["val1"];
			GemType fromGemType = (GemType)values["TriggerMinVal2"];
			GemType toGemType = (GemType)values["TriggerMaxVal2"];

			ScriptTriggerType type = (ScriptTriggerType)values["TriggerType"];
			bool isSecond = (bool)values["Secondly"];
			if (IsBoostableAbility(type))
				count = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(state.OwnerPlayer, count, isSecond, toGemType, GemModifier.None);

			// fromGemType in the last slot limits the swap to gems of that color. The count may
			// have been boosted above.
			PZGameBoard.Instance.SwapRandomGems(state, count, toGemType, type, fromGemType);
		}
	}
}
