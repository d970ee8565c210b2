using System;

/// <summary>
/// A tile of a gacha's loot table: one possible reward, with the range (min to max) of what a draw
/// gives of it; for a superstar the range is of rarity, not amount. Tiles sort by reward type in
/// GachaRewardType order; superstars featured by the event come first among superstars, in their
/// featured order, then the rest by rarity; other tiles by their largest amount.
/// </summary>
public class GachaRewardTileData : ScrollerDataBase, IComparable<GachaRewardTileData>
{
	public GachaRewardType type;
	public InventoryItem itemRewarded;
	public int min;
	public int max;

	public int CompareTo(GachaRewardTileData other)
	{
		if (other == null)
		{
			return -1;
		}
		if (type != other.type)
		{
			return ((int)type).CompareTo((int)other.type);
		}
		if (type == GachaRewardType.Wrestler)
		{
			int order = FeaturedOrder();
			int otherOrder = other.FeaturedOrder();
			if (order != otherOrder)
			{
				// Featured (0, 1, ...) before not featured (-1).
				if (order < 0 || otherOrder < 0)
				{
					return order < 0 ? 1 : -1;
				}
				return order.CompareTo(otherOrder);
			}
		}
		return other.max.CompareTo(max);
	}

	/// <summary>
	/// The superstar's place among the featured items of the loot table shown last; -1 when it is
	/// not featured.
	/// </summary>
	int FeaturedOrder()
	{
		if (itemRewarded == null || itemRewarded.Poster == null || itemRewarded.Poster.WrestlerToRecruit == null)
		{
			return -1;
		}
		string groupID = itemRewarded.Poster.WrestlerToRecruit.GroupID;
		int order = GachaLootTableNestedScript.GetFeaturedWrestlerOrder(groupID);
		return order >= 0 ? order : GachaLootTableController.GetFeaturedWrestlerOrder(groupID);
	}
}
