/*
 * Deals a flat amount of damage to the ability's current target, and the AI scores it by that same
 * amount.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class DealDamage : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            int val1 = (int)values["val1"];

            // Priority is the raw val1, e.g. 25 damage scores 25; no boost is applied here or in
            // Trigger.
            return val1;
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            int val1 = (int)values["val1"];
            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];

            PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);

            MisaFen.Singleton<WPGame>.Instance.ApplyDamage(abilityState.OwnerPlayer, currentTarget, val1, true);

            // Only some trigger types move the puzzle on to clearing matches after the damage
            // lands.
            if (ShouldChangeGameState(scriptTriggerType))
            {
                PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches);
            }
        }
    }
}
