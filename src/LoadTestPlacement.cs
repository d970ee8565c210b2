/*
 * Character placements for load tests; None is the zero default.
 */
using UnityEngine;

public enum LoadTestPlacement
{

    None,
    Side5v5,
    Facing5
}
