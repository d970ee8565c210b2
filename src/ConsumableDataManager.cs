using System.IO;
using MisaFen;

/// <summary>
/// The battle consumables of db_Consumables.json, looked up by ID.
/// </summary>
public class ConsumableDataManager : DataManager<ConsumableDataManager, ConsumableData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Consumables.json");
	}
}
