/*
 * Character kinds; None is the zero default.
 */
using UnityEngine;

public enum CharacterType {
    None,
    Human,
    Zombie,
}
