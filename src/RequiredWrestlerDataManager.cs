using System.IO;
using MisaFen;

/// <summary>
/// The superstars of db_RequiredWrestlers.json, whose bundles are never unloaded.
/// </summary>
public class RequiredWrestlerDataManager : DataManager<RequiredWrestlerDataManager, RequiredWrestlerData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_RequiredWrestlers.json");
	}

	public bool IsRequiredWrestler(WrestlerData wrestler)
	{
		return wrestler != null && GetData(wrestler.ID, true) != null;
	}
}
