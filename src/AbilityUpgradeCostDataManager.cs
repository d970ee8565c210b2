using System.IO;
using MisaFen;

/// <summary>
/// The move upgrade costs of db_AbilityUpgradeCosts.json, one row per cost pattern and level.
/// </summary>
public class AbilityUpgradeCostDataManager : DataManager<AbilityUpgradeCostDataManager, AbilityUpgradeCostData>
{
	public AbilityUpgradeCostDataManager()
	{
		AddDependency(CurrencyDataManager.Instance);
	}

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_AbilityUpgradeCosts.json");
	}

	public static string MakeKey(string pattern, int level)
	{
		return pattern + "_" + level;
	}

	/// <summary>
	/// The cost of raising a move of the pattern from level to the next; null when it can rise no
	/// further.
	/// </summary>
	public AbilityUpgradeCostData GetEntry(string pattern, int level)
	{
		return GetData(MakeKey(pattern, level), true);
	}
}
