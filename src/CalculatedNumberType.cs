/*
 * Names the numbers a damage calculation can report, from per-gem and group totals to boosts, pin
 * multipliers and combo.
 */
using UnityEngine;

/// <summary>
/// Members have implicit values starting at zero, in declaration order.
/// </summary>
public enum CalculatedNumberType {
    AllGemsTotal,
    GemMatch,
    GemGroup,
    GemTotal,
    GemBaseAmount,
    GemMultiplier,
    GemDamageBoostPercent,
    BoostAdditions,
    BoostPercentages,
    AbilityGems,
    PinnedDamageUniversalMultiplier,
    PinnedDamageBonusMultiplier,
    MinDamage,
    StrikeGem,
    PowerGem,
    BlockGem,
    ComboMultiplier
}
