/*
 * Loads scoring rows from Blueprints/db_FactionWarsScoring.json. getDataForScoringId returns a new
 * list of every row whose ID equals the given one, empty when none match.
 */
using System.IO;
using System.Collections.Generic;

using MisaFen;

public class FactionFeudScoringDataManager : DataManager<FactionFeudScoringDataManager, FactionFeudScoringData>
{
    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_FactionWarsScoring.json");
    }

    public List<FactionFeudScoringData> getDataForScoringId(string scoringId)
    {
        return GetDatabase().FindAll(delegate(FactionFeudScoringData data)
        {
            return data.ID == scoringId;
        });
    }
}
