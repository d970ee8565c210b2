using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One row of the era and stable blueprint: a group of wrestlers (an era, stable or event) whose
/// members fighting together get a link bonus, the buff Buff with LinkResultValue1 as its value
/// and LinkResultValue2 as its target or second value.
/// </summary>
public class EraAndStableData : LoadableData
{
	public string Name;
	public Link_Category Category;
	public string Buff;
	public string LinkResultValue1;
	public string LinkResultValue2;
	public string LogoTexture;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		Name = TFUtils.LoadString(dict, "Name", string.Empty);
		Category = (Link_Category)System.Enum.Parse(typeof(Link_Category), TFUtils.LoadString(dict, "Category", "Undefined"));
		// No buff name is null, so the link gives no buff.
		string buff = TFUtils.LoadString(dict, "Buff", string.Empty);
		Buff = buff == string.Empty ? null : buff;
		LinkResultValue1 = TFUtils.LoadString(dict, "LinkResultValue1", string.Empty);
		LinkResultValue2 = TFUtils.LoadString(dict, "LinkResultValue2", string.Empty);
		LogoTexture = TFUtils.LoadString(dict, "LogoTexture", string.Empty);
	}
}
