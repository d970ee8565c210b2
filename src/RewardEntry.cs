using System;
using MisaFen;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item and how many of it a reward gives; Weight is its chance among the entries of a loot
/// or gacha table.
/// </summary>
public class RewardEntry
{
	public InventoryItem ItemRewarded { get; private set; }
	public int Amount;
	public int Weight;
	// The variant of a weapon reward; -1 for none.
	public int VariantNo;

	public RewardEntry(InventoryItem item, int amount)
	{
		ItemRewarded = item;
		Amount = amount;
		VariantNo = -1;
	}

	public RewardEntry(string itemId, int amount, int weight = 0, int variantNo = -1)
		: this(new InventoryItem(itemId), amount)
	{
		Weight = weight;
		VariantNo = variantNo;
	}

	/// <summary>
	/// A reward written "id" or "id:amount" in a blueprint; parent and source only name where it
	/// came from. An id that is no item throws ArgumentException.
	/// </summary>
	public RewardEntry(string rewardString, LoadableData parent, string source, int variantNo = -1, bool isGuaranteed = false)
	{
		string[] parts = (rewardString ?? string.Empty).Split(':');
		ItemRewarded = new InventoryItem(parts[0]);
		if (ItemRewarded.ItemType == InventoryItemType.Empty)
		{
			throw new ArgumentException("Unknown reward item '" + rewardString + "'" + (parent != null ? " in " + parent.ID : string.Empty) + (source != null ? " (" + source + ")" : string.Empty));
		}
		Amount = parts.Length > 1 ? int.Parse(parts[1]) : 1;
		VariantNo = variantNo;
	}

	public string GetItemID()
	{
		return ItemRewarded != null ? ItemRewarded.GetItemID() : string.Empty;
	}

	public string GetItemName()
	{
		return ItemRewarded != null ? ItemRewarded.GetItemName() : string.Empty;
	}

	/// <summary>
	/// The item's name in the current language, with the amount when more than one: "Gold x50".
	/// </summary>
	public string DisplayName
	{
		get
		{
			string name = LORNETIALocalization.Get(GetItemName());
			return Amount > 1 ? name + " x" + Amount : name;
		}
	}

	public void LoadItemTextureToImage(Image image, Action<string, Texture, object> callback = null, object param = null)
	{
		if (ItemRewarded != null)
		{
			ItemRewarded.LoadItemTextureToImage(image, callback, param);
		}
	}
}
