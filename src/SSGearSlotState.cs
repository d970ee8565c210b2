/// <summary>
/// What a superstar's gear slot shows: locked by its unlock condition, empty with no gear to put
/// in it, READY when the player holds the gear and can equip it, or equipped.
/// </summary>
public enum SSGearSlotState {
    LOCKED,
    EMPTY,
    READY,
    EQUIPPED
}
