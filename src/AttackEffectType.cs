/*
 * Enum of attack visual effects, with None as the zero default.
 */
using JsonFx.Json;
using UnityEngine.Events;

public enum AttackEffectType {
    None,
    GunFire,
    SwordSlash,
    Arrow,
    Explosion,
}
