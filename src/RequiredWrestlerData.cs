using System.Collections.Generic;
using MisaFen;

/// <summary>
/// A superstar of db_RequiredWrestlers.json, whose bundles stay loaded between battles (the
/// superstars of the tutorial and the start of the game). The row's ID is the superstar's.
/// </summary>
public class RequiredWrestlerData : LoadableData
{
	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "WrestlerID", TFUtils.LoadString(dict, "ID"));
	}
}
