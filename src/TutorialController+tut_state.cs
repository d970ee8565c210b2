/*
 * Shared TutorialController constants, a popup layout enum, and a static tooltip anchor that
 * Func_CheckCondition uses once and then clears.
 */
using UnityEngine;

public partial class TutorialController
{
    public const string RESET_USER_DATA_EVENT_ID = "TutorialEndMessage";
    public static GameObject toolTipRoot = null;

    public enum PopupType
    {
        Reguler_Left  = 0,
        Reguler_Right = 1,
        Big_Left      = 2,
        Big_Right     = 3
    }
}
