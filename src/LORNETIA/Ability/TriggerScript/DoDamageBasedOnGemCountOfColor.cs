/*
 * Deals damage equal to a per-gem amount times the number of gems of one color on the board. The
 * color comes from TriggerMinVal2 and the per-gem amount from val1; CalcPriority uses the
 * unboosted product as its score, while Trigger counts the gems first, boosts only the per-gem
 * amount for boostable trigger types, and damages the current target.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class DoDamageBasedOnGemCountOfColor : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            int val1 = (int)values["val1"];
            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];

            int modifiedGemCount;
            GemType gemType = (GemType)values["TriggerMinVal2"];
            modifiedGemCount = PZGameBoard.Instance.GetBlockCount(gemType);

            // e.g. val1 5 with 6 gems of the color scores 30; no gems of the color scores 0.
            int priority = val1 * modifiedGemCount;

            return priority;
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            int val1 = (int)values["val1"];
            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];

            int modifiedGemCount;
            GemType gemType = (GemType)values["TriggerMinVal2"];
            modifiedGemCount = PZGameBoard.Instance.GetBlockCount(gemType);

            bool secondly = (bool)values["Secondly"];
            if (IsBoostableAbility(scriptTriggerType))
            {
                val1 = MisaFen.Singleton<BoostController>.Instance.ApplyGemDamage(
					abilityState.OwnerPlayer,
					val1,
					secondly,
					gemType,
					GemModifier.None);
            }
            PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);

            // The count was taken before the boost, so only val1 is scaled.
            int damage = (val1 * modifiedGemCount);
            MisaFen.Singleton<WPGame>.Instance.ApplyDamage(abilityState.OwnerPlayer, currentTarget, damage, true);

            if (ShouldChangeGameState(scriptTriggerType))
            {
                PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches);
            }
        }

        /// <summary>
        /// Always false, so target switching is refused whatever the values.
        /// </summary>
        public override bool CanSwitchTargets(Dictionary<string, object> values)
        {
            return false;
        }
    }
}
