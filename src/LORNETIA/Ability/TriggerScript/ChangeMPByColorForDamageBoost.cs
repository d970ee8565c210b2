using System.Collections.Generic;
using LORNETIA.CooldownRateManagement;
using MisaFen;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace LORNETIA.Ability.TriggerScript
{
    public class ChangeMPByColorForDamageBoost : AbilityTriggerScript
    {
        //param is: amount to change, [filter for val1], type of gem to boost, num of hits of next gem, max boosted hits
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			int valueToChange = (int)values["val1"];
			GemType gemTypeFilter = (GemType)values["TriggerMinVal2"];

			GemType gemTypeToBoost = (GemType)values["TriggerMaxVal2"];
			int hitsToBoost = (int)values["val3"];
			int maxBoostHits = (int)values["val4"];

			PlayerState playerState = abilityState.OwnerPlayer;
			PlayerState curPlayer = null;
			int priority = 0;
			if (valueToChange > 0)
			{
				PlayerState targetPlayer = WPGame.Instance.GetCurrentTarget(abilityState);
				curPlayer = targetPlayer;
				int totalAbilities = targetPlayer.AbilitySet.Count;
				for (int i = 0; i < totalAbilities; i++)
				{
					AbilityState curAbilityState = targetPlayer.AbilitySet[i];
					if (curAbilityState != null && curAbilityState.Item.Form.CType == gemTypeFilter && curAbilityState.GetMaxFillAmount() - (int)curAbilityState.CostFilled >= valueToChange)
					{
						int freeMp = curAbilityState.GetMaxFillAmount() - (int) curAbilityState.CostFilled;
						int change = Mathf.Min(valueToChange, freeMp);
						priority += change;
						if (change >= freeMp)
							priority += -1; // Use this type of ability first.
					}
				}
			}
			else if (valueToChange < 0)
			{
				curPlayer = playerState;
				int totalAbilities = playerState.AbilitySet.Count;
				for (int i = 0; i < totalAbilities; i++)
				{
					AbilityState curAbilityState = playerState.AbilitySet[i];
					if (curAbilityState != null && curAbilityState.Item.Form.CType == gemTypeFilter && curAbilityState.CostFilled >= -valueToChange)
					{
						//we have MP
						int change = Mathf.Min(-valueToChange, (int)curAbilityState.CostFilled);
						priority += change;
						if (curAbilityState.CostFilled >= curAbilityState.GetMaxFillAmount() && curAbilityState.CostFilled + valueToChange < curAbilityState.GetMaxFillAmount())
							priority += -1; // Use this ability first.
					}
				}
			}

			if(priority <= 0 || curPlayer == null)
				return 0;
			
			int myVal = 0;
			int numBlocks = PZGameBoard.Instance.GetBlockCount(gemTypeToBoost, PZGameBlock.BlockColorMatchType.MatchAll, false);
			myVal = (int) (PZGameBlock.CalculateDamage(playerState, gemTypeToBoost, 1, hitsToBoost, GemModifier.None, null)* maxBoostHits * (numBlocks + 1));

			return BASE_PRIORITY + priority + myVal;
		}

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState state = values["AbilityState"] as AbilityState;
            int valueToChange = (int)values["val1"];
            GemType gemTypeFilter = (GemType)values["TriggerMinVal2"];

            GemType gemTypeToBoost = (GemType)values["TriggerMaxVal2"];
            int hitsToBoost = (int)values["val3"];
            int maxBoostHits = (int)values["val4"];
            ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

            bool changed = false;
            if (valueToChange > 0)
            {
                PlayerState targetPlayer = WPGame.Instance.GetCurrentTarget(state);
                int totalAbilities = targetPlayer.AbilitySet.Count;
                for (int i = 0; i < totalAbilities; i++)
                {
                    AbilityState targetAbilityState = targetPlayer.AbilitySet[i];
                    if (targetAbilityState != null && targetAbilityState.Item.Form.CType == gemTypeFilter && targetAbilityState.CostFilled < targetAbilityState.GetMaxFillAmount())
                    {
                        BattleHUDControllerATL.Instance.FillAbilityMeter(targetAbilityState, valueToChange);
                        changed = true;
                    }
                }
            }
            else if (valueToChange < 0)
            {
                int totalAbilities = state.OwnerPlayer.AbilitySet.Count;
                for (int i = 0; i < totalAbilities; i++)
                {
                    AbilityState curAbilityState = state.OwnerPlayer.AbilitySet[i];
                    if (curAbilityState != null && curAbilityState.Item.Form.CType == gemTypeFilter && curAbilityState.CostFilled >= -valueToChange)
                    {
                        BattleHUDControllerATL.Instance.FillAbilityMeter(curAbilityState, valueToChange);
                        changed = true;
                    }
                }
            }

            if (changed)
            {
                state.OwnerPlayer.AddDamageBoost(gemTypeToBoost, hitsToBoost, maxBoostHits, DamageBoostInfo.DamageType.Gem);
            }

            if (ShouldChangeGameState(triggerType))
            {
                PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
            }
        }
    }
}
