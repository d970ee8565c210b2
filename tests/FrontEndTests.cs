using MisaFen;
using UnityEngine;
using Xunit;

// The front end's bottom menu, tabs and play hub, driven from the start.
public class FrontEndTests
{
	// Taps a button and runs until the named object stands.
	internal static void TapUntil(string button, string shown)
	{
		GameRun.Tap(button);
		GameRun.RunUntil(() => GameObject.Find(shown) != null, 300);
	}

	[Fact]
	public void BottomMenuOpensTheRosterAndHomeGoesBack()
	{
		GameRun.ToFrontEnd();
		TapUntil("RosterButton", "SuperstarsTab");
		Assert.IsType<RosterHubController>(Singleton<UIManager>.Instance.TopScreen());
		Assert.NotNull(GameObject.Find("InventoryTab(Clone)"));

		GameRun.Tap("HomeButton");
		GameRun.RunUntil(() => MainMenuStackRoot.isTop, 300);
	}

	[Fact]
	public void PlayHubsEventsTabListsTheOpenFightCard()
	{
		GameRun.ToFrontEnd();
		TapUntil("PlayButton", "EventsTab");
		Assert.NotNull(GameObject.Find("WorldTab(Clone)"));
		TapUntil("EventsTab", "FightCardTile(Clone)");
		GameRun.RunUntil(() => GameObject.Find("WorldTab(Clone)") == null, 100);
		Assert.Equal("!!LEAGUE_FIGHTCARD1", GameObject.Find("FightCardTile(Clone)").GetComponent<FightCardSelectTile>().nameText.text);
	}

	[Fact]
	public void FindDialogueListsTheShardAndWhereToGetIt()
	{
		RosterTests.OpenSuperstar("wrestler_striker");
		TapUntil("ShardButton", "FindLinkTile(Clone)");
		FindItemController find = Singleton<UIManager>.Instance.TryGetScreen<FindItemController>();
		Assert.Equal("Shard_striker", find.Targets[0].GetItemID());
		Assert.Contains("(!!OWN: 0)", find.ItemsText.text);
		// Only the quests give shards: no grab bag's pools hold them, and no daily reward is listed.
		Assert.All(find.Links, l => Assert.Equal(FindDialogueLinkType.PVE, l.LinkType));
		Assert.Equal(find.Links.Count, find.LinkGroup.childCount);

		// The first link is the quest that drops the shard; its go button opens that quest's map.
		Assert.Equal("Chapter2_Q1", ((FindDialoguePVELinkData)find.Links[0]).GetQuest().ID);
		GameRun.Tap("GoButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is MapCylinderStackController, 300);
		Assert.Equal("Chapter2", ((MapCylinderStackController)Singleton<UIManager>.Instance.TopScreen()).League.ID);
		Assert.Null(Singleton<UIManager>.Instance.TryGetScreen<FindItemController>());
	}

	// A list shows its entries only, not its entry template, and opens without an exception.
	[Fact]
	public void ListsShowTheirEntriesAndNoTemplateRow()
	{
		GameRun.ToFrontEnd();
		string errors = GameRun.Exceptions(() =>
		{
			TapUntil("EventsButton", "EventTile(Clone)");
			Assert.Null(GameObject.Find("EventTile"));
			TapUntil("StoreButton", "OfferTile_offer_starter");
			TapUntil("CashTabButton", "CashTile_hc_pack_small");
			Assert.Null(GameObject.Find("CashTile"));
			TapUntil("GoldTabButton", "GoldTile_sc_pack_small");
			Assert.Null(GameObject.Find("GoldTile"));
			GameRun.Tap("OffersTabButton");
			Assert.Null(GameObject.Find("OfferTile"));
			TapUntil("MoreButton", "BlockedUsersButton");
			GameRun.Tap("BlockedUsersButton");
			GameRun.Run(30);
			Assert.Null(GameObject.Find("BlockedUser"));
		});
		Assert.Equal("", errors);
	}
}
