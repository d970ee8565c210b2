using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One row of the wrestler blueprint.
/// </summary>
public class WrestlerData : LoadableData
{
	public string Name;
	public string Title;
	public string GroupID;
	public int Rarity;
	public int HP;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		Name = TFUtils.LoadString(dict, "Name", string.Empty);
		Title = TFUtils.LoadString(dict, "Title", string.Empty);
		GroupID = TFUtils.LoadString(dict, "GroupID", ID);
		Rarity = TFUtils.LoadInt(dict, "Rarity", 1);
		HP = TFUtils.LoadInt(dict, "HP", 100);
	}
}
