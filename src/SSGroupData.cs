using System;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One row of the superstar group blueprint: a superstar whose rarities are separate wrestler rows
/// sharing its ID as their GroupID, with the looks that all of them share.
/// </summary>
public class SSGroupData : LoadableData
{
	public string Name;
	public CharacterType CharacterType;
	public string SuperstarStyle;
	public string DefaultSkinVisualID;
	public string PortraitTexture;
	public string PortraitTextureBig;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		Name = TFUtils.LoadString(dict, "Name", ID);
		CharacterType = (CharacterType)Enum.Parse(typeof(CharacterType), TFUtils.LoadString(dict, "CharacterType", "Human"));
		SuperstarStyle = TFUtils.LoadString(dict, "SuperstarStyle", string.Empty);
		DefaultSkinVisualID = TFUtils.LoadString(dict, "DefaultSkinVisual", ID);
		PortraitTexture = TFUtils.LoadString(dict, "Portrait", "Portrait_" + ID);
		PortraitTextureBig = TFUtils.LoadString(dict, "PortraitBig", "UI/Wrestlers/" + PortraitTexture);
	}

	/// <summary>
	/// The group's wrestler of the lowest rarity; null when no wrestler names the group.
	/// </summary>
	public WrestlerData BaseWrestler
	{
		get
		{
			WrestlerData result = null;
			foreach (WrestlerData wrestler in DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetDatabase())
			{
				if (wrestler.GroupID == ID && (result == null || wrestler.Rarity < result.Rarity))
				{
					result = wrestler;
				}
			}
			return result;
		}
	}

	public int BaseRarity
	{
		get
		{
			WrestlerData wrestler = BaseWrestler;
			return wrestler != null ? wrestler.Rarity : 1;
		}
	}
}
