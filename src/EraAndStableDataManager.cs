using System.IO;
using MisaFen;

/// <summary>
/// The eras and stables of db_EraAndStable.json, looked up by group ID.
/// </summary>
public class EraAndStableDataManager : DataManager<EraAndStableDataManager, EraAndStableData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_EraAndStable.json");
	}
}
