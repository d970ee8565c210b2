/*
 * Allowed input directions: both, positive y or negative y only.
 */
using UnityEngine;

public enum InputAllowDirection {
    both,
    y_plus,
    y_minus
}
