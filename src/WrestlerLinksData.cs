using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One link (an era or stable of the EraAndStable blueprint, by its ID) and the superstar groups
/// that belong to it, comma separated in the SSGroups column.
/// </summary>
public class WrestlerLinksData : LoadableData
{
	public List<string> SSGroupIDs { get; private set; }

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "LinkID", TFUtils.LoadString(dict, "ID", string.Empty));
		SSGroupIDs = new List<string>();
		foreach (string id in TFUtils.LoadString(dict, "SSGroups", string.Empty).Split(','))
		{
			if (id.Trim().Length > 0)
			{
				SSGroupIDs.Add(id.Trim());
			}
		}
	}
}
