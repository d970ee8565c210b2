/*
 * Turns val1 random gems into the color in TriggerMinVal2, taken from any color. CalcPriority
 * always boosts the count with the form's CType before scoring. Trigger boosts with the target
 * color, and only for boostable trigger types. It then calls PZGameBoard.SwapRandomGems.
 */
namespace LORNETIA.Ability.TriggerScript
{
	public class SwapRandomGems : AbilityTriggerScript
	{
		public override int CalcPriority(System.Collections.Generic.Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			PlayerState player = state.OwnerPlayer;
			int count = (int)values["val1"];
			GemType gemType = (GemType)values["TriggerMinVal2"];
			bool isSecond = (bool)values["Secondly"];
			count = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(player, count, isSecond, state.Item.Form.CType, GemModifier.None);

			// GemType.None as the source color means gems of any color count.
			return CalcPriorityForChangeGemColor(player, count, gemType, GemType.None, GemModifier.None);
		}

		public override void Trigger(System.Collections.Generic.Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			int count = (int)values["val1"];
			GemType gemType = (GemType)values["TriggerMinVal2"];

			ScriptTriggerType type = (ScriptTriggerType)values["TriggerType"];
			bool isSecond = (bool)values["Secondly"];
			if (IsBoostableAbility(type))
				count = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(state.OwnerPlayer, count, isSecond, gemType, GemModifier.None);

			// The last argument, GemType.None, leaves the source color open. SwapRandomGemsByColor
			// passes a color there instead.
			PZGameBoard.Instance.SwapRandomGems(state, count, gemType, type, GemType.None);
		}
	}
}
