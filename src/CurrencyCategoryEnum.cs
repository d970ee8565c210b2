/// <summary>
/// Currency categories with explicit values 0 to 18, so each member keeps its number even if the
/// list is reordered.
/// </summary>
public enum CurrencyCategoryEnum	{
	NormalCurrency = 0,
	GachaToken = 1,
	Stamina = 2,
	HealthPack = 3,
	PVP = 4,
	InventorySlot = 5,
    PlayerRankXP = 6,
    Gem = 7,
    BagToken = 8,
    FightCardToken = 9,
    Consumable = 10,
    Faction = 11,
    CashContractToken = 12,
    SkinShardToken = 13,
    Gear = 14,
    CharacterShard = 15,
    CharacterXPCurrency = 16,
    AbilityToken = 17,
    FactionFeudToken = 18
}
