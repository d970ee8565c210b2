/*
 * Destroys up to val1 gems that carry the modifier in TriggerMinVal2. The AI score comes from the
 * shared choose-and-destroy helper with its flag set to true, while Trigger first lets
 * BoostController raise the count for boostable trigger types and then passes count, modifier and
 * trigger type to the board.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class DestroyModifiedGems : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            int val1 = (int)values["val1"];
            GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];

            return _CalcPriorityForChooseGemsAndDestroy(abilityState.OwnerPlayer, val1, true, gemModifier);
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            int val1 = (int)values["val1"];
            GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];
            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];
            bool secondly = (bool)values["Secondly"];

            // Only boostable trigger types get the adjusted count; GemType.None is passed since
            // this targets a modifier, not a color.
            if (IsBoostableAbility(scriptTriggerType))
                val1 = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(abilityState.OwnerPlayer, val1,
                                                                                        secondly, GemType.None, gemModifier);

            PZGameBoard.Instance.DestroyModifiedGems(abilityState, val1, gemModifier, scriptTriggerType);
        }
    }
}
