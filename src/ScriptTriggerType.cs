/*
 * Script trigger sources; None is the zero default value.
 */
using UnityEngine;

public enum ScriptTriggerType {
    None,
    ActiveAbility,
    PassiveAbility,
    Countdown,
    Trap,
    Consumable
}
