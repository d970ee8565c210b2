/*
 * Where a narrative appears: none, battle or menu.
 */
using UnityEngine;

public enum NarrativeUIType {
    None,
    Battle,
    Menu
}
