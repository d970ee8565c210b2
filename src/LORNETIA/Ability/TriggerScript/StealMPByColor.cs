using System.Collections.Generic;
using MisaFen;
using LORNETIA.CooldownRateManagement;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace LORNETIA.Ability.TriggerScript
{
    public class StealMPByColor : AbilityTriggerScript
    {
        //param is: amount to remove from target abilities, gemType filter for target abilities
		public override int CalcPriority(Dictionary<string, object> values)
		{
			int amountToRemove = (int)values["val1"];
			GemType gemTypeFilter = (GemType)values["TriggerMinVal2"];
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			PlayerState targetPlayer = WPGame.Instance.GetCurrentTarget(abilityState);
			int totalAbilities =  targetPlayer.AbilitySet.Count;
			int totalAmountToRemove = 0;
			
			for (int i = 0; i < totalAbilities; i++)
			{
				AbilityState curAbilityState = targetPlayer.AbilitySet[i];
				if (curAbilityState != null && curAbilityState.Item.Form.CType == gemTypeFilter)
				{
					totalAmountToRemove += Mathf.Min((int) curAbilityState.CostFilled, amountToRemove);
				}
			}

			int priority = 0;
			PlayerState playerState = abilityState.OwnerPlayer;
			totalAbilities = playerState.AbilitySet.Count;
			for (int i = 0; i < totalAbilities; i++)
			{
				AbilityState curOwnerAbilityState = playerState.AbilitySet[i];
				if (curOwnerAbilityState != null && curOwnerAbilityState.Item.Form.CType == gemTypeFilter)
				{
					int freeMp = curOwnerAbilityState.GetMaxFillAmount() - (int)curOwnerAbilityState.CostFilled;
					int curChange = Mathf.Min(totalAmountToRemove, freeMp);
					priority += curChange;
					if (curChange >= freeMp && curOwnerAbilityState != abilityState)
						priority += BASE_PRIORITY;
				}
			}

			return BASE_PRIORITY + priority;
		}

        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState state = values["AbilityState"] as AbilityState;
            int amountToRemove = (int)values["val1"];
            GemType gemTypeFilter = (GemType)values["TriggerMinVal2"];

            PlayerState targetPlayer = WPGame.Instance.GetCurrentTarget(state);
            int totalAbilities = targetPlayer.AbilitySet.Count;
            bool hasMp = false;
            for (int i = 0; i < totalAbilities; i++)
            {
                AbilityState targetAbilityState = targetPlayer.AbilitySet[i];
                if (targetAbilityState != null && targetAbilityState.Item.Form.CType == gemTypeFilter && (int)targetAbilityState.CostFilled > 0)
                {
                    hasMp = true;
                    break;
                }
            }

            if (hasMp)
            {
                BattleHudAbilityEffectsController.Instance.StampEffectSequenceForNonBoardTargets(values, StealMPByColorCallback, StampTargetEnum.Ability, amountToRemove);
            }
            else
            {
                ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];
                if (ShouldChangeGameState(triggerType))
                {
                    PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
                }
            }
        }

        public static void StealMPByColorCallback(object _params)
        {
            Dictionary<string, object> values = (Dictionary<string, object>)_params;
            
            AbilityState state = values["AbilityState"] as AbilityState;
            int amountToRemove = (int)values["val1"];
            GemType gemTypeFilter = (GemType)values["TriggerMinVal2"];
            ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

            PlayerState targetPlayer = WPGame.Instance.GetCurrentTarget(state);
            int totalAbilities = targetPlayer.AbilitySet.Count;
            for (int i = 0; i < totalAbilities; i++)
            {
                AbilityState targetAbilityState = targetPlayer.AbilitySet[i];
                if (targetAbilityState != null && targetAbilityState.Item.Form.CType == gemTypeFilter)
                {
                    int amountFilled = -BattleHUDControllerATL.Instance.FillAbilityMeter(targetAbilityState, -amountToRemove);
                    if (amountFilled > 0)
                    {
                        PlayerState ownerState = state.OwnerPlayer;
                        int totalOwnerAbilities = state.OwnerPlayer.AbilitySet.Count;
                        for (int j = 0; j < totalOwnerAbilities; j++)
                        {
                            AbilityState curAbilityState = ownerState.AbilitySet[j];
                            if (curAbilityState != null && curAbilityState.Item.Form.CType == gemTypeFilter)
                            {
                                Dictionary<string, object> fxValues = new Dictionary<string, object>();
                                fxValues["ability"] = curAbilityState;
                                fxValues["actualAmount"] = amountFilled;
                                GameObject flyFXObjectStart = null;
                                GameObject flyFXObjectEnd = null;

                                flyFXObjectStart = MisaFen.Singleton<BattleHUDControllerATL>.Instance.GetHeroPortrait(targetPlayer).gameObject;
                                flyFXObjectEnd = MisaFen.Singleton<BattleHUDControllerATL>.Instance.GetHeroPortrait(ownerState).gameObject;
                                if (flyFXObjectStart == null || flyFXObjectEnd == null)
                                {
                                    continue;
                                }

                                if (KFFLODManager.IsLowEndDevice())
                                {
                                    FlyFXDoneCallback(fxValues);
                                } else {
                                    BattleHudVFXController vfxControllerInstance = BattleHudVFXController.Instance;
                                    vfxControllerInstance.GenericFlyFX(
                                        ownerState, flyFXObjectStart.transform.position, flyFXObjectEnd.transform, gemTypeFilter, FlyFXDoneCallback, fxValues, vfxControllerInstance.AttackFlyFXPrefab);
                                }
                            }
                        }
                    }
                }
            }

            if (ShouldChangeGameState(triggerType))
            {
                PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
            }
        }

        private static void FlyFXDoneCallback(object _param)
        {
            Dictionary<string, object> param = _param as Dictionary<string, object>;
            AbilityState ability = param["ability"] as AbilityState;
            int amountFilled = (int)param["actualAmount"];
            BattleHUDControllerATL.Instance.FillAbilityMeter(ability, amountFilled);
        }

        //we don't ever use the one that passes in absolute player, so never allow switching
        public override bool CanSwitchTargets(Dictionary<string, object> values)
        {
            return false;
        }
    }
}
