/*
 * Special match modifiers; None is the zero default value.
 */
using UnityEngine;

public enum SpecialMatchModifier {
    None,
    CPUAbilitiesOnly
}
