using System.Collections.Generic;
using System.IO;
using MisaFen;

/// <summary>
/// The links between superstars: mEraLinkGroup gives, by link ID, the superstar groups in it.
/// </summary>
public class WrestlerLinksDataManager : DataManager<WrestlerLinksDataManager, WrestlerLinksData>
{
	public Dictionary<string, List<string>> mEraLinkGroup = new Dictionary<string, List<string>>();

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_WrestlerLinks.json");
	}

	protected override void OnDataAdded(WrestlerLinksData data, Dictionary<string, object> dict)
	{
		mEraLinkGroup[data.ID] = data.SSGroupIDs;
	}

	public override void Unload()
	{
		base.Unload();
		mEraLinkGroup.Clear();
	}

	/// <summary>
	/// The links the superstar group belongs to, in table order.
	/// </summary>
	public List<WrestlerLinksData> GetLinksOfGroup(string ssGroupID)
	{
		return DatabaseArray.FindAll(d => d.SSGroupIDs.Contains(ssGroupID));
	}
}
