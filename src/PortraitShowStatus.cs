/*
 * Portrait visibility states: show, hide, stay or selected.
 */
using UnityEngine;

public enum PortraitShowStatus {
    Show,
    Hide,
    Stay,
    Selected
}
