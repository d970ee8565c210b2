using System.Collections.Generic;
using MisaFen;

/// <summary>
/// The player's place in the PvP tournament as the server last told it.
/// </summary>
public class WPTournamentData
{
	public string TournamentID = string.Empty;
	public string LeagueID = string.Empty;
	public int Fame;

	public void LoadFromDict(Dictionary<string, object> dict)
	{
		if (dict == null)
		{
			return;
		}
		TournamentID = TFUtils.LoadString(dict, "TournamentID", string.Empty);
		LeagueID = TFUtils.LoadString(dict, "LeagueID", string.Empty);
		Fame = TFUtils.LoadInt(dict, "Fame", 0);
	}
}
