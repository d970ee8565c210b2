/*
 * Roster controller kinds; SS is the zero default value.
 */
using JsonFx.Json;
using JsonFx.Serialization;
using UnityEngine;
using UnityEngine.UI;

public enum RosterControllerType {
    SS,
    Cam,
    Rope
}
