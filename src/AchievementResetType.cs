using UnityEngine;

// Achievements can Never or Daily reset
public enum AchievementResetType
{
    /// <summary>
    /// Never is 0, so an unset reset type means no reset.
    /// </summary>
    Never,
    Daily
}
