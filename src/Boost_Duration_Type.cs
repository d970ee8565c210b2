/*
 * Boost duration kinds, from one-time to limited and persistent boosts.
 */
using UnityEngine;

public enum Boost_Duration_Type {
    OneTime,
    Persistent,
    TimeLimited,
    ConditionLimited,
    UserLimited
}
