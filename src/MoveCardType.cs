/*
 * Move card display contexts; Equip is the zero default.
 */
using UnityEngine;

public enum MoveCardType {
    Equip,
    Innate,
    DisplayOnly,
    BattleCard,
    Manage,
    PrepDisplay
}
