/*
 * Reward tile display modes; Currency is the zero default.
 */
using UnityEngine;

public enum RewardTileMode {
    Currency,
    Looted,
    PrepDisplay,
    LootGemCounter,
    PostMatchRankPoint, //v0.10.0.4
    PostMatchFamePoint, //v0.10.0.4
}
