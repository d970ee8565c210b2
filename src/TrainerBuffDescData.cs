using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One row of the buff description blueprint: the texts of a buff (by its buff name) for the
/// player's side and for the opponent's, with the tags &lt;val1&gt;, &lt;val2&gt;, &lt;gem_type&gt;
/// and &lt;move_color&gt; that BuffData.ReplaceDescription fills.
/// </summary>
public class TrainerBuffDescData : LoadableData
{
	public string desc;
	public string descAI;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		desc = TFUtils.LoadString(dict, "Desc", string.Empty);
		descAI = TFUtils.LoadString(dict, "DescAI", desc);
	}
}
