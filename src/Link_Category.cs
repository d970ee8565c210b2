/*
 * Link categories, with Undefined as the last member, not default.
 */
using UnityEngine;

public enum Link_Category {
    TimedEvent,
    Shatterdome,
    Era,
    Feuds,
    Boost,
    Undefined
}
