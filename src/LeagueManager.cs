using System;
using MisaFen;

/// <summary>
/// The PvE leagues' maps.
/// </summary>
public class LeagueManager : Singleton<LeagueManager>
{
	/// <summary>
	/// The map of the league (its template has the league's ID); every difficulty of a league uses
	/// the same map. Null when the league has none.
	/// </summary>
	public MapNodeTemplateData GetLeagueMapTemplateData(string leagueId, int difficulty)
	{
		return DataManagerCore<MapNodeTemplateDataManager, MapNodeTemplateData>.Instance.GetData(leagueId, true);
	}
}
