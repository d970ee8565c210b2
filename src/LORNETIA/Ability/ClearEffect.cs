/*
 * Holds the status-clearing trigger and two abstract bases for timed targeting effects and
 * recurring effects. All three follow the same sequence: read the ability and tuning numbers from
 * the values dictionary, roll a chance out of 100, apply the effect to each target from
 * WPGame.GetCurrentTargets, then ask ShouldChangeGameState whether the puzzle should move to
 * DestroyExistingMatches. ClearEffect picks positive or negative effects from a string. The bases
 * leave the effect type and whether the owner is the target to their subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Frozen;
using MisaFen;

namespace LORNETIA.Ability
{
    namespace TriggerScript
    {
        public class ClearEffect : AbilityTriggerScript
        {
            public ClearEffect()
                : base() { }

            public override void Trigger(Dictionary<string, object> values)
            {
                AbilityState abilityState = values["AbilityState"] as AbilityState;
                // chance at total of 100 that it will activate.
                int clearChance = UnityEngine.Mathf.Max(1, (int)values["val1"]); //out of 100 chance for it to succeed
                String typeStr = (string)values["TriggerMinVal2"];
                // Also clamped to at least 1 turn.
                int numberOfTurns = UnityEngine.Mathf.Max(1, (int)values["val3"]);

                ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

                bool isPositive;
                // Lower-casing lets "Positive" or "NEGATIVE" match; a null string throws here.
                switch (typeStr.ToLower())
                {
                    case "positive":
                        isPositive = true;
                        break;
                    case "negative":
                        isPositive = false;
                        break;
                    default:
                        // Any other string leaves without rolling and without the game-state
                        // check, so the puzzle state stays unchanged.
                        return;
                }

                if (LORNETIARandom.GetRandomIndex(100) < clearChance)
                {
                    // The same flag picks the target group and which kind of effect is cleared.
                    List<PlayerState> currentTargets = MisaFen.Singleton<WPGame>.Instance.GetCurrentTargets(abilityState, isPositive);
                    foreach (PlayerState currentTarget in currentTargets)
                    {
                        currentTarget.ClearStatusEffects(isPositive, numberOfTurns);
                    }
                }

                // Runs after the roll, whether it succeeded or not.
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
                // This comparison is case-sensitive, unlike Trigger, so switching is refused only
                // for the exact text "negative"; anything else, including "positive", allows it.
                return ((string)values["TriggerMinVal2"] != "negative");
            }

        }

        public abstract class TargetingEffectAbilityTriggerScript : AbilityTriggerScript
        {
            protected TargetingEffectAbilityTriggerScript()
                : base() { }

            /// <summary>
            /// Static so subclasses can call it without state; the effect kind and the owner flag
            /// come from the caller, the chance, turns and value from val1 to val3.
            /// </summary>
            protected static void ActivateTargetingEffect(Dictionary<string, object> values, TargetingEffectInfo.Types _type, bool _effectTargetIsOwner)
            {
                AbilityState abilityState = values ["AbilityState"] as AbilityState;
                int activateChance = (int)values["val1"];
                int numberOfTurns = (int)values["val2"];
                // val3 is read through LoadInt with -1 given as the fallback, unlike val1 and
                // val2, which are cast directly and so must be boxed ints.
                int effectValue = MisaFen.TFUtils.LoadInt(values, "val3", -1);

                ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

                if (LORNETIARandom.GetRandomIndex(100) < activateChance)
                {					
                    if (abilityState != null) {
                        // The target flag is the inverse of _effectTargetIsOwner, so passing true
                        // for the owner passes false here.
                        List<PlayerState> currentTargets = MisaFen.Singleton<WPGame>.Instance.GetCurrentTargets (abilityState, !_effectTargetIsOwner);
                        foreach (PlayerState currentTarget in currentTargets) {
                            currentTarget.AddTargetingEffect (_type, numberOfTurns, effectValue);
                        }
                    }
                }

                // Reached even when abilityState is null or the roll failed.
                if (ShouldChangeGameState(triggerType))
                {
                    PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
                }
            }

            public override bool CanSwitchTargets(Dictionary<string, object> values)
            {
                return false;
            }

        }

        public abstract class RecurringEffectAbilityTriggerScript :  AbilityTriggerScript
        {
            protected RecurringEffectAbilityTriggerScript()
                : base() { }

            /// <summary>
            /// Unlike the targeting helper, the turn count comes from the caller, and the optional
            /// callback and param are passed through unchanged to every target.
            /// </summary>
            protected void ActivateRecurringEffect(Dictionary<string, object> values, RecurringEffectInfo.Types _type, bool _effectTargetIsOwner
                , int turnCount
                , bool addToExistingEffect = false
                , System.Func<object, bool> callback = null
                , object param = null)
            {
                AbilityState abilityState = values["AbilityState"] as AbilityState;
                int activateChance = (int)values["val1"];
                // Any zero or negative count becomes -1, so 0 and -5 both pass -1 while 3 stays 3.
                if (turnCount <= 0) { turnCount = -1; }

                ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

                if (LORNETIARandom.GetRandomIndex(100) < activateChance)
                {
                    if (abilityState != null)
                    {
                        List<PlayerState> currentTargets = MisaFen.Singleton<WPGame>.Instance.GetCurrentTargets(abilityState, !_effectTargetIsOwner);
                        foreach (PlayerState currentTarget in currentTargets)
                        {
                            // The two fixed false arguments are the same for every recurring
                            // effect started here; only addToExistingEffect comes from the caller.
                            currentTarget.AddRecurringEffect(abilityState, turnCount, callback, param, _type, false, false, addToExistingEffect);
                        }
                    }
                }

                if (ShouldChangeGameState(triggerType))
                {
                    PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
                }
            }


            public override bool CanSwitchTargets(Dictionary<string, object> values)
            {
                return false;
            }
        }
    }
}
