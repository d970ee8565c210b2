using System;
using System.Collections.Generic;
using System.Globalization;
using MisaFen;

/// <summary>
/// One row of the gacha event blueprint: a loot box paid in Currency, drawing from its weight
/// table (WeightTableID), open from StartTime to EndTime (no end: always open), with the items it
/// features ("FeaturedItems", ids split by commas) and the art of its tile.
/// </summary>
public class GachaEventData : LoadableData
{
	public string Name { get; private set; }
	public string LootTableDescription { get; private set; }
	public CurrencyData Currency { get; private set; }
	public int Cost { get; private set; }
	public string WeightTableID { get; private set; }
	// Lower comes first in the list.
	public int Priority { get; private set; }
	public DateTime StartTime { get; private set; }
	public DateTime EndTime { get; private set; }
	public bool HideTimer { get; private set; }
	public string PanelPrefab { get; private set; }
	public string EventBackgroundTexture { get; private set; }

	List<GachaFeaturedItem> mFeatured = new List<GachaFeaturedItem>();

	public GachaWeightTable WeightTable
	{
		get { return DataManagerCore<GachaWeightDataManager, GachaWeightTable>.Instance.GetData(WeightTableID, true); }
	}

	// Open for a limited time only when it has an end.
	public bool IsLimitedTime
	{
		get { return EndTime != DateTime.MaxValue; }
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		Name = TFUtils.LoadLocalizedString(dict, "Name", string.Empty);
		LootTableDescription = TFUtils.LoadLocalizedString(dict, "LootTableDescription", string.Empty);
		Currency = CurrencyDataManager.Instance.GetData(TFUtils.LoadString(dict, "Currency", "HardCurrency"), true);
		Cost = TFUtils.LoadInt(dict, "Cost", 0);
		WeightTableID = TFUtils.LoadString(dict, "WeightTableID", string.Empty);
		Priority = TFUtils.LoadInt(dict, "Priority", 0);
		HideTimer = TFUtils.LoadBool(dict, "HideTimer", false);
		PanelPrefab = TFUtils.LoadString(dict, "PanelPrefab", "frontEnd_gacha_tile");
		EventBackgroundTexture = TFUtils.LoadString(dict, "EventBackgroundTexture", string.Empty);
		string time = TFUtils.LoadString(dict, "StartTime", string.Empty);
		StartTime = string.IsNullOrEmpty(time) ? DateTime.MinValue : DateTime.SpecifyKind(DateTime.Parse(time, CultureInfo.InvariantCulture), DateTimeKind.Utc);
		time = TFUtils.LoadString(dict, "EndTime", string.Empty);
		EndTime = string.IsNullOrEmpty(time) ? DateTime.MaxValue : DateTime.SpecifyKind(DateTime.Parse(time, CultureInfo.InvariantCulture), DateTimeKind.Utc);
		mFeatured.Clear();
		foreach (string id in TFUtils.LoadString(dict, "FeaturedItems", string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			mFeatured.Add(new GachaFeaturedItem(new InventoryItem(id.Trim())));
		}
	}

	public bool IsActive(DateTime _time)
	{
		return _time >= StartTime && _time < EndTime;
	}

	public int GetFeaturedItemCount()
	{
		return mFeatured.Count;
	}

	public GachaFeaturedItem GetFeaturedItem(int _index)
	{
		return mFeatured[_index];
	}
}
