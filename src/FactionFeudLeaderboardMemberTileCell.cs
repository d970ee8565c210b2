/*
 * Scroller row data holding one feud member and its leaderboard entry.
 */
using UnityEngine;
public class FactionFeudLeaderboardMemberTileCell : ScrollerDataBase
{
    public FactionFeudMember Entry;
    public FactionFeudLeaderboardMemberEntryData FF_Entry;
}
