public class WPTournamentData
{
}
