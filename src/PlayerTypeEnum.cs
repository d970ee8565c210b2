/*
 * Which side a player is: the user or the opponent.
 */
using UnityEngine;

public enum PlayerTypeEnum {
    User,
    Opponent
}
