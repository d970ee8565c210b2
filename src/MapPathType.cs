/*
 * Map path kinds: one main path and five numbered sub paths.
 */
using UnityEngine;

public enum MapPathType {
    Main,
    Sub1,
    Sub2,
    Sub3,
    Sub4,
    Sub5
}
