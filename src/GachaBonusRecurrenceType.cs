using UnityEngine;

// Determines how often the bonus recurs.
public enum GachaBonusRecurrenceType 
{

    /// <summary>
    /// ONE_TIME is the only member and is 0, the default value.
    /// </summary>
    ONE_TIME
}
