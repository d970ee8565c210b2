/*
 * Drains ability meters of one gem colour on team 1 by "val1". Trigger hands the values dictionary
 * and DepleteAbilityCallback to the HUD effects controller, which later calls back with that same
 * dictionary as its parameter. The callback then walks every player and ability on team 1 and
 * lowers each matching meter, then may move the puzzle into the match-destroying state. The team
 * is fixed at index 1 and does not depend on who owns the ability.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Frozen;
using Frozen.Game;
using MisaFen;

namespace LORNETIA.Ability
{
    namespace TriggerScript
    {
        public class DepleteAbility : AbilityTriggerScript
        {
            public DepleteAbility()
                : base() { }

            public override void Trigger(Dictionary<string, object> values)
            {
                // The drain does not happen here; it runs when the stamp sequence invokes the
                // callback.
                MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.StampEffectSequenceForNonBoardTargets(values, DepleteAbilityCallback, StampTargetEnum.Ability, 0);
            }

            public static void DepleteAbilityCallback(object _params)
            {
                // The parameter must be the values dictionary, or this cast throws.
                Dictionary<string, object> values = (Dictionary<string, object>)_params;
                int depleteAmount = (int)values["val1"];
                GemType gemType = (GemType)values["TriggerMinVal2"];
                ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

                // Team index 1 is fixed, so the same side is drained whichever player triggered
                // it.
                WPGame.TeamInfo team = MisaFen.Singleton<WPGame>.Instance.Teams[1];

                // get ability that matches the color of that trigger
                // find matching color and subtract the specified number from the meter
                for (int i = 0; i < team.players.Length; i++)
                {
                    PlayerState player = team.players[i];

                    for (int j = 0, jc = player.AbilitySet.Count; j < jc; j++)
                    {
                        AbilityState ability = player.AbilitySet[j];
                        // Null slots are skipped; the match is on the ability item's form colour.
                        // Example: val1 20 lowers each matching meter by 20.
                        if (ability != null && ability.Item.Form.CType == gemType)
                        {

                            MisaFen.Singleton<BattleHUDControllerATL>.Instance.FillAbilityMeter(ability, -depleteAmount);
                        }
                    }
                }

                // The game-state check follows the meter changes inside the callback, so it waits
                // for the stamp sequence.
                if (ShouldChangeGameState(triggerType))
                {
                    PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
                }

            }

            public override int CalcPriority(Dictionary<string, object> values)
            {
                return BASE_PRIORITY;
            }

            public override bool CanSwitchTargets(Dictionary<string, object> values)
            {
                return false;
            }
        }
    }
}
