/*
 * Puts a modifier on val1 randomly chosen gems. CalcPriority always boosts the count, passing the
 * item's form CType, and scores it with the shared modify-gems helper along with the modifier and
 * its parameters; Trigger boosts with GemType.None only for boostable trigger types and then hands
 * count, modifier, parameters and owner ID to the board.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class ModifyRandomGems : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            int val1 = (int)values["val1"];
            GemModifier modifier  = (GemModifier)values["TriggerMinVal2"];
            object param1 = values["TriggerMinVal3"];
            object param2 = values["TriggerMaxVal3"];
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            bool secondly          = (bool)values["Secondly"];

            // The estimate's boost is unconditional, so for unboostable trigger types it may count
            // a different number of gems than Trigger modifies.
            val1 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(abilityState.OwnerPlayer, val1, secondly,
                                                                                abilityState.Item.Form.CType, modifier);

            return CalcPriorityForModifyGems(abilityState, val1, modifier, param1, param2);
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            int val1 = (int)values["val1"];
            GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];
            object gemModifierParam1 = values["TriggerMinVal3"];
            object gemModifierParam2 = values["TriggerMaxVal3"];
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];
            bool secondly = (bool)values["Secondly"];

            if (IsBoostableAbility(scriptTriggerType))
                val1 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemCount(abilityState.OwnerPlayer, val1, secondly,
                                                                                    GemType.None, gemModifier);

            // The trailing false and two GemType.None arguments are passed fixed for this ability.
            PZGameBoard.Instance.ModifyRandomGems(abilityState.Owner.IntValue, val1, gemModifier, gemModifierParam1, gemModifierParam2, abilityState, false, GemType.None, GemType.None);
        }
    }
}
