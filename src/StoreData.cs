using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using MisaFen;

/// <summary>
/// One store package: a conversion of one currency into another (CurrencyCountFrom of
/// CurrencyConvertFrom buys CurrencyCountTo of CurrencyConvertTo), or a cash pack sold through the
/// app store by its ProductID.
/// </summary>
public class StoreData : LoadableData
{
	public string Name { get; private set; }
	public string Description { get; private set; }
	public string UpsellText { get; private set; }
	public string Tagline { get; private set; }
	public string PackageImage { get; private set; }

	// App store product, and its price in US cents.
	public string ProductID { get; private set; }
	public int PriceInUSD { get; private set; }

	public string CurrencyConvertFrom { get; private set; }
	public int CurrencyCountFrom { get; private set; }
	public string CurrencyConvertTo { get; private set; }
	public int CurrencyCountTo { get; private set; }

	// A pack on sale that stands for another pack; the other pack's amount is the base amount.
	public string ReplacePackageID { get; private set; }
	public bool ShowInCurrencyStore { get; private set; }
	// Listed among the conversions of the store rather than the cash packs.
	public bool ConversionStoreItem { get; private set; }

	public DateTime StartDate { get; private set; }
	public DateTime EndDate { get; private set; }

	public RewardEntry CurrencyConvertToReward
	{
		get { return new RewardEntry(CurrencyConvertTo, CurrencyCountTo, 0, -1); }
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID", string.Empty);
		Name = TFUtils.LoadLocalizedString(dict, "Name", string.Empty);
		Description = TFUtils.LoadLocalizedString(dict, "Description", string.Empty);
		UpsellText = TFUtils.LoadLocalizedString(dict, "UpsellText", string.Empty);
		Tagline = TFUtils.LoadLocalizedString(dict, "Tagline", string.Empty);
		PackageImage = TFUtils.LoadString(dict, "PackageImage", string.Empty);
		ProductID = TFUtils.LoadString(dict, "ProductID", string.Empty);
		PriceInUSD = TFUtils.LoadInt(dict, "PriceInUSD", 0);
		CurrencyConvertFrom = TFUtils.LoadString(dict, "CurrencyConvertFrom", string.Empty);
		CurrencyCountFrom = TFUtils.LoadInt(dict, "CurrencyCountFrom", 0);
		CurrencyConvertTo = TFUtils.LoadString(dict, "CurrencyConvertTo", string.Empty);
		CurrencyCountTo = TFUtils.LoadInt(dict, "CurrencyCountTo", 0);
		ReplacePackageID = TFUtils.LoadString(dict, "ReplacePackageID", string.Empty);
		ShowInCurrencyStore = TFUtils.LoadBool(dict, "ShowInCurrencyStore", false);
		ConversionStoreItem = TFUtils.LoadBool(dict, "ConversionStoreItem", false);

		// No start date means always started, no end date means never ending.
		StartDate = DateTime.MinValue;
		EndDate = DateTime.MaxValue;
		string time = TFUtils.LoadString(dict, "StartDate", string.Empty);
		if (!string.IsNullOrEmpty(time))
		{
			StartDate = DateTime.SpecifyKind(DateTime.Parse(time, CultureInfo.InvariantCulture), DateTimeKind.Utc);
		}
		time = TFUtils.LoadString(dict, "EndDate", string.Empty);
		if (!string.IsNullOrEmpty(time))
		{
			EndDate = DateTime.SpecifyKind(DateTime.Parse(time, CultureInfo.InvariantCulture), DateTimeKind.Utc);
		}
	}

	public bool IsActive(DateTime _time)
	{
		return _time >= StartDate && _time < EndDate;
	}

	/// <summary>
	/// Cost in CurrencyConvertFrom of toAmount of CurrencyConvertTo, rounded up: with 10 gems
	/// buying 100 coins, 150 coins cost 15 gems and 101 coins cost 11.
	/// </summary>
	public int GetFromAmount(int toAmount)
	{
		if (CurrencyCountTo <= 0)
		{
			return 0;
		}
		return (int)Math.Ceiling((double)toAmount * CurrencyCountFrom / CurrencyCountTo);
	}

	// The amount rounded up to whole packs: with packs of 100, 150 becomes 200.
	public int GetToAmountInSmallestMultiple(int amount)
	{
		if (CurrencyCountTo <= 0)
		{
			return amount;
		}
		int packs = (amount + CurrencyCountTo - 1) / CurrencyCountTo;
		return packs * CurrencyCountTo;
	}

	public string GetBenefitCurrencyName()
	{
		CurrencyData currency = CurrencyDataManager.Instance.GetData(CurrencyConvertTo);
		return currency == null ? string.Empty : currency.CurrencyName;
	}

	public int GetBenefitCurrencyQuantity()
	{
		return CurrencyCountTo;
	}

	public int GetCostCurrencyQuantity()
	{
		return CurrencyCountFrom;
	}
}
