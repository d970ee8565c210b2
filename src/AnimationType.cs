using JsonFx.Json;
using UnityEngine;
using UnityEngine.Events;

// All of the animation types.
public enum AnimationType {
    /// <summary>
    /// Strike is 0, so an unassigned animation type defaults to Strike.
    /// </summary>
    Strike,
    Ability,
    Submission,
    Pin,
    Victory,
    Reset,
    Idle
}
