using UnityEngine;

// Determines the condition that must be met for the gacha bonus to be fulfilled.
public enum GachaBonusConditionType 
{

    /// <summary>
    /// TOTAL is the only member, so any default value equals TOTAL.
    /// </summary>
    TOTAL
}
