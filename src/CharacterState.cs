/*
 * Character condition states; Normal is the zero default.
 */
using UnityEngine;

public enum CharacterState {
    Normal,
    Attack,
    Charged,
    Critical,
    Dead,
    Unknown,
}
