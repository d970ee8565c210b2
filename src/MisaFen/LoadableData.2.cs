using UnityEngine;

namespace MisaFen
{
	// The reward part of LoadableData, apart so that the rest builds before RewardEntry does.
	public partial class LoadableData
	{
		/// <summary>
		/// A reward of this row: an item id, its amount, its weight among the row's rewards and the
		/// weapon variant (-1 for none). An id that is no item is logged and gives null. level and
		/// isGuaranteed are not kept by RewardEntry; every caller passes 0 and false.
		/// </summary>
		public RewardEntry CreateRewardEntry(string itemId, int amount, int weight, int variantNo, PosterUsageType posterUsage, int level, bool isGuaranteed)
		{
			RewardEntry entry = new RewardEntry(itemId, amount, weight, variantNo);
			if (entry.ItemRewarded.ItemType == InventoryItemType.Empty)
			{
				Debug.LogWarning(GetType().Name + " " + ID + ": unknown reward item " + itemId);
				return null;
			}
			entry.ItemRewarded.PosterUsage = posterUsage;
			return entry;
		}
	}
}
