using UnityEngine;

/// <summary>
/// SIM_NOT_AVAILABLE is 0, so an unset mode reads as PVE with no match played.
/// </summary>
public enum LootInfoMode {
    SIM_NOT_AVAILABLE,                  //PVE Only: No match was played. Right-most label is empty.
    SIM_AVAILABLE,                      //PVE Only: No match played, but a SIM is available for use.
    SIM_RESULT,                         //PVP: Per-Match results that list number of pins scored and time left
    SIM_COMPLETE,                       //PVE Only: After all the match results have been loaded
    LOOT                                //This info is from inputted data passed into Update_Screen.Populate();
}
