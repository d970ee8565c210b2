/*
 * Puts a modifier on every gem in the bottom val1 rows of the board, after BoostController adjusts
 * the line count. CalcPriority walks those rows from the bottom up and, for each gem that would
 * take the modifier, saves it, applies the modifier, scores it with CalcGemModifierPriority and
 * restores it, summing the scores. Trigger applies the same boost, with no trigger-type check, and
 * asks the board to modify the rows.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class ModifyBottomRows : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;

            PlayerState owner = abilityState.OwnerPlayer;
            PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);

            int val1 = (int)values["val1"];
            GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];
            object gemModifierParam1 = values["TriggerMinVal3"];
            object gemModifierParam2 = values["TriggerMaxVal3"];
            bool secondly = (bool)values["Secondly"];

            val1 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemLineCount(owner, val1,
                secondly, abilityState.Item.Form.CType, gemModifier);

            PZGameBoard board = PZGameBoard.Instance;
            int pri = 0;
            for (int y = 0; y < val1; ++y)
            {
                // Rows count up from the bottom: with gridHeight 8 and val1 2 this visits rows 7
                // and 6.
                int row = board.gridHeight - 1 - y;

                for (int x = 0; x < board.gridWidth; ++x)
                {
                    PZGameGridCell gems = board.GetGridCell(x, row);
                    if (gems != null && gems.block != null && gems.block.CanReceiveGemModifier(gemModifier) && !gems.block.willChangeOrBeDestroyed)
                    {
                        // Gems already carrying this modifier with a non-zero value for the owner
                        // are not scored again.
                        if (gems.block.gemModifier != gemModifier || (int)gems.block.GetGemModifier(owner.Type.IntValue) == 0)
                        {
                            PZGameBoard.SavedBlockInfo savedBlockInfo = gems.block.SaveBlock();
                            gems.block.SetGemModifier(gemModifier, gemModifierParam1, gemModifierParam2, abilityState, abilityState.Owner.IntValue);
                            pri += CalcGemModifierPriority(owner, currentTarget, gems, owner.pinned, owner.inSubmission);
                            // Restoring undoes the trial modifier so later cells and later scoring
                            // see the real board.
                            gems.block.RestoreBlock(savedBlockInfo);
                        }
                    }
                }
            }
            return pri;
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            int val1 = (int)values["val1"];
            GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];
            object gemModifierParam1 = values["TriggerMinVal3"];
            object gemModifierParam2 = values["TriggerMaxVal3"];
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            bool secondly = (bool)values["Secondly"];

            val1 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemLineCount(abilityState.OwnerPlayer, val1,
                secondly, abilityState.Item.Form.CType, gemModifier);

            PZGameBoard board = PZGameBoard.Instance;
            // The start row is gridHeight - val1, e.g. 6 for height 8 and val1 2, the top of the
            // rows scored above.
            board.ModifyGemsInRows(abilityState.Owner.IntValue, board.gridHeight - val1, val1, gemModifier,
                                     gemModifierParam1, gemModifierParam2,
                                     abilityState);
        }
    }
}
