using System.Collections.Generic;
using MisaFen;

/// <summary>
/// A costume the player holds, of one superstar group; it counts toward that group's costume
/// bonus even for a superstar of the group that the player does not own.
/// </summary>
public class SkinItem
{
	public string ID { get; private set; }
	public string SSGroupID { get; private set; }

	/// <summary>
	/// From {"ID", "SSGroupID"}.
	/// </summary>
	public SkinItem(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		SSGroupID = TFUtils.LoadString(dict, "SSGroupID");
	}
}
