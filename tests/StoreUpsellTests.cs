using MisaFen;
using UnityEngine;
using Xunit;

// The buy-more prompt, the pack offer popup and the node unlock.
public class StoreUpsellTests
{
	static WPResourceData Resources
	{
		get { return PlayerInfoScript.Instance.SaveData.ResourcesData; }
	}

	// Too few gems for a coin pack: the store's buy-more prompt, on show.
	static void ToBuyMorePrompt()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("StoreButton");
		GameRun.RunUntil(() => GameObject.Find("GoldTabButton") != null);
		GameRun.Tap("GoldTabButton");
		GameRun.Tap("GoldTile_sc_pack_large");
		GameRun.RunUntil(() => GameObject.Find("BuyGoldButton") != null);
		GameRun.Tap("BuyGoldButton");
		GameRun.RunUntil(() => GameObject.Find("SimplePopup_OK") != null);
	}

	// Confirming the buy-more prompt offers the gem pack that covers the rest.
	[Fact]
	public void ConfirmingTheBuyMorePromptOffersAGemPack()
	{
		ToBuyMorePrompt();
		GameRun.Tap("SimplePopup_OK");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TryGetScreen<StorePackOfferPopup>() != null);

		Assert.Null(GameObject.Find("SimplePopup_OK"));
	}

	// The pack offer shows the smallest blueprint gem pack that covers the shortfall (50 of 100), with
	// its amount and price; buying it goes to billing, which answers unpaid and gives nothing.
	[Fact]
	public void ThePackOfferShowsAPackWhosePurchaseAnswersUnpaid()
	{
		ToBuyMorePrompt();
		int gems = Resources.HardCurrency;
		GameRun.Tap("SimplePopup_OK");
		GameRun.RunUntil(() => GameObject.Find("GetMoreButton") != null && !InputLock.IsLocked());
		StorePackOfferPopup popup = Singleton<UIManager>.Instance.TryGetScreen<StorePackOfferPopup>();
		Assert.Equal("100", popup.CashAmount.text);
		Assert.Equal("$4.99", popup.cash_formattedPrice);

		GameRun.Tap("GetMoreButton");
		GameRun.RunUntil(() => GameObject.Find("SimplePopup_Title") != null);
		Assert.Equal("!!PURCHASE_FAILURE_TITLE", GameObject.Find("SimplePopup_Title").GetComponent<TMPro.TMP_Text>().text);
		GameRun.Run(60);
		Assert.Equal(gems, Resources.HardCurrency);
	}

	// A new player wins chapter 1, then plays its first quest on hard mode: one play, bought back
	// for 30 gems. While the player has more, the unlock is confirmed and the server gives the play
	// back for the gems; once short, the unlock offers the gem pack instead.
	[Fact]
	public void AHardQuestsSpentPlayIsBoughtBackOrOffersThePackWhenShort()
	{
		ToHardMode();
		FrontEndTests.TapUntil("HomeButton", "PlayButton");
		while (Resources.HardCurrency > 30)
		{
			WinAndOpen("Chapter1_Q1", "LimitedPlaysButton");
				int gems = Resources.HardCurrency;
			FrontEndTests.TapUntil("UnlockNodeButton", "SimplePopup_OK");
			GameRun.Tap("SimplePopup_OK");
			GameRun.RunUntil(() => Resources.HardCurrency < gems);
			FrontEndTests.TapUntil("HomeButton", "PlayButton");
		}
		WinAndOpen("Chapter1_Q1", "LimitedPlaysButton");
		GameRun.Tap("UnlockNodeButton");
		GameRun.RunUntil(() => GameObject.Find("GetMoreButton") != null);
		Assert.Equal("100", Singleton<UIManager>.Instance.TryGetScreen<StorePackOfferPopup>().CashAmount.text);
	}

	// A new player wins chapter 1, then switches the book to hard mode on mode select.
	static void ToHardMode()
	{
		GameRun.ToFrontEnd();
		foreach (string quest in new string[] { "Chapter1_Q1", "Chapter1_Q2", "Chapter1_Q3" })
		{
			WinAndOpen(quest, "GoButton");
		}
		FrontEndTests.TapUntil("HomeButton", "PlayButton");
		FrontEndTests.TapUntil("PlayButton", "RoadButton");
		FrontEndTests.TapUntil("RoadButton", "HardModeButton");
		GameRun.Tap("HardModeButton");
	}

	// With exactly the refresh cost in gems (30/30; set as the resurrection tests set theirs),
	// the unlock of the hard quest's spent play asks to confirm and buys it back, not a pack.
	[Fact]
	public void ExactlyTheRefreshCostBuysBackTheSpentPlay()
	{
		ToHardMode();
		FrontEndTests.TapUntil("HomeButton", "PlayButton");
		WinAndOpen("Chapter1_Q1", "LimitedPlaysButton");
		Resources.SetCurrencyToInventoryLocal("HardCurrency", 30, null);
		FrontEndTests.TapUntil("UnlockNodeButton", "SimplePopup_OK");
		GameRun.Tap("SimplePopup_OK");
		GameRun.RunUntil(() => GameObject.Find("LimitedPlaysButton") != null);
	}

	// Once bought back, the quest shows its play, not the unlock, and the server refuses to
	// sell the play that is held again (the gems stay).
	[Fact]
	public void ABoughtBackPlayIsNotSoldAgain()
	{
		ToHardMode();
		FrontEndTests.TapUntil("HomeButton", "PlayButton");
		WinAndOpen("Chapter1_Q1", "LimitedPlaysButton");
		FrontEndTests.TapUntil("UnlockNodeButton", "SimplePopup_OK");
		GameRun.Tap("SimplePopup_OK");
		GameRun.RunUntil(() => GameObject.Find("LimitedPlaysButton") != null);
		Assert.Null(GameObject.Find("UnlockNodeButton"));
		int gems = Resources.HardCurrency;
		bool? paid = null;
		Multiplayer.Multiplayer.RefreshPVELimitByHC(SessionManager.Instance.theSession, "Book1", 1, "Chapter1", "Chapter1_Q1", (success, dict) => paid = success).Execute();
		GameRun.RunUntil(() => paid.HasValue, 60);
		Assert.False(paid.Value);
		Assert.Equal(gems, Resources.HardCurrency);
	}

	// The book switched to hard mode is kept by the server: a relaunch opens it on hard.
	[Fact]
	public void TheBookSwitchedToHardIsHardOnTheNextLaunch()
	{
		ToHardMode();
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		Assert.Equal(1, PlayerInfoScript.Instance.SaveData.PlayerData.GetBookDifficulty("Book1"));
	}

	// Hard Chapter1_Q1's pre-match shows its opponent's health as the battle starts it,
	// with the boosts of its loadout's gear level.
	[Fact]
	public void TheHardQuestsPreMatchShowsTheOpponentsHealthAsTheBattleStartsIt()
	{
		ToHardQuestInfo();
		FrontEndTests.TapUntil("LimitedPlaysButton", "FightButton");
		BattleJobTests.FightAndCheckThePreMatchsOpponentHealth();
	}

	// The hard quest's info shows its plays with the count, the text's mark filled.
	[Fact]
	public void TheHardQuestsInfoShowsItsPlaysCount()
	{
		ToHardQuestInfo();
		Assert.Equal("Plays: 1/1", Object.FindObjectOfType<PVEQuestInfoTileScript>().limitedPlayButtonArt.priceText.text);
	}

	// Switches the book to hard and opens hard Chapter1_Q1's info.
	static void ToHardQuestInfo()
	{
		ToHardMode();
		FrontEndTests.TapUntil("ChapterTile(Clone)", "Chapter1_Q1");
		GameRun.Run(30);
		FrontEndTests.TapUntil("Chapter1_Q1", "LimitedPlaysButton");
	}

	// Wins the quest, back to its map and opens its info.
	static void WinAndOpen(string quest, string goButton)
	{
		QuestProgressTests.WinQuest(quest, 0, goButton);
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && GameObject.Find(quest) != null);
		GameRun.Run(30);
		FrontEndTests.TapUntil(quest, "MatchName");
	}
}
