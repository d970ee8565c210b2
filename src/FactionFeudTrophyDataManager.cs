/*
 * Loads trophy rows from Blueprints/db_FactionWarTrophies.json and registers the boost manager as
 * a dependency.
 */
using System.IO;

using MisaFen;

public class FactionFeudTrophyDataManager : DataManager<FactionFeudTrophyDataManager, FactionFeudTrophyData>
{
    public FactionFeudTrophyDataManager()
    {
        AddDependency(DataManagerCore<BoostDataManager, BoostData>.Instance);
    }

    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_FactionWarTrophies.json");
    }
}
