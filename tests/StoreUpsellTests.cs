using MisaFen;
using UnityEngine;
using Xunit;

// Issue 30: the buy-more prompt, the pack offer popup and the node unlock.
public class StoreUpsellTests
{
	static WPResourceData Resources
	{
		get { return PlayerInfoScript.Instance.SaveData.ResourcesData; }
	}

	// Too few gems for a coin pack: the buy-more prompt's confirm offers the gem pack that covers the rest.
	[Fact]
	public void ConfirmingTheBuyMorePromptOffersAGemPack()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("StoreButton");
		GameRun.RunUntil(() => GameObject.Find("GoldTabButton") != null);
		GameRun.Tap("GoldTabButton");
		GameRun.Tap("GoldTile_sc_pack_large");
		GameRun.RunUntil(() => GameObject.Find("BuyGoldButton") != null);
		GameRun.Tap("BuyGoldButton");
		GameRun.RunUntil(() => GameObject.Find("SimplePopup_OK") != null);
		int gems = Resources.HardCurrency;
		GameRun.Tap("SimplePopup_OK");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TryGetScreen<StorePackOfferPopup>() != null);

		Assert.Null(GameObject.Find("SimplePopup_OK"));
		Assert.Equal(gems, Resources.HardCurrency);
	}
}
