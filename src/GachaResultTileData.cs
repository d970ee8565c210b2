/*
 * Holds what one result tile shows for a group of rewards and derives it from the player's save
 * data. The constructor keeps the list and, if it has entries, calls ProcessGachaResultTileData.
 * That method resolves the group id from the first entry and reads the current shard balance. It
 * then sums the shards this pull added and picks a Mode and costs, depending on whether the
 * wrestler is owned, arrived as an activating poster, or is still locked. With an empty list, or
 * rewards without a group id, WrestlerId stays empty, and the tile script draws them as plain
 * items.
 */
using MisaFen;

using System.Collections.Generic;

public class GachaResultTileData
{
    /// <summary>
    /// Returns -1 when x is an activating poster, 1 when only y is, and 0 otherwise, to pull
    /// activating posters to the front, where the tile script reads them at index 0.
    /// </summary>
    private class JaegerRewardComparer : IComparer<RewardEntry>
    {
        public int Compare(RewardEntry x, RewardEntry y)
        {
            var itemX = x.ItemRewarded;
            var itemY = y.ItemRewarded;

            if (itemX.Poster != null && itemX.PosterUsage == PosterUsageType.Activate)
            {
                return -1;
            }
            else if (itemY.Poster != null && itemY.PosterUsage == PosterUsageType.Activate)
            {
                return 1;
            }

            return 0;
        }
    }

    public GachaResultTileData(List<RewardEntry> rewardEntries)
    {
        RewardEntries = rewardEntries;

        // A null or empty list skips processing, leaving GroupId, WrestlerId and Mode null and
        // every number 0.
        if (rewardEntries == null || rewardEntries.Count <= 0)
        {
            return;
        }

        ProcessGachaResultTileData(true);
    }

    public List<RewardEntry> RewardEntries { get; private set; }

    public string WrestlerId { get; private set; }

    public string GroupId { get; private set; }

    public int InventoryShardAmount { get; private set; }

    public int GachaShardAmount { get; private set; }

    public int PreGachaInventoryShardAmount { get; private set; }

    public int Rarity { get; private set; }

    public int PromoteRarity { get; private set; }

    public int ShardCost { get; private set; }

    public ActivatePromoteController.Mode? Mode { get; private set; }

    /// <summary>
    /// With _initialize false the pull's shards are not summed, so GachaShardAmount is 0 and the
    /// pre-pull balance equals the current one.
    /// </summary>
    public void ProcessGachaResultTileData(bool _initialize)
    {
        GroupId = GachaResultController.TryGetGroupId(RewardEntries[0].ItemRewarded);

        if (!string.IsNullOrEmpty(GroupId))
        {
            RewardEntries.Sort(new JaegerRewardComparer());

            var item = RewardEntries[0].ItemRewarded;
            // A shard currency is its own shard id; a poster uses the shard type of the wrestler
            // it recruits.
            var shardID = item.Poster == null ? item.Currency.ID : item.Poster.WrestlerToRecruit.ShardType.ID;

            InventoryShardAmount = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(shardID);
            GachaShardAmount = 0;
            if (_initialize == true)
            {
                // Calculate Gacha Shard amount
                foreach (var rewardEntry in RewardEntries)
                {
                    // A duplicate poster adds its DupeValue and any other entry adds its Amount,
                    // e.g. a dupe poster worth 10 plus a shard entry of 5 gives 15.
                    if (rewardEntry.ItemRewarded.Poster != null
                        && rewardEntry.ItemRewarded.PosterUsage == PosterUsageType.Dupe)
                    {
                        GachaShardAmount += rewardEntry.ItemRewarded.Poster.DupeValue;
                    }
                    else
                    {
                        GachaShardAmount += rewardEntry.Amount;
                    }
                }
            }

            // Treats the saved balance as already holding this pull, e.g. 40 in inventory minus 15
            // pulled gives a pre-pull amount of 25.
            PreGachaInventoryShardAmount = InventoryShardAmount - GachaShardAmount;

            var wrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(GroupId);

            if (wrestler != null)
            {
                WrestlerId = wrestler.Form.ID;
                Rarity = wrestler.Form.Rarity;
                int evoMaxRarity = DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData(WrestlerItem.GetWrestlerIDWithSSGroupRarity(GroupId, wrestler.StartedRarity), true).EvoMaxRarity;

                WrestlerData nextData = wrestler.Form;
                // Owned wrestler below its evolution cap: if the balance covers the promotion
                // cost, nextData becomes the next rarity. Example: rarity 3, cap 5, cost 50,
                // balance 60 gives PromoteRarity 4 and Mode Promote; a balance of 40 keeps
                // PromoteRarity at 3, leaves Mode unset and still reports ShardCost 50.
                if (nextData != null && nextData.Rarity < evoMaxRarity)
                {
                    ShardCost = nextData.PromotionShardCost;

                    if (InventoryShardAmount >= ShardCost)
                    {
                        nextData = DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData(WrestlerItem.GetWrestlerIDWithSSGroupRarity(GroupId, nextData.Rarity + 1), true);
                    }
                }
                PromoteRarity = nextData.Rarity;
                if (Rarity < PromoteRarity)
                {
                    Mode = ActivatePromoteController.Mode.Promote;
                }
            }
            else if (item.Poster != null && item.PosterUsage == PosterUsageType.Activate)
            {
                ShardCost = 0;
                WrestlerId = item.Poster.WrestlerToRecruit.ID;
                Rarity = item.Poster.Rarity;
                Mode = ActivatePromoteController.Mode.PosterActivate;

            }
            else
            {
                // Unowned wrestler without an activating poster: the id is built from the group's
                // base rarity, and that rarity's unlock cost becomes ShardCost.
                WrestlerId = WrestlerItem.GetWrestlerIDWithSSGroupRarity(GroupId, DataManagerCore<SSGroupDataManager, SSGroupData>.Instance.GetData(GroupId, true).BaseRarity);

                var data = DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData(WrestlerId, true);

                ShardCost = data.UnlockShardCost;
                Rarity = data.Rarity;

                if (InventoryShardAmount >= ShardCost)
                {
                    Mode = ActivatePromoteController.Mode.Activate;
                }

                // Look for posters
                PosterData posterData = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetPosterDataByWresterId(WrestlerId);

                // An owned poster for this wrestler overrides the shard check, so the cost drops
                // to 0 and Mode becomes PosterActivate.
                if (posterData != null)
                {
                    ShardCost = 0;
                    Mode = ActivatePromoteController.Mode.PosterActivate;
                }
            }
        }
    }

}
