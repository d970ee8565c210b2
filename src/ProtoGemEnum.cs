/*
 * Prototype gem kinds; None is the zero default value.
 */
using UnityEngine;

public enum ProtoGemEnum {
    None,
    Attack,
    Heal,
    Red,
    Blue,
    Green,
    Yellow,
    Purple,
}
