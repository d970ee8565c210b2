/*
 * Builds a grab bag's settings from a dictionary of blueprint values and exposes them through
 * read-only properties. PopulateOld reads a fixed list of keys. Populate walks every key in the
 * dictionary, so its handling of pull counts does not depend on key order. Texture names get the
 * "UI/GrabBags/" prefix, "BagCost" is split into a currency lookup and an integer cost, and up to
 * three pull counts are folded into PullCountMin and PullCountMax. IsActive checks the start/end
 * window against server time and also requires the bag to be in GrabBagManager's
 * purchaseableGrabBags; IsClaimable adds a currency balance check on top of that.
 */
using UnityEngine;
using MisaFen;
using System;
using System.Collections.Generic;
using System.Globalization;



public class GrabBagData : LoadableData
{
	#region Public Functions

	/// <summary>
	/// Looks up each known key directly with TFUtils, unlike Populate, which iterates over the
	/// dictionary; both produce the same fields, including the same pull-count range and pool list.
	/// </summary>
	public void PopulateOld(Dictionary<string, object> paramsDict)
	{
		ID = TFUtils.LoadString(paramsDict, "BagID");

		_DisplayName = TFUtils.LoadString(paramsDict, "DisplayName");
		_Description = TFUtils.TryLoadString(paramsDict, "Description");
		_DescriptionStore = TFUtils.TryLoadString(paramsDict, "DescriptionStore");
		_EventCarouselID = TFUtils.LoadString(paramsDict, "EventCarousel_ID", string.Empty);

		string startStr = TFUtils.LoadString(paramsDict, "Start", string.Empty);
		// Start and End are parsed only when present, using the invariant culture; when a key is
		// missing, the field is left unchanged, which is null on a new object.
		if (startStr != string.Empty)
		{
			_StartTime = DateTime.Parse(startStr, CultureInfo.InvariantCulture);
		}

		string endStr = TFUtils.LoadString(paramsDict, "End", string.Empty);
		if (endStr != string.Empty)
		{
			_EndTime = DateTime.Parse(endStr, CultureInfo.InvariantCulture);
		}

		// bag cost: Tickets:4
		string curCostStr = TFUtils.LoadString(paramsDict, "BagCost", string.Empty);
		if (curCostStr != null)
		{
			// "Tickets:4" splits into currency "Tickets" and cost 4, while a value with no colon
			// such as "Tickets" gives cost 1; int.Parse throws if the part after the colon is not
			// an integer.
			var costs = curCostStr.Split(':');

			if (costs.Length > 0)
			{
				_Currency = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(costs[0]);
				if (costs.Length > 1)
				{
					_Cost = int.Parse(costs[1]);
				}
				else
				{
					_Cost = 1;
				}
			}
			else
			{
				_Currency = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(curCostStr);
			}
		}

		_Stock = TFUtils.LoadInt(paramsDict, "BagStock");

		string textureStr = TFUtils.LoadString(paramsDict, "BagTexture", string.Empty);
		// An empty texture name gives a null path rather than the bare prefix, so callers can test
		// for null to see that no texture is set.
		_BagTexture = string.IsNullOrEmpty(textureStr) ? null : "UI/GrabBags/" + textureStr;

		textureStr = TFUtils.LoadString(paramsDict, "BagTextureOpen", string.Empty);
		_BagTextureOpen = string.IsNullOrEmpty(textureStr) ? null : "UI/GrabBags/" + textureStr;

		textureStr = TFUtils.LoadString(paramsDict, "BagTextureStore", string.Empty);
		_BagTextureStore = string.IsNullOrEmpty(textureStr) ? null : "UI/GrabBags/" + textureStr;

		textureStr = TFUtils.LoadString(paramsDict, "BackgroundTexture", string.Empty);
		_BackgroundTexture = string.IsNullOrEmpty(textureStr) ? null : "UI/GrabBags/" + textureStr;

		// PullCount_1 seeds both bounds, and the later counts widen them only when positive.
		// Example: counts 0, 5, 3 give min=max=0, then 5 replaces min (because min<1) and max,
		// then 3 lowers min, so the range is 3..5. If every count is 0, the range stays 0..0.
		int pc = _PullCount_1 = TFUtils.LoadInt(paramsDict, "PullCount_1", 0);
		PullCountMin = PullCountMax = pc;
		_PullCount_2 = TFUtils.LoadInt(paramsDict, "PullCount_2", 0);
		if (PullCount_2 > 0)
		{
			if (PullCount_2 < PullCountMin || PullCountMin < 1) { PullCountMin = PullCount_2; }
			if (PullCount_2 > PullCountMax) { PullCountMax = PullCount_2; }
		}
		_PullCount_3 = TFUtils.LoadInt(paramsDict, "PullCount_3", 0);
		if (PullCount_3 > 0)
		{
			if (PullCount_3 < PullCountMin || PullCountMin < 1) { PullCountMin = PullCount_3; }
			if (PullCount_3 > PullCountMax) { PullCountMax = PullCount_3; }
		}

		_PullCountWeight_1 = TFUtils.LoadInt(paramsDict, "PullCountWeight_1", 0);
		_PullCountWeight_2 = TFUtils.LoadInt(paramsDict, "PullCountWeight_2", 0);
		_PullCountWeight_3 = TFUtils.LoadInt(paramsDict, "PullCountWeight_3", 0);

		ShowInStore = TFUtils.LoadBool(paramsDict, "ShowInStore", false);

		BagPoolIDs = new List<string>();
		// Pool keys are read in numeric order from BagPool_1 to BagPool_8, and empty values are
		// skipped, so list positions do not match key numbers when there are gaps.
		for (int i = 1; i <= 8; i++)
		{
			string poolKey = "BagPool_" + i;
			string poolID = TFUtils.LoadString(paramsDict, poolKey, string.Empty);
			if (!string.IsNullOrEmpty(poolID))
			{
				BagPoolIDs.Add(poolID);
			}
		}
	}


