/*
 * Skin stack states; None is last, so default is Locked.
 */
using UnityEngine;

public enum SkinStackType {
    Locked,
    New,
    None
}
