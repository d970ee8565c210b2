using System.Collections.Generic;

/// <summary>
/// Multiplayer test support: the player's defense as it is sent to the server.
/// </summary>
public class MPDebug
{
	/// <summary>
	/// The superstars' unique IDs, an empty ID for an empty slot.
	/// </summary>
	public List<string> SerializeBots(List<WrestlerItem> team)
	{
		List<string> ids = new List<string>();
		foreach (WrestlerItem wrestler in team)
		{
			ids.Add(wrestler == null ? string.Empty : wrestler.UniqueId);
		}
		return ids;
	}
}
