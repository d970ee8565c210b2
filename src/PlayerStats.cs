/// <summary>
/// Player stats read for analytics. RosterSuperstarHubController imports its members statically;
/// it reads none of them yet.
/// </summary>
public static class PlayerStats
{
}
