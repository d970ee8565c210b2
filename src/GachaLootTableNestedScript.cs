/*
 * Builds a sectioned grid of every reward a gacha event can grant, creating tiles directly under a
 * layout object instead of through a scroller. Populate clears the grid and refreshes a static map
 * of featured wrestler order. It then sorts the reward entries into typed groups through
 * PopulateReward, which merges duplicates into one entry with a min and max amount. The list is
 * sorted and walked, adding a localized section header whenever the section key changes, followed
 * by one reward tile per entry. Headers and tiles that carry a ScrollerTileAutoHide are tied to
 * the configured scroll rect.
 */
using MisaFen;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Lists the possible rewards of a gacha event, grouped by reward type
/// </summary>
public class GachaLootTableNestedScript : MonoBehaviour
{
	#region Serialized Fields	

	/// <summary>
	/// Instantiated once per section; its first text component in its children receives the
	/// heading.
	/// </summary>
	[Header("Gacha Loot Table")]
	[SerializeField] private GameObject SectionHeader_Template			= null;
	// This gameobject should have the gridLayoutGroup node that automatically adds nodes for each of the prefabs
	[SerializeField]
	public GameObject			RewardGrid								= null;
	[SerializeField]
	public ScrollRect			scrollRect								= null;
	#endregion

	#region Private Fields
	/// <summary>
	/// Kept apart from the popup controller's map of the same name, and rebuilt on each Populate.
	/// </summary>
	private static Dictionary<string, int> featuredWrestlerOrder = new Dictionary<string, int>();
	
	// the current state of the event
	public GachaEventStatus gachaEvent { get; private set; } = null;
	
	private bool mButtonActive = true;
	#endregion
	#region Public	Methods

	/// <summary>
	/// Returns the zero-based order of a featured wrestler group, or -1 if the group is not among
	/// the featured posters.
	/// </summary>
	public static int GetFeaturedWrestlerOrder(string groupID)
	{
		if (featuredWrestlerOrder.ContainsKey(groupID) == true)
		{
			return featuredWrestlerOrder[groupID];
		}

		return -1;
	}

	/// <summary>
	/// Only featured posters with a wrestler to recruit take a position, so [poster A, non-poster
	/// item, poster B] gives A 0 and B 1. A repeated group ID keeps its later position.
	/// </summary>
	public static void CacheFeaturedWrestlerOrder(GachaEventStatus gachaEvent)
	{
		featuredWrestlerOrder.Clear();
		int currentOrder = 0;
		for (int j = 0; j < gachaEvent.Event.GetFeaturedItemCount(); ++j)
		{
			GachaFeaturedItem gfi = gachaEvent.Event.GetFeaturedItem(j);
			if (gfi.item.Poster != null)
			{
				if (gfi.item.Poster.WrestlerToRecruit != null)
				{
					featuredWrestlerOrder[gfi.item.Poster.WrestlerToRecruit.GroupID] = currentOrder;
					++currentOrder;
				}
			}
		}
	}

