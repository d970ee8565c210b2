using UnityEngine;
using System.Collections.Generic;
using MisaFen;

/* Class Overview:
 *		One gem colour of the board: its name, texture and the weight with which new gems of this
 *	colour drop, raised for a turn by drop-rate boosts.
 */
public class GemData : LoadableData
{
	public string DisplayName { get; private set; }
	public string TexturePath { get; private set; }
	// the colourless gem that the effects tint with the colour; empty when there is none
	public string TexturePath_Blank { get; private set; }
	public GemType BlockColor { get; private set; }
	public int NormalWeight { get; private set; }
	// the normal weight plus the boosts of this turn
	public int WeightBonus { get; set; }

	public int Weight
	{
		get { return Mathf.Max(0, NormalWeight + WeightBonus); }
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "GemID", TFUtils.LoadString(dict, "ID", string.Empty));
		DisplayName = TFUtils.LoadLocalizedString(dict, "DisplayName", ID);
		TexturePath = TFUtils.LoadString(dict, "Texture", string.Empty);
		TexturePath_Blank = TFUtils.LoadString(dict, "Texture_Blank", string.Empty);
		BlockColor = (GemType)System.Enum.Parse(typeof(GemType), TFUtils.LoadString(dict, "BlockColor", ID));
		NormalWeight = TFUtils.LoadInt(dict, "Weight", 0);
	}
}
