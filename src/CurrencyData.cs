using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the currency blueprint: every countable item of the inventory.
/// </summary>
public class CurrencyData : LoadableData
{
	public string Name;
	public string Description;
	public CurrencyCategoryEnum CurrencyCategory;
	public string IconTexture;
	// For a shard: the superstar group it activates and promotes.
	public string CharacterShardGroupId;
	// A currency that refills by itself: one unit every RegenerationTimeInMin minutes up to
	// RegenerationMax.
	public RegenerationTimerType RegenerationType;
	public int RegenerationTimeInMin;
	public int RegenerationMax;

	/// <summary>
	/// The name in the current language.
	/// </summary>
	public string CurrencyName
	{
		get { return LORNETIALocalization.Get(Name); }
	}

	public string CurrencyNameUnlocalized
	{
		get { return Name; }
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		Name = TFUtils.LoadString(dict, "Name", ID);
		Description = TFUtils.LoadString(dict, "Description", string.Empty);
		CurrencyCategory = (CurrencyCategoryEnum)Enum.Parse(typeof(CurrencyCategoryEnum), TFUtils.LoadString(dict, "Category", "NormalCurrency"));
		IconTexture = TFUtils.LoadString(dict, "Icon", "UI/Currency/" + ID);
		CharacterShardGroupId = TFUtils.LoadString(dict, "ShardGroup", string.Empty);
		RegenerationType = (RegenerationTimerType)Enum.Parse(typeof(RegenerationTimerType), TFUtils.LoadString(dict, "Regeneration", "None"));
		RegenerationTimeInMin = TFUtils.LoadInt(dict, "RegenerationTimeInMin", 0);
		RegenerationMax = TFUtils.LoadInt(dict, "RegenerationMax", 0);
	}

	public void LoadTextureToImage(Image image)
	{
		new InventoryItem(this).LoadItemTextureToImage(image);
	}
}
