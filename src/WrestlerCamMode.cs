using JsonFx.Json;
using JsonFx.Serialization;
using UnityEngine;
using UnityEngine.UI;

public enum WrestlerCamMode
{
    Default,        //base mode
    FaceSide,
    Recruit,

    None,           //reset settings for re-use. NOTE TO DEVS: USE THIS ONLY IF NEED BE!

    /// <summary>
    /// Count is 4, the number of members before it, with None included.
    /// </summary>
    Count           //Not an actual mode. Just here so we can have counter flexibility.
}
