using UnityEngine;
using MisaFen;

/// <summary>
/// How a currency refills by itself: None never; Timed one unit every RegenerationTimeInMin
/// minutes up to RegenerationMax. Read from the currency blueprint's Regeneration column.
/// </summary>
public enum RegenerationTimerType {
	None,
	Timed,
}
