using System.IO;
using MisaFen;

/// <summary>
/// The moves of db_Abilities.json, looked up by ID (the wrestlers' Abilities and the consumables'
/// AbilityID name them).
/// </summary>
public class AbilityDataManager : DataManager<AbilityDataManager, AbilityData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Abilities.json");
	}
}
