using System.IO;
using MisaFen;

/// <summary>
/// The looks a superstar can wear, of db_SkinVisuals.json; a wrestler's default look has the ID
/// of its Prefab.
/// </summary>
public class SkinVisualDataManager : DataManager<SkinVisualDataManager, SkinVisualData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_SkinVisuals.json");
	}
}