	public void Populate(GachaEventStatus gachaEvent)
	{
		this.gachaEvent = gachaEvent;

		// Clearing first means a repeated call replaces the previous grid rather than adding to
		// it.
		UnityExtensions.DestroyAllChildren(RewardGrid.transform);

		CacheFeaturedWrestlerOrder(gachaEvent);
		
		//
		// Populate the grid
		//
		List<GachaRewardTileData> scrollerData = new List<GachaRewardTileData>();
		RewardEntry[] rewards			= gachaEvent.Event.WeightTable.AllPossibleRewards;
		if (rewards != null)
		{
			foreach (RewardEntry reward in rewards)
			{
				// Compared with the popup controller, this mapping covers more currency categories
				// and sends unmatched ones to Other instead of dropping them. Posters without a
				// wrestler are still dropped.
				switch (reward.ItemRewarded.ItemType)
				{
					case InventoryItemType.Currency:
						switch (reward.ItemRewarded.Currency.CurrencyCategory)
						{
							case CurrencyCategoryEnum.GachaToken:
								PopulateReward(scrollerData, GachaRewardType.GachaToken, reward, reward.Amount);
								break;

							case CurrencyCategoryEnum.FightCardToken:
								PopulateReward(scrollerData, GachaRewardType.JumpHawk, reward, reward.Amount);
								break;

							case CurrencyCategoryEnum.NormalCurrency:
								if (string.Equals(reward.ItemRewarded.Currency.ID, "HardCurrency"))
								{
									PopulateReward(scrollerData, GachaRewardType.HardCurrency, reward, reward.Amount);
								}
								else if (string.Equals(reward.ItemRewarded.Currency.ID, "SoftCurrency"))
								{
									PopulateReward(scrollerData, GachaRewardType.SoftCurrency, reward, reward.Amount);
								}
								else
								{
									PopulateReward(scrollerData, GachaRewardType.Other, reward, reward.Amount);
								}
								break;

							case CurrencyCategoryEnum.HealthPack:
								PopulateReward(scrollerData, GachaRewardType.HealthPack, reward, reward.Amount);
								break;

							case CurrencyCategoryEnum.BagToken:
								PopulateReward(scrollerData, GachaRewardType.GrabBag, reward, reward.Amount);
								break;

							case CurrencyCategoryEnum.CharacterShard:
								PopulateReward(scrollerData, GachaRewardType.Shard, reward, reward.Amount);
								break;

							case CurrencyCategoryEnum.CharacterXPCurrency:
								PopulateReward(scrollerData, GachaRewardType.Firmware, reward, reward.Amount);
								break;

							case CurrencyCategoryEnum.AbilityToken:
								PopulateReward(scrollerData, GachaRewardType.ResearchToken, reward, reward.Amount);
								break;

							case CurrencyCategoryEnum.Gear:
								PopulateReward(scrollerData, GachaRewardType.Gear, reward, reward.Amount);
								break;
							default:
								PopulateReward(scrollerData, GachaRewardType.Other, reward, reward.Amount);
								break;
						}
						break;

					case InventoryItemType.Poster:
						if (reward.ItemRewarded.Poster.WrestlerToRecruit != null)
						{
							// Rarity stands in for the amount, so a wrestler tile's range spans
							// rarities.
							PopulateReward(scrollerData, GachaRewardType.Wrestler, reward, reward.ItemRewarded.Poster.WrestlerToRecruit.Rarity);
						}
						break;

					case InventoryItemType.Skin:
						PopulateReward(scrollerData, GachaRewardType.Skin, reward, reward.Amount);
						break;

					case InventoryItemType.Weapon:
						PopulateReward(scrollerData, GachaRewardType.Weapon, reward, reward.Amount);
						break;
				}
			}
		}

		scrollerData.Sort();

		#region Add all the checked items to the panel
		{
			// Both start empty, so if the first entry's type has no case below (GachaToken or
			// GrabBag), no header is added before it.
			string lastType = string.Empty;
			string nextType = string.Empty;
			for (int i = 0; i < scrollerData.Count; ++i)
			{
				var info = scrollerData[i];

				// Types without a case keep the previous key and fall under the previous header.
				// Wrestler and Skin share a key, so adjacent wrestler and skin entries share one
				// header.
				switch (info.type)
				{
					case GachaRewardType.Wrestler:
						nextType = "!!TIPS_TOKENS_TITLE";
						break;
					case GachaRewardType.Shard:
						nextType = "!!BLUEPRINT_PIECE";
						break;
					case GachaRewardType.Firmware:
						nextType = "!!GRABBAG_JAEGERXP_ALL";
						break;
					case GachaRewardType.ResearchToken:
						nextType = "!!RESEARCH_TOKENS";
						break;
					case GachaRewardType.Gear:
						nextType = "!!BUTTON_GEAR";
						break;
					case GachaRewardType.HealthPack:
						nextType = "!!CURRENCY_HEALTHPACK";
						break;
					case GachaRewardType.HardCurrency:
						nextType = "!!CURRENCY_HARD";
						break;
					case GachaRewardType.SoftCurrency:
						nextType = "!!CURRENCY_SOFT";
						break;
					case GachaRewardType.Skin:
						nextType = "!!TIPS_TOKENS_TITLE";
						break;
					case GachaRewardType.JumpHawk:
						nextType = "!!FC_TICKETS";
						break;
					case GachaRewardType.Weapon:
						nextType = "!!TAB_WEAPON";
						break;
					case GachaRewardType.Other:
						nextType = "!!MAIL_REWARDS";
						break;
				}

				// A header is added for each run of equal keys, so a key that reappears after a
				// different one gets a second header.
				if (lastType != nextType)
				{
					lastType = nextType;
					// Add a title bar for the next section
					GameObject go = RewardGrid.InstantiateAsChild(SectionHeader_Template);
					LORNETIATextMeshProUGUI heading = go.GetComponentInChildren<LORNETIATextMeshProUGUI>();

					// The heading is the localized "!!POTENTIAL_REWARD" text with its <val1>
					// placeholder replaced by the localized section name.
					heading.text = MisaFen.LORNETIALocalization.Get("!!POTENTIAL_REWARD").Replace( "<val1>", MisaFen.LORNETIALocalization.Get(nextType));
					ScrollerTileAutoHide tileAutoHide = go.GetComponent<ScrollerTileAutoHide>();

					if (tileAutoHide != null)
					{
						tileAutoHide.Init(scrollRect);
					}
				}

				// Tiles are filled directly here, not through the DataPopulateCallback set in
				// PopulateReward.
				GameObject go2 = RewardGrid.InstantiateAsChild(UIPrefabs.GetPrefab("frontEnd_gacha_reward_tile"));
				GachaRewardTileScript script = go2.GetComponent<GachaRewardTileScript>();
				script.Populate(info);

				ScrollerTileAutoHide tileAutoHide2 = go2.GetComponent<ScrollerTileAutoHide>();

				if (tileAutoHide2 != null)
				{
					tileAutoHide2.Init(scrollRect);
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Merges one reward into the list. An existing entry matches on type plus, for some types, a
	/// key (group ID, currency name, icon texture or skin ID). Types with no key case, such as hard
	/// and soft currency, health packs, gacha tokens and weapons, collapse into one entry per type.
	/// New entries start with min and max equal to amount.
	/// </summary>
	public void PopulateReward(List<GachaRewardTileData> scrollerData, GachaRewardType type, RewardEntry reward, int amount)
	{
		GachaRewardTileData gachaReward = scrollerData.Find(delegate (GachaRewardTileData x) {
			bool b = false;
			b = (x.type == type);
			if (b == true)
			{
				switch (x.type)
				{
					case GachaRewardType.Wrestler:
						b = string.Equals(x.itemRewarded.Poster.WrestlerToRecruit.GroupID, reward.ItemRewarded.Poster.WrestlerToRecruit.GroupID);
						break;

					case GachaRewardType.Shard:
					case GachaRewardType.Firmware:
					case GachaRewardType.ResearchToken:
					case GachaRewardType.Gear:
						b = string.Equals(x.itemRewarded.Currency.CurrencyName, reward.ItemRewarded.Currency.CurrencyName);
						break;

					case GachaRewardType.GrabBag:
						b = string.Equals(x.itemRewarded.Currency.IconTexture, reward.ItemRewarded.Currency.IconTexture);
						// A matching grab bag's max grows by one during the search, before the
						// amount check below.
						if (b == true)
						{
							++x.max;
						}
						break;

					case GachaRewardType.Skin:
						b = string.Equals(x.itemRewarded.Skin.ID, reward.ItemRewarded.Skin.ID);
						break;

					case GachaRewardType.Other:
						// If either side lacks a currency, the type match alone decides and the
						// two entries merge.
						if (x.itemRewarded.Currency != null && reward.ItemRewarded.Currency != null)
						{
							b = string.Equals(x.itemRewarded.Currency.CurrencyName, reward.ItemRewarded.Currency.CurrencyName);
						}
						break;
				}
			}
			return b;
		});

		if (gachaReward == null)
		{
			gachaReward = new GachaRewardTileData();
			gachaReward.type = type;
			gachaReward.itemRewarded = reward.ItemRewarded;
			gachaReward.min = amount;
			gachaReward.max = amount;
			gachaReward.DataPopulateCallback = PopulateGachaRewardTile;
			scrollerData.Add(gachaReward);
		}
		else
		{
			// Example: amounts 5, 2 and 9 produce a range of 5–5, then 2–5, then 2–9.
			if (amount < gachaReward.min)
			{
				gachaReward.min = amount;
			}
			else if (gachaReward.max < amount)
			{
				gachaReward.max = amount;
			}
		}
	}

	void PopulateGachaRewardTile(EnhancedScrollerCellView cellview, ScrollerDataBase data, GameObject go)
	{
		GachaRewardTileData item = data as GachaRewardTileData;
		GachaRewardTileScript script = go.GetComponent<GachaRewardTileScript>();

		script.Populate(item);
	}

	#endregion

}
