using System.IO;
using MisaFen;

/// <summary>
/// The passive abilities of db_PassiveAbilities.json, looked up by ID (the wrestlers' Passives
/// name them).
/// </summary>
public class PassiveAbilityDataManager : DataManager<PassiveAbilityDataManager, PassiveAbilityData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_PassiveAbilities.json");
	}
}
