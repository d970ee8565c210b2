using UnityEngine;

/// <summary>
/// Formatted logging for the game's own checks.
/// </summary>
public static class DebugUtils
{
	public static void LogErrorFormat(string format, params object[] args)
	{
		Debug.LogError(args.Length == 0 ? format : string.Format(format, args));
	}
}
