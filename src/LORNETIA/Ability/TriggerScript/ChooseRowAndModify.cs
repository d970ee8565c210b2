using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
    /// <summary>
    /// Chooses rows, applies a gem modifier to them, and scores the choice for the computer
    /// opponent by trial-applying the modifier to each row.
    /// </summary>
    public class ChooseRowAndModify : AbilityTriggerScript
    {
        /// <summary>
        /// Scores the best val1 rows: every row is modified, scored and restored in turn, then the
        /// highest row totals are summed.
        /// </summary>
        public override int CalcPriority(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;

            PlayerState owner       = abilityState.OwnerPlayer;
            PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);

            // val1 is read from "val1" only when both trigger bounds are ints; otherwise one row
            // is assumed.
            int val1 = values["TriggerMinVal1"].GetType() == typeof(int) &&
                       values["TriggerMaxVal1"].GetType() == typeof(int) ? (int)values["val1"] : 1;

            GemModifier gemModifier             = (GemModifier)values["TriggerMinVal2"];
            object gemModifierParam1            = values["TriggerMinVal3"];
            object gemModifierParam2            = values["TriggerMaxVal3"];
            AbilityState gemModifierAbilityState = values["AbilityState"] as AbilityState;

            bool secondly          = (bool)values["Secondly"];
            // The row count is boosted here unconditionally, while Trigger boosts only for
            // boostable trigger types, so the score can assume more rows than are modified.
            val1 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemLineCount(owner, val1, secondly,
                                                                                    abilityState.Item.Form.CType, gemModifier);

            PZGameBoard board = PZGameBoard.Instance;
            // there's a potential bug here where if we for example cannot modify a single gem, we're still going to target a certain row, but I think that's unlikely to occur
            // in the real world, so that was way easier to implement... that is, I can imagine we might want to assess viability as we go while checking row vals earlier to
            // avoid wasted calcs
            List<AbilityTriggerScript.SortItem> allRowTotals = new List<AbilityTriggerScript.SortItem>();
            for (int y = 0; y < board.gridHeight; ++y)
            {
                // prime the row block data for potential modification
                PZGameBoard.SavedBlockInfo[] savedBlockInfos = new PZGameBoard.SavedBlockInfo[board.gridWidth];
                // Each block's state is saved before the modifier is set so the board can be put
                // back exactly; cells without a block keep a default entry that is never restored.
                for (int x = 0; x < board.gridWidth; ++x)
                {
                    PZGameGridCell gridCell = board.GetGridCell(x, y);
                    if (gridCell != null && gridCell.block != null)
                    {
                        savedBlockInfos[x] = gridCell.block.SaveBlock();
                        gridCell.block.SetGemModifier(gemModifier, gemModifierParam1, gemModifierParam2,
                            gemModifierAbilityState, abilityState.Owner.IntValue);
                    }
                }
                // reset this row total, we want to only score for the row in question
                int pri = 0;
                // Scoring runs in a separate pass after the whole row is modified, so each cell's
                // priority sees its neighbours already modified.
                for (int x = 0; x < board.gridWidth; ++x)
                {
                    PZGameGridCell gridCell = board.GetGridCell(x, y);
                    if (gridCell != null && gridCell.block != null)
                    {
                        pri += AbilityTriggerScript.CalcGemModifierPriority(owner, currentTarget, gridCell, owner.pinned, owner.inSubmission);
                    }
                }
                // repair row
                for (int x = 0; x < board.gridWidth; ++x)
                {
                    // Restore must happen before the next row is tried, otherwise later rows would
                    // be scored against a board that already holds earlier trial modifiers.
                    PZGameGridCell gridCell = board.GetGridCell(x, y);
                    if (gridCell != null && gridCell.block != null)
                        gridCell.block.RestoreBlock(savedBlockInfos[x]);
                }

                // before we let this loop iterate, set the sort item total value and row to use
                AbilityTriggerScript.SortItem sortItem = new AbilityTriggerScript.SortItem();
                sortItem.priority = pri;
                // The row index is kept with its score so the sort does not lose which row it
                // belongs to.
                sortItem.param    = y;
                allRowTotals.Add( sortItem );
            }
            // then preserve top sorted values in said scoring system
            allRowTotals.Sort( AbilityTriggerScript.CompareSortItems );

            int priority = 0;
            // Sums the top val1 row totals; with val1 of 3 on a board of 2 rows only the 2 rows
            // present are added.
            for (int i = 0; i < val1; ++i)
            {
                if (i >= allRowTotals.Count)
                    break;
                priority += allRowTotals[i].priority;
            }
            // sure why not, give some weighting to matches if any on board since we only care about summed row total, this is just a default that may or may
            // not be applied that shouldn't hurt anything
            List<List<GemMatch>> matches = board.GetPossibleMatchList();
            // Only the first entry of the first possible-match list is used, and only when both
            // lists are non-empty.
            GemMatch match = matches != null && matches.Count > 0 && matches[0] != null && matches[0].Count > 0 ? matches[0][0] : null;
            if (match != null)
                priority += match.CachedAIPriority;
            return priority;
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            string abilityName        = (string)values["AbilityName"];
            string instructions       = (string)values["Instructions"];
            // Same int check as in CalcPriority, falling back to one row.
            int val1 = values["TriggerMinVal1"].GetType() == typeof(int) &&
                       values["TriggerMaxVal1"].GetType() == typeof(int) ? (int)values["val1"] : 1;

            // Stored in the base class fields so the selection callbacks can apply the modifier
            // later.
            gemModifier = (GemModifier)values["TriggerMinVal2"];
            gemModifierParam1 = values["TriggerMinVal3"];
            gemModifierParam2 = values["TriggerMaxVal3"];
            gemModifierAbilityState = abilityState;

            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];
            bool secondly          = (bool)values["Secondly"];

            if (IsBoostableAbility(scriptTriggerType))
            {
                val1 = MisaFen.Singleton<BoostController>.Instance.ApplyModGemLineCount(abilityState.OwnerPlayer, val1, secondly,
                                                                                        abilityState.Item.Form.CType, gemModifier);
            }

            // The user gets the help prompt with a confirm callback; the computer opponent gets
            // the same count with no prompt.
            if (abilityState.Owner == MisaFen.PlayerType.User)
            {
                MisaFen.Singleton<AbilityHelp>.Instance.Show(abilityName, instructions, val1,
                                                             ChooseRowAndModify_ConfirmedCallback);
            }
            else
            {
                MisaFen.Singleton<AbilityHelp>.Instance.SetupForAI(val1);
            }

            // The puzzle goes back to play so the player can pick cells; the modifying itself
            // happens in the callbacks.
            PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Play);

            int min = val1;
            SelectGridCell(min, ChooseRowAndModify_SelectGridCellCallback);
        }
    }
}
