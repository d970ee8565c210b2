/*
 * Drives the loot screens in the running game by tapping named objects and stepping frames, then
 * checks save-data balances and screen tiles against what the managers report. OpenGachaDetails is
 * the shared start for the gacha tests: it goes to the front end, opens the first gacha tile and
 * returns the detail screen once its open button exists. The store bag test takes its own route
 * through the store button. The loot info test builds its popup straight from a quest's data
 * instead of tapping to it.
 */
using System.Collections.Generic;
using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// Loot, from the front end's loot button.
public class LootTests
{
	/// <summary>
	/// Read anew on every access, so a balance taken before a draw and one taken after both come
	/// from the live save data.
	/// </summary>
	static WPResourceData Resources
	{
		get { return PlayerInfoScript.Instance.SaveData.ResourcesData; }
	}

	/// <summary>
	/// Every tap waits first for its object to exist, because a tap on an object not yet created
	/// would find nothing.
	/// </summary>
	internal static GachaDetailController OpenGachaDetails()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("LootButton");
		GameRun.RunUntil(() => GameObject.Find("GachaTile(Clone)") != null);
		GameRun.Tap("GachaTile(Clone)");
		GameRun.RunUntil(() => GameObject.Find("OpenSingleButton") != null);
		return Singleton<UIManager>.Instance.TryGetScreen<GachaDetailController>();
	}

	[Fact]
	public void OpeningAGachaTakesItsPriceAndGivesTheDrawnRewardsShownOnTheResults()
	{
		OpenGachaDetails();
		// Only the three ids the single draw can give are snapshotted; if the drawn item's id were
		// not among these keys, the later += on it would throw KeyNotFoundException.
		Dictionary<string, int> expected = new Dictionary<string, int>();
		foreach (string id in new[] { "SoftCurrency", "HardCurrency", "weapon_chair" })
		{
			expected[id] = Resources.GetCurrencyAmount(id);
		}
		// The single open costs 10 gems, so 50 gems before should read 40 after, plus whatever
		// gems the draw itself gives.
		expected["HardCurrency"] -= 10;

		GameRun.Tap("OpenSingleButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TryGetScreen<GachaResultController>() != null);
		List<RewardEntry> rewards = Singleton<GachaManager>.Instance.RewardEntries;
		Assert.Single(rewards);
		// Adds the reward onto its own id; a draw of 5 gems makes the expected HardCurrency 50 -
		// 10 + 5 = 45.
		expected[rewards[0].GetItemID()] += rewards[0].Amount;
		foreach (KeyValuePair<string, int> pair in expected)
		{
			Assert.Equal(pair.Value, Resources.GetCurrencyAmount(pair.Key));
		}
		// Takes the first item tile under the results screen, which must match the only reward of
		// a single draw.
		ItemTileScript shown = Object.FindObjectOfType<GachaResultController>().GetComponentInChildren<ItemTileScript>();
		Assert.Equal(rewards[0].GetItemID(), shown.rewardEntry.GetItemID());
		Assert.Equal(rewards[0].Amount, shown.rewardEntry.Amount);
	}

	[Fact]
	public void ADrawThePlayerCannotPayForIsRefusedAndTakesNothing()
	{
		OpenGachaDetails();
		// Snapshot taken before the tap so the refused draw can be shown to leave gems untouched.
		int gems = Resources.HardCurrency;

		// Ten draws cost 100 gems; a new player holds 50.
		GameRun.Tap("OpenMultiButton");
		GameRun.RunUntil(() => GameObject.Find("SimplePopup_Title") != null);
		Assert.Equal("Not enough gems", GameObject.Find("SimplePopup_Title").GetComponent<TMPro.TMP_Text>().text);
		// Thirty frames give a late deduction or a results screen time to appear before the
		// checks.
		GameRun.Run(30);
		Assert.Equal(gems, Resources.HardCurrency);
		Assert.Null(Singleton<UIManager>.Instance.TryGetScreen<GachaResultController>());
	}

	[Fact]
	public void TheDropRatesListEachRewardOfTheLootTableWithItsShareOfTheWeights()
	{
		OpenGachaDetails();

		GameRun.Tap("DropRatesButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TryGetScreen<GachaProbabilityListController>() != null);
		// Each row joins a tile's description and rate, in the order the tiles sit in the
		// hierarchy.
		string[] rows = System.Array.ConvertAll(Object.FindObjectOfType<GachaProbabilityListController>().GetComponentsInChildren<GachaProbabilityListTileScript>(), t => t.DescriptionText.text + " " + t.DropRateText.text);
		// The three shares add to 100 %, so every reward of the table is listed.
		Assert.Equal(new[] { "coins 70 %", "gems 25 %", "Steel chair 5 %" }, rows);
	}

	[Fact]
	public void GrabbingABagFromTheStorePaysItsCostAndGivesItemsDrawnFromItsPools()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("StoreButton");
		GameRun.RunUntil(() => GameObject.Find("OfferTile_bag_basic") != null);
		GameRun.Tap("OfferTile_bag_basic");
		GameRun.RunUntil(() => GameObject.Find("GrabButton") != null);
		GrabBagController screen = Singleton<UIManager>.Instance.TryGetScreen<GrabBagController>();
		// The pool grid's labels, in hierarchy order.
		string[] groups = System.Array.ConvertAll(screen.PoolGrid.GetComponentsInChildren<TMPro.LORNETIATextMeshProUGUI>(), t => t.text);
		// Skins and posters show as the mystery bag of their kind.
		Assert.Equal(new[] { "coins", "gems", "!!XP_SMALL", "Steel chair", "Costume", "Superstar poster" }, groups);
		// Taken just before the grab so the cost can be checked once drawn gems are added back.
		int gems = Resources.HardCurrency;

		GameRun.Tap("GrabButton");
		GameRun.RunUntil(() => screen.OpenedItems != null);
		// The basic bag opens into exactly three items.
		Assert.Equal(3, screen.OpenedItems.Count);
		string[] inPools = { "SoftCurrency", "HardCurrency", "XP_Small", "weapon_chair", "Skin_striker_gold", "Poster_champion" };
		foreach (GrabBagOpenData item in screen.OpenedItems)
		{
			Assert.Contains(item.itemID, inPools);
			// Each opened item carries its balance after the grant, which must equal the save
			// data's.
			Assert.Equal(item.balance, Resources.GetCurrencyAmount(item.itemID));
			// Drawn gems are added so the final check isolates the price: 50 gems with 5 drawn
			// gives 50 + 5 - 20 = 35.
			gems += item.itemID == "HardCurrency" ? item.amount : 0;
		}
		Assert.Equal(gems - 20, Resources.HardCurrency);
		Assert.Equal(3, screen.ResultGrid.GetComponentsInChildren<ItemTileScript>().Length);
	}

	[Fact]
	public void LootInfoShowsTheGuaranteedDropAndWhatTheQuestsLootTablesCanGive()
	{
		GameRun.ToFrontEnd();
		// Opens the popup for the first quest directly, without navigating to it.
		LootInfoController.CreateLootInfoPopup(QuestDataManager.Instance.GetData("Chapter1_Q1", true), LootInfoMode.LOOT, 0);
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TryGetScreen<LootInfoController>() != null);
		LootInfoController screen = Singleton<UIManager>.Instance.TryGetScreen<LootInfoController>();

		// The guaranteed drop sits under its own node, apart from the loot grid.
		Assert.Equal("SoftCurrency", screen.oneTimeAttachNode.GetComponentInChildren<ItemTileScript>().rewardEntry.GetItemID());
		string[] loot = System.Array.ConvertAll(screen.rewardGridLoot.GetComponentsInChildren<ItemTileScript>(), t => t.rewardEntry.GetItemID());
		// Sorted because only which ids appear is checked, not their grid order.
		Assert.Equal(new[] { "HardCurrency", "SoftCurrency", "weapon_chair" }, loot.OrderBy(id => id));
		Assert.Equal(3, screen.rewardGrid.GetComponentsInChildren<ItemTileScript>().Length);
	}
}
