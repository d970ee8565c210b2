/*
 * Source panel kinds; None is the zero default value.
 */
using UnityEngine;

public enum PanelFromEnum {

    None,
    PVE,
    PVP_OffensiveSS,
    PVP_DefensiveSS,
    FightCard
}
