/*
 * Mirrors DepleteAbility, but adds "val1" to ability meters of one gem colour on team 0. Trigger
 * hands the values and FillAbilityCallback to the HUD effects controller, which calls back later
 * with that dictionary. The callback fills each matching ability on every team 0 player, then may
 * move the puzzle into the match-destroying state.
 */
using System.Collections.Generic;
using UnityEngine;
using Frozen;
using Frozen.Game;
using MisaFen;

namespace LORNETIA.Ability
{
    namespace TriggerScript
    {
        public class FillAbility : AbilityTriggerScript
        {
            public FillAbility()
                : base() { }

            public override void Trigger(Dictionary<string, object> values)
            {
                // Filling happens later, when the stamp sequence invokes the callback.
                MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.StampEffectSequenceForNonBoardTargets(values, FillAbilityCallback, StampTargetEnum.Ability, 0);
            }

            public static void FillAbilityCallback(object _params)
            {
                Dictionary<string, object> values = (Dictionary<string, object>)_params;
                int fillAmount = (int)values["val1"];
                GemType gemType = (GemType)values["TriggerMinVal2"];
                ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

                // Team index 0 is fixed, so this side is filled whichever player triggered it.
                WPGame.TeamInfo team = MisaFen.Singleton<WPGame>.Instance.Teams[0];

                // get ability that matches the color of that trigger
                // find matching color and fill the meter with the specified number
                for (int i = 0; i < team.players.Length; i++)
                {
                    PlayerState player = team.players[i];

                    for (int j = 0, jc = player.AbilitySet.Count; j < jc; j++)
                    {
                        AbilityState ability = player.AbilitySet[j];
                        // Null slots are skipped, and every matching ability on every player is
                        // filled, so two abilities of the colour each gain fillAmount.
                        if (ability != null && ability.Item.Form.CType == gemType)
                        {

                            MisaFen.Singleton<BattleHUDControllerATL>.Instance.FillAbilityMeter(ability, fillAmount);
                        }
                    }
                }

                // Checked only after the meters are filled, inside the callback.
                if (ShouldChangeGameState(triggerType))
                {
                    PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
                }

            }

            public override int CalcPriority(Dictionary<string, object> values)
            {
                return BASE_PRIORITY;
            }
        }
    }
}
