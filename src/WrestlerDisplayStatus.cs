using UnityEngine;

public enum WrestlerDisplayStatus 
{

    Normal=0,   //also will do "Active" (green)
    Healing,
    Injured,
    Empty,
    AddInventory,
    Greyedout,
    InFightCardOrFactionFeud,
    InDefence,
    FeudOppInjured,

    /// <summary>
    /// Count is 9, the number of statuses from Normal through FeudOppInjured.
    /// </summary>
    Count       //counter
}
