using MessageFactory;

//Every item in our Inventories will be mapped to one of these.  We'll have to contacenate the result of this with the
//ItemID to get the AssetBundleName.  An Empty itemType will be used whenever something needs to take up space in the
//Inventory without being actual data.
public enum InventoryItemType
{
    /// <summary>
    /// Empty is 0, so an unset item type is already the placeholder Empty.
    /// </summary>
    Empty,
    Poster,
    Currency,
    XP,
    LootGem,
    Skin,
    Weapon,
    None //Don't use "None", use "Empty"
}
