using System;
using System.Collections.Generic;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// One row of a blueprint table. Populate fills it from the row's columns; ID is the key that
	/// the data manager files it under.
	/// </summary>
	public class LoadableData
	{
		public string ID { get; set; }

		// The data manager that the row belongs to, when it was made outside the manager's own
		// parsing.
		protected object Parent;

		// The base row only knows its ID; tables override this to read their own columns.
		public virtual void Populate(Dictionary<string, object> dict)
		{
			ID = TFUtils.LoadString(dict, "ID", ID);
		}

		public void SetParent(object dataManager)
		{
			Parent = dataManager;
		}

		/// <summary>
		/// A row of another table that this row refers to; with allowNull false an unknown id is
		/// logged.
		/// </summary>
		public D GetData<M, D>(string id, bool allowNull = false)
			where M : DataManagerCore<M, D>
			where D : LoadableData
		{
			return DataManagerCore<M, D>.Instance.GetData(id, allowNull);
		}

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
