using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One size the weapon cache can be expanded to (Limit weapons) and its price in hard currency.
/// </summary>
public class WeaponCacheLimitData : LoadableData
{
	public int Limit;
	public int HCCost;

	public override void Populate(Dictionary<string, object> dict)
	{
		base.Populate(dict);
		Limit = TFUtils.LoadInt(dict, "Limit", 0);
		HCCost = TFUtils.LoadInt(dict, "HCCost", 0);
	}
}
