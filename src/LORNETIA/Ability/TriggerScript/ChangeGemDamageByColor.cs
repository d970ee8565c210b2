/*
 * Applies the colour-based damage change to the Gem damage category. Its priority is the damage
 * gain a boost would give, scaled across the matching blocks on the board.
 */
using System.Collections.Generic;


namespace LORNETIA.Ability.TriggerScript
{
	public class ChangeGemDamageByColor : ChangeDamageTypeByColorAbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
            PlayerState playerState = state.OwnerPlayer;

			int luck = (int)values["val1"];
			int boost = (int)values["val2"];
			int gemCount = (int)values["val3"];
			GemType gemType = (GemType) values["TriggerMinVal4"];

			// With no blocks of the colour the priority is 0, so the ability is not favoured when
			// nothing would benefit.
			int blockCount = PZGameBoard.Instance.GetBlockCount(gemType, PZGameBlock.BlockColorMatchType.MatchAll, true, -1);
            float currentDamage = PZGameBlock.CalculateDamage(playerState, gemType, 1, 0, GemModifier.None, (CalculatedNumberComposite)null);
            float boostedDamage = PZGameBlock.CalculateDamage(playerState, gemType, 1, boost, GemModifier.None, (CalculatedNumberComposite)null);
			
			// Example: current 10, boosted 12, gemCount 3, blockCount 5 and luck 2 give
			// BASE_PRIORITY + (2 * 3 * 5 * 2) = BASE_PRIORITY + 60. Truncation to int happens only
			// after the whole product.
			return (blockCount <= 0 ? 0 : AbilityTriggerScript.BASE_PRIORITY + (int)((boostedDamage - currentDamage) * gemCount * blockCount * luck));
		}

        public override void Trigger(Dictionary<string, object> values)
		{
			ChangeDamageTypeByColor(values, DamageBoostInfo.DamageType.Gem);
		}
	}
}
