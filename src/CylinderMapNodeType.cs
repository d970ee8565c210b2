/*
 * Node kinds on a cylinder map: quest, corner or building sizes.
 */
using UnityEngine;

public enum CylinderMapNodeType {
    Quest,
    Corner,
    Building8x8,
    Building8x4
}
