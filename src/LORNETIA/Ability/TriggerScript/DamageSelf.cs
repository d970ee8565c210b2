/*
 * Hurts the ability's own owner: Trigger applies val1 damage with the owner as both source and
 * target, then moves the puzzle on to destroying existing matches when ShouldChangeGameState
 * allows it.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class DamageSelf : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            // A fixed large negative score, far below anything the other scripts here return.
            return -10000000;
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            int val1 = (int)values["val1"];
            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];

            MisaFen.Singleton<WPGame>.Instance.ApplyDamage(abilityState.OwnerPlayer, abilityState.OwnerPlayer, val1, true);

            if (ShouldChangeGameState(scriptTriggerType))
            {
                PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches);
            }
        }
    }
}
