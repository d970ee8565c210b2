/*
 * Scores and applies an ability that adds val1 of fill to each of the owner's ability meters whose
 * gem color matches TriggerMinVal2. CalcPriority adds up the fill that would fit in each matching
 * meter. Trigger passes the full val1 to BattleHUDControllerATL.FillAbilityMeter for each match.
 */
using System.Collections.Generic;
using LORNETIA.CooldownRateManagement;
using MisaFen;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
    public class GenerateColorMP : AbilityTriggerScript
    {
        //param is: amount to change, [filter for val1]
		public override int CalcPriority(Dictionary<string, object> values)
		{
			int valueToChange = (int)values["val1"];
			GemType gemTypeFilter = (GemType)values["TriggerMinVal2"];
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			int priority = 0;
			PlayerState playerState = abilityState.OwnerPlayer;
			int totalAbilities = playerState.AbilitySet.Count;
			for (int i = 0; i < totalAbilities; i++)
			{
				AbilityState curAbilityState = playerState.AbilitySet[i];
				if (curAbilityState != null && curAbilityState.Item.Form.CType == gemTypeFilter)
				{
					int freeMp = curAbilityState.GetMaxFillAmount() - (int)curAbilityState.CostFilled;
					int change = Mathf.Min(valueToChange, freeMp);
					priority += change;
					// A bonus is added for a meter this fill would top off, other than the
					// ability's own meter. Example: max 10, filled 8, val1 5 gives free 2, so it
					// adds 2 + BASE_PRIORITY. A full meter has free 0 and adds nothing.
					if (freeMp > 0 && change >= freeMp && curAbilityState != abilityState)
						priority += BASE_PRIORITY;
				}
			}

			return priority <= 0 ? 0 : BASE_PRIORITY + priority;
		}

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState state = values["AbilityState"] as AbilityState;
            int valueToChange = (int)values["val1"];
            GemType gemTypeFilter = (GemType)values["TriggerMinVal2"];
            ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

            int totalAbilities = state.OwnerPlayer.AbilitySet.Count;
            for (int i = 0; i < totalAbilities; i++)
            {
                AbilityState ownerAbilityState = state.OwnerPlayer.AbilitySet[i];
                if (ownerAbilityState != null && ownerAbilityState.Item.Form.CType == gemTypeFilter)
                {
                    // Every matching meter gets val1, including full ones and the triggering
                    // ability's own meter.
                    BattleHUDControllerATL.Instance.FillAbilityMeter(ownerAbilityState, valueToChange);
                }
            }

            if (ShouldChangeGameState(triggerType))
            {
                PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
            }
        }
    }
}
