/*
 * Destroys every gem in one column whose index comes from val1. CalcPriority collects the column's
 * occupied cells into a throwaway GemMatch and lets it compute its cached AI priority, so the
 * score uses the same evaluation as an ordinary match. Trigger hands the column to the board as a
 * one-element array.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
    public class DestroyColumnIndex : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            int val1 = (int)values["val1"];
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            PlayerState owner = abilityState.OwnerPlayer;

            PZGameBoard board = PZGameBoard.Instance;

            GemMatch gemMatch = new GemMatch();
            for (int y = 0; y < board.gridHeight; ++y)
            {
                // val1 is used as the x index here, with y walking the full height.
                PZGameGridCell gem = board.GetGridCell(val1, y);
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

            PZGameBoard.Instance.DestroyGemsInColumns(abilityState, new int[] { val1 });
        }
    }
}
