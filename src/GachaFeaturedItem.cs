/// <summary>
/// An item a gacha event puts forward, shown first in its loot table.
/// </summary>
public class GachaFeaturedItem
{
	public InventoryItem item;

	public GachaFeaturedItem(InventoryItem _item)
	{
		item = _item;
	}
}
