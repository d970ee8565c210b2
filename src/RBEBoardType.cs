/// <summary>
/// Board kinds: milestone or leaderboard, Milestone being the default.
/// </summary>
public enum RBEBoardType {
    Milestone,
    Leaderboard,
}
