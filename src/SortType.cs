/*
 * Sort orders: alphabetical or by amount, Alphabetical being default.
 */
using UnityEngine;

public enum SortType {
    Alphabetical,
    Amount
}
