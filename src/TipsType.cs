/*
 * Tip groups by timing relative to FTUE; Common is default.
 */
using UnityEngine;

public enum TipsType 
{
    Common,
    BeforeFTUE,
    AfterFTUE
}
