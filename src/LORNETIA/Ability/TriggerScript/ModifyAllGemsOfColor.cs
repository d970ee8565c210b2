/*
 * Puts one modifier, with its two parameters, on every gem of a chosen color. CalcPriority
 * simulates the change cell by cell: for each gem that would take it, it saves the block, applies
 * the modifier, scores the cell with CalcGemModifierPriority and restores it, then adds the cached
 * priority of the first possible match on the board. Trigger leaves the actual change to the
 * board.
 */
using System.Collections.Generic;

namespace LORNETIA.Ability.TriggerScript
{
    public class ModifyAllGemsOfColor : AbilityTriggerScript
    {
        public override int CalcPriority(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            
            PlayerState owner         = abilityState.OwnerPlayer;
            PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);
            
            GemType gemType = (GemType)values["TriggerMinVal1"];
            GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];
            object gemModifierParam1 = values["TriggerMinVal3"];
            object gemModifierParam2 = values["TriggerMaxVal3"];
            
            PZGameBoard board = PZGameBoard.Instance;
            int pri = 0;
			for (int i = 0; i < board.gridWidth; ++i)
			{
				for (int j = 0; j < board.gridHeight; ++j)
				{
					PZGameGridCell gems = board.GetGridCell(i, j);
					// Gems of another color, ones that cannot take this modifier and ones already
					// due to change or be destroyed add nothing.
					if (gems != null && gems.block != null && gems.block.gemType == gemType && gems.block.CanReceiveGemModifier(gemModifier) && !gems.block.willChangeOrBeDestroyed)
					{
						// Skipped only when the gem already has this modifier and GetGemModifier
						// for the owner is non-zero.
						if (gems.block.gemModifier != gemModifier || (int)gems.block.GetGemModifier(owner.Type.IntValue) == 0)
						{
							// Restoring after scoring undoes the simulated modifier before the
							// next cell is tried.
							PZGameBoard.SavedBlockInfo savedBlockInfo = gems.block.SaveBlock();
							gems.block.SetGemModifier(gemModifier, gemModifierParam1, gemModifierParam2, abilityState, abilityState.Owner.IntValue);
                            pri += CalcGemModifierPriority(owner, currentTarget, gems, owner.pinned, owner.inSubmission);
                            gems.block.RestoreBlock(savedBlockInfo);
						}
					}
				}
			}
            // sure why not, give some weighting to matches if any on board since we only care about modified gems of color set off the board, this is just a default that may or may
			// not be applied and shouldn't hurt anything but gives some weight to solved too I guess.
            var matches = board.GetPossibleMatchList();
            // Only the first entry of the first match list is used; a null or empty list adds
            // nothing.
            GemMatch match =  matches != null && matches.Count > 0 && matches[0] != null && matches[0].Count > 0 ? matches[0][0] : null;
	        if (match != null)
	            pri += match.CachedAIPriority;
            return pri;
        }

        public override void Trigger(Dictionary<string, object> values)
        {
            GemType gemType = (GemType)values["TriggerMinVal1"];
            GemModifier gemModifier = (GemModifier)values["TriggerMinVal2"];
            object gemModifierParam1 = values["TriggerMinVal3"];
            object gemModifierParam2 = values["TriggerMaxVal3"];
            AbilityState abilityState = values["AbilityState"] as AbilityState;

            PZGameBoard.Instance.ModifyAllGemsOfColor(abilityState.Owner.IntValue, gemType, gemModifier, gemModifierParam1, gemModifierParam2, abilityState);
        }
    }
}
