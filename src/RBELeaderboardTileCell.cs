/*
 * Scroller data item holding a single leaderboard entry in Entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RBELeaderboardTileCell : ScrollerDataBase
{
    public RBEEntry Entry;

    public RBELeaderboardTileCell()
    {
    }
}
