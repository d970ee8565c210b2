using UnityEngine;

/// <summary>
/// Store tabs; None is the zero default value.
/// </summary>
public enum StoreTabType {
    None,
    Offers,
    Cash,
    Gold
}
