/*
 * Skin rarities start at 1, so default zero matches no member.
 */
using UnityEngine;

public enum SkinRarity {
    Common = 1,
    Uncommon = 2,
    Rare = 3
}
