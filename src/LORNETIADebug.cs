using UnityEngine;

/// <summary>
/// The game's own log for errors that the player saw: they go to the log as errors and are kept
/// in a count, so a test or the host can tell that one happened.
/// </summary>
public static class LORNETIADebug
{
	public static int CriticalErrorCount { get; private set; }

	public static string LastCriticalError { get; private set; }

	public static void LogCriticalError(string message)
	{
		CriticalErrorCount++;
		LastCriticalError = message;
		Debug.LogError("CRITICAL: " + message);
	}
}
