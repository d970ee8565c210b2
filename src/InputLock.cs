using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts the locks on the player's input; input is free when every Lock has had its Unlock. A
/// button lock (the tutorial) lets only the listed buttons through.
/// </summary>
public static class InputLock
{
	public static int lockInputCount;

	static List<GameObject> sAllowedButtons;

	public static void Lock()
	{
		lockInputCount++;
	}

	public static void Unlock()
	{
		if (lockInputCount > 0)
		{
			lockInputCount--;
		}
	}

	public static void ForceUnlock()
	{
		lockInputCount = 0;
	}

	/// <summary>
	/// With includeButtonLock, a running button lock counts as locked too.
	/// </summary>
	public static bool IsLocked(bool includeButtonLock = true)
	{
		return lockInputCount > 0 || (includeButtonLock && sAllowedButtons != null);
	}

	public static void LockButtonInput(List<GameObject> allowedButtons)
	{
		sAllowedButtons = new List<GameObject>(allowedButtons);
	}

	public static void UnlockButtonInput(GameObject[] buttons)
	{
		if (sAllowedButtons != null)
		{
			sAllowedButtons.AddRange(buttons);
		}
	}

	public static void StopButtonLock()
	{
		sAllowedButtons = null;
	}

	/// <summary>
	/// Whether a tap on the button goes through the button lock.
	/// </summary>
	public static bool IsButtonAllowed(GameObject button)
	{
		return sAllowedButtons == null || sAllowedButtons.Contains(button);
	}
}