	/// <summary>
	/// Init runs first so BagPoolIDs exists before any pool key is added. Each value is turned into
	/// a string with ToString, and a null value becomes the empty string. Keys not named in the
	/// switch are ignored.
	/// </summary>
	public override void Populate(Dictionary<string, object> dict)
	{
		Init();

		foreach (KeyValuePair<string, object> pair in dict)
		{
			string valueStr = (pair.Value == null) ? string.Empty : pair.Value.ToString();
			switch (pair.Key)
			{
				case "BagID":
					ID = valueStr;
					break;
				case "DisplayName":
					_DisplayName = valueStr;
					break;
				case "Description":
					_Description = valueStr;
					break;
				case "DescriptionStore":
					_DescriptionStore = valueStr;
					break;
				case "EventCarousel_ID":
					_EventCarouselID = valueStr;
					break;
				case "Start":
					if (!string.IsNullOrEmpty(valueStr))
					{
						_StartTime = DateTime.Parse(valueStr, CultureInfo.InvariantCulture);
					}
					break;
				case "End":
					if (!string.IsNullOrEmpty(valueStr))
					{
						_EndTime = DateTime.Parse(valueStr, CultureInfo.InvariantCulture);
					}
					break;
				case "BagCost":
					if (!string.IsNullOrEmpty(valueStr))
					{
						string[] costs = valueStr.Split(':');

						if (costs.Length > 0)
						{
							// An empty BagCost is skipped entirely, so the currency stays null and
							// IsClaimable returns false.
							_Currency = this.GetData<CurrencyDataManager, CurrencyData>(costs[0], false);
							if (costs.Length > 1)
							{
								_Cost = int.Parse(costs[1]);
							}
							else
							{
								_Cost = 1;
							}
						}
						else
						{
							_Currency = this.GetData<CurrencyDataManager, CurrencyData>(valueStr, false);
						}
					}
					break;
				case "BagStock":
					// GetIntValue falls back to 0, so a stock value that cannot be parsed means
					// unlimited stock (see HasUnlimitedStock).
					_Stock = TFUtils.GetIntValue(valueStr, 0);
					break;
				case "BagTexture":
					_BagTexture = string.IsNullOrEmpty(valueStr) ? null : "UI/GrabBags/" + valueStr;
					break;
				case "BagTextureOpen":
					_BagTextureOpen = string.IsNullOrEmpty(valueStr) ? null : "UI/GrabBags/" + valueStr;
					break;
				case "BagTextureStore":
					_BagTextureStore = string.IsNullOrEmpty(valueStr) ? null : "UI/GrabBags/" + valueStr;
					break;
				case "BackgroundTexture":
					_BackgroundTexture = string.IsNullOrEmpty(valueStr) ? null : "UI/GrabBags/" + valueStr;
					break;
				case "PullCount_1":
					// This case resets both bounds whenever it is reached, which is why
					// PullCount_2 and PullCount_3 are folded in only after the loop; otherwise the
					// result would depend on dictionary order.
					int pc = _PullCount_1 = TFUtils.GetIntValue(valueStr, 0);
					PullCountMin = PullCountMax = pc;
					break;
				case "PullCount_2":
					_PullCount_2 = TFUtils.GetIntValue(valueStr, 0);
					break;
				case "PullCount_3":
					_PullCount_3 = TFUtils.GetIntValue(valueStr, 0);
					break;
				case "PullCountWeight_1":
					_PullCountWeight_1 = TFUtils.GetIntValue(valueStr, 0);
					break;
				case "PullCountWeight_2":
					_PullCountWeight_2 = TFUtils.GetIntValue(valueStr, 0);
					break;
				case "PullCountWeight_3":
					_PullCountWeight_3 = TFUtils.GetIntValue(valueStr, 0);
					break;
				case "ShowInStore":
					ShowInStore = TFUtils.GetBoolValue(valueStr);
					break;
				// BagPool_1 to BagPool_8 are read here, matching PopulateOld.
				// Pools are added in dictionary order.
				case "BagPool_1":
				case "BagPool_2":
				case "BagPool_3":
				case "BagPool_4":
				case "BagPool_5":
				case "BagPool_6":
				case "BagPool_7":
				case "BagPool_8":
					if (!string.IsNullOrEmpty(valueStr))
					{
						BagPoolIDs.Add(valueStr);
					}
					break;
			}
		}
		// Runs the same range widening as PopulateOld, now that all three counts are known.
		if (PullCount_2 > 0)
		{
			if (PullCount_2 < PullCountMin || PullCountMin < 1) { PullCountMin = PullCount_2; }
			if (PullCount_2 > PullCountMax) { PullCountMax = PullCount_2; }
		}
		if (PullCount_3 > 0)
		{
			if (PullCount_3 < PullCountMin || PullCountMin < 1) { PullCountMin = PullCount_3; }
			if (PullCount_3 > PullCountMax) { PullCountMax = PullCount_3; }
		}

	}
	#endregion

