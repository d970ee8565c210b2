/*
 * Recolors gems that carry a given modifier. TriggerMinVal2 is the modifier and TriggerMaxVal2 the
 * new color. CalcPriority scores the whole board with count -1. Trigger may instead use a boosted
 * val1 count and passes it to PZGameBoard.SwapModifiedGemColor.
 */
namespace LORNETIA.Ability.TriggerScript
{
	public class SwapModifiedGemColor : AbilityTriggerScript
	{
		public override int CalcPriority(System.Collections.Generic.Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			PlayerState player = state.OwnerPlayer;
			GemModifier fromGemModifier = (GemModifier)values["TriggerMinVal2"];
			GemType toGemType = (GemType)values["TriggerMaxVal2"];

			return CalcPriorityForChangeGemColor(player, -1, toGemType, GemType.None, fromGemModifier);
		}

		public override void Trigger(System.Collections.Generic.Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			// The count stays -1 unless TriggerMinVal1 and TriggerMaxVal1 are both boxed ints.
			// Only then is val1 read and possibly boosted.
			int count = -1;
			if (values["TriggerMinVal1"].GetType() == typeof(int) &&
				values["TriggerMaxVal1"].GetType() == typeof(int))
			{
				GemType gemType = (GemType)values["TriggerMaxVal2"];
				count = (int)values["val1"];
				ScriptTriggerType type = (ScriptTriggerType)values["TriggerType"];
				bool isSecond = (bool)values["Secondly"];
				if (IsBoostableAbility(type))
					count = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(state.OwnerPlayer, count, isSecond, gemType, GemModifier.None);
			}
			// The modifier and color are read straight from the dictionary again, so they match
			// CalcPriority's inputs.
			PZGameBoard.Instance.SwapModifiedGemColor(state, (GemModifier)values["TriggerMinVal2"], (GemType)values["TriggerMaxVal2"], count);
		}
	}
}
