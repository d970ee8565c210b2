/// <summary>
/// Leaderboard tile display modes, including feud faction and member views.
/// </summary>
public enum LeaderboardTileMode
{
    Leaderboard,
    TopPlayers,
    FeudFaction,
    FeudMember
}
