/*
 * Prop target kinds; None is the zero default value.
 */
using UnityEngine;

public enum PropTargetType {
    None,
    Ability,
    Strike
}
