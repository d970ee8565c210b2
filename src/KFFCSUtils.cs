using System;
using UnityEngine;

/// <summary>
/// Device settings that the analytics report.
/// </summary>
public static class KFFCSUtils
{
	// The player's choice, 1 (the default) when notifications may be shown.
	public const string PUSH_ENABLED_KEY = "PushNotificationsEnabled";

	public static bool IsPushNotificationsEnabled()
	{
		return PlayerPrefs.GetInt(PUSH_ENABLED_KEY, 1) == 1;
	}
}
