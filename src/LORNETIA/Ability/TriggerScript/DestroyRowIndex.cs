/*
 * Destroys every gem in one row whose index comes from val1. CalcPriority collects the row's
 * occupied cells into a throwaway GemMatch and lets it compute its cached AI priority, so the
 * score uses the same evaluation as an ordinary match. Trigger hands the row to the board as a
 * one-element array.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
    public class DestroyRowIndex : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            int val1 = (int)values["val1"];
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            PlayerState owner         = abilityState.OwnerPlayer;

            PZGameBoard board = PZGameBoard.Instance;

            GemMatch gemMatch = new GemMatch();
            for (int x = 0; x < board.gridWidth; ++x)
            {
                // val1 is used as the y index here, with x walking the full width.
                PZGameGridCell gem = board.GetGridCell(x, val1);
                if (gem != null && gem.block != null)
                {
                    gemMatch.Add(gem);
                }
            }

            // add some cached am priority for cascades etc
            gemMatch.CacheAIPriority(false, owner.GetAILookaheadLevel(), owner.pinned, owner.inSubmission);

            return gemMatch.CachedAIPriority;
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            int val1 = (int)values["val1"];

            PZGameBoard.Instance.DestroyGemsInRows(abilityState, new int[] { val1 });
        }
    }
}
