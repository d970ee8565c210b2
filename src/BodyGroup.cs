/*
 * Body size groups; the zero default value is Small.
 */
using UnityEngine;

public enum BodyGroup {
    Small,
    Medium,
    Large
}
