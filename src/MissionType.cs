/// <summary>
/// Mission kinds; Victory is the zero default value.
/// </summary>
public enum MissionType {
    Victory,
    SS_Levelup,
    Loot,
    UseItem,
    Enhance,
    Moves,
    Moves_Levelup,
    Posters,
    FactionJoin,
    FactionBeg,
    FactionHelp,
    Talent,
    Rarity
}
