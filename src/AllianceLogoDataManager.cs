using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The faction logos. Their textures load on demand; a loaded logo's sprite is kept for the next
/// tile that shows it.
/// </summary>
public class AllianceLogoDataManager : DataManager<AllianceLogoDataManager, AllianceLogoData>
{
	private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_AllianceLogos.json");
	}

	/// <summary>
	/// The logo marked default, else the first.
	/// </summary>
	public AllianceLogoData GetDefaultLogoData()
	{
		AllianceLogoData logo = DatabaseArray.Find(l => l.IsDefault);
		return logo ?? (DatabaseArray.Count > 0 ? DatabaseArray[0] : null);
	}

	/// <summary>
	/// The logo of a faction symbol (its file name or ID); the default one for an unknown symbol.
	/// </summary>
	public AllianceLogoData GetLogoData(string symbol)
	{
		AllianceLogoData logo = DatabaseArray.Find(l => l.Filename == symbol || l.ID == symbol);
		return logo ?? GetDefaultLogoData();
	}

	/// <summary>
	/// The sprite of a logo loaded before, or null.
	/// </summary>
	public Sprite GetSprite(AllianceLogoData logo)
	{
		Sprite sprite;
		return logo != null && sprites.TryGetValue(logo.ID, out sprite) ? sprite : null;
	}

	public Sprite GetSprite(string symbol)
	{
		return GetSprite(GetLogoData(symbol));
	}

	/// <summary>
	/// Loads the logo's texture into the image and keeps its sprite.
	/// </summary>
	public void LoadLogoIconFromODL(AllianceLogoData logo, Image image)
	{
		if (logo == null || image == null)
			return;
		LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(logo.TexturePath, image, null, null, false, true, delegate
		{
			if (image.sprite != null)
				sprites[logo.ID] = image.sprite;
		});
	}

	public void LoadLogoIconFromODL(string symbol, Image image)
	{
		LoadLogoIconFromODL(GetLogoData(symbol), image);
	}
}
