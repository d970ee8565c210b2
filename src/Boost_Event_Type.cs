using UnityEngine;

/// <summary>
/// Both is 0, so an unset field holds Both, not All.
/// </summary>
public enum Boost_Event_Type {
    Both,       //This will be the rare exception
    PVE,
    PVP,
    All,
    FF
}
