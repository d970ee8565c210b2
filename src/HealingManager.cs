using System.Collections.Generic;
using MisaFen;
using UnityEngine;

public class HealingManager : Singleton<HealingManager>
{
	/// <summary>
	/// Counts health packs for full HP, with a fixed extra cost when the wrestler is at 0 HP.
	/// </summary>
	public int GetTotalNumHealthPacksRequiredForFullHP(WrestlerItem wrestler)
	{
		int currentHP = wrestler.CalculateCurrentHP();
		int maxHP = wrestler.HP;
		
		int total = 0;
		// No healing needed
		if (currentHP == maxHP)
		{
			total = 0;
		}
		else
		{
			// Additional health packs needed to heal to max
			int HPToHeal = maxHP - currentHP;

			// Wrestler is injured, need to subtract the injury cost from HPToHeal
			if (currentHP == 0)
			{
				total = MiscParams.HealthPackRemoveInjuryCost;
				HPToHeal++;
			}

			// Rounding up means a partial pack still counts as a whole one, e.g. 30 HP at 25 per
			// pack needs 2.
			total += (int)Mathf.Ceil((float)HPToHeal / (float)MiscParams.HealthPackHealAmount);
		}

		return total;
	}

	/// <summary>
	/// Passing -1 uses the saved inventory count; any other value replaces it, which lets list
	/// healing charge each wrestler against only the packs left for it.
	/// </summary>
	public int GetNumHealthPacksNeedingToBePurchasedForFullHP(WrestlerItem wrestler, int knownHealthPackOwned = -1)
	{
		int total = GetTotalNumHealthPacksRequiredForFullHP(wrestler);
		int numPlayerHasInInventory = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HealthPack;
		if (knownHealthPackOwned != -1)
		{
			numPlayerHasInInventory = knownHealthPackOwned;
		}
		// Clamped so a surplus inventory never gives a negative purchase count.
		return Mathf.Max(0, (total - numPlayerHasInInventory));
	}

	public int GetHCAmountRequiredForFullHP(WrestlerItem wrestler, int knownHealthPacksOwned = -1)
	{
		int amount = 0;
		int numPurchaseNeeded = GetNumHealthPacksNeedingToBePurchasedForFullHP(wrestler, knownHealthPacksOwned);

		if (numPurchaseNeeded > 0)
		{
			StoreData healthPackUpsell = DataManagerCore<MiscParams, DummyData>.Instance.GetUpsellForCurrency("HealthPack");
			if (healthPackUpsell != null)
			{
				int hcPerHealthPack = healthPackUpsell.CurrencyCountFrom;
				// Scales by the upsell ratio (CurrencyCountFrom HC buys CurrencyCountTo packs) and
				// truncates; e.g. 3 packs at 10 HC per 2 packs costs 15. Returns 0 when no upsell
				// is configured.
				amount = (int)((float)numPurchaseNeeded * (float)hcPerHealthPack / healthPackUpsell.CurrencyCountTo);
			}
		}

		return amount;
	}

	public void HealWrestlerWithHealthPacks(WrestlerItem wrestler, MessageCallback callback)
	{
		// The heal is sent only when no purchase is needed; otherwise nothing happens and the
		// callback never runs.
		if (GetNumHealthPacksNeedingToBePurchasedForFullHP(wrestler) == 0)
		{
			// Input is blocked until the server answers the heal request.
			TFServerOp op = Multiplayer.Multiplayer.HealWrestlerMax(SessionManager.Instance.theSession, wrestler.Form.ID, callback);
			ICMultiplayer.Instance.BlockTillMessage(ClientToGameServerOp.HealWrestlerMax, null, op);
			op.Execute();
		}
	}

