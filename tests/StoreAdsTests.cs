/*
 * Opens the store's cash tab and checks that the video and offer-wall tiles are disabled and drawn
 * at half alpha. It also checks that the ad manager's last error is NO_AD and that a rewarded
 * video for the store cannot be shown.
 */
using MisaFen;
using UnityEngine;
using Xunit;

// The store's ad tiles and the pack offer popup.
public class StoreAdsTests
{
	[Fact]
	public void TheVideoAndOfferWallTilesAskTheAdManagerWhichHasNoAdAndGreyOut()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("StoreButton");
		// Waits for the tab button and the starter offer both, so the store is filled before the
		// tap.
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
}
