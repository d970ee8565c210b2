using System.Collections.Generic;
using MisaFen;

/// <summary>
/// A costume of a superstar group, as a row of db_Skins.json: the look (SkinVisual) it unlocks,
/// and the costume-bonus group (BoostGroupID) that its group's skins count toward.
/// </summary>
public class SkinData : LoadableData
{
	public string SkinVisualID;
	public string SSGroupID;
	public string BoostGroupID;

	public SkinVisualData SkinVisual
	{
		get { return DataManagerCore<SkinVisualDataManager, SkinVisualData>.Instance.GetData(SkinVisualID, true); }
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		base.Populate(dict);
		SkinVisualID = TFUtils.LoadString(dict, "SkinVisual", ID);
		SSGroupID = TFUtils.LoadString(dict, "SSGroup", string.Empty);
		BoostGroupID = TFUtils.LoadString(dict, "BoostGroupID", string.Empty);
	}
}
