/*
 * Stamina pools: one for PVE and one for PVP.
 */
using UnityEngine;

public enum StaminaType {
    PVE,
    PVP
}
