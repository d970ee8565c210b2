/*
 * Opponent attack motion kinds; LungeForward is the zero default.
 */
using UnityEngine;

public enum OpponentAttackBehavior {
    LungeForward,
    StepForward,
    InPlace
}
