/*
 * Destroys a rectangular block of gems val1 columns wide and val2 rows tall at a random place on
 * the board. CalcPriority boosts both sizes, picks one random placement that fits inside the grid,
 * gathers the occupied cells there that are not already about to change, and scores them as a
 * single GemMatch. Trigger boosts the sizes only for boostable trigger types, using the
 * area-specific boost call, and leaves placement to the board.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class DestroyRandomArea : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            PZGameBoard board = PZGameBoard.Instance;
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            PlayerState owner         = abilityState.OwnerPlayer;

            int val1 = (int)values["val1"];
            int val2 = (int)values["val2"];

            bool secondly = (bool)values["Secondly"];
            // The estimate boosts width and height with the gem-count boost, whereas Trigger uses
            // the area boost.
            val1 = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(owner, val1, secondly,
                                                                                    abilityState.Item.Form.CType,
                                                                                    GemModifier.None);
            val2 = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemCount(owner, val2, secondly,
                                                                                    abilityState.Item.Form.CType,
                                                                                    GemModifier.None);
            // gridWidth - val1 + 1 is the number of start columns that keep the area on the board,
            // e.g. width 8 and val1 3 give 6 start positions, 0 to 5; rows work the same way with
            // val2.
            int startCol  = LORNETIARandom.GetRandomIndex(board.gridWidth - val1 + 1);
            int startRow  = LORNETIARandom.GetRandomIndex(board.gridHeight - val2 + 1);

            GemMatch match = new GemMatch();
            for (int i = 0; i < val2; ++i)
            {
                int row = startRow + i;
                for (int j = 0; j < val1; ++j)
                {
                    int col         = startCol + j;
                    PZGameGridCell cell = board.GetGridCell(col, row);
                    // Cells already set to change or be destroyed are left out of the score.
                    if (cell != null && cell.block != null && !cell.block.willChangeOrBeDestroyed)
                    {
                        match.Add(cell);
                    }
                }
            }

            // The score comes from one random placement, so repeated calls on the same board can
            // differ.
            match.CacheAIPriority(false, owner.GetAILookaheadLevel(), owner.pinned, owner.inSubmission);

            return match.CachedAIPriority;
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            int val1 = (int)values["val1"];
            int val2 = (int)values["val2"];
            ScriptTriggerType scriptTriggerType = (ScriptTriggerType)values["TriggerType"];
            AbilityState abilityState           = values["AbilityState"] as AbilityState;

            if (IsBoostableAbility(scriptTriggerType))
            {
                bool secondly = (bool)values["Secondly"];
                val1          = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemAreaCount(
                    abilityState.OwnerPlayer, val1, secondly, abilityState.Item.Form.CType, GemModifier.None);

                val2 = MisaFen.Singleton<BoostController>.Instance.ApplyDestroyGemAreaCount(
                    abilityState.OwnerPlayer, val2, secondly, abilityState.Item.Form.CType, GemModifier.None);
            }

            PZGameBoard.Instance.DestroyRandomArea(abilityState, val1, val2, scriptTriggerType);
        }
    }
}
