using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One row of the XP table blueprint.
/// </summary>
public class XPTableData : LoadableData
{
	int mMaxLevel;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		mMaxLevel = TFUtils.LoadInt(dict, "MaxLevel", 150);
	}

	public int GetMaxLevel()
	{
		return mMaxLevel;
	}
}
