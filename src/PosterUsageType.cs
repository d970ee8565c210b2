using UnityEngine;

public enum PosterUsageType {
    New,
    Dupe,
    /// <summary>
    /// None is 2; an unset usage reads as New.
    /// </summary>
    None,
    Activate
}
