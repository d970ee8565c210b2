/*
 * Store confirmation kinds: offer, conversion or loot, Offer default.
 */
using UnityEngine;

public enum StoreConfirmMode
{
    OFFER,
    CONVERSION,
    LOOT,
}
