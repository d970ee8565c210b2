/*
 * Shared helper for trigger scripts that add a colour-keyed damage boost. On a successful chance
 * roll it adds a boost of the caller's damage type to each current target, then may move the
 * puzzle into the match-destroying state. Subclasses choose the damage type by calling
 * ChangeDamageTypeByColor.
 */
using System.Collections.Generic;
using UnityEngine;
using Frozen;
using Frozen.Game;

namespace LORNETIA.Ability
{
    namespace TriggerScript
    {
        public abstract class ChangeDamageTypeByColorAbilityTriggerScript : AbilityTriggerScript
        {
            protected ChangeDamageTypeByColorAbilityTriggerScript()
                : base() { }

            protected void ChangeDamageTypeByColor(Dictionary<string, object> values, DamageBoostInfo.DamageType damageType)
            {
                AbilityState abilityState = values["AbilityState"] as AbilityState;
                int activateChance = (int)values["val1"];
                int effectSelf = (int)values["val2"];
                int turnCount = (int)values["val3"];
                // The boost colour comes from "TriggerMinVal4", not from a "val" key.
                GemType gemType = (GemType)values["TriggerMinVal4"];

                ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

                if (LORNETIARandom.GetRandomIndex(100) < activateChance)
                {
                    // effectSelf does two jobs: zero or less passes true to GetCurrentTargets, and
                    // the same number is handed on to AddDamageBoost.
                    List<PlayerState> currentTargets = MisaFen.Singleton<WPGame>.Instance.GetCurrentTargets(abilityState, (effectSelf <= 0));
                    foreach (PlayerState currentTarget in currentTargets)
                    {
                        currentTarget.AddDamageBoost(gemType, effectSelf, turnCount, damageType);
                    }
                }

                // This check runs whether or not the roll succeeded.
                if (ShouldChangeGameState(triggerType))
                {
                    PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
                }
            }

            public override bool CanSwitchTargets(Dictionary<string, object> values)
            {
                return true;
            }

        }
    }
}
