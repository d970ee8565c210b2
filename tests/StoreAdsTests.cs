using MisaFen;
using UnityEngine;
using Xunit;

// Issue 12: the store's ad tiles and the pack offer popup.
public class StoreAdsTests
{
	[Fact]
	public void TheVideoAndOfferWallTilesAskTheAdManagerWhichHasNoAdAndGreyOut()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("StoreButton");
		GameRun.RunUntil(() => GameObject.Find("CashTabButton") != null && GameObject.Find("OfferTile_offer_starter") != null);
		GameRun.Tap("CashTabButton");

		foreach (string name in new[] { "VideoTile_video", "OfferWallTile_offerwall" })
		{
			GameObject tile = GameObject.Find(name);
			Assert.False(tile.GetComponent<UnityEngine.UI.Button>().interactable);
			Assert.Equal(0.5f, tile.GetComponent<CanvasGroup>().alpha);
		}
		Assert.Equal(WPAdsManager.NO_AD, LORNETIASingleton<WPAdsManager>.Instance.LastError);
		Assert.False(LORNETIASingleton<WPAdsManager>.Instance.ShowRewardedVideo(WPAdsPlacementType.Store));
	}

	// Not enough gems for an action (PVEQuestInfoTileScript, the faction logo, ...): the popup says
	// what is missing and asks the app store for its packs; the stand-in lists none, so no pack shows.
	[Fact]
	public void ThePackOfferPopupSaysWhatIsMissingAndShowsNoPackWithoutAnAppStore()
	{
		GameRun.ToFrontEnd();
		StorePackOfferPopup.ShowCashPackOffer(60, "!!CURRENCY_CASH_ACCESS_LOOT", null, new WPAnalyticsManager.ProposalContext(WPAnalyticsManager.ProposalLocationType.loot, "loot"));
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TryGetScreen<StorePackOfferPopup>() != null && !InputLock.IsLocked());
		GameRun.Run(10);

		StorePackOfferPopup popup = Singleton<UIManager>.Instance.TryGetScreen<StorePackOfferPopup>();
		Assert.Equal("!!GACHA_NOT_ENOUGH_CURRENCY", popup.TitleText.text);
		Assert.Equal("!!CURRENCY_NEED_CASH_PROMPT", popup.descLabel.text);
		Assert.Null(GameObject.Find("CashGroup"));
		Assert.Equal(0, popup.tileRoot.transform.childCount);
	}
}
