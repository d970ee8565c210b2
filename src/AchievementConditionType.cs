using UnityEngine;

/// <summary>
/// What counts toward a game achievement. The Daily_ conditions belong to achievements that reset
/// each day.
/// </summary>
public enum AchievementConditionType
{
	Win_PVE,
	Win_PVP,
	Daily_Win_PVE
}
