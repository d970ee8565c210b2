using System;
using MisaFen;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One thing the player can hold or be given: a poster, a currency, a skin or a weapon, with the
/// blueprint row it comes from.
/// </summary>
public class InventoryItem
{
	public InventoryItemType ItemType { get; private set; }
	public PosterData Poster { get; private set; }
	public CurrencyData Currency { get; private set; }
	public SkinData Skin { get; private set; }
	public WeaponData Weapon { get; private set; }
	// Whether a poster given by the gacha recruits a new wrestler or is a duplicate.
	public PosterUsageType PosterUsage = PosterUsageType.None;

	public InventoryItem(PosterData poster)
	{
		Poster = poster;
		ItemType = InventoryItemType.Poster;
	}

	public InventoryItem(CurrencyData currency)
	{
		Currency = currency;
		ItemType = InventoryItemType.Currency;
	}

	public InventoryItem(SkinData skin)
	{
		Skin = skin;
		ItemType = InventoryItemType.Skin;
	}

	public InventoryItem(WeaponData weapon)
	{
		Weapon = weapon;
		ItemType = InventoryItemType.Weapon;
	}

	/// <summary>
	/// Looks the id up among posters, currencies, skins and weapons, in that order; an id that
	/// none of them has gives an Empty item.
	/// </summary>
	public InventoryItem(string itemId)
	{
		ItemType = InventoryItemType.Empty;
		if (string.IsNullOrEmpty(itemId))
		{
			return;
		}
		Poster = DataManagerCore<PosterDataManager, PosterData>.Instance.GetData(itemId);
		Currency = Poster != null ? null : DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(itemId);
		Skin = Poster != null || Currency != null ? null : DataManagerCore<SkinDataManager, SkinData>.Instance.GetData(itemId);
		Weapon = Poster != null || Currency != null || Skin != null ? null : DataManagerCore<WeaponDataManager, WeaponData>.Instance.GetData(itemId);
		if (Poster != null)
		{
			ItemType = InventoryItemType.Poster;
		}
		else if (Currency != null)
		{
			ItemType = InventoryItemType.Currency;
		}
		else if (Skin != null)
		{
			ItemType = InventoryItemType.Skin;
		}
		else if (Weapon != null)
		{
			ItemType = InventoryItemType.Weapon;
		}
	}

	public string GetItemID()
	{
		switch (ItemType)
		{
			case InventoryItemType.Poster:
				return Poster.ID;
			case InventoryItemType.Currency:
				return Currency.ID;
			case InventoryItemType.Skin:
				return Skin.ID;
			case InventoryItemType.Weapon:
				return Weapon.ID;
		}
		return string.Empty;
	}

	/// <summary>
	/// The localization key of the item's name.
	/// </summary>
	public string GetItemName()
	{
		switch (ItemType)
		{
			case InventoryItemType.Poster:
				return Poster.Name;
			case InventoryItemType.Currency:
				return Currency.Name;
			case InventoryItemType.Weapon:
				return Weapon.Name;
		}
		return GetItemID();
	}

	/// <summary>
	/// The rarity of the wrestler a poster recruits, or of a weapon; other items have none.
	/// </summary>
	public int Rarity
	{
		get
		{
			if (Poster != null)
			{
				return Poster.Rarity;
			}
			return Weapon != null ? Weapon.Rarity : 0;
		}
	}

	private string GetTexturePath()
	{
		switch (ItemType)
		{
			case InventoryItemType.Poster:
				return Poster.PosterTexture;
			case InventoryItemType.Currency:
				return Currency.IconTexture;
			case InventoryItemType.Weapon:
				return Weapon.IconPath;
		}
		return null;
	}

	/// <summary>
	/// Shows the item's icon in image, then calls callback with the texture's path, the texture
	/// and param. An item without an icon leaves the image as it was.
	/// </summary>
	public void LoadItemTextureToImage(Image image, Action<string, Texture, object> callback = null, object param = null)
	{
		string path = GetTexturePath();
		if (string.IsNullOrEmpty(path))
		{
			return;
		}
		Texture2D texture = Resources.Load<Texture2D>(path);
		if (image != null && texture != null)
		{
			image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			image.enabled = true;
		}
		if (callback != null)
		{
			callback(path, texture, param);
		}
	}
}
