using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One row of the currency blueprint: every countable item of the inventory.
/// </summary>
public class CurrencyData : LoadableData
{
	public string Name;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		Name = TFUtils.LoadString(dict, "Name", ID);
	}
}