	#region Private & Protected Functions


	// Not filled by items populate above.
	private void Init()
	{
		// Replaces the list on every Populate call, so pools from an earlier call are not kept.
		BagPoolIDs = new List<string>();
	}

	#endregion
	#region Public Functions

	public bool IsPerpetual()
	{
		// A bag is perpetual when it has no real start (null or MinValue) and no real end (null,
		// MinValue or MaxValue).
		return (StartTime == null || StartTime == DateTime.MinValue) && (EndTime == null || EndTime == DateTime.MinValue || EndTime == DateTime.MaxValue);
	}

	public bool IsActive()
	{
		var now = TFUtils.ServerTimeUtc;
		// A missing start counts as already started and a missing end counts as not yet ended,
		// because each uses 0 ticks. Example: with a start of 10:00, an end of 12:00 and a server
		// time of 11:00, the times since start and end are +1h and -1h, so the bag is active; at
		// exactly 12:00 the time since end is 0 and it is still active.
		long timeSinceStart = StartTime == null ? 0 : (now - StartTime.Value).Ticks;
		long timeSinceEnd = EndTime == null ? 0 : (now - EndTime.Value).Ticks;

		bool temporaryStatus = timeSinceStart >= 0 && timeSinceEnd <= 0;

		GrabBag grabBag = null;
		// TryGetValue leaves grabBag null when ID is absent, so a bag inside its time window is
		// still inactive unless the manager lists it as purchasable.
		Singleton<GrabBagManager>.Instance.purchaseableGrabBags.TryGetValue(ID, out grabBag);
		bool permaStatus = grabBag != null;

		return temporaryStatus && permaStatus;
	}

