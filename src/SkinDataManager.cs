using System.Collections.Generic;
using System.IO;
using MisaFen;

/// <summary>
/// The costumes of db_Skins.json, by superstar group.
/// </summary>
public class SkinDataManager : DataManager<SkinDataManager, SkinData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Skins.json");
	}

	/// <summary>
	/// The costumes of the superstar group, in table order; empty when it has none.
	/// </summary>
	public List<SkinData> FindAll(string ssGroupID)
	{
		return DatabaseArray.FindAll(s => s.SSGroupID == ssGroupID);
	}

	/// <summary>
	/// The costume-bonus group of the superstar group's costumes; null when none of them has one.
	/// </summary>
	public string GetSkinBoostGroupID(string ssGroupID)
	{
		SkinData skin = DatabaseArray.Find(s => s.SSGroupID == ssGroupID && !string.IsNullOrEmpty(s.BoostGroupID));
		return skin == null ? null : skin.BoostGroupID;
	}
}
