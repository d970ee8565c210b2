/*
 * Wraps up to two grab bags, an available one and an unclaimed one, and exposes their data, stock
 * and time, with the available bag taking precedence wherever both could answer. GeneratePool
 * follows the current bag's pool IDs into the pool data manager, turns each weighted entry into a
 * PoolItemData classified by the inventory item it generates, merges those into PoolGroups and
 * sorts each group by worth. GetRewardTypes walks the same pool lookup to collect distinct
 * item-type and currency-category pairs. Refresh re-reads the available bag from GrabBagManager's
 * purchasable dictionary by the current data ID. The setters must be called first, since every
 * data-dependent member starts from the two fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MisaFen;

public class GrabBagInfo
{
    /// <summary>
    /// Checked first by data, useToken and the stock and time members, so it wins over the
    /// unclaimed bag whenever it is set.
    /// </summary>
    private GrabBag mAvailableGrabBag = null;
    /// <summary>
    /// Fallback source for data and useToken when no available bag is set; only unclaimedCount
    /// reads it on its own.
    /// </summary>
    private GrabBag mUnclaimedGrabBag = null;

	/// <summary>
	/// The six PosterWrestler subtypes are chosen by a poster's ability colour; Invalid marks
	/// entries that GeneratePool drops.
	/// </summary>
	public enum PoolItemType
	{
		Invalid = -1,
		PosterWrestler = 0,
		PosterWrestlerAcrobat,
		PosterWrestlerPowerhouse,
		PosterWrestlerShowboat,
		PosterWrestlerStriker,
		PosterWrestlerTechnician,
		PosterWrestlerTrickster,
		Token,
		Currency,
        CurrencySoft,
        CurrencyHard,
        Skin,
		Weapon
	}

	/// <summary>
	/// One weighted pool entry classified for display, with a val used to order items inside a
	/// group.
	/// </summary>
	public class PoolItemData
	{
		public PoolItemData(GrabBagPoolData data, int aWeight)
		{
			this.grabBagPool = data;
			this.weight = aWeight;

			// A fresh inventory item is generated for every construction; if it is null, or its
			// sub-object is missing, type stays Invalid.
			this.inventory = data.GenerateInventoryItem();
			type = PoolItemType.Invalid;
			tokenTier = string.Empty;
			if (inventory != null)
			{
				switch(inventory.ItemType)
				{
					case InventoryItemType.Poster:
                        if (inventory.Poster != null && !string.IsNullOrEmpty(inventory.Poster.WrestlerID))
                        {
                            // The base poster type is set first, so a colour outside the six
                            // listed keeps PosterWrestler.
                            type = PoolItemType.PosterWrestler;
                            switch (inventory.Poster.AbilityColor)
                            {
                                case GemType.Black:
                                    type = PoolItemType.PosterWrestlerStriker;
                                    break;
                                case GemType.Blue:
                                    type = PoolItemType.PosterWrestlerAcrobat;
                                    break;
                                case GemType.Green:
                                    type = PoolItemType.PosterWrestlerTechnician;
                                    break;
                                case GemType.Purple:
                                    type = PoolItemType.PosterWrestlerTrickster;
                                    break;
                                case GemType.Red:
                                    type = PoolItemType.PosterWrestlerPowerhouse;
                                    break;
                                case GemType.Yellow:
                                    type = PoolItemType.PosterWrestlerShowboat;
                                    break;
                            }
                            // val is the recruit's rarity, or 0 without a recruit, and drives
                            // CompareWorth ordering.
                            this.val = (inventory.Poster.WrestlerToRecruit == null) ? 0 : inventory.Poster.WrestlerToRecruit.Rarity;
                        }
                        break;
					case InventoryItemType.Currency:
						if (inventory.Currency != null)
						{
							type = PoolItemType.Currency;
							// Only NormalCurrency items with one of the two exact IDs get the hard
							// or soft type; every other currency stays plain Currency.
							if (inventory.Currency.CurrencyCategory == CurrencyCategoryEnum.NormalCurrency)
							{
								if (inventory.Currency.ID == "HardCurrency")
                                {
                                    type = PoolItemType.CurrencyHard;
                                }
								else if (inventory.Currency.ID == "SoftCurrency")
                                {
                                    type = PoolItemType.CurrencySoft;
                                }
							}
							// val comes from the text after the first colon of the pool ItemID, so
							// "X:250" gives 250; without a colon val stays 0, and Convert.ToInt32
							// throws FormatException on a non-numeric part.
							string[] items = grabBagPool.ItemID.Split(':');
							if (items.Length > 1)
							{
								this.val = Convert.ToInt32(items[1]);
							}
						}
						break;
                    case InventoryItemType.Skin:
                        if (inventory.Skin != null)
                        {
                            type = PoolItemType.Skin;
                            // Skins and weapons share val 1, so within a group they tie and fall
                            // back to ordering by item ID.
                            this.val = 1;
                        }
                        break;
					case InventoryItemType.Weapon:
						if (inventory.Weapon != null)
						{
							type = PoolItemType.Weapon;
							this.val = 1;
						}
						break;
				}
			}

		}

		public PoolItemType type { get; private set; }
		public InventoryItem inventory { get; private set; }
		public GrabBagPoolData grabBagPool { get; private set; }
        public int val { get; private set; }
        public int TokenRarity { get; private set; }
        public string tokenTier { get; private set; }
		public int weight { get; private set; }
	}
    
    /// <summary>
    /// A set of pool items of one type; the group's type is always read from its first item.
    /// </summary>
    public class PoolGroup
    {
        public List<PoolItemData> items = new List<PoolItemData>();
        public PoolItemType type
        {
            get
            {
                // An empty or null item list reports Invalid.
                return (items != null && items.Count > 0) ? items[0].type : PoolItemType.Invalid;
            }
        }
        /// <summary>
        /// Token groups ask the mystery data manager with the first item, Currency and Weapon
        /// groups build the data from the first item's inventory, and all other types ask the
        /// manager with no item; Currency or Weapon groups that fail their checks return null.
        /// </summary>
        public GrabBagMysteryData MysteryData
        {
            get
            {
                GrabBagMysteryData mysteryData = null;
                switch (type)
                {
                    case PoolItemType.Token:
                        if (items.Count > 0)
                        {
                            mysteryData = GrabBagMysteryDataManager.Instance.GetMysteryData(type, items[0]);
                        }
                        break;
                    case PoolItemType.Currency:
                        if (items != null && items.Count > 0 && items[0] != null && items[0].inventory.Currency != null)
                        {
                            mysteryData = new GrabBagMysteryData();
                            mysteryData.TextureName = items[0].inventory.Currency.IconTexture;
                            mysteryData.Title = items[0].inventory.Currency.CurrencyName;
                            mysteryData.Description = items[0].inventory.Currency.Description;
                        }
                        break;
                    case PoolItemType.Weapon:
                        if (items != null && items.Count > 0 && items[0] != null && items[0].inventory.Weapon != null)
                        {
                            mysteryData = new GrabBagMysteryData();
                            mysteryData.TextureName = items[0].inventory.Weapon.IconPath;
                            mysteryData.Title = items[0].inventory.Weapon.Name;
                            mysteryData.Description = items[0].inventory.Weapon.Description;
                        }
                        break;
					case PoolItemType.CurrencySoft:
                    case PoolItemType.Skin:
                    default:
						mysteryData = GrabBagMysteryDataManager.Instance.GetMysteryData(type, null);
                        break;
                }
                return mysteryData;
            }
        }
        /// <summary>
        /// Defaults to clickable; only Token groups, which need a non-empty tier on the first item,
        /// and Currency groups, which need currency data on the first item, can turn it off.
        /// </summary>
        public bool IsItemClickable()
        {
            bool isItemClickable = true;
            switch (type)
            {
                case PoolItemType.Token:
                    if (items.Count > 0)
                    {
                        string tokenTier = items[0].tokenTier;
                        isItemClickable = (!string.IsNullOrEmpty(tokenTier));
                    }
                    else
                    {
                        isItemClickable = false;
                    }
                    break;
                case PoolItemType.Currency:
                    if (items != null && items.Count > 0 && items[0] != null && items[0].inventory.Currency != null)
                    {}
                    else
                    {
                        isItemClickable = false;
                    }
                    break;
            }
            return isItemClickable;
        }

        /// <summary>
        /// Orders ascending, lowest worth first, using TokenRarity for token groups and val for the
        /// rest.
        /// </summary>
        public void SortItemsByWorth()
        {
            if (type == PoolItemType.Token)
            {
                items.Sort(CompareWorthToken);
            }
            else
            {
                items.Sort(CompareWorth);
            }
        }

        /// <summary>
        /// Subtracting vals gives the sign the sort needs, e.g. 3 against 5 returns -2 so 3 comes
        /// first; equal vals fall back to a string compare of item IDs for a stable order.
        /// </summary>
        private int CompareWorth(PoolItemData itm1, PoolItemData itm2)
        {
            int val = itm1.val - itm2.val;
            if (val == 0)
            {
                return itm1.inventory.GetItemID().CompareTo(itm2.inventory.GetItemID());
            }
            return val;
        }

        private int CompareWorthToken(PoolItemData itm1, PoolItemData itm2)
        {
            int val = itm1.TokenRarity - itm2.TokenRarity;
            if (val == 0)
            {
                return itm1.inventory.GetItemID().CompareTo(itm2.inventory.GetItemID());
            }
            return val;
        }
    }

	/// <summary>
	/// Available bag's data first, then the unclaimed bag's, else null.
	/// </summary>
	public GrabBagData data
	{
		get
		{
            if (mAvailableGrabBag != null)
            {
                return mAvailableGrabBag.Data;
            }
            else if (mUnclaimedGrabBag != null)
            {
                return mUnclaimedGrabBag.Data;
            }
            
            return null;
		}
	}

	/// <summary>
	/// When an available bag is set its value is returned even if false; the unclaimed bag is only
	/// consulted otherwise.
	/// </summary>
	public bool useToken
	{
		get
		{
            if (mAvailableGrabBag != null)
            {
                return mAvailableGrabBag.useToken;
            }

            return (mUnclaimedGrabBag != null && mUnclaimedGrabBag.useToken);			
		}
	}
    
	/// <summary>
	/// Looks only at the available bag; an unclaimed bag never counts as stock.
	/// </summary>
	public bool hasAvailableStock
	{
        get { return mAvailableGrabBag != null && mAvailableGrabBag.HasAvailableStock(); }
	}

    public int availableCount
    {
        get { return (mAvailableGrabBag == null ? 0 : mAvailableGrabBag.StockRemaining); }
    }
    
    public int unclaimedCount
    {
        get { return (mUnclaimedGrabBag == null ? 0 : mUnclaimedGrabBag.StockRemaining); }
    }

    /// <summary>
    /// Dereferences data directly, so one of the two bags must be set before reading it.
    /// </summary>
    public int maxCount
    {
        get { return data.StockLimit; }
    }
		
	/// <summary>
	/// True for a perpetual bag regardless of TimeLeft, otherwise only while TimeLeft is positive;
	/// the unclaimed bag is not considered.
	/// </summary>
	public bool hasAvailableTime
	{
        get
        {
            if (mAvailableGrabBag != null)
            {
                return ((mAvailableGrabBag.Data.IsPerpetual()) || (mAvailableGrabBag.TimeLeft > 0));
            }
            
            return false;
        }
	}

    public int timeLeft
    {
        get
        {
            if (mAvailableGrabBag != null)
            {
                return mAvailableGrabBag.TimeLeft;
            }
            return 0;
        }
    }
    
    /// <summary>
    /// Replaces the current bag; passing null clears it so data and useToken fall back to the
    /// unclaimed bag.
    /// </summary>
    public void SetAvailableGrabBag(GrabBag bag)
    {
        mAvailableGrabBag = bag;
    }
   
    public void SetUnclaimedGrabBag(GrabBag bag)
    {
        mUnclaimedGrabBag = bag;
    }

    // Builds the contained GrabBagData details into a list of PoolItemData.
	// Optionally limits the pools handled.
	public List<PoolGroup> GeneratePool(int limitedPools = -1)
	{
		// Create the new pool list
		List<PoolGroup> pool = new List<PoolGroup>();

		// Go through all the bag's pools
		GrabBagData bag = this.data;
		// With no data or no pool IDs the loop is skipped and an empty list is returned.
		if (bag != null && bag.BagPoolIDs != null)
		{
			// Optionally short circuit the pool list by limiting how many pools it goes through
			int poolCount = (limitedPools == -1) ? bag.BagPoolIDs.Count : limitedPools;
			// -1 means all pools and a larger limit is clamped, e.g. a limit of 5 over 3 IDs
			// handles 3; any other negative limit handles none.
			if (poolCount > bag.BagPoolIDs.Count)
			{
				poolCount = bag.BagPoolIDs.Count;
			}
			for (int i=0; i<poolCount; i++)
			{
                // Get the Grab bag pool data from its ID
                string poolID = bag.BagPoolIDs[i];

                List<GrabBagPoolWeight> grabBagPool = DataManagerCore<GrabBagPoolDataManager, GrabBagPoolData>.Instance.GetPoolDataListByWeightID(poolID);

				// If the pool was valid
				if (grabBagPool != null)
				{
					// Go through all the possible items, create new pool items for each, 
					// and add them to a matching pool group
					for (int j=0; j<grabBagPool.Count; j++)
					{
						GrabBagPoolWeight pool_aWeight = grabBagPool[j];
						// Entries without pool data are skipped before construction, since
						// PoolItemData reads that data unconditionally.
						if (pool_aWeight.data == null)
						{
							continue;
						}

						GrabBagInfo.PoolItemData poolItem = new GrabBagInfo.PoolItemData(pool_aWeight.data, pool_aWeight.weight);
						// Items with no generated inventory or an unhandled item type are left out
						// of every group.
						if (poolItem.type == GrabBagInfo.PoolItemType.Invalid)
						{
							continue;
						}
						GrabBagInfo.PoolGroup anItemGroup = null;
						//if there is already one pool group matching this item, add the item to that pool group
                        for (int k = 0; k < pool.Count; k++)
                        {
                            // Groups must share a type; Token items must also share a tier,
                            // Currency and Skin items the same item ID, while all other types
                            // merge into one group per type, e.g. two weapons with different IDs
                            // share a group but two skins with different IDs do not.
                            if (pool[k].type == poolItem.type)
                            {
                                switch (poolItem.type)
                                {
                                    case PoolItemType.Token:
                                        if (pool[k].items.Count > 0 && pool[k].items[0].tokenTier == poolItem.tokenTier)
                                        {
                                            anItemGroup = pool[k];
                                        }
                                        break;
                                    case PoolItemType.Currency:
                                    case PoolItemType.Skin:
                                        if (pool[k].items.Count > 0 && pool[k].items[0].inventory.GetItemID() == poolItem.inventory.GetItemID())
                                        {
                                            anItemGroup = pool[k];
                                        }
                                        break;
                                    default:
                                        anItemGroup = pool[k];
                                        break;
                                }

                                // Stops at the first matching group, so an item joins at most one
                                // group.
                                if (anItemGroup != null)
                                {
                                    break;
                                }
                            }
                        }
						//no matching item group exists in the pool list yet, create a new item group
						if (anItemGroup == null)
						{
							// New groups are appended, so group order follows the first appearance
							// of each kind across pools.
							anItemGroup = new GrabBagInfo.PoolGroup();
							pool.Add(anItemGroup);
						}
						anItemGroup.items.Add(poolItem);
					}
				}
			}
		}
		//sort the items in the pool group by worth (from lowest to highest)
		for (int i=0; i<pool.Count; i++)
		{
            pool[i].SortItemsByWorth();
		}
		return pool;
	}

    // Builds the reward types from the currently held Mystery Bag Data
    public List<Tuple<InventoryItemType, CurrencyCategoryEnum?>> GetRewardTypes()
    {
        // Uses whichever bag data the data property resolves to, so it is empty when no bag is
        // set.
        return GetRewardTypes(this.data);
    }

    // Builds the reward types from the input Mystery Bag Data
    public static List<Tuple<InventoryItemType, CurrencyCategoryEnum?>> GetRewardTypes(GrabBagData dat)
    {
        // Each pair holds an item type and its currency category, the category being null for
        // items with no currency.
        List<Tuple<InventoryItemType, CurrencyCategoryEnum?>> rewardTypes = new List<Tuple<InventoryItemType, CurrencyCategoryEnum?>>();

        if (dat != null && dat.BagPoolIDs != null)
        {
            foreach (string poolID in dat.BagPoolIDs)
            {
                List<GrabBagPoolWeight> grabBagPoolWeights = DataManagerCore<GrabBagPoolDataManager, GrabBagPoolData>.Instance.GetPoolDataListByWeightID(poolID);
                if (grabBagPoolWeights != null)
                {
                    foreach (GrabBagPoolWeight weightItem in grabBagPoolWeights)
                    {
                        if (weightItem.data == null)
                        {
                            continue;
                        }

                        InventoryItem item = weightItem.data.GenerateInventoryItem();
                        // Null items and items of type None add no reward type.
                        if ((item == null) || item.ItemType == InventoryItemType.None)
                        {
                            continue;
                        }

                        InventoryItemType itemType = item.ItemType;
                        CurrencyCategoryEnum? currencyType = null;

                        if (item.Currency != null)
                        {
                            currencyType = item.Currency.CurrencyCategory;
                        }
                        
                        // Linear duplicate check; nullable equality treats two null categories as
                        // equal, so one non-currency entry per item type is kept.
                        if (!rewardTypes.Exists(t => t.Item1 == itemType && t.Item2 == currencyType))
                        {
                            rewardTypes.Add(new Tuple<InventoryItemType, CurrencyCategoryEnum?>(itemType, currencyType));
                        }
                    }
                }
            }
        }

        return rewardTypes;
    }
    
    public void Refresh()
    {
        GrabBagData data = this.data;
        if (data != null)
        {
            // TryGetValue sets the field to null when the ID is no longer purchasable, after which
            // data falls back to the unclaimed bag; data is read into a local first so the lookup
            // key comes from the bag being replaced.
            GrabBagManager.Instance.purchaseableGrabBags.TryGetValue(data.ID, out mAvailableGrabBag);
        }
    }
}
