/// <summary>
/// A leaderboard reward of the PVP season as the find dialogue links to it: the leaderboard and
/// the league (division) it is for.
/// </summary>
public class PVPLeaderboardEntry
{
	public string LeaderboardID;
	public PVPLeaderboardData LeaderboardLeague;

	public PVPLeaderboardEntry(string leaderboardID, PVPLeaderboardData leaderboardLeague)
	{
		LeaderboardID = leaderboardID;
		LeaderboardLeague = leaderboardLeague;
	}
}
