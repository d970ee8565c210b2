/*
 * Boost target scopes, from one character up to groups and all.
 */
using UnityEngine;

public enum Boost_Character_Type {
    Single,
    Group,
    Persistent,
    All,
    All_Jaegers_Hybrids,
    All_Kaiju
}
