/// <summary>
/// Display modes for a consumable tile, in battle or preparation screens.
/// </summary>
public enum ConsumableTileMode {
    BattleHud,
    Battle,
    EquipSlot,
    PrepDisplay,
    PrepInventory
}
