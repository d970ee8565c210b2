/*
 * Raises the counters on countdown gems for the player in TriggerMinVal1, scoring a flat
 * BASE_PRIORITY for the AI only when the owner currently has countdown gems.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
    public class IncreaseCountdown : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;

            MisaFen.PlayerType player = abilityState.Owner;

            PZGameBoard board = PZGameBoard.Instance;

            int count = board.GetModifiedGemCount(GemModifier.Countdown, player.IntValue);
            // Zero or fewer owned countdown gems means the ability has nothing to act on.
            if (count <= 0)
                return 0;

            return BASE_PRIORITY; // try to make sure increase gems is valued more if they are doing something
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            GemModifierData.AffectedPlayer affectedPlayer = (GemModifierData.AffectedPlayer)values["TriggerMinVal1"];
            int val2 = (int)values["val2"];

            // val2 is added as is; DecreaseCountdown passes the negated value through the same
            // call.
            PZGameBoard.Instance.AddToCountdownGems(affectedPlayer, val2);
        }
    }
}
