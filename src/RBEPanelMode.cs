/*
 * Panel modes: milestone or leaderboard, Milestone being the default.
 */
using UnityEngine;

public enum RBEPanelMode {
    Milestone,
    Leaderboard
}
