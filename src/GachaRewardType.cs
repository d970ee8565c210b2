/// <summary>
/// Gacha reward kinds numbered from zero, with Other pinned at 99.
/// </summary>
public enum GachaRewardType
{
    Wrestler,
    Shard,
    GachaToken,
    GrabBag,
    Skin,
    ResearchToken,
    Firmware,
    HealthPack,
    JumpHawk,
    HardCurrency,
    SoftCurrency,
    Gear,
    Weapon,
    Other=99,
}
