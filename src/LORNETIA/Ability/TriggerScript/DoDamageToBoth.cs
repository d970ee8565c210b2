/*
 * Damages the current target and the ability's owner in one go, val1 to the target and val2 to the
 * owner. The AI scores it as the net of damage dealt over damage taken, and gives it nothing when
 * the self damage would reach the owner's HP.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class DoDamageToBoth : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;

            PlayerState owner            = abilityState.OwnerPlayer;
            int gemDamage                = (int)values["val1"];
            int selfInflictedDamageValue = (int)values["val2"];

            // Self damage at or above current HP scores 0, e.g. val2 10 against 10 HP.
            if (selfInflictedDamageValue >= owner.HP)
                return 0;

            // e.g. val1 30 and val2 10 score 20; a val2 larger than val1 gives a negative score.
            return gemDamage - selfInflictedDamageValue;
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState abilityState          = values["AbilityState"] as AbilityState;
            int gemDamage                      = (int)values["val1"];
            int selfInflictedDamageValue       = (int)values["val2"];
            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];

            PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);

            // Neither amount is boosted; the target is hit before the owner.
            MisaFen.Singleton<WPGame>.Instance.ApplyDamage(abilityState.OwnerPlayer, currentTarget, gemDamage, true);
            MisaFen.Singleton<WPGame>.Instance.ApplyDamage(abilityState.OwnerPlayer, abilityState.OwnerPlayer,
                                                           selfInflictedDamageValue, true);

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
