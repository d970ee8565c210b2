/*
 * Destroys a number of random gems of the color in TriggerMinVal2. CalcPriority boosts the count
 * and scores it with the shared destroy-gems helper for that color; Trigger boosts it only for
 * boostable trigger types and then asks the board to destroy that many random gems of the color.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class DestroyNumColorGems : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;

            PlayerState owner = abilityState.OwnerPlayer;

            int val1 = (int)values["val1"];
            GemType gemType = (GemType)values["TriggerMinVal2"];
            bool secondly   = (bool)values["Secondly"];
            // The AI estimate always applies the boost, passing the item's form CType rather than
            // the gem color that Trigger passes.
            val1 = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(owner, val1, secondly,
                                                                                    abilityState.Item.Form.CType, GemModifier.None);
            return CalcPriorityForDestroyGems(owner, val1, gemType);
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState abilityState             = values["AbilityState"] as AbilityState;
            int val1                              = (int)values["val1"];
            GemType gemType                       = (GemType)values["TriggerMinVal2"];
            ScriptTriggerType scriptTriggerType   = (ScriptTriggerType)values["TriggerType"];
            bool secondly = (bool)values["Secondly"];

            // val1 stays as configured for trigger types that are not boostable.
            if (IsBoostableAbility(scriptTriggerType))
                val1 = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(abilityState.OwnerPlayer, val1, secondly, gemType, GemModifier.None);

            PZGameBoard.Instance.DestroyRandomGems(abilityState, val1, scriptTriggerType, gemType);
        }
    }
}
