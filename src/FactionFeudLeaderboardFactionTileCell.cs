/*
 * Scroller row data holding a faction as an alliance or a leaderboard entry.
 */
using UnityEngine;
public class FactionFeudLeaderboardFactionTileCell : ScrollerDataBase
{
    public AllianceData Entry;
    public FactionFeudLeaderboardEntryData FF_Entry;
}
