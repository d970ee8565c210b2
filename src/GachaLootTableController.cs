/*
 * Shows a popup that lists every reward a gacha event's weight table can grant. PushRoutine reads
 * the event status from the screen info. Populate then sets the title and the localized subtitle,
 * refreshes a static map of featured wrestler order, and folds the raw reward entries into one
 * tile entry per distinct reward, each with a min and max amount. The entries are sorted and
 * handed to the scroller, whose tiles are filled through PopulateGachaRewardTile. A one-shot flag
 * keeps the back button from closing the screen twice until focus returns.
 */
using EnhancedUI.EnhancedScroller;
using MisaFen;
using LORNETIAMobile;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Controller for the gacha loot table popup
/// </summary>
public class GachaLootTableController : PopupContentScreen
{
	/// <summary>
	/// Key under which the caller must put the GachaEventStatus in the ScreenInfo before pushing
	/// this screen.
	/// </summary>
	public static string GACHA_EVENT = "gachaEvent";

	#region Serialized Fields

	/// <summary>
	/// The title of the event
	/// </summary>
	[Header("Gacha Loot Table")]
	[SerializeField] private LORNETIATextMeshProUGUI title = null;

	/// <summary>
	/// Reward description
	/// </summary>
	[SerializeField] private LORNETIATextMeshProUGUI	subtitle = null;

	/// <summary>
	/// The reward scroller
	/// </summary>
	[SerializeField] private ScrollerController	scrollerCtrl = null;
	#endregion

	#region Private Fields
	private	GachaEventStatus gachaEvent;

	/// <summary>
	/// Cleared by the first back click and set again in OnFocus, so only one close request goes out
	/// per focus.
	/// </summary>
	private bool mButtonActive = true;
	
	/// <summary>
	/// Static and shared by all instances of this controller; each Populate clears it and refills
	/// it for the event being shown.
	/// </summary>
	private static Dictionary<string, int> featuredWrestlerOrder = new Dictionary<string, int>();
	#endregion
	#region Public	Methods
	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		// Populate reads gachaEvent without a null check, so the info must carry an event under
		// this key before Populate runs.
		gachaEvent = info.Get<GachaEventStatus>(GACHA_EVENT);

		Populate();
		
		return base.PushRoutine(info);
	}
	
	public override void OnFocus()
	{
		mButtonActive = true;
		base.OnFocus();
	}

	/// <summary>
	/// Returns the zero-based position of this group among the featured items that recruit a
	/// wrestler, or -1 when the group isn't featured.
	/// </summary>
	public static int GetFeaturedWrestlerOrder(string groupID)
	{
		if( featuredWrestlerOrder.ContainsKey(groupID) == true )
		{
			return featuredWrestlerOrder[groupID];
		}

		return -1;
	}
	#endregion
	#region Private Methods

	/// <summary>
	/// Only featured posters with a wrestler to recruit take a position, so featured items [poster
	/// A, non-poster item, poster B] give A 0 and B 1. If two featured items share a group ID, the
	/// later position wins.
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

	private void Populate()
	{
		SetTitle(gachaEvent.Event.Name);

		if (subtitle != null)
		{
			subtitle.text = LORNETIALocalization.Get(gachaEvent.Event.LootTableDescription);
		}

		CacheFeaturedWrestlerOrder(gachaEvent);

		//
		// Populate the grid
		//
		List<GachaRewardTileData> scrollerData = new List<GachaRewardTileData>();
		// Entries with no matching case below are left out of the list, for example normal
		// currencies other than the two named IDs and any other currency category.
		RewardEntry[] rewards = gachaEvent.Event.WeightTable.AllPossibleRewards;
		if (rewards != null)
		{
			foreach (RewardEntry reward in rewards)
			{
				switch (reward.ItemRewarded.ItemType)
				{
					case InventoryItemType.Currency:
						switch (reward.ItemRewarded.Currency.CurrencyCategory)
						{
							case CurrencyCategoryEnum.NormalCurrency:
								if (string.Equals(reward.ItemRewarded.Currency.ID, "HardCurrency"))
								{
									PopulateReward(scrollerData, GachaRewardType.HardCurrency, reward, reward.Amount);
								}
								else if (string.Equals(reward.ItemRewarded.Currency.ID, "SoftCurrency"))
								{
									PopulateReward(scrollerData, GachaRewardType.SoftCurrency, reward, reward.Amount);
								}
								break;

							case CurrencyCategoryEnum.HealthPack:
								PopulateReward(scrollerData, GachaRewardType.HealthPack, reward, reward.Amount);
								break;

							case CurrencyCategoryEnum.BagToken:
								PopulateReward(scrollerData, GachaRewardType.GrabBag, reward, reward.Amount);
								break;
						}
						break;

					case InventoryItemType.Poster:
                        if (reward.ItemRewarded.Poster.WrestlerToRecruit != null)
                        {
	                        // For wrestlers the rarity is passed as the amount, so min and max on
	                        // a wrestler tile span rarities rather than quantities.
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

		// The order comes from GachaRewardTileData's own comparison.
		scrollerData.Sort();

		scrollerCtrl.SetData(scrollerData.ToArray());
		scrollerCtrl.Reset();
	}

	/// <summary>
	/// Merges one reward into the list. It looks for an entry of the same type and, for some types,
	/// the same key (group ID, currency name, icon texture or skin ID). Types with no key case,
	/// such as the two currencies, health packs and weapons, collapse into a single entry per type.
	/// A new entry starts with min and max equal to amount; otherwise the existing range is
	/// widened.
	/// </summary>
	private void PopulateReward(List<GachaRewardTileData> scrollerData, GachaRewardType type, RewardEntry reward, int amount)
	{
		GachaRewardTileData gachaReward = scrollerData.Find(delegate( GachaRewardTileData x ){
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
						b = (x.itemRewarded.Currency.CurrencyName == reward.ItemRewarded.Currency.CurrencyName);
					break;
					
					case GachaRewardType.GrabBag:
						// Grab bags match on icon texture, and a match raises that entry's max by
						// one during the search itself, before the amount comparison below.
						b = string.Equals(x.itemRewarded.Currency.IconTexture, reward.ItemRewarded.Currency.IconTexture);
						if (b == true)
						{
							++x.max;
						}
					break;
					
					case GachaRewardType.Skin:
						b = string.Equals(x.itemRewarded.Skin.ID, reward.ItemRewarded.Skin.ID);
					break;
				}
			}
			return b; } );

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
			// Example: amounts 5, 2 and 9 give min 5 and max 5, then min 2, then max 9. Because of
			// the else, one amount moves at most one bound, which holds while min is no greater
			// than max.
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

	/// <summary>
	/// Callback stored on each entry; it gets the tile script from the spawned object and fills it
	/// with the entry's data.
	/// </summary>
	void PopulateGachaRewardTile(EnhancedScrollerCellView cellview, ScrollerDataBase data, GameObject go)
	{
		GachaRewardTileData item = data as GachaRewardTileData;
		GachaRewardTileScript script = go.GetComponent<GachaRewardTileScript>();
		
		script.Populate(item);
	}


	public void OnClickBack()
	{
		if (mButtonActive == false)
		{
			return;
		}
		mButtonActive = false;

		CloseScreen();
	}

	#endregion

}
