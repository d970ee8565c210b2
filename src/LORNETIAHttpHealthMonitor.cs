using System;

/// <summary>
/// Whether the game still watches its server connection for failures; it is turned off while a
/// connection error is on show and on again when the game reloads.
/// </summary>
public static class LORNETIAHttpHealthMonitor
{
	public static bool IsEnabled { get; private set; }

	static LORNETIAHttpHealthMonitor()
	{
		IsEnabled = true;
	}

	public static void Disable()
	{
		IsEnabled = false;
	}

	public static void Reset()
	{
		IsEnabled = true;
	}
}
