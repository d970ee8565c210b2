using UnityEngine;
using MisaFen;

/// <summary>
/// The sprites and colours that many screens share: gem colours and icons, class icons, rarity
/// stars, map stars and the wrestler portraits. Sprites set on the holder are used first; a named
/// sprite that is not set is loaded from its resource path and kept.
/// </summary>
public class SharedSpritesHolder : Singleton<SharedSpritesHolder>
{
	// Indexed like GetGemTypeIndex: Black, Red, Blue, Green, Yellow, Purple, Loot.
	public Color[] GemColors = new Color[]
	{
		new Color(0.2f, 0.2f, 0.2f), Color.red, Color.blue, Color.green, Color.yellow, new Color(0.6f, 0.2f, 0.8f), new Color(1f, 0.8f, 0.2f)
	};

	// Indexed like GemColors.
	public Sprite[] IconGemSprites = new Sprite[0];
	public Sprite[] ClassIcons = new Sprite[0];
	// Index 0 is the plain star, then one per rarity.
	public Sprite[] RarityStarSprites = new Sprite[0];
	// Indexed by EnhanceInfo.InfoType.
	public Sprite[] SSEnhanceTypeIcons = new Sprite[0];

	public Sprite GoldLootIcon;
	public Sprite MapStarFilledSprite;
	public Sprite MapStarEmptySprite;
	public Sprite IconMissionMenu;

	public const string WRESTLER_PORTRAIT_PATH = "UI/Wrestlers/";
	public const string FACTION_MILESTONE_PATH = "UI/Faction/";

	/// <summary>
	/// The place of a gem colour in GemColors: Black 0, Red 1, Blue 2, Green 3, Yellow 4,
	/// Purple 5, Loot and Rainbow 6; None gives 0.
	/// </summary>
	public int GetGemTypeIndex(GemType gemType)
	{
		switch (gemType)
		{
			case GemType.Red:
				return 1;
			case GemType.Blue:
				return 2;
			case GemType.Green:
				return 3;
			case GemType.Yellow:
				return 4;
			case GemType.Purple:
				return 5;
			case GemType.Loot:
			case GemType.Rainbow:
				return 6;
			default:
				return 0;
		}
	}

	/// <summary>
	/// The colour of a gem type; rainbow and an unset colour are white.
	/// </summary>
	public Color GetGemColor(GemType gemType)
	{
		int index = GetGemTypeIndex(gemType);
		if (gemType == GemType.Rainbow || gemType == GemType.None || GemColors == null || index >= GemColors.Length)
		{
			return Color.white;
		}
		return GemColors[index];
	}

	/// <summary>
	/// The name of the gem's sprite in the text sprite sheet, for &lt;sprite="..."&gt; tags.
	/// </summary>
	public string GetGemTMPSpriteName(GemType gemType)
	{
		return "Gem_" + gemType;
	}

	public Sprite GetIconGemSprite(GemType gemType)
	{
		return Pick(IconGemSprites, GetGemTypeIndex(gemType), "UI/Icons/Icon_Gem_" + gemType);
	}

	public Sprite GetClassIcon(GemType gemType)
	{
		return Pick(ClassIcons, GetGemTypeIndex(gemType), "UI/Icons/Icon_Class_" + gemType);
	}

	public Sprite GetRarityStarSprite(int rarity)
	{
		return Pick(RarityStarSprites, rarity, "UI/Icons/Icon_Star_" + rarity);
	}

	public Sprite GetSSEnhanceTypeIcon(EnhanceInfo.InfoType type)
	{
		return Pick(SSEnhanceTypeIcons, (int)type, "UI/Icons/Icon_Enhance_" + type);
	}

	public Sprite GetFactionMileStoneSprite(string textureName)
	{
		return string.IsNullOrEmpty(textureName) ? null : Resources.Load<Sprite>(FACTION_MILESTONE_PATH + textureName);
	}

	/// <summary>
	/// A portrait by its texture name; null for no name.
	/// </summary>
	public Sprite GetWrestlerPortrait(string textureName)
	{
		return string.IsNullOrEmpty(textureName) ? null : Resources.Load<Sprite>(WRESTLER_PORTRAIT_PATH + textureName);
	}

	public Sprite GetWrestlerPortrait(WrestlerData wrestler)
	{
		return wrestler == null ? null : GetWrestlerPortrait(wrestler.PortraitTexture);
	}

	public Sprite GetWrestlerPortrait(WrestlerItem wrestler)
	{
		return wrestler == null ? null : GetWrestlerPortrait(wrestler.Form);
	}

	// The sprite set on the holder at index, else the one at the resource path.
	Sprite Pick(Sprite[] sprites, int index, string path)
	{
		if (sprites != null && index >= 0 && index < sprites.Length && sprites[index] != null)
		{
			return sprites[index];
		}
		return Resources.Load<Sprite>(path);
	}
}
