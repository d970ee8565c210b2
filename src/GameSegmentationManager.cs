using System;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// What the segmentation service decides for this player, read from its variables: the offers of
/// each store slot ("offers", written "slot:offerA,offerB;slot2:offerC") and whether each ad
/// placement is on ("ads.&lt;placement&gt;", "true" or "false"). Ready once the service's values
/// have been read.
/// </summary>
public class GameSegmentationManager : DetachedSingleton<GameSegmentationManager>
{
	public const string OFFERS_VARIABLE = "offers";
	public const string ADS_VARIABLE_PREFIX = "ads.";

	Dictionary<string, SegmentationOfferData[]> mOffers = new Dictionary<string, SegmentationOfferData[]>();
	HashSet<WPAdsPlacementType> mActivePlacements = new HashSet<WPAdsPlacementType>();

	public bool IsInitialized { get; private set; }

	// The offers by store slot.
	public Dictionary<string, SegmentationOfferData[]> Offers
	{
		get
		{
			return mOffers;
		}
	}

	/// <summary>
	/// Defines the variables with the service, each with its default: no offers and no ads.
	/// </summary>
	public void DefineVariables(LORNETIASegmentationProvider provider)
	{
		provider.AddVariable(OFFERS_VARIABLE, string.Empty);
		foreach (WPAdsPlacementType placement in Enum.GetValues(typeof(WPAdsPlacementType)))
		{
			provider.AddVariable(ADS_VARIABLE_PREFIX + placement, "false");
		}
	}

	/// <summary>
	/// Reads the variables' values as the variable cache last fetched them.
	/// </summary>
	public void UpdateFromVariables()
	{
		LORNETIALeanplumVariableCache cache = LORNETIASingleton<LORNETIALeanplumVariableCache>.Instance;
		cache.RefreshVariableCache(null);
		mOffers.Clear();
		string offers = cache.GetCachedValue(OFFERS_VARIABLE) ?? string.Empty;
		foreach (string slot in offers.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int colon = slot.IndexOf(':');
			if (colon <= 0)
			{
				continue;
			}
			string[] ids = slot.Substring(colon + 1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			mOffers[slot.Substring(0, colon).Trim()] = Array.ConvertAll(ids, id => new SegmentationOfferData(id.Trim()));
		}
		mActivePlacements.Clear();
		foreach (WPAdsPlacementType placement in Enum.GetValues(typeof(WPAdsPlacementType)))
		{
			if (TFUtils.GetBoolValue(cache.GetCachedValue(ADS_VARIABLE_PREFIX + placement)))
			{
				mActivePlacements.Add(placement);
			}
		}
		IsInitialized = true;
	}

	public bool IsAdvertPlacementActive(WPAdsPlacementType placement)
	{
		return mActivePlacements.Contains(placement);
	}

	/// <summary>
	/// For a reload: not ready until the service's values are read again.
	/// </summary>
	public void ResetIsReady()
	{
		IsInitialized = false;
	}
}
