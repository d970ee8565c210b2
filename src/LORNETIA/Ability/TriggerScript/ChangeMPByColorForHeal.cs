/*
 * Scores and applies an ability that moves ability-meter fill for abilities of one gem color and,
 * if any meter moved, gives its owner a heal effect. A positive val1 fills matching meters on the
 * current target, and a negative val1 drains matching meters on the owner. CalcPriority sums the
 * fill that would move and adds val3 times val4. Trigger runs the same color filter through
 * BattleHUDControllerATL.FillAbilityMeter, then calls AddHealthEffect with val3 and val4. Both
 * read the same dictionary keys.
 */
using System.Collections.Generic;
using LORNETIA.CooldownRateManagement;
using MisaFen;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
    public class ChangeMPByColorForHeal : AbilityTriggerScript
    {
        //param is: amount to change, [filter for val1], heal hits, max heal hits
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			int valueToChange = (int)values["val1"];
			GemType gemTypeFilter = (GemType)values["TriggerMinVal2"];
			int boostedHits = (int)values["val3"];
			int boostedHitsMax = (int)values["val4"];

			int priority = 0;
			if (valueToChange > 0)
			{
				PlayerState targetPlayer = WPGame.Instance.GetCurrentTarget(abilityState);
				int totalAbilities = targetPlayer.AbilitySet.Count;
				for (int i = 0; i < totalAbilities; i++)
				{
					AbilityState curAbilityState = targetPlayer.AbilitySet[i];
					// Only meters with room for the whole amount count, so change always equals
					// val1 here, and the -1 applies only when free space equals val1 exactly.
					// Example: max 10, filled 7, val1 3 gives free 3, so the score is 3 - 1 = 2.
					if (curAbilityState != null && curAbilityState.Item.Form.CType == gemTypeFilter && curAbilityState.GetMaxFillAmount() - (int)curAbilityState.CostFilled >= valueToChange)
					{
						int freeMp = curAbilityState.GetMaxFillAmount() - (int) curAbilityState.CostFilled;
						int change = Mathf.Min(valueToChange, freeMp);
						priority += change;
						if (change >= freeMp)
							priority += -1; // Use ability first.
					}
				}
			}
			else if (valueToChange < 0)
			{
				PlayerState playerState = abilityState.OwnerPlayer;
				int totalAbilities = playerState.AbilitySet.Count;
				for (int i = 0; i < totalAbilities; i++)
				{
					AbilityState curAbilityState = playerState.AbilitySet[i];
					if (curAbilityState != null && curAbilityState.Item.Form.CType == gemTypeFilter && curAbilityState.CostFilled >= -valueToChange)
					{
						//we have MP
						int change = Mathf.Min(-valueToChange, (int)curAbilityState.CostFilled);
						priority += change;
						// Drains are counted only from meters holding at least -val1. A meter that
						// is full now and would drop below max costs one point. Example: val1 -4
						// on a full meter of 10 gives 4 - 1 = 3.
						if (curAbilityState.CostFilled >= curAbilityState.GetMaxFillAmount() && curAbilityState.CostFilled + valueToChange < curAbilityState.GetMaxFillAmount())
							priority += -1; // Use ability first.
					}
				}
			}

			// A non-positive sum means no meter would change, so the ability scores 0. Otherwise
			// val3 and val4 add their product. Example: sum 2, val3 2, val4 3 gives BASE_PRIORITY
			// + 8.
			return priority <= 0 ? 0 : (int)(BASE_PRIORITY + priority + boostedHits * boostedHitsMax);
		}
        
        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState state = values["AbilityState"] as AbilityState;
            int valueToChange = (int)values["val1"];
            GemType gemTypeFilter = (GemType)values["TriggerMinVal2"];
            int boostedHits = (int)values["val3"];
            int boostedHitsMax = (int)values["val4"];
            ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

            bool changed = false;
            if (valueToChange > 0)
            {
                PlayerState targetPlayer = WPGame.Instance.GetCurrentTarget(state);
                int totalAbilities = targetPlayer.AbilitySet.Count;
                for (int i = 0; i < totalAbilities; i++)
                {
                    AbilityState curAbilityState = targetPlayer.AbilitySet[i];
                    // Unlike CalcPriority, this fills any matching meter below max, even one with
                    // less free space than val1.
                    if (curAbilityState != null && curAbilityState.Item.Form.CType == gemTypeFilter && curAbilityState.CostFilled < curAbilityState.GetMaxFillAmount())
                    {
                        BattleHUDControllerATL.Instance.FillAbilityMeter(curAbilityState, valueToChange);
                        changed = true;
                    }
                }
            }
            else if (valueToChange < 0)
            {
				PlayerState playerState = state.OwnerPlayer;
                int totalAbilities = playerState.AbilitySet.Count;
                for (int i = 0; i < totalAbilities; i++)
                {
                    AbilityState curAbilityState = playerState.AbilitySet[i];
                    if (curAbilityState != null && curAbilityState.Item.Form.CType == gemTypeFilter && curAbilityState.CostFilled >= -valueToChange)
                    {
                        BattleHUDControllerATL.Instance.FillAbilityMeter(curAbilityState, valueToChange);
                        changed = true;
                    }
                }
            }

            // The heal is granted only when at least one meter passed the filter.
            if (changed)
            {
                state.OwnerPlayer.AddHealthEffect(boostedHits, boostedHitsMax, false);
            }

            if (ShouldChangeGameState(triggerType))
            {
                PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
            }
        }
    }
}
