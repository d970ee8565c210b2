/*
 * Quest bonus kinds; None is the zero default value.
 */
using UnityEngine;

public enum QuestBonusType {
    None,
    ReducedStamina,
    BonusXp,
    BonusSoftCurrencyQuantity,
    BonusCreatureDrop,
    BonusEvoMaterialDrop,
    BonusCardDrop,
    BonusSocialCurrencyDrop
}
