/*
 * Two enums: load-test character kinds and load timer report kinds.
 */
using UnityEngine;

public enum LoadTestCharType 
{ 

    Normal,
    Spine,
    NewModel,
    OldModel
}

public enum LoadTimerReportType
{

    Initial,
    BattleLoad,
    FPS
}
