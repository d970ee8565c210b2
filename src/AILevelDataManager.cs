using System.IO;
using MisaFen;

/// <summary>
/// The AI levels of db_AILevels.json; a superstar's AILevel names its row by number.
/// </summary>
public class AILevelDataManager : DataManager<AILevelDataManager, AILevelData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_AILevels.json");
	}
}
