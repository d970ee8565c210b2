using UnityEngine;

// Different ways to selected gems.
public enum GemSelectionType {

    /// <summary>
    /// Manual is 0, so unset selection defaults to Manual rather than Random.
    /// </summary>
    Manual,
    Random
}
