/*
 * Quest availability schedules; Unset is last, so default is Always.
 */
using UnityEngine;

public enum QuestAvailabilityType {
    Always,
    Weekly,
    Monthly,
    Date,
    Unset
}
