/*
 * Builds a link to a store offer, with a redirect targeting that offer, a description naming its
 * store item and a fixed offer icon.
 */
using System;
using MisaFen;

public class FindDialogueOfferLinkData : FindDialogueLinkData
{
	protected OffersData offer;

	public FindDialogueOfferLinkData(OffersData _offer)
	{
		this.offer = _offer;
		this.redirect = new RedirectToOffer(this.offer);
		this.LinkType = FindDialogueLinkType.Store;
		this.Populate();
	}

	public override void Populate()
	{
		string s = LORNETIALocalization.Get("!!TOKEN_REDIRECT_OFFER");
        s = s.Replace("<offerName>", LORNETIALocalization.Get(this.offer.StoreItemName));

		// Populate runs after the constructor's assignment, so this is the LinkType the object
		// ends with.
		this.LinkType = FindDialogueLinkType.Loot;
		this.Description = s;
	}


	public override string GetIconPath()
	{
		return "UI/Currency/UI_Currency_Offer";
	}
}