	public void HealWrestlerWithHealthPacksAndHardCurrency(WrestlerItem wrestler, MessageCallback callback)
	{
		int numHealthPacksNeeded = GetNumHealthPacksNeedingToBePurchasedForFullHP(wrestler);
		if (numHealthPacksNeeded > 0)
		{
			int hcRequired = GetHCAmountRequiredForFullHP(wrestler);
			int hcPlayerHas = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HardCurrency;
			if (hcRequired > hcPlayerHas)
			{
				// Dialogs...
				int hcToPurchase = hcRequired - hcPlayerHas;
				string dialogTitle = LORNETIALocalization.Get("!!Wrestler_Resurrect");
				string body = LORNETIALocalization.Get("!!Wrestler_Resurrect_Body");
				body = body.Replace("<cost>", hcToPurchase.ToString());
				body = body.Replace("<currency>", LORNETIALocalization.Get("!!CURRENCY_HARD"));
				body = body.Replace("<name>", wrestler.Form.Name);
				Singleton<SimplePopupController>.Instance.ShowHardCurrencyPurchasePrompt(
					body, // string message,
					LORNETIALocalization.Get("!!CURRENCY_CASH_HEALTHPACK_PURCHASE"), // string purchaseMode,
					hcRequired, // int amount,
					new SimplePopupController.PopupButtonCallback(() => {
						// Try again!
						HealWrestlerWithHealthPacksAndHardCurrency(wrestler, callback);
						return;
					}),
					true, // bool showClose,
					dialogTitle,
					new WPAnalyticsManager.ProposalContext(WPAnalyticsManager.ProposalLocationType.roster, "revive"), // if we know it's a heal trigger, we otherwise don't know it's gold mine offer at show time so can't use WPAnalyticsManager.ProposalContext.GetUndefined()
					string.Empty, //is_package
					string.Empty, //price
					string.Empty //currency
					);
			}
			else
			{
				// Purchase health packs...
				StoreData healthPackUpsell = DataManagerCore<MiscParams, DummyData>.Instance.GetUpsellForCurrency("HealthPack");
				// The heal is sent only after the conversion succeeds, so the pack count will
				// cover the cost; on failure the callback is never called.
				Singleton<CurrencyManager>.Instance.ConvertCurrency(healthPackUpsell.ID, new MessageCallback((bool _success, Dictionary<string, object> _dict) => {
					if (_success)
					{
						HealWrestlerWithHealthPacks(wrestler, callback);
					}
				}), numHealthPacksNeeded);
			}
		}
		else
		{
			HealWrestlerWithHealthPacks(wrestler, callback);
		}
	}


	public void HealWrestlerListWithHealthPacks(List<WrestlerItem> wrestlers,
	                                            MessageCallback callback)
	{
		int numHealthPacksToUse = 0; // number of healthpacks needed to complete set
		int hcNeededForPurchase = 0; // HC needed to purchase the rest

		// Step 1: Get number of health packs needed to complete set, and cost of additional to buy
		for (int i = 0; i < wrestlers.Count; i++)
		{
			if (wrestlers[i] != null)
			{
				int numNeededToPurchase = GetNumHealthPacksNeedingToBePurchasedForFullHP(wrestlers[i]);

				// Check if this wrestler can be healed with the current inventory of healthpacks
				if (numNeededToPurchase == 0)
				{
					int numHealthPacksToHeal = GetTotalNumHealthPacksRequiredForFullHP(wrestlers[i]);
					numHealthPacksToUse += numHealthPacksToHeal;
				}
				else
				{
					// Additional purchases will be needed to complete the set, as we don't even own the healthpacks needed for this wrestler
					// so we can't partially heal this wrestler and still complete the set. User will have to buy healthpacks in mass.
					int hcNeeded = GetHCAmountRequiredForFullHP(wrestlers[i]);
					hcNeededForPurchase += hcNeeded;
				}
			}
		}

		// Step 2: Only send the request if everyone can be healed with the current inventory
		if (hcNeededForPurchase < 1)
		{
			string[] inWrestlerIDs = new string[wrestlers.Count];
			for (int i = 0; i < wrestlers.Count; i++)
			{
				// Unlike the loop above, this does not skip null entries; a null in the list
				// throws here.
				inWrestlerIDs[i] = wrestlers[i].Form.ID;
			}
			TFServerOp op = Multiplayer.Multiplayer.HealWrestlerListMax(SessionManager.Instance.theSession, inWrestlerIDs, callback);
			ICMultiplayer.Instance.BlockTillMessage(ClientToGameServerOp.HealWrestlerListMax, null, op);
			op.Execute();
		}
	}


