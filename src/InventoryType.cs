using MessageFactory;

//This ordering shall not change.  If it does we need to change the server.
public enum InventoryType
{
    /// <summary>
    /// The server matches the implicit values Loot 0 through Stratagems 4.
    /// </summary>
    Loot,
    Firmware,
    ResearchTokens,
    Shards,
    Stratagems
}
