using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using MisaFen;

/// <summary>
/// A store offer: an optional hard currency package (a StoreData row) with bonus rewards and
/// faction gifts, sold for a limited time and, when StockMax is set, a limited number of times.
/// </summary>
public class OffersData : LoadableData
{
	// Bonus and gift columns are numbered from 1: Bonus1ID, Bonus1Count, Gift1ID, Gift1Count...
	const int MAX_BONUSES = 6;
	const int MAX_GIFTS = 3;

	public string Title { get; private set; }
	public string Description { get; private set; }
	public string StoreItemName { get; private set; }
	public string StoreItemDescription { get; private set; }
	public string StoreItemTagline { get; private set; }
	public string StoreItemImage { get; private set; }
	public string HardCurrencyPackageID { get; private set; }

	public RewardEntry[] Bonuses { get; private set; }
	public RewardEntry[] gifts { get; private set; }

	public int Stock { get; set; }
	public int StockMax { get; private set; }

	public DateTime? StartDate { get; private set; }
	public DateTime? EndDate { get; private set; }

	public DateTime? OfferInteractedDate { get; set; }
	public DateTime? OfferLastPurchaseDate { get; set; }

	// New until the player first opens it.
	public bool NewOffer
	{
		get { return OfferInteractedDate == null; }
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID", string.Empty);
		Title = TFUtils.LoadLocalizedString(dict, "Title", string.Empty);
		Description = TFUtils.LoadLocalizedString(dict, "Description", string.Empty);
		StoreItemName = TFUtils.LoadLocalizedString(dict, "StoreItemName", string.Empty);
		StoreItemDescription = TFUtils.LoadLocalizedString(dict, "StoreItemDescription", string.Empty);
		StoreItemTagline = TFUtils.LoadLocalizedString(dict, "StoreItemTagline", string.Empty);
		StoreItemImage = TFUtils.LoadString(dict, "StoreItemImage", string.Empty);
		HardCurrencyPackageID = TFUtils.LoadString(dict, "HardCurrencyPackageID", string.Empty);
		StockMax = TFUtils.LoadInt(dict, "Stock", 0);
		Stock = StockMax;
		Bonuses = LoadRewards(dict, "Bonus", MAX_BONUSES);
		gifts = LoadRewards(dict, "Gift", MAX_GIFTS);
		StartDate = LoadDate(dict, "StartDate");
		EndDate = LoadDate(dict, "EndDate");
	}

	static RewardEntry[] LoadRewards(Dictionary<string, object> dict, string prefix, int max)
	{
		List<RewardEntry> rewards = new List<RewardEntry>();
		for (int i = 1; i <= max; i++)
		{
			string id = TFUtils.LoadString(dict, prefix + i + "ID", string.Empty);
			int count = TFUtils.LoadInt(dict, prefix + i + "Count", 0);
			if (!string.IsNullOrEmpty(id) && count > 0)
			{
				rewards.Add(new RewardEntry(id, count, 0, -1));
			}
		}
		return rewards.ToArray();
	}

	static DateTime? LoadDate(Dictionary<string, object> dict, string key)
	{
		string time = TFUtils.LoadString(dict, key, string.Empty);
		if (string.IsNullOrEmpty(time))
		{
			return null;
		}
		return DateTime.SpecifyKind(DateTime.Parse(time, CultureInfo.InvariantCulture), DateTimeKind.Utc);
	}

	// Only offers sold a limited number of times show their stock.
	public bool ShouldShowStock()
	{
		return StockMax > 0;
	}

	public bool IsActive(DateTime _time)
	{
		if (StartDate != null && _time < StartDate.Value)
		{
			return false;
		}
		if (EndDate != null && _time >= EndDate.Value)
		{
			return false;
		}
		return !ShouldShowStock() || Stock > 0;
	}

	public DateTime? GetExpirationTime()
	{
		return EndDate;
	}

	// Seconds until the offer ends, negative once it has ended; an offer with no end never ends.
	public double GetTimeLeftInSec()
	{
		if (EndDate == null)
		{
			return double.MaxValue;
		}
		return (EndDate.Value - TFUtils.ServerTimeUtc).TotalSeconds;
	}

	// The item the offer is shown with: its first bonus, else its currency package.
	public string GetFeaturedItem()
	{
		if (Bonuses != null && Bonuses.Length > 0 && Bonuses[0] != null)
		{
			return Bonuses[0].GetItemID();
		}
		return HardCurrencyPackageID;
	}

	// A purchase takes one from the stock.
	public void SetLastPurchasedTime()
	{
		OfferLastPurchaseDate = TFUtils.ServerTimeUtc;
		if (ShouldShowStock() && Stock > 0)
		{
			Stock--;
		}
	}

	/// <summary>
	/// Whole seconds from start to end, and from now to end. A missing date gives 0 for the times
	/// that need it.
	/// </summary>
	public static void GetOfferTimes(DateTime? startDate, DateTime? endDate, out int timeInitial, out int timeRemaining)
	{
		timeInitial = 0;
		timeRemaining = 0;
		if (endDate == null)
		{
			return;
		}
		if (startDate != null)
		{
			timeInitial = (int)(endDate.Value - startDate.Value).TotalSeconds;
		}
		timeRemaining = Math.Max(0, (int)(endDate.Value - TFUtils.ServerTimeUtc).TotalSeconds);
	}
}