	public bool IsClaimable()
	{
		// A bag with no currency is never claimable. Bags priced in HardCurrency or SoftCurrency
		// return false here whatever the balance; otherwise the player's balance must be at least
		// Cost and the bag must be active.
		if (Curency != null)
		{
			// Tickets and "Soft-Currency" grab bag are purchased through a separate pathway.
			switch (Curency.ID)
			{
				case "HardCurrency":
				case "SoftCurrency":
					return false;
			}

			int curAmount = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(Curency.ID);
			if (curAmount >= Cost && IsActive())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A stock of zero or less is treated as unlimited, which is also the result of a missing or
	/// unparsable BagStock.
	/// </summary>
	public bool HasUnlimitedStock() { return StockLimit <= 0; }
	#endregion

	#region Properties
	public string DisplayName { get { return _DisplayName; } }
	public string Description { get { return _Description; } }
	public string DescriptionStore { get { return _DescriptionStore; } }
	public DateTime? StartTime {
		get { return _StartTime; }
		set { _StartTime = value; }
	}
	public DateTime? EndTime {
		get { return _EndTime; }
		set { _EndTime = value; }
	}
	public CurrencyData Curency { get { return _Currency; } }
	public int Cost { get { return _Cost; } }
	public int StockLimit {
		get { return _Stock; }
		set	{ _Stock = value; }
	}

	public string BagTexture { get { return _BagTexture; } }
	public string BagTextureOpen { get { return _BagTextureOpen; } }
	public string BagTextureStore { get { return _BagTextureStore; } }
	public string BackgroundTexture { get { return _BackgroundTexture; } }
	public int PullCount_1 { get { return _PullCount_1; } }
	public int PullCount_2 { get { return _PullCount_2; } }
	public int PullCount_3 { get { return _PullCount_3; } }
	public int PullCountWeight_1 { get { return _PullCountWeight_1; } }
	public int PullCountWeight_2 { get { return _PullCountWeight_2; } }
	public int PullCountWeight_3 { get { return _PullCountWeight_3; } }
	/// <summary>
	/// Set only during population from the three pull counts; see the widening rules above.
	/// </summary>
	public int PullCountMin { get; private set; }
	public int PullCountMax { get; private set; }
	public bool ShowInStore { get; private set; }
	public string EventCarouselID { get { return _EventCarouselID; } }
	#endregion

	#region Data

	// Dictionary contents
	private string _DisplayName;
	private string _Description;
	private string _DescriptionStore;
	private DateTime? _StartTime;
	private DateTime? _EndTime;
	private CurrencyData _Currency;
	private int _Cost;
	private int _Stock;
	private string _BagTexture;
	private string _BagTextureOpen;
	private string _BagTextureStore;
	private string _BackgroundTexture;
	private int _PullCount_1;
	private int _PullCount_2;
	private int _PullCount_3;
	private int _PullCountWeight_1;
	private int _PullCountWeight_2;
	private int _PullCountWeight_3;
	private string _EventCarouselID;
	private bool _ShowInStore;

	// List of all BagPoolIDs that are part of this grab-bag.
	public List<string> BagPoolIDs;
	#endregion
}
