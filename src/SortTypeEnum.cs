using UnityEngine;

/// <summary>
/// Talent is 0 and is the default sort of an unset field.
/// </summary>
public enum SortTypeEnum {
    Talent,
    Level,
    GemFocus,
    Rarity,
    Alphabetical,
    Era,
    Newest,
    MaxLevel,
    CollectionID,
    Trainer,
    Skin,
    WrestlerGroup,
    Favorites,
    InUse,

    /// <summary>
    /// The stat keys HP through CHT take values 14 to 22.
    /// </summary>
    HP,
    ATK,
    RCV,
    LCK,
    PWR,
    AGI,
    TEC,
    RES,
    CHT,

    SlotShape,
    WrestlerToRecruit,
    AbilityColor,

    TrainingPoint,
    TrainingPointForMoveUpgrade,
    SellValue,
    Count,
    Stars,  //sort by difficulty using quest type
    Difficulty,  //sort by difficulty using quest type
    DateUnlocked
}
