using System.IO;
using MisaFen;

public class WrestlerDataManager : DataManager<WrestlerDataManager, WrestlerData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Wrestlers.json");
	}
}
