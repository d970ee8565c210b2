/*
 * Map progression states; Locked is the zero default value.
 */
using UnityEngine;

public enum MapProgression {
    Locked,
    Unlocked,
    UnlockedCantPlay,
    Completed
}
