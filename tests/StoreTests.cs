/*
 * Opens the store and checks the tabs and the offers named from the blueprints. It then buys coins
 * with gems after a confirm, and tries a money purchase that billing answers as unpaid. OpenStore
 * waits for both the screen and the starter offer tile, so later taps find a filled store.
 */
using MisaFen;
using UnityEngine;
using Xunit;

// The store and purchases, from the front end's store button.
public class StoreTests
{
	static StoreMain OpenStore()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("StoreButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TryGetScreen<StoreMain>() != null && GameObject.Find("OfferTile_offer_starter") != null);
		return Singleton<UIManager>.Instance.TryGetScreen<StoreMain>();
	}

	static WPResourceData Resources
	{
		get { return PlayerInfoScript.Instance.SaveData.ResourcesData; }
	}

	[Fact]
	public void StoreListsItsTabsAndOffersFromTheBlueprints()
	{
		StoreMain store = OpenStore();

		Assert.Equal("Starter offer", GameObject.Find("OfferTile_offer_starter").GetComponent<StoreOfferTile>().OfferTitle.text);
		GameRun.Tap("CashTabButton");
		Assert.Equal(StoreMain.TabType.Cash, store.CurrentTab);
		Assert.Equal("Pile of gems", GameObject.Find("CashTile_hc_pack_small").GetComponent<StoreCashTile>().ProductName.text);
		GameRun.Tap("GoldTabButton");
		Assert.NotNull(GameObject.Find("GoldTile_sc_pack_large"));
	}

	[Fact]
	public void BuyingWithGemsConfirmsTakesThePriceAndGivesTheCoinsOrAsksForMoreGems()
	{
		OpenStore();
		int gems = Resources.HardCurrency;
		int coins = Resources.SoftCurrency;
		GameRun.Tap("GoldTabButton");
		GameRun.Tap("GoldTile_sc_pack_small");
		GameRun.RunUntil(() => GameObject.Find("BuyGoldButton") != null);
		GameRun.Tap("BuyGoldButton");
		// The small pack trades 10 gems for 1000 coins, e.g. 50 gems and 0 coins become 40 and
		// 1000.
		GameRun.RunUntil(() => Resources.SoftCurrency == coins + 1000);
		Assert.Equal(gems - 10, Resources.HardCurrency);

		// The buy popup must close before the next tile is tapped.
		GameRun.RunUntil(() => GameObject.Find("BuyGoldButton") == null);
		// The large pack costs more gems than are left, so the popup asks for more and the coins
		// stay as they were.
		GameRun.Tap("GoldTile_sc_pack_large");
		GameRun.RunUntil(() => GameObject.Find("BuyGoldButton") != null);
		GameRun.Tap("BuyGoldButton");
		GameRun.RunUntil(() => GameObject.Find("SimplePopup_Title") != null);
		Assert.Equal("!!BUY", GameObject.Find("SimplePopup_Title").GetComponent<TMPro.TMP_Text>().text);
		Assert.Equal(coins + 1000, Resources.SoftCurrency);
	}

	[Fact]
	public void BuyingWithMoneyGoesToBillingWhichAnswersUnpaidAndGivesNothing()
	{
		OpenStore();
		int gems = Resources.HardCurrency;
		GameRun.Tap("CashTabButton");
		GameRun.Tap("CashTile_hc_pack_small");
		GameRun.RunUntil(() => GameObject.Find("BuyCashButton") != null);
		GameRun.Tap("BuyCashButton");
		GameRun.RunUntil(() => GameObject.Find("SimplePopup_Title") != null);

		Assert.Equal("!!PURCHASE_FAILURE_TITLE", GameObject.Find("SimplePopup_Title").GetComponent<TMPro.TMP_Text>().text);
		// Sixty frames let any late grant show before gems are checked unchanged.
		GameRun.Run(60);
		Assert.Equal(gems, Resources.HardCurrency);
	}
}
