using UnityEngine;

// Evo Sequence modes.
public enum EvoSequenceMode
{

    LevelUp, // We are doing a regular level up.
    Activate, // We are doing an activate evo mode.
    Promote, // We are doing a promote evo mode.
    /// <summary>
    /// None is 3, not 0; an unset mode defaults to LevelUp.
    /// </summary>
    None
}