	// Use all healthpacks and hard currency as needed to reset wrestlers
	public void HealWrestlerListWithHealthPacksAndHardCurrency(List<WrestlerItem> wrestlers,
	                                                           MessageCallback callback)
	{
		int numUsedHealthPacks = 0; // number of healthpacks needed to complete set
		int hcNeededForPurchase = 0; // HC needed to purchase the rest
		int numHealthPacksForPurchase = 0; // Number of healthpacks that need to be purchased

		// Packs are given out in list order; once the inventory runs out, every later wrestler's
		// remainder becomes an HC purchase.
		int numOwnedHealthPacks = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HealthPack;

		// Go through entire roster, check if there are any healthpacks to use
		for (int i = 0; i < wrestlers.Count; i++)
		{
			if (wrestlers[i] != null)
			{
				int numHealthPacksRequiredForHeal = Singleton<HealingManager>.Instance.GetTotalNumHealthPacksRequiredForFullHP(wrestlers[i]);

				// The total number of health packs required to get back
				int numHealthPackToUse = numHealthPacksRequiredForHeal;

				// the amount we need to buy, depending on what's in inventory
				int hcToPurchase = 0;

				// If we don't have enough in inventory, we partially heal with what we have and the rest will be an HC purchase
				if (numHealthPacksRequiredForHeal + numUsedHealthPacks > numOwnedHealthPacks)
				{
					// Gives this wrestler whatever is left (possibly 0) and prices the rest in HC
					// from that count.
					numHealthPackToUse = numOwnedHealthPacks - numUsedHealthPacks;
					hcToPurchase = Singleton<HealingManager>.Instance.GetHCAmountRequiredForFullHP(wrestlers[i], numHealthPackToUse);

					hcNeededForPurchase += hcToPurchase;
					// Tracks packs to buy for the conversion below; the HC total is summed per
					// wrestler, so rounding can make it differ from pricing the whole count at
					// once.
					numHealthPacksForPurchase += numHealthPacksRequiredForHeal - numHealthPackToUse;
				}

				if (numHealthPackToUse > 0)
				{
					numUsedHealthPacks += numHealthPackToUse;
				}
			}
		}

		// If we went through the entire roster and now need to buy more healthpacks, show a popup
		if (hcNeededForPurchase > 0){
			
			if (hcNeededForPurchase > Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HardCurrency) {
				// Only the HC shortfall is shown in the dialog; the prompt amount is the full HC
				// total.
				int hcToPurchase = hcNeededForPurchase - Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HardCurrency;
				string dialogTitle = LORNETIALocalization.Get("!!Wrestler_Resurrect");
				string body = LORNETIALocalization.Get("!!Wrestler_Resurrect_Body");
				body = body.Replace("<cost>", hcToPurchase.ToString());
				body = body.Replace("<currency>", LORNETIALocalization.Get("!!CURRENCY_HARD"));
				Singleton<SimplePopupController>.Instance.ShowHardCurrencyPurchasePrompt(
					body, // string message,
					LORNETIALocalization.Get("!!CURRENCY_CASH_HEALTHPACK_PURCHASE"), // string purchaseMode,
					hcNeededForPurchase, // int amount,
					new SimplePopupController.PopupButtonCallback(() => {
						// Try again!
						HealWrestlerListWithHealthPacksAndHardCurrency(wrestlers, callback);
						return;
					}),
					true, // bool showClose,
					dialogTitle,
					new WPAnalyticsManager.ProposalContext(WPAnalyticsManager.ProposalLocationType.roster, "revive"), // if we know it's a heal trigger, we otherwise don't know it's gold mine offer at show time so can't use WPAnalyticsManager.ProposalContext.GetUndefined()
					string.Empty, //is_package
					string.Empty, //price
					string.Empty //currency
				);
			}
			else {		
				// Purchase health packs
				StoreData healthPackUpsell = DataManagerCore<MiscParams, DummyData>.Instance.GetUpsellForCurrency("HealthPack");
				// After conversion, the list heal re-checks each wrestler against the new
				// inventory and only sends if all are covered.
				Singleton<CurrencyManager>.Instance.ConvertCurrency(healthPackUpsell.ID, new MessageCallback((bool _success, Dictionary<string, object> _dict) => {
					if (_success)
					{
						HealWrestlerListWithHealthPacks(wrestlers, callback);
					}
				}), numHealthPacksForPurchase);
			}
		}
		else
		{
			// If we had enough to complete the entire set, just send the request out
			HealWrestlerListWithHealthPacks(wrestlers, callback);
		}
	}

}
