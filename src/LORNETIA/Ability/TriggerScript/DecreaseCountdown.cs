/*
 * Lowers the counters on countdown gems for the player read from TriggerMinVal1; the AI gives it a
 * flat score only when the owner has countdown gems.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class DecreaseCountdown : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;

            PZGameBoard board = PZGameBoard.Instance;

            int count = board.GetModifiedGemCount(GemModifier.Countdown, abilityState.Owner.IntValue);
            // No owned countdown gems means nothing to shorten, so the ability scores 0.
            if (count <= 0)
                return 0;

            return BASE_PRIORITY; // try to make sure increase gems is valued more if they are doing something
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            GemModifierData.AffectedPlayer affectedPlayer = (GemModifierData.AffectedPlayer)values["TriggerMinVal1"];
            int val2 = (int)values["val2"];

            // Subtracting is done by negating val2, e.g. val2 3 adds -3 through the same call
            // IncreaseCountdown uses.
            PZGameBoard.Instance.AddToCountdownGems(affectedPlayer, -val2);
        }
    }
}
