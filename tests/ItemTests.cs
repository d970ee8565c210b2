/*
 * Walks the front end to item tiles and the screens they open: loot info, the find dialogue,
 * missions, move upgrades, gear slots, skins, the items tab, healing and gacha details. Most tests
 * act through taps and then check the top screen or the save data. Several relaunch the program to
 * show that a change was kept beyond the session. Helpers from other test classes open the roster,
 * missions, gacha details and hurt superstars.
 */
using MisaFen;
using UnityEngine;
using Xunit;

// Item tiles, the find dialogue, missions, moves, gear, skins, inventory, healing, gacha detail.
public class ItemTests
{
	// From the front end, by the play hub's road, chapter 1's map and its first quest.
	static void OpenQuest1Info()
	{
		FrontEndTests.TapUntil("PlayButton", "RoadButton");
		FrontEndTests.TapUntil("RoadButton", "ChapterTile(Clone)");
		FrontEndTests.TapUntil("ChapterTile(Clone)", "Chapter1_Q1");
		GameRun.Tap("Chapter1_Q1");
		// The quest's info screen is the top screen once the walk is done.
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVEQuestInfoTileScript, 300);
	}

	[Fact]
	public void AQuestsLootTileOpensItsLootInfoAndAnItemTileOpensTheItemsFindDialogue()
	{
		GameRun.ToFrontEnd();
		OpenQuest1Info();
		// The Loot1 tile opens loot info, and closing it returns to the quest info.
		GameRun.Tap("Loot1/ItemTile(Clone)");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is LootInfoController, 100);
		GameRun.Tap("CloseButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVEQuestInfoTileScript, 100);

		// The Guaranteed tile opens the item modal, whose Find button opens the find dialogue.
		GameRun.Tap("Guaranteed/ItemTile(Clone)");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is InventoryModalsScript, 100);
		GameRun.Tap("FindButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FindItemController, 100);
		// The guaranteed item is soft currency, as the find dialogue's first target shows.
		Assert.Equal("SoftCurrency", ((FindItemController)Singleton<UIManager>.Instance.TopScreen()).Targets[0].GetItemID());
	}

	[Fact]
	public void TheEventsTabsFightCardTileOpensTheFightCardWhoseAutofillFillsTheLineup()
	{
		GameRun.ToFrontEnd();
		FrontEndTests.TapUntil("PlayButton", "EventsTab");
		FrontEndTests.TapUntil("EventsTab", "FightCardTile(Clone)");
		GameRun.Tap("FightCardTile(Clone)");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FightClubController, 100);
		FightClubController card = (FightClubController)Singleton<UIManager>.Instance.TopScreen();
		Assert.Equal("!!LEAGUE_FIGHTCARD1", card.TitleText.text);
		GameRun.Tap("AutofillButton");
		// Autofill leaves no empty lineup slot, and the talent text matches the card's
		// lastKnownTalent.
		Assert.DoesNotContain(null, card.Lineup);
		Assert.Equal(card.lastKnownTalent.ToString(), card.TalentText.text);

		// Leaving with a lineup not joined asks first; quitting then goes home.
		FrontEndTests.TapUntil("HomeButton", "QuitButton");
		GameRun.Tap("QuitButton");
		GameRun.RunUntil(() => MainMenuStackRoot.isTop, 300);
	}

	[Fact]
	public void TheFindDialogueListsOnlyTheOpenGrabBagsWhosePoolsHoldTheItem()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("StoreButton");
		// The store is visited first so the grab bag manager knows three purchasable bags.
		GameRun.RunUntil(() => Singleton<GrabBagManager>.Instance.purchaseableGrabBags.Count == 3, 300);
		GameRun.Tap("HomeButton");
		GameRun.RunUntil(() => MainMenuStackRoot.isTop, 300);
		OpenQuest1Info();
		GameRun.Tap("Guaranteed/ItemTile(Clone)");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is InventoryModalsScript, 100);
		FrontEndTests.TapUntil("FindButton", "FindLinkTile(Clone)");
		// Of the three open bags only the basic bag's common pool gives soft currency.
		FindItemController find = (FindItemController)Singleton<UIManager>.Instance.TopScreen();
		// Exactly one grab-bag link and no daily-reward link.
		Assert.Single(find.Links, l => l.LinkType == FindDialogueLinkType.GrabBag);
		Assert.DoesNotContain(find.Links, l => l.LinkType == FindDialogueLinkType.DailyReward);
	}

	[Fact]
	public void AReachedMissionOpenedFromTheTopMenuIsClaimedOnTheServer()
	{
		GameRun.ToFrontEnd();
		// A won quest match reported to the server is enough to show the daily-wins mission at
		// 10/10.
		Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "pve", "Book1", "Chapter1", "Chapter1_Q1", true, 0, 0, 0,
			new string[0], new int[0], 3, 0, 0, 0, 0, 0, new float[0], new string[0], "b1", new System.Collections.Generic.Dictionary<string, int>(), null).Execute();
		MissionTests.OpenMissions();
		GameRun.Run(10);
		// Soft currency is read after the missions open, so the check below counts only the claim.
		int soft = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency");
		Assert.Equal("!!MISSION_DAILYWINS_NAME 10/10", GameObject.Find("Progress").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
		GameRun.Tap("ClaimButton");
		GameRun.RunUntil(() => GameObject.Find("ClaimButton") == null, 100);
		// The first milestone's 100 soft currency; the next one needs 50 points.
		Assert.Equal(soft + 100, PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency"));
		Assert.Equal("!!MISSION_DAILYWINS_NAME 10/50", GameObject.Find("Progress").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
	}

	[Fact]
	public void AMoveUpgradedOnItsTabIsPaidAndKeptByTheServer()
	{
		RosterTests.OpenSuperstar("wrestler_striker");
		FrontEndTests.TapUntil("MovesTab", "Move_Finisher");
		GameRun.Tap("Move_Finisher");
		Assert.Equal("!!MOVE_FINISHER_DESC", GameObject.Find("Description").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
		int soft = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency");
		GameRun.Tap("UpgradeButton");
		// The cost turning to "200 coins" marks the upgrade as done. The 100 paid was the previous
		// level's cost.
		GameRun.RunUntil(() => GameObject.Find("Cost").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text == "200 coins", 100);
		Assert.Equal(soft - 100, PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency"));

		// After a relaunch the save is loaded afresh, so level 2 shows the upgrade was kept.
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		WrestlerItem striker = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler("wrestler_striker");
		Assert.Equal(2, System.Array.Find(striker.AbilitySet, a => a.Form.ID == "Move_Finisher").AbilityLevel);
	}

	// A move upgrade or a grab bag refused for want of currency names it and what it
	// was for.
	[Fact]
	public void ARefusalForWantOfCurrencyNamesItAndWhatItWasFor()
	{
		RosterTests.OpenSuperstar("wrestler_striker");
		WPResourceData resources = PlayerInfoScript.Instance.SaveData.ResourcesData;
		// With no soft currency, the upgrade is refused with a popup naming coins.
		resources.SetCurrencyToInventoryLocal("SoftCurrency", 0, null);
		FrontEndTests.TapUntil("MovesTab", "Move_Finisher");
		GameRun.Tap("Move_Finisher");
		FrontEndTests.TapUntil("UpgradeButton", "SimplePopup_Body");
		Assert.Equal("You do not have enough coins to Upgrade move.", GameObject.Find("SimplePopup_Body").GetComponent<TMPro.TMP_Text>().text);
		GameRun.Tap("SimplePopup_OK");

		// Hard currency is zeroed before the store, so the grab bag is refused with a popup naming
		// gems.
		resources.SetCurrencyToInventoryLocal("HardCurrency", 0, null);
		GameRun.Tap("HomeButton");
		GameRun.RunUntil(() => MainMenuStackRoot.isTop, 300);
		FrontEndTests.TapUntil("StoreButton", "OfferTile_bag_basic");
		FrontEndTests.TapUntil("OfferTile_bag_basic", "GrabButton");
		FrontEndTests.TapUntil("GrabButton", "SimplePopup_Body");
		Assert.Equal("You do not have enough gems to Buy.", GameObject.Find("SimplePopup_Body").GetComponent<TMPro.TMP_Text>().text);
	}

	[Fact]
	public void ALockedGearSlotIsRefusedAndACraftedPieceIsKeptAfterARelaunch()
	{
		RosterTests.OpenSuperstar("wrestler_striker");
		FrontEndTests.TapUntil("GearTab", "Slot1/GearSlot(Clone)");
		FrontEndTests.TapUntil("Slot1/GearSlot(Clone)", "CraftButton");
		GameRun.Tap("CraftButton");
		// The craft counts as done once one Gear1 is held.
		GameRun.RunUntil(() => Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount("Gear1") == 1, 100);
		// Closing the craft screen returns to the superstar hub, where the other slots can be
		// tapped.
		Singleton<UIManager>.Instance.TopScreen().CloseScreen();
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is RosterSuperstarHubController, 100);

		// Slot 4 opens at level 2: the slot says so and opens nothing, and the server refuses it too.
		GameRun.Tap("Slot4/GearSlot(Clone)");
		Assert.Null(Singleton<UIManager>.Instance.TryGetScreen<GearEquipController>());
		Assert.Equal("!!MOVES_REQ_JAEGER_LEVEL2", GameObject.Find("SimplePopup_Body").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
		bool equipped = true;
		// EquipGear is called directly, bypassing the slot's own refusal, with index 3 for the
		// fourth slot. Since equipped starts true, only a failed callback makes it false.
		RosterSuperstarGearController.EquipGear("wrestler_striker", 3, (success, dict) => equipped = success);
		GameRun.Run(5);
		Assert.False(equipped);

		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		Assert.Equal(1, Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount("Gear1"));
		// After the relaunch the crafted piece and ten GearPart1 are still held.
		Assert.Equal(10, Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount("GearPart1"));
	}

	[Fact]
	public void ASkinDrawnFromAGrabBagIsHeldAndWornAndKeptByTheServer()
	{
		GameRun.ToFrontEnd();
		FrontEndTests.TapUntil("StoreButton", "OfferTile_bag_basic");
		FrontEndTests.TapUntil("OfferTile_bag_basic", "GrabButton");
		WrestlerItem striker = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler("wrestler_striker");
		// The player's 50 gems buy two bags; the server's fixed draws give the gold skin by then.
		for (int i = 0; i < 2 && System.Array.IndexOf(striker.acquiredSkinIDs, "Skin_striker_gold") < 0; i++)
		{
			GameRun.Tap("GrabButton");
			GameRun.Run(30);
		}
		Assert.Contains("Skin_striker_gold", striker.acquiredSkinIDs);
		// The skin is kept in acquiredSkinIDs, not as an item amount.
		Assert.Equal(0, Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount("Skin_striker_gold"));

		GameRun.Tap("HomeButton");
		GameRun.RunUntil(() => MainMenuStackRoot.isTop, 300);
		FrontEndTests.TapUntil("RosterButton", "Wrestler_wrestler_striker");
		FrontEndTests.TapUntil("Wrestler_wrestler_striker", "SkinButton");
		FrontEndTests.TapUntil("SkinButton", "Skin_striker_gold");
		// No SkinLock child means the tile shows the skin as owned. Tapping it equips the skin,
		// and the relaunch reads back the visual ID "striker_gold".
		Assert.Null(GameObject.Find("Skin_striker_gold/SkinLock"));
		GameRun.Tap("Skin_striker_gold");
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		Assert.Equal("striker_gold", Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler("wrestler_striker").EquipedSkinVisualID);
	}

	[Fact]
	public void TheRosterItemsTabListsTheHeldItemsByCategory()
	{
		GameRun.ToFrontEnd();
		FrontEndTests.TapUntil("RosterButton", "ItemsTab");
		FrontEndTests.TapUntil("ItemsTab", "Item_HealthPack");
		Transform tiles = GameObject.Find("Item_HealthPack").transform.parent;
		// Collects the container's child names in order, so the category-then-items layout can be
		// compared.
		string[] rows = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, tiles.childCount), i => tiles.GetChild(i).name));
		// A category tile before its items; nothing the player lacks (Gear1, XP_Large) is listed.
		Assert.Equal(new[] { "Category_NormalCurrency", "Item_SoftCurrency", "Item_HardCurrency", "Category_HealthPack", "Item_HealthPack" }, rows[..5]);
		Assert.DoesNotContain("Item_Gear1", rows);
		// Three health packs are held.
		Assert.Equal("3", GameObject.Find("Item_HealthPack").GetComponent<InventoryTileScript>().ItemAmount.text);
		GameRun.Tap("Item_HealthPack");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is InventoryModalsScript, 100);
	}

	[Fact]
	public void AHurtSuperstarIsHealedWithAPackFromItsHub()
	{
		GameRun.ToFrontEnd();
		WPResourceData resources = PlayerInfoScript.Instance.SaveData.ResourcesData;
		int packs = resources.HealthPack;
		// Losing 40 HP leaves the striker at 60 of 100, as the fill text shows.
		HealingTests.LoseMatch(resources.GetWrestler("wrestler_striker"), 40);
		FrontEndTests.TapUntil("RosterButton", "Wrestler_wrestler_striker");
		FrontEndTests.TapUntil("Wrestler_wrestler_striker", "HealButton");
		Assert.Equal("60 / 100", GameObject.Find("FillText").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
		GameRun.Tap("HealButton");
		// One pack is spent. Afterwards current HP equals full HP, so a single pack covered the 40
		// missing.
		GameRun.RunUntil(() => resources.HealthPack == packs - 1, 100);
		WrestlerItem striker = resources.GetWrestler("wrestler_striker");
		Assert.Equal(striker.HP, striker.CalculateCurrentHP());
		// The heal button goes once the superstar is at full HP.
		GameRun.RunUntil(() => GameObject.Find("HealButton") == null, 100);
	}

	[Fact]
	public void ASecondGachaDrawFromAReopenedDetailShowsTheNewAmountHeld()
	{
		GachaDetailController detail = LootTests.OpenGachaDetails();
		GameRun.Tap("OpenSingleButton");
		GameRun.RunUntil(() => GameObject.Find("frontEnd_gacha_result/LootButton") != null, 300);
		GameRun.Tap("frontEnd_gacha_result/LootButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() == detail, 100);
		// After the draw, the held text shows the current hard currency.
		Assert.Equal(PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency.ToString(), detail.HeldText.text);

		detail.Back();
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is GachaMainController, 100);
		FrontEndTests.TapUntil("GachaTile(Clone)", "OpenSingleButton");
		// The detail screen is fetched again after reopening, so the wait below compares with the
		// screen now shown.
		detail = Singleton<UIManager>.Instance.TryGetScreen<GachaDetailController>();
		GameRun.Tap("OpenSingleButton");
		GameRun.RunUntil(() => GameObject.Find("frontEnd_gacha_result/LootButton") != null, 300);
		GameRun.Tap("frontEnd_gacha_result/LootButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() == detail, 100);
		Assert.Equal(PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency.ToString(), detail.HeldText.text);
	}

	// Short of packs, the hub's heal button opens the heal modal with the packs
	// needed and held; its heal button gets the missing packs first (here the find dialogue).
	[Fact]
	public void ShortOfPacksTheHealButtonOpensTheHealModalWithThePacksNeededAndHeld()
	{
		GameRun.ToFrontEnd();
		WPResourceData resources = PlayerInfoScript.Instance.SaveData.ResourcesData;
		HealingTests.LoseMatch(resources.GetWrestler("wrestler_striker"), 40);
		// The grappler loses all of its HP.
		HealingTests.LoseMatch(resources.GetWrestler("wrestler_grappler"), resources.GetWrestler("wrestler_grappler").HP);
		bool healed = false;
		// Healing the striker first uses up packs, leaving fewer than the grappler needs.
		HealingManager.Instance.HealWrestlerWithHealthPacks(resources.GetWrestler("wrestler_striker"), (success, dict) => healed = success);
		GameRun.RunUntil(() => healed);
		FrontEndTests.TapUntil("RosterButton", "Wrestler_wrestler_grappler");
		FrontEndTests.TapUntil("Wrestler_wrestler_grappler", "HealButton");
		GameRun.Tap("HealButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is CharacterHealModalController, 100);
		CharacterHealModalController modal = (CharacterHealModalController)Singleton<UIManager>.Instance.TopScreen();
		Assert.Equal(HealingManager.Instance.GetTotalNumHealthPacksRequiredForFullHP(resources.GetWrestler("wrestler_grappler")).ToString(), modal.PacksNeededText.text);
		Assert.Equal(resources.HealthPack.ToString(), modal.PacksOwnedText.text);
		// Needed exceeds held, so the modal's heal button goes to the find dialogue for the
		// missing packs.
		Assert.True(modal.PacksNeeded > resources.HealthPack);
		GameRun.Tap("ModalHealButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FindItemController, 100);
	}
}
