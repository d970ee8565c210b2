/*
 * Loads token-to-boost rows from Blueprints/db_FactionFeudTokenBoosts.json. It registers the
 * currency and boost managers as dependencies, since each row resolves both while populating.
 * GetBoost returns null for an unknown token ID.
 */
using System.IO;

using MisaFen;

public class FactionFeudTokenBoostsDataManager : DataManager<FactionFeudTokenBoostsDataManager, FactionFeudTokenBoostsData>
{
    public FactionFeudTokenBoostsDataManager()
    {
        AddDependency(DataManagerCore<CurrencyDataManager, CurrencyData>.Instance);
        AddDependency(DataManagerCore<BoostDataManager, BoostData>.Instance);
    }

    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_FactionFeudTokenBoosts.json");
    }

    public BoostData GetBoost(string id)
    {
        FactionFeudTokenBoostsData data = GetData(id, true);
        return data == null ? null : data.boost;
    }
}
