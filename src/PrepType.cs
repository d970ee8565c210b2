/*
 * Match layouts, from one versus one up to three versus three.
 */
using UnityEngine;

public enum PrepType {
    Match_1v1,
    Match_1v1v1,
    Match_1v3,
    Match_2v2,
    Match_3v3
}
