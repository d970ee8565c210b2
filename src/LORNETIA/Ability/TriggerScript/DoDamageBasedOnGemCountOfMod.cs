/*
 * Deals damage equal to a per-gem amount times the number of gems carrying one modifier for a
 * given player ID. The modifier comes from TriggerMinVal2 and the amount from val1; CalcPriority
 * scores the raw product and Trigger boosts only the per-gem amount before damaging the current
 * target. The two methods look the count up under different player IDs.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class DoDamageBasedOnGemCountOfMod : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            int val1 = (int)values["val1"];
            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];

            int modifiedGemCount;
            GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];
            // The estimate counts modified gems under the current team's ID from WPGame.
            int playerID = MisaFen.Singleton<WPGame>.Instance.CurrentTeam.IntValue;
            modifiedGemCount = PZGameBoard.Instance.GetModifiedGemCount(gemModifier, playerID);

            // e.g. val1 4 with 5 modified gems scores 20.
            int priority = val1 * modifiedGemCount;

            return priority;
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            int val1 = (int)values["val1"];
            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];

            int modifiedGemCount;
            GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];
            // Trigger counts under the ability owner's ID instead.
            int playerID = abilityState.Owner.IntValue;
            modifiedGemCount = PZGameBoard.Instance.GetModifiedGemCount(gemModifier, playerID);

            bool secondly = (bool)values["Secondly"];
            if (IsBoostableAbility(scriptTriggerType))
            {
                val1 = MisaFen.Singleton<BoostController>.Instance.ApplyGemDamage(
					abilityState.OwnerPlayer,
					val1,
					secondly,
					GemType.None,
					gemModifier);
            }

            PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);

            // Boosted val1 times the count taken before boosting, e.g. 4 boosted to 6 with 5 gems
            // deals 30.
            int damage = (val1 * modifiedGemCount);
            MisaFen.Singleton<WPGame>.Instance.ApplyDamage(abilityState.OwnerPlayer, currentTarget, damage, true);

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
