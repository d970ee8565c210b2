/*
 * Destroys val1 gems picked at random anywhere on the board. The AI score boosts the count with
 * the gem-count boost and passes it to the shared destroy-gems helper without a color; Trigger
 * boosts with the random-gem boost only for boostable trigger types before handing the count to
 * the board.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class DestroyRandomGems : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;

            PlayerState owner = abilityState.OwnerPlayer;

            int val1 = (int)values["val1"];
            bool secondly = (bool)values["Secondly"];
            // Always boosted here, even for trigger types that Trigger leaves unboosted, so the
            // estimate may use a different count from the one Trigger destroys.
            val1 = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(owner, val1, secondly,
                                                                                    abilityState.Item.Form.CType,
                                                                                    GemModifier.None);
            return CalcPriorityForDestroyGems(owner, val1);
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            int val1                            = (int)values["val1"];
            AbilityState abilityState           = values["AbilityState"] as AbilityState;
            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];
            bool secondly = (bool)values["Secondly"];

            if (IsBoostableAbility(scriptTriggerType))
            {
                val1 = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyRandomGemCount(
                    abilityState.OwnerPlayer,
                    val1, secondly, abilityState.Item.Form.CType, GemModifier.None);
            }

            // No color is passed, unlike the DestroyNumColorGems path.
            PZGameBoard.Instance.DestroyRandomGems(abilityState, val1, scriptTriggerType);
        }
    }
}
