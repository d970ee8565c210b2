/*
 * Deals damage scaled from the number of gems carrying a modifier and the current target's stat
 * for a gem type. The modifier is read from TriggerMinVal1, the gem type from TriggerMinVal2 and a
 * percentage from TriggerMaxVal2; CalcPriority computes damage with the same formula Trigger uses
 * and returns it as the score.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class MultipliedDamageBasedOnModifiers : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;

            PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);

            GemModifier gemModifier = (GemModifier)values["TriggerMinVal1"];
            GemType gemType         = (GemType)values["TriggerMinVal2"];
            int val1                = (int)values["TriggerMaxVal2"];

            int modifiedGemCount = PZGameBoard.Instance.GetModifiedGemCount(gemModifier);
            float stat = currentTarget.GetStatForGemType(gemType);

            // Count times stat times percent, divided by 100 and truncated: 4 gems, stat 25 and 50
            // percent give 5000 * 0.01 = 50.
            int damage = (int)((modifiedGemCount * stat * val1)*0.01f);

            return damage;
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            GemModifier gemModifier   = (GemModifier)values["TriggerMinVal1"];
            GemType gemType           = (GemType)values["TriggerMinVal2"];
            int percent               = (int)values["TriggerMaxVal2"];

            // This count takes only the modifier, with no player ID.
            int modifiedGemCount = PZGameBoard.Instance.GetModifiedGemCount(gemModifier);

            PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);

            float stat = currentTarget.GetStatForGemType(gemType);

            int damage = (int)((modifiedGemCount * stat * percent) * 0.01f);
            // Not boosted; the raw computed amount is applied.
            MisaFen.Singleton<WPGame>.Instance.ApplyDamage(abilityState.OwnerPlayer, currentTarget, damage, true);

            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];
            if (ShouldChangeGameState(scriptTriggerType))
            {
                PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches);
            }
        }

        public override bool CanSwitchTargets(Dictionary<string, object> values)
        {
            return false;
        }
    }
}
