/*
 * Narrative timing points around waves, nodes and battles; None default.
 */
using UnityEngine;

public enum NarrativeType {
    None,
    PreWave,
    PostWave,
    PreNode,
    PostNode,
    PreBattle,
    PostBattle
}
