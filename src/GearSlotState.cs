/*
 * Gear slot states, locked and unlocked variants, plus equipped.
 */
using UnityEngine;

public enum GearSlotState {
    GEAR_EQUIP,
    GEAR_FIND,
    GEAR_CRAFT,
    GEAR_LOCKED_EQUIP,
    GEAR_LOCKED_FIND,
    GEAR_LOCKED_CRAFT,
    GEAR_EQUIPPED
}
