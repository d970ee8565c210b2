/*
 * Player one visual effect kinds: muzzle flash, slash, explosion, arrow.
 */
using UnityEngine;

public enum P1_VFX_Enum {
    MuzzleFlash,
    Slash,
    Explosion,
    Arrow
}
