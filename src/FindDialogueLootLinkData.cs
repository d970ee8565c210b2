/*
 * Builds a link to a gacha loot event, with a redirect to that event, a description naming the
 * loot and the event currency's icon.
 */
using System;
using MisaFen;

public class FindDialogueLootLinkData : FindDialogueLinkData
{
	// This is the loot they should check first
	protected GachaEventData loot;

	public FindDialogueLootLinkData(GachaEventData _e)
	{
		this.loot = _e;
		this.redirect = new RedirectToGacha(this.loot.ID, null);
		this.Populate();
	}

	public override void Populate()
	{
		string s = LORNETIALocalization.Get("!!TOKEN_REDIRECT_STORE");
		// A null, empty, "!!BLANK" or single-space name switches to a generic loot-available
		// message instead of filling the named token.
		if (string.IsNullOrEmpty(this.loot.Name) || this.loot.Name == "!!BLANK" || this.loot.Name == " ")
		{
			s = LORNETIALocalization.Get("!!GACHA_LOOT_AVAILABLE");
		}
		else
		{
			s = s.Replace("<lootName>", LORNETIALocalization.Get(this.loot.Name));
		}

		this.LinkType = FindDialogueLinkType.Loot;
		this.Description = s;
	}


	public override string GetIconPath()
	{
		return this.loot.Currency.IconTexture;
	}
}
