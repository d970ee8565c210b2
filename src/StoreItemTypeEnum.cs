/*
 * Store item kinds: in-app purchase or conversion, purchase default.
 */
using UnityEngine;

public enum StoreItemTypeEnum {
    IAPPurchase,
    Conversion
}
