using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

public class OffersDataManager : DataManager<OffersDataManager, OffersData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Offers.json");
	}

	// The offers on sale now.
	public List<OffersData> GetActiveOffers()
	{
		DateTime now = TFUtils.ServerTimeUtc;
		return GetDatabase().FindAll(o => o.IsActive(now));
	}

	// The player has opened the offer: it is no longer new.
	public void OfferInteracted(OffersData _offer)
	{
		if (_offer == null)
		{
			return;
		}
		if (_offer.OfferInteractedDate == null)
		{
			_offer.OfferInteractedDate = TFUtils.ServerTimeUtc;
		}
		UpdateStoreBadgeCount();
	}

	// The store badge counts the offers on sale that the player has not opened yet.
	public void UpdateStoreBadgeCount()
	{
		int count = GetActiveOffers().FindAll(o => o.NewOffer).Count;
		StackCountManager.Instance.Set(StackCountType.Stack_StoreOffer, count);
	}
}
